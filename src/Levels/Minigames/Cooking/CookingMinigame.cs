/*
 * Moves a pan that lifts while it is dragged. The drag handlers turn the pointer or controller
 * position into a target offset. Update eases the pan toward that offset, enlarges the pan and its
 * shadow, pushes the shadow further out, and adds to Progress. When dragging stops, the lift fades
 * and the pan slides back to its rest position.
 */
using UnityEngine;
using UnityEngine.EventSystems;



namespace Levels.Minigames.Cooking
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CookingMinigame : AbstractTouchPadMinigame
	{
		public float Progress { get; private set; }


		private const float SHADOW_OFFSET 						= 20f;
		private const float SHADOW_OFFSET_FLOATING 				= 100f;
		private const float SCALE 								= 1f;
		private const float SCALE_FLOATING 						= 1.1f;
		private const float COOK_TIME 							= 4f;
		private const float SHAKE_TIME 							= 3f;
		private static readonly Vector2 PAN_TOUCH_OFFSET 		= new Vector2(0, 255f);


		[SerializeField] private RectTransform _pan 			= null;
		[SerializeField] private RectTransform _panShadow 		= null;


		private float _floatingValue;
		private Vector2 _position;
		private Vector2 _touchOffset;
		private float _cookingMultiplier;
		private float _shakingMultiplier;


		protected override void Update()
		{
			base.Update();
			// The pan sits at zero when resting and reaches _position only when fully lifted.
			_pan.anchoredPosition               = Vector2.Lerp(Vector2.zero, _position, _floatingValue);

			_floatingValue                      = Mathf.Lerp(_floatingValue, IsDragging ? 1f : 0f, LocalDeltaTime * 10);
			float floatingOffset                = Mathf.Lerp(SHADOW_OFFSET, SHADOW_OFFSET_FLOATING, _floatingValue);

			_panShadow.anchoredPosition         = _pan.anchoredPosition + new Vector2(floatingOffset, -floatingOffset);

			float scale = Mathf.Lerp(SCALE, SCALE_FLOATING, _floatingValue);
			_pan.localScale                     = Vector3.one * scale;
			_panShadow.localScale               = Vector3.one * scale;

			float targetShakeScale = IsDragging ? SHAKE_TIME : COOK_TIME;
			_shakingMultiplier = MathUtils.FrameLerp(_shakingMultiplier, targetShakeScale, IsDragging);
			// Because the cooking multiplier is one minus the shaking one, the idle branch adds
			// LocalDeltaTime * _shakingMultiplier, while the dragging branch adds LocalDeltaTime *
			// (1 - _shakingMultiplier).
			_cookingMultiplier = 1f - _shakingMultiplier;

			// Add to progress
			if (IsDragging)
			{
				Progress += LocalDeltaTime * (1f - _shakingMultiplier);
			}
			else
			{
				Progress += LocalDeltaTime * (1f - _cookingMultiplier);
			}
		}
			
		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);

			// A null event means controller input. Keeping the touch's offset from
			// PAN_TOUCH_OFFSET makes the pan follow the finger's travel. For example, a touch at
			// (40, 300) stores (40, 45), and dragging to (60, 310) puts the pan at (20, 265).
			if (GetLocalTouchPosition(eventData?.position ?? GetControllerTouchPosition(), out _position))
			{
				_touchOffset = _position - PAN_TOUCH_OFFSET;
				_position = PAN_TOUCH_OFFSET;
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			base.OnDrag(eventData);

			if (GetLocalTouchPosition(eventData?.position ?? GetControllerTouchPosition(), out _position))
			{
				_position -= _touchOffset;
			}
		}
	}
}

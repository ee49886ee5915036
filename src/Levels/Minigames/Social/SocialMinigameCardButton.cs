/*
 * Card button that animates its colour, hover scale and pressed offset, and raises
 * OnPointerDownEvent on press and OnClickEvent on release. Touch calls the pointer handlers
 * through Unity's event system, and SocialMinigameCard calls them directly with null for
 * controller input. A click needs a prior accepted press, so a release without one does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Levels.Minigames.Social {
	public class SocialMinigameCardButton : AbstractMonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		public enum Type {
			Like,
			Reblog
		}
		#region Constants
		private static readonly Color COLOR_INACTIVE = new Color32(255,255,255,255);
		private static readonly Color COLOR_SELECTED = new Color32(109,208,247,255);
		/// <summary>
		/// Hover and selection share a colour; they differ only because hover also enlarges the
		/// button.
		/// </summary>
		private static readonly Color COLOR_HOVERED = COLOR_SELECTED;
		private const float PRESSED_DISTANCE = -20;
		/// <summary>
		/// Used as the smoothing rate for both colour and scale: each frame moves LocalDeltaTime *
		/// 6 of the remaining gap.
		/// </summary>
		private const float COLOR_LERP_SPEED = 6;
		#endregion
		#region Fields
		private Image _image = null;
		private SocialMinigameCard _box = null;
		private Vector3 _startScale = Vector3.zero;
		private Vector3 _hoveredScale = Vector3.zero;
		private Vector3 _startPosition = Vector3.zero;
		private bool _pressed = false;
		private RectTransform _rectTransform = null;
		#endregion

		#region Events
		public event System.Action OnClickEvent = null;
		public event System.Action OnPointerDownEvent = null;
		#endregion
		#region Properties
		public bool IsInteractive { get; set; }
		public bool IsSelected { get; private set; }
		public bool IsHovered { get; set; }
		#endregion

		#region LifeCycle
		protected override void Awake() {
			base.Awake();
			_image = GetComponent<Image>();
			_rectTransform = GetComponent<RectTransform>();
			_startScale = transform.localScale;
			// A hovered button grows to 1.33 times its scale at Awake.
			_hoveredScale = _startScale * 1.33f;
			// The resting position is captured once, and both press animations run relative to it.
			_startPosition = _rectTransform.anchoredPosition;
		}
		protected override void Update() {
			base.Update();
			Color toColor = (IsSelected ? COLOR_SELECTED : (IsHovered ? COLOR_HOVERED : COLOR_INACTIVE));
			_image.color = Color.Lerp(_image.color,toColor,LocalDeltaTime * COLOR_LERP_SPEED);
			transform.localScale = Vector3.Lerp(transform.localScale,IsHovered ? _hoveredScale : _startScale,LocalDeltaTime * COLOR_LERP_SPEED);
		}
		#endregion
		#region Public
		public void Setup(SocialMinigameCard box) {
			_box = box;
			IsInteractive = true;
		}
		#endregion

		#region PointerEvents
		public void OnPointerDown(PointerEventData eventData) {
			// A press is ignored if Setup has not run, if the card has already reported a click,
			// or if the button was made non-interactive.
			if(_box == null || _box.IsComplete || !IsInteractive) return;
			if(OnPointerDownEvent != null) OnPointerDownEvent();
			_pressed = true;
			IsSelected = true;
			// Stopping first cancels any running bounce-back, so the two movement coroutines never
			// compete.
			StopAllCoroutines();
			StartCoroutine(coroutine_Down());
		}
		public void OnPointerUp(PointerEventData eventData) {
			if(!_pressed) return;
			// The click fires on release, before the release animation starts.
			if(OnClickEvent != null) OnClickEvent ();
			_pressed = false;
			StopAllCoroutines();
			StartCoroutine(coroutine_Up());
		}
		#endregion
		#region Coroutine
		private IEnumerator coroutine_Down() {
			float duration = 0.05f;
			float t = 0;
			Vector3 start = _startPosition;
			// Moves 20 units down in 0.05 s, then snaps exactly to the end after the loop.
			Vector3 end = _startPosition + new Vector3(0,PRESSED_DISTANCE,0);
			while(t < duration) {
				float percent = t / duration;
				_rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.SineOut, start, end, percent);
				t += LocalDeltaTime;
				yield return null;
			}
			_rectTransform.anchoredPosition = end;
		}
		private IEnumerator coroutine_Up() {
			float duration = 1f;
			float t = 0;
			// Springs back from the pressed offset over 1 s with an elastic ease.
			Vector3 start = _startPosition + new Vector3(0,PRESSED_DISTANCE,0);
			Vector3 end = _startPosition;
			while(t < duration) {
				float percent = t / duration;
				_rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, percent);
				t += LocalDeltaTime;
				yield return null;
			}
			_rectTransform.anchoredPosition = end;
		}
		#endregion
	}
}

/*
 * A UI element that makes sure it has a RectTransform and a CanvasGroup, then builds its own
 * vertical, unrestricted ScrollRect whose content child runs along its bottom edge. Setup then
 * attaches it under a given parent.
 */
using UnityEngine;
using UnityEngine.UI;
using RektTransform;

namespace Puzzles.Roller
{
	public class RollerPuzzleRoller : AbstractMonoBehaviour
	{
	    ScrollRect	_scrollRect;
		CanvasGroup	_canvasGroup;

		RectTransform _rectTransform;
		public RectTransform RectTransform
		{
			get { return _rectTransform; }
		}

		protected override void Awake()
		{
			base.Awake();

			if (_rectTransform == null)
				_rectTransform = gameObject.AddComponent<RectTransform>();

			_canvasGroup = GetComponent<CanvasGroup>();
			if (_canvasGroup == null)
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();


			_scrollRect = GetComponent<ScrollRect>();
			if (_scrollRect != null)
			{
				// Any ScrollRect already on the object is removed, so that only the configuration
				// below applies.
				Debug.LogWarning("[RollerPuzzleRoller] Sets up its own ScrollRect. Destroying current ScrollRect");
				Destroy(_scrollRect);
			}

			_scrollRect = gameObject.AddComponent<ScrollRect>();
			_scrollRect.vertical = true;
			_scrollRect.horizontal = false;
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			_scrollRect.content = new GameObject("[Roller Content]").AddComponent<RectTransform>();
			_scrollRect.content.transform.SetParent(transform, false);
			// Anchors span x 0..1 at y 0 and offsets are zero, so the content is as wide as the
			// roller and has no height.
			_scrollRect.content.SetAnchors(new RektTransform.MinMax(new Vector2(0, 0), new Vector2(1, 0)));
			_scrollRect.content.SetOffsets(new RektTransform.MinMax(Vector2.zero, Vector2.zero));

		}

		public void Setup(Transform parent, Vector2 size)
		{
			// Passing false keeps the local position, scale and anchors instead of the world
			// position.
			RectTransform.SetParent(parent, false);
		}
	}
}

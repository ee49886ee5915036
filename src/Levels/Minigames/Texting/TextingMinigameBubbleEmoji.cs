/*
 * Emoji image that appears in a bubble by growing from nothing. Awake sets its layout size to zero
 * so it takes no space at first. Setup then tweens a 0–1 value over 0.25 s, and each step sets the
 * visual scale and the preferred layout size together, so neighbours are pushed aside as the emoji
 * grows.
 */
using UnityEngine;
using UnityEngine.UI;
using RektTransform;

namespace Levels.Minigames.Texting {
	[RequireComponent(typeof(RectTransform),typeof(CanvasGroup),typeof(Image))]
	[RequireComponent(typeof(LayoutElement))]
	public class TextingMinigameBubbleEmoji : AbstractMonoBehaviour {
		private const float SIZE = 130;
		private const float SCALE = 0.8f;

		#region Fields
		private RectTransform _rectTransform = null;
		private CanvasGroup _canvasGroup = null;
		private LayoutElement _layoutElement = null;
		private Image _image = null;
		#endregion

		#region Properties
		public RectTransform RectTransform { get { return _rectTransform; } }
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			_canvasGroup = GetComponent<CanvasGroup>();
			_image = GetComponent<Image>();
			_rectTransform = GetComponent<RectTransform>();
			_layoutElement = GetComponent<LayoutElement>();
			// Starts at zero so a freshly added emoji does not jump the layout before the tween
			// runs.
			_layoutElement.preferredHeight = 0;
			_layoutElement.preferredWidth = 0;
		}
		#endregion
		#region Public
		public void Setup(Sprite emojiSprite) {
			_image.sprite = emojiSprite;
			_rectTransform.SetSize(Vector2.one * SIZE);
			// Zero scale hides the emoji until the first tween callback.
			_rectTransform.localScale = Vector3.zero;
			StartCoroutine(Easing.tweenValue_cr(0,1,0.25f,Easing.Type.Linear,OnScaleTween));
		}
		#endregion
		#region Events
		private void OnScaleTween(float value) {
			// The same input drives two curves: scale eases ExpoInOut to 0.8, while layout size
			// eases CubicOut to 130. At 0.5 the layout size is already 130 * 0.875 = 113.75.
			transform.localScale = Easing.Vector3Ease(Easing.Type.ExpoInOut,Vector3.zero,Vector3.one * SCALE,value);
			float sizeValue = Easing.Ease(Easing.Type.CubicOut,0,SIZE,value);
			_layoutElement.preferredWidth = sizeValue;
			_layoutElement.preferredHeight = sizeValue;
		}
    	#endregion
	}
}

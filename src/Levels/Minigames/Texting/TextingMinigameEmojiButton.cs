/*
 * Emoji picker button that shows an emoji sprite and records it for later use. It uses the
 * UISimpleButton base for behaviour and caches its own RectTransform, CanvasGroup and Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Texting {
	[RequireComponent(typeof(RectTransform),typeof(CanvasGroup),typeof(Image))]
	public class TextingMinigameEmojiButton : UISimpleButton {
		#region Fields
		private RectTransform _rectTransform = null;
		private CanvasGroup _canvasGroup = null;
		private Image _image = null;
		#endregion

		#region Properties
		public Sprite EmojiSprite { get; private set; }
		public RectTransform RectTransform { get { return _rectTransform; } }
		public bool IsHeart { get; private set; }
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			_canvasGroup = GetComponent<CanvasGroup>();
			_image = GetComponent<Image>();
			_rectTransform = GetComponent<RectTransform>();
		}
		#endregion
		#region Public
		/// <summary>
		/// Setup must run after Awake, because it writes to the Image cached there.
		/// </summary>
		public void Setup(Sprite emojiSprite) {
			EmojiSprite = emojiSprite;
			_image.sprite = emojiSprite;
			// The heart test is a case-sensitive substring match on the sprite's asset name.
			IsHeart = EmojiSprite.name.Contains("heart");
		}
		#endregion
	}
}

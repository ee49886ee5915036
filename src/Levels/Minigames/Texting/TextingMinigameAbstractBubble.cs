/*
 * Base for chat bubbles that hold emoji images in a message panel and grow open through their
 * LayoutElement height. Awake records the designed height. Show animates the preferred height from
 * zero back to that value. AddEmoji and RemoveEmoji keep the emoji list and the child objects in
 * step. The object needs a LayoutElement and a RectTransform besides the required CanvasGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Texting {
	[RequireComponent(typeof(CanvasGroup))]
	public abstract class TextingMinigameAbstractBubble : AbstractMonoBehaviour {
		public const int MAX_EMOJI_COUNT = 3;

		#region Exposed Fields
		[SerializeField] protected RectTransform _icon;
		[SerializeField] protected RectTransform _bubble;
		[SerializeField] protected RectTransform _messagePanel;
		#endregion
		#region Fields
		private List<TextingMinigameBubbleEmoji> _emojis = null;
		private RectTransform _rectTransform = null;
		private LayoutElement _layoutElement = null;
		private float _startHeight = 0;
		#endregion

		#region Properties
		public int EmojiCount { get { return _emojis.Count; } }
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			_rectTransform = GetComponent<RectTransform>();
			_layoutElement = GetComponent<LayoutElement>();
			// The designed height is read before any animation changes it, and becomes the target
			// for Show.
			_startHeight = _layoutElement.preferredHeight;
			_emojis = new List<TextingMinigameBubbleEmoji>();
		}
		#endregion
		#region Public
		public virtual TextingMinigameBubbleEmoji AddEmoji(Sprite emojiSprite) {
			GameObject emojiGameObject = new GameObject("[Emoji] " + emojiSprite.name);
			// AddComponent also adds the components the emoji class requires and runs its Awake,
			// so RectTransform is ready on the next lines.
			TextingMinigameBubbleEmoji emoji = emojiGameObject.AddComponent<TextingMinigameBubbleEmoji>();
			_emojis.Add(emoji);
			// Passing false keeps the emoji's local layout values instead of its world position
			// when reparenting.
			emoji.RectTransform.SetParent(_messagePanel, false);
			emoji.Setup(emojiSprite);
			return emoji;
		}
		public void RemoveEmoji(TextingMinigameBubbleEmoji emoji) {
			// Emojis not owned by this bubble are ignored.
			if(_emojis.Contains(emoji)) {
				_emojis.Remove(emoji);
				Destroy(emoji.gameObject);
			}
		}
		public void Show() {
			StartCoroutine(coroutine_Show());
		}
		#endregion

		#region Coroutine
		private System.Collections.IEnumerator coroutine_Show() {
			float duration = 0.7f;
			float t = 0;
			while(t < duration) {
				float percent = t / duration;
				// The first step runs as soon as StartCoroutine is called, setting the height to 0
				// at once, so the bubble never shows at full size before growing.
				_layoutElement.preferredHeight = Easing.Ease(Easing.Type.ExpoOut,0,_startHeight,percent);
				t += LocalDeltaTime;
				yield return null;
			}
			_layoutElement.preferredHeight = _startHeight;
			yield return null;
		}
		#endregion
	}
}

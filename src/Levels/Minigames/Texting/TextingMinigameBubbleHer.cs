/*
 * Incoming chat bubble whose fill image gradually replaces its outline when sent, while the bubble
 * pulses. Awake starts with an empty fill and a full outline. Send runs the pulse and fill
 * coroutines at the same time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Texting {
	[RequireComponent(typeof(CanvasGroup))]
	public class TextingMinigameBubbleHer : TextingMinigameAbstractBubble {
		public const float TIME_SEND = 0.5f;

		#region Exposed Fields
		[Header("Her")]
		[SerializeField] private Image _fill = null;
		[SerializeField] private Image _outline = null;
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			SetFill(0);
		}
		#endregion
		#region Public
		public override TextingMinigameBubbleEmoji AddEmoji(Sprite emojiSprite) {
			return base.AddEmoji(emojiSprite);
		}
		private void SetFill(float t) {
			_fill.fillAmount = t;
			// Fill and outline always sum to 1; for example, t = 0.25 shows a quarter fill and
			// three quarters outline.
			_outline.fillAmount = 1 - t;
		}
		public void Send() {
			// Both coroutines start together: the pulse lasts 1.2 s, and the fill lasts TIME_SEND.
			StartCoroutine(coroutine_Pump());
			StartCoroutine(coroutine_Send());
		}
		#endregion

		#region Coroutine
		private IEnumerator coroutine_Pump() {
			Vector3 startScale = Vector3.one;
			Vector3 endScale = startScale * 1.1f;
			// Jumps the bubble to 1.1 times its size, then springs back to 1 with an elastic ease.
			yield return Easing.tweenScale_cr(_bubble,endScale,startScale,1.2f,Easing.Type.ElasticOut);
		}
		private IEnumerator coroutine_Send() {
			float duration = TIME_SEND;
			float t = 0;
			while(t < duration) {
				float percent = t / duration;
				SetFill(Easing.Ease(Easing.Type.SineInOut,0,1,percent));
				t += LocalDeltaTime;
				yield return null;
			}
			// Snaps to a full fill, because the loop can end just short of 1.
			SetFill(1);
			yield return null;
		}
		#endregion
	}
}

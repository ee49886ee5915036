/*
 * Pops a chat bubble open by growing its RectTransform from zero to its Awake size, with an
 * ExpoOut ease over 0.7 seconds of local time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RektTransform;



namespace Levels.Minigames.Conversation
{
	public class ConversationMinigameBubble : AbstractMonoBehaviour
	{
		private RectTransform _rectTransform;
		private Vector2 _startSize;


		protected override void Awake()
		{
			base.Awake();
			_rectTransform = GetComponent<RectTransform>();
			// A clone made inactive and then enabled runs Awake on activation, so this captures
			// the full size copied from the template.
			_startSize = _rectTransform.GetSize();
		}


		public void Show()
		{
			StartCoroutine(coroutine_Show());
		}

		private IEnumerator coroutine_Show()
		{
			float t = 0f;
			while (t < 0.7f)
			{
				float value = t / 0.7f;
				float width = Easing.Ease(Easing.Type.ExpoOut, 0f, _startSize.x, value);
				float height = Easing.Ease(Easing.Type.ExpoOut, 0f, _startSize.y, value);
				_rectTransform.SetWidth(width);
				_rectTransform.SetHeight(height);

				t += LocalDeltaTime;
				yield return null;
			}

			// The loop stops just short of 1, so the exact final size is set here.
			_rectTransform.SetSize(_startSize);
			yield return null;
		}
	}
}

/*
 * After completion, waits half a second, eases the container down by one world unit over the next
 * half second, then destroys it along with every shelf beneath it.
 */
using System.Collections;
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	public class ShelfMinigameTrayContainer : AbstractMonoBehaviour
	{
		public void OnComplete()
		{
			StartCoroutine(coroutine_OnComplete());
		}

		private IEnumerator coroutine_OnComplete()
		{
			yield return WaitForSeconds(0.5f);
			var duration = 0.5f;
			var t = 0f;
			while (t < duration)
			{
				var percent = t / duration;
				// SineIn from 0 to -1 starts slowly; the final frame before t reaches the duration
				// stops just short of -1.
				var eased = Easing.Ease(Easing.Type.SineIn, 0f, -1f, percent);
				transform.SetLocalPosition(null, eased, null);
				t += LocalDeltaTime;
				yield return null;
			}
			Destroy(gameObject);
		}
	}
}

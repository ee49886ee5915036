/*
 * Runs a turn-taking chat. Pressing the button clones the hidden "her" bubble, disables the
 * button, and after a random 0.8–1 second wait clones the "him" bubble and re-enables the button.
 * OnComplete cancels a pending reply and keeps the button off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Levels.Minigames.Conversation
{
	public class ConversationMinigame : AbstractMonoBehaviour
	{
		public event System.Action OnInteractionEvent;


		[SerializeField] private ConversationMinigameBubble _bubbleHer  = null;
		[SerializeField] private ConversationMinigameBubble _bubbleHim  = null;
		[SerializeField] [Space(5)] private ConversationMinigameButton _button    = null;


		private bool _isComplete                    = false;


		protected override void Awake()
		{
			base.Awake();
			_button.OnClickEvent                        += OnButtonActivate;

			_bubbleHim.gameObject.SetActive(false);
			// The originals are only templates; new bubbles are cloned from them, so the templates
			// themselves stay hidden.
			_bubbleHer.gameObject.SetActive(false);
		}

		public void OnComplete()
		{
			_isComplete                     = true;
			StopAllCoroutines();

			_button.IsInteractive           = false;
		}

		private void OnButtonActivate()
		{
			if (_isComplete) { return; }
			OnInteractionEvent?.Invoke();

			CreateNewBubble(_bubbleHer);

			_button.IsInteractive = false;
			StartCoroutine(coroutine_WaitForHim());
		}

		private IEnumerator coroutine_WaitForHim()
		{
			yield return WaitForSeconds(UnityEngine.Random.Range(0.8f, 1f));

			CreateNewBubble(_bubbleHim);
			_button.IsInteractive = true;
		}

		private void CreateNewBubble(ConversationMinigameBubble bubble)
		{
			// The clone keeps its world position under the template's parent, so new bubbles
			// appear where the template sits.
			ConversationMinigameBubble newBubble = Instantiate<ConversationMinigameBubble>(bubble, bubble.transform.parent, true);
			newBubble.gameObject.SetActive(true);
			newBubble.Show();
		}
	}
}

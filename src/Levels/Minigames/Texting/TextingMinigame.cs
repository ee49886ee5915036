/*
 * Runs a texting exchange as a loop. A reply bubble with one to three random emojis arrives after
 * a short wait, then the player fills a bubble of their own from the emoji buttons and sends it,
 * which starts the next reply. _state gates input: emoji and send presses count only while it is
 * Her, and Him and Sending block them. _currentHer is the bubble being composed. It is created on
 * the first emoji press or one second after a reply, and it is cleared after sending. Controller
 * navigation runs over one row made of the emoji buttons followed by the send button, and
 * OnComplete stops further sends and emoji presses.
 */
using RektTransform;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Texting
{
	public class TextingMinigame : ControllerInputMonoBehaviour
	{
		/// <summary>
		/// Him while a reply is pending, Her while the player may add emojis and send, Sending
		/// during the send animation.
		/// </summary>
		public enum State
		{
			Him,
			Her,
			Sending,
		}

        [Header("Bubbles")]
        [SerializeField] private RectTransform _bubblesPanel;
        [SerializeField] private TextingMinigameBubbleHer _bubbleHer;
		[SerializeField] private TextingMinigameBubbleHim _bubbleHim;

		[Header("Input")]
		[SerializeField] private UISimpleButton _sendButton;

		[Space(5.0f)]
		[SerializeField] private RectTransform _emojisPanel;
		[SerializeField] private Sprite[] _emojiSprites;

		[Header("Audio")]
		[SerializeField] private FMODUnity.StudioEventEmitter _emojiSfx;
		[SerializeField] private FMODUnity.StudioEventEmitter _sendSfx;
		[SerializeField] private FMODUnity.StudioEventEmitter _receiveSfx;
		[SerializeField] private FMODUnity.StudioEventEmitter _hoverSfx;

		private State _state;
        private TextingMinigameBubbleHer _currentHer;
        private TextingMinigameEmojiButton[] _emojiButtons;
        private VerticalLayoutGroup _bubblesLayoutGroup;
		private bool _isComplete;

		private UISimpleButton[] _buttons;
		private int _selectedIndex;

		/// <summary>
		/// Starts true and can only turn false, which happens the first time a non-heart emoji is
		/// added to a bubble.
		/// </summary>
		public bool OnlyUsedHearts { get; private set; } = true;

		public event Action OnInteractionEvent;

		public override bool ControllerInputEnabled
		{
			get => base.ControllerInputEnabled;
			// Enabling gives controller focus to the single button at _selectedIndex and snaps the
			// cursor to it, while disabling clears every button. Neither touches the buttons
			// before Awake has built _buttons.
			set
			{
				base.ControllerInputEnabled = value;

				if (value)
				{
					if (_buttons == null)
					{
						return;
					}

					_buttons[_selectedIndex].ControllerInputEnabled = true;
					CursorManager.Instance.EnableControllerSnappedCursor(CursorConfig.Cursors.Together_FlorenceHand);
					CursorManager.Instance.FocusOnItem(_buttons[_selectedIndex].transform);
					CursorManager.Instance.ShowPointCursor();
				}
				else
				{
					if (_buttons == null)
					{
						return;
					}
					
					foreach (var button in _buttons)
					{
						button.ControllerInputEnabled = false;
					}

					CursorManager.Instance.DisableControllerCursor();
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			_sendButton.OnClickEvent += OnSendButtonPressed;
			_bubbleHim.gameObject.SetActive(false);
            _bubbleHer.gameObject.SetActive(false);

            _bubblesLayoutGroup = _bubblesPanel.GetComponent<VerticalLayoutGroup>();

			_emojiButtons = new TextingMinigameEmojiButton[_emojiSprites.Length];
			// Has one slot more than there are emojis, because the emoji buttons fill the first
			// slots and the send button takes the last, e.g. 4 sprites give 5 slots with send at
			// index 4.
			_buttons = new UISimpleButton[_emojiSprites.Length + 1];
			for (int i = 0; i < _emojiSprites.Length; i++)
			{
				var sprite = _emojiSprites[i];
				var emojiObject = new GameObject("[EmojiButton] " + sprite.name);
				var button = emojiObject.AddComponent<TextingMinigameEmojiButton>();
				button.RectTransform.SetParent(_emojisPanel, false);
				button.RectTransform.SetSize(new Vector2(150.0f, 150.0f));

				button.Setup(sprite);
				// The lambda captures this iteration's button, so each handler passes its own
				// button.
				button.OnClickEvent += () => OnEmojiButtonPressed(button);

				_emojiButtons[i] = button;
				_buttons[i] = button;
			}
			_buttons[_buttons.Length - 1] = _sendButton;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (!ControllerInputEnabled)
			{
				return;
			}

			// Press and release only swap the cursor art, so navigation is read only on frames
			// with neither.
			if (ControllerUtils.InteractDown)
			{
				CursorManager.Instance.ShowGrabCursor();
			}
			else if (ControllerUtils.InteractUp)
			{
				CursorManager.Instance.ShowPointCursor();
			}
			else
			{
				// Passing the full length as the column count lays all buttons in one row, so left
				// and right step through the emojis and then the send button.
				int nextIndex = ControllerUtils.GetArrayGridInput(_selectedIndex, _buttons.Length, _buttons.Length, true);
				if (nextIndex != _selectedIndex)
				{
					// Only the newly selected button keeps controller input enabled.
					_buttons[_selectedIndex].ControllerInputEnabled = false;
					_buttons[nextIndex].ControllerInputEnabled = true;
					_selectedIndex = nextIndex;
					CursorManager.Instance.FocusOnItem(_buttons[_selectedIndex].transform);

					if (_hoverSfx != null)
					{
						_hoverSfx.Play();
					}
				}
			}
		}
		

		public void StartGame()
		{
			StartCoroutine(coroutine_WaitForHim());
		}

		public void OnComplete()
		{
			_isComplete = true;
			_sendButton.IsInteractive = false;
		}

		/// <summary>
		/// Sending needs all four conditions: the game not complete, a bubble in progress, at least
		/// one emoji in it, and the Her state.
		/// </summary>
		private void OnSendButtonPressed()
		{
			if (_isComplete)
			{
				return;
			}

			if (_currentHer == null)
			{
				return;
			}

			if (_currentHer.EmojiCount < 1)
			{
				return;
			}

			if (_state != State.Her)
			{
				return;
			}

			OnInteractionEvent?.Invoke();
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);

			StartCoroutine(coroutine_Send());
			_sendSfx.Play();
			// Turns controller focus off until the next reply turns it back on.
			ControllerInputEnabled = false;
		}

		private void OnEmojiButtonPressed(TextingMinigameEmojiButton button)
		{
			if (_isComplete)
			{
				return;
			}

            if (_state != State.Her)
			{
				return;
			}

			if (_currentHer == null)
			{
				// Creates the bubble on demand when a press lands before the one-second delay in
				// coroutine_WaitForHim has made it.
				_currentHer = CreateNewBubble(_bubbleHer) as TextingMinigameBubbleHer;
			}

			// The light haptic fires even when the bubble is already full and the press adds
			// nothing.
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			// A bubble holds at most three emojis, so further presses are ignored.
			if (_currentHer.EmojiCount >= 3)
			{
				return;
			}

			_currentHer.AddEmoji(button.EmojiSprite);

			if (!button.IsHeart)
			{
				OnlyUsedHearts = false;
			}

			_emojiSfx.Play();
		}

		private TextingMinigameAbstractBubble CreateNewBubble(TextingMinigameAbstractBubble bubble)
		{
			// The copy goes under the template's parent, joining the earlier bubbles, and the
			// template itself stays hidden.
			var newBubble = Instantiate(bubble, bubble.transform.parent, true);
			newBubble.gameObject.SetActive(true);
			newBubble.Show();

			return newBubble;
		}


        #region Coroutines

        /// <summary>
        /// Input stays blocked in Him until the reply bubble has been filled.
        /// </summary>
        private IEnumerator coroutine_WaitForHim()
		{
			_state = State.Him;

			// Wait for a response
			yield return WaitForSeconds(UnityEngine.Random.Range(0.8f, 1.0f));

			var bubble = CreateNewBubble(_bubbleHim);

			HapticFeedback.Trigger(HapticFeedbackPattern.NotificationSuccess);

			// Integer Random.Range excludes its upper bound, so this picks 1, 2 or 3 emojis.
			int emojiCount = UnityEngine.Random.Range(1, 3 + 1);
			for (int i = 0; i < emojiCount; i++)
			{
				bubble.AddEmoji(_emojiSprites[UnityEngine.Random.Range(0, _emojiSprites.Length)]);
			}

			_state = State.Her;
			_receiveSfx.Play();

			yield return WaitForSeconds(1.0f);
			// After a one-second pause, the player's bubble is created only if an emoji press has
			// not already made one and the game was not completed in the meantime.
			if (_currentHer == null && !_isComplete)
			{
				_currentHer = CreateNewBubble(_bubbleHer) as TextingMinigameBubbleHer;

				// Start controller input
				_selectedIndex = 0;
				ControllerInputEnabled = true;
			}
		}

		private IEnumerator coroutine_Send()
		{
			// Sending blocks emoji and send presses until the next reply switches the state back
			// to Her.
			_state = State.Sending;

			// Send my message
			_currentHer.Send();

			// Wait for send animation
			yield return WaitForSeconds(0.5f);

			// Clearing it lets the next round create a fresh bubble instead of adding to the one
			// just sent.
			_currentHer = null;

			// Chains straight into the next reply, so the exchange keeps looping, and after
			// OnComplete the player's presses are ignored.
			yield return StartCoroutine(coroutine_WaitForHim());
		}

        #endregion
    }
}

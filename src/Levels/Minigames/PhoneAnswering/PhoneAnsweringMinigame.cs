/*
 * Drives a phone screen that rings and can be answered or declined by touch or controller, fading
 * between ringing and answered panels. StartPhone starts an endless ring coroutine and enters
 * Ringing. The coroutine idles whenever the state leaves Ringing; otherwise it wobbles the phone
 * for 1.5 seconds, then pauses one second per ring. Answering moves to Answered and reports
 * analytics with the decline count. Declining either ends the call or goes Off and rings again
 * after one to two seconds. Update derives panel, fader and shake blending from the state every
 * frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using FMODUnity;
using PunkAchievements;

namespace Levels.Minigames.PhoneAnswering
{
	public class PhoneAnsweringMinigame : ControllerInputMonoBehaviour
	{
		// Types

		public enum ShakeMode { Shake, Rotate }

        // Constants

        private static readonly ShakeMode SHAKE_MODE = ShakeMode.Rotate;

        // Can be Off, Ringing, Answered and Ended
        public enum State { Off, Ringing, Answered, Ended };

		// Properties

		public bool ControllerInputEnabled { get; set; }

		// Inspector Fields

		public bool completeOnCallEnded;

		[Space(10.0f)]
		[SerializeField] private CanvasGroup _fader = null;

		[Header("Screens")]
		[SerializeField] private CanvasGroup _ringingPanel = null;
		[SerializeField] private CanvasGroup _answeredPanel = null;
		[SerializeField] private Text _answeredTimeText = null;

		[Header("Buttons")]
		[SerializeField] private UISimpleButton _answerButton = null;
		[SerializeField] private UISimpleButton _endButton = null;

		[Header("Audio")]
		[SerializeField] private StudioEventEmitter _sfxVibrate = null;
		[SerializeField] private StudioEventEmitter _sfxAnswer = null;
		[SerializeField] private StudioEventEmitter _sfxDecline = null;
		[SerializeField] private StudioEventEmitter _sfxHover = null;

		[Header("Controller")]
		[SerializeField] private GameObject _controllerSelection = null;

		// Fields

		private float _screenValue = 0.0f;
		/// <summary>
		/// Scales the ring wobble. It is eased toward the Ringing state, so a burst still running
		/// when the state changes dies down instead of snapping.
		/// </summary>
		private float _shakeInfluence = 0.0f;

		private Quaternion _startRotation;
		private Vector3 _startPosition;

		private State _state;
		private float _callTime;

		/// <summary>
		/// Number of declines. It is sent with analytics on answer and unlocks an achievement on
		/// the fifth decline.
		/// </summary>
		private int _ignoreCount;

		private Image _answerImage;
		private Image _endImage;

		/// <summary>
		/// Controller selection, where false means the end button. That is why Awake places the
		/// selection marker on the end button.
		/// </summary>
		private bool _answerSelected;

		// Events

		public event Action OnCallAnsweredEvent;
		public event Action OnCallEndedEvent;

		// Methods

		protected override void Awake()
		{
			base.Awake();

			_state = State.Off;

			_answerButton.OnClickEvent += OnAnswered;
			_answerButton.OnDownEvent += OnAnswerButtonDown;
			_answerButton.OnUpEvent += OnAnswerButtonUp;
			_endButton.OnClickEvent += OnEnded;
			_endButton.OnDownEvent += OnEndButtonDown;
			_endButton.OnUpEvent += OnEndButtonUp;

			// Starting pose, restored after each Shake-mode burst.
			_startPosition = transform.localPosition;
			_startRotation = transform.localRotation;

            _answerImage = _answerButton.GetComponent<Image>();
			_endImage = _endButton.GetComponent<Image>();

			GameCore.OnInputTypeChanged += InputTypeChanged;

            _controllerSelection.transform.position = _endButton.transform.position;
		}

        protected override void Start()
        {
            // Applies the tint for the input type active at start. Later changes arrive through
            // GameCore.OnInputTypeChanged.
            InputTypeChanged(GameCore.Instance.CurrentInput);
        }

        private void InputTypeChanged(GameCore.InputType inputType)
        {

            if(inputType == GameCore.InputType.Controller)
            {
                SetHoveredState(_answerButton, _answerImage, _answerSelected);
                SetHoveredState(_endButton, _endImage, !_answerSelected);
            }
            else
            {
                _endImage.color = _answerImage.color = Color.white;
            }

            // The selection marker shows only while ringing with a controller.
            _controllerSelection.gameObject.SetActive(_state == PhoneAnsweringMinigame.State.Ringing && inputType == GameCore.InputType.Controller);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameCore.OnInputTypeChanged -= InputTypeChanged;
        }

		protected override void Update()
		{
			base.Update();

			// Blend between the ringing panel (0) and the answered panel (1), eased toward 1 while
			// Answered.
			_screenValue = MathUtils.FrameLerp(_screenValue, 0.3f, _state == State.Answered);
			_answeredPanel.alpha = _screenValue;
			_ringingPanel.alpha = 1.0f - _screenValue;

			_shakeInfluence = MathUtils.FrameLerp(_shakeInfluence, 0.1f, _state == State.Ringing);

			// The fader shows only while Off, and stops blocking raycasts once it has faded below
			// 0.1.
			_fader.alpha = MathUtils.FrameLerp(_fader.alpha, 0.2f, _state == State.Off);
			_fader.blocksRaycasts = (_fader.alpha > 0.1f);

			// Shows seconds since answering, wrapped at 60 with a fixed "00" for minutes, so 75 s
			// reads 00:15.
			_answeredTimeText.text = "00:" + Mathf.Floor(Mathf.Repeat(Time.time - _callTime, 60.0f)).ToString("00");
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (!ControllerInputEnabled)
			{
				return;
			}

			// A frame with Interact pressed skips navigation, so the selection doesn't move on the
			// frame a button is activated.
			if (ControllerUtils.Interact)
			{
				return;
			}

			// Left selects the end button and right selects the answer button. Each acts only when
			// it changes the selection, so the hover sound plays once per change.
			if (ControllerUtils.Left && _answerSelected)
			{
				_answerSelected = false;
				SetHoveredState(_answerButton, _answerImage, _answerSelected);
				SetHoveredState(_endButton, _endImage, !_answerSelected);
                _controllerSelection.transform.position = _endButton.transform.position;

				if (_sfxHover != null)
				{
					_sfxHover.Play();
				}
			}

			if (ControllerUtils.Right && !_answerSelected)
			{
				_answerSelected = true;
				SetHoveredState(_answerButton, _answerImage, _answerSelected);
				SetHoveredState(_endButton, _endImage, !_answerSelected);
                _controllerSelection.transform.position = _answerButton.transform.position;

				if (_sfxHover != null)
				{
					_sfxHover.Play();
				}
			}
		}

		private void SetHoveredState(UISimpleButton button, Image image, bool hovered)
		{
			// Only the hovered button accepts controller activation, and the other is tinted grey.
			button.ControllerInputEnabled = hovered;
			image.color = hovered ? Color.white : Color.grey;
		}

		public void StartPhone()
		{
		    StartCoroutine(coroutine_Ring());
			_state = State.Ringing;
			ControllerInputEnabled = true;

			if (GameCore.UsingController)
			{
				SetHoveredState(_answerButton, _answerImage, _answerSelected);
				SetHoveredState(_endButton, _endImage, !_answerSelected);
                _controllerSelection.gameObject.SetActive(true);
			}
		}

		// Handlers

		private void OnAnswered()
		{
			// Only a ringing phone can be answered, so repeated clicks and late presses are
			// ignored.
			if (_state != State.Ringing)
			{
				return;
			}

			//Disable buttons
			_endButton.ControllerInputEnabled = _answerButton.ControllerInputEnabled = false;

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			_sfxVibrate.Stop();
			_sfxAnswer.Play();

			if (OnCallAnsweredEvent != null)
			{
				OnCallAnsweredEvent();
			}

			_state = State.Answered;
			// Start of the call timer shown by Update.
			_callTime = Time.time;
			ControllerInputEnabled = false;

			_controllerSelection.gameObject.SetActive(false);

            AnalyticsManager.OnMinigamePhoneCompleted(LevelManager.CurrentLevel.LevelInfo.SceneID, _ignoreCount);
		}

		private void OnAnswerButtonDown()
		{
			// Pressing one button disables the other until release, so both can't be pressed at
			// once.
			_endButton.IsInteractive = false;
		}

		private void OnEndButtonDown()
		{
			_answerButton.IsInteractive = false;
		}

		private void OnAnswerButtonUp()
		{
			_endButton.IsInteractive = true;
		}

		private void OnEndButtonUp()
		{
			_answerButton.IsInteractive = true;
		}

		private void OnEnded()
		{
			if (_state != State.Ringing)
			{
				return;
			}

			//Disable buttons
			ControllerInputEnabled = false;
			_endButton.ControllerInputEnabled = _answerButton.ControllerInputEnabled = false;

			_controllerSelection.gameObject.SetActive(false);

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			_sfxVibrate.Stop();
			_sfxDecline.Play();

			if (OnCallEndedEvent != null)
			{
				OnCallEndedEvent();
			}

			// completeOnCallEnded chooses between finishing in Ended and going Off to ring again.
			if (completeOnCallEnded)
			{
				_state = State.Ended;
			}
			else
			{
				_state = State.Off;
				// The coroutine sets Off again and waits 1–2 s before returning to Ringing, which
				// the ring coroutine is waiting for.
				OffThenRing();
			}

			_ignoreCount++;

			// The equality check fires the achievement on the fifth decline only, not on every one
			// after.
			if (_ignoreCount == 5)
			{
			    AchievementManager.Instance.SetAchievement(Achievement.ID.NotNow);
			}
		}

		private void OffThenRing()
		{
			StartCoroutine(coroutine_EndThenRing());
		}

		private void EnableButtons()
		{
			_endButton.IsInteractive = _answerButton.IsInteractive = true;
			_endButton.ControllerInputEnabled = _answerButton.ControllerInputEnabled = true;
		}

		// Coroutines

		private IEnumerator coroutine_EndThenRing()
		{
			_state = State.Off;
			yield return WaitForSeconds(Random.Range(1.0f, 2.0f));
			_state = State.Ringing;
			// Restores controller activation to whichever button was selected before the decline.
			_answerButton.ControllerInputEnabled = _answerSelected;
			_endButton.ControllerInputEnabled = !_answerSelected;
			ControllerInputEnabled = true;

			if (GameCore.UsingController)
			{
				_controllerSelection.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Loops for the life of the coroutine. It waits for Ringing, plays the vibrate sound,
		/// animates one burst, halts haptics and pauses one second, then repeats.
		/// </summary>
		private IEnumerator coroutine_Ring()
		{
		    float hapticTimer = 0.0f;

		    while (true)
			{
				while (_state != State.Ringing)
				{
					yield return null;
				}

				_sfxVibrate.Play();

				// SHAKE_MODE is fixed at Rotate, so only the Rotate branch runs.
				if (SHAKE_MODE == ShakeMode.Shake)
				{
					float t = 0.0f;

					while (t < 0.8f)
					{
						// Haptic pulses are throttled to one per 0.01 s of Time.time and fire only
						// while still ringing.
						if (_state == State.Ringing && Time.time - hapticTimer > 0.01f)
						{
							HapticFeedback.Trigger(HapticFeedbackPattern.SelectionChange);
							hapticTimer = Time.time;
						}

						float inverseLerp = t / 0.8f;
						// Random offset of up to ±20 on each axis, fading linearly to zero over
						// the 0.8 s burst.
						transform.localPosition = _startPosition + new Vector3(Random.Range(-20.0f, 20.0f), Random.Range(-20.0f, 20.0f)) * (1.0f - inverseLerp) * _shakeInfluence;

						// The burst length follows LocalDeltaTime, while the haptic throttle uses
						// Time.time.
						t += LocalDeltaTime;
						yield return null;
					}

					transform.localPosition = _startPosition;
				}
				else if (SHAKE_MODE == ShakeMode.Rotate)
				{
				    float direction = -5.0f;

					float t = 0.0f;

					while (t < 1.5f)
					{
					    if (_state == State.Ringing && Time.time - hapticTimer > 0.01f)
					    {
					        HapticFeedback.Trigger(HapticFeedbackPattern.SelectionChange);
					        hapticTimer = Time.time;
					    }

					    float inverseLerp = t / 1.5f;
					    // The angle flips sign every frame and is a random fraction of an
					    // amplitude fading from 5°. Halfway through, with full shake influence, it
					    // is at most 2.5°.
					    transform.localRotation = Quaternion.Euler(0.0f, 0.0f, direction * (1.0f - inverseLerp) * _shakeInfluence * UnityEngine.Random.value);
					    direction *= -1;

					    t += LocalDeltaTime;
					    yield return null;
					}

					transform.localRotation = Quaternion.identity;
				}

			    // Stops haptics before the one-second gap between rings.
			    HapticFeedback.Halt();
			    yield return WaitForSeconds(1.0f);
			}
		}
	}
}

/*
 * One tile of the work board, which shows a money value, reports clicks to its WorkMinigame, and
 * animates setup, solving and wrong guesses. The board calls Init once, then Setup or SetupInstant
 * to assign a value, and Solve or Incorrect after a pair is judged. Update blends the background
 * each frame from the selection, which it reads back from the board, and from the last flash
 * colour. A pointer press counts only while the board is Interactive and the cell is unsolved.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RektTransform;

namespace Levels.Minigames.Work
{
	public class WorkMinigameCell : AbstractMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public delegate void OnClickHandler(WorkMinigameCell cell);

		private readonly static Color COLOR_BG_INACTIVE = new Color32(255, 255, 255, 0);
		private readonly static Color COLOR_BG_SELECTED = new Color32(109, 208, 247, 255);
		private readonly static Color COLOR_BG_CORRECT = new Color32(188, 247, 109, 255);
		private readonly static Color COLOR_BG_INCORRECT = new Color32(249, 73, 73, 255);
		/// <summary>
		/// Custom numeric format that prints a literal dollar sign followed by the value rounded to
		/// a whole number, e.g. 42.6 shows as "$43".
		/// </summary>
		private const string TEXT_FORMAT = "$0";

		public const float SELECTED_SCALE = 1.2f;
		public const float SOLVED_SCALE = 0.7f;
		public const float SCALE_LERP_SPEED = 10.0f;

        [SerializeField] private Text _text;
		[SerializeField] private RectTransform _textContainer;
		[SerializeField] private Image _background;
		[SerializeField] private CanvasGroup _backgroundCanvasGroup;

		private WorkMinigame _controller;
		private RectTransform _rectTransform;
		private CanvasGroup _canvasGroup;
		private bool _isPressed;
		private float _value;
		/// <summary>
		/// MinValue makes the flash-window check fail until Solve or Incorrect records a real time.
		/// </summary>
		private float _lastStateTime = float.MinValue;
		private bool _isSolved;
		private Color _stateColor;

		public float Value => _value;
		public bool IsSelected => _controller.IsCellSelected(this);
		public bool IsSolved => _isSolved;

		public event OnClickHandler OnClickEvent;

		protected override void Awake()
		{
			base.Awake();

			_canvasGroup = GetComponent<CanvasGroup>();
			_rectTransform = GetComponent<RectTransform>();
			_isSolved = false;
		}

		protected override void Update()
		{
			base.Update();

			Color stateColor = COLOR_BG_INACTIVE;
			// Selection overrides the idle colour, and a flash in its first 0.5 s overrides both.
			if (IsSelected)
			{
				stateColor = COLOR_BG_SELECTED;
			}

			if (Time.time - _lastStateTime < 0.5f)
			{
				stateColor = _stateColor;
			}

			// Moves a LocalDeltaTime * 10 fraction of the gap each frame, so colours fade rather
			// than switch.
			_background.color = Color.Lerp(_background.color, stateColor, LocalDeltaTime * SCALE_LERP_SPEED);
		}

		public void Init(WorkMinigame controller, Vector2 size, Vector2 position, int index)
		{
			gameObject.name = "[Cell] " + index;
			_controller = controller;

			_rectTransform.SetSize(size);
			// The position is the grid offset supplied by the board, and the size is one cell's
			// share of the panel.
			_rectTransform.anchoredPosition = position;
		}

		public void SetupInstant(float value)
		{
			// Gives the same result as Setup but without the delay or the pop-in animation.
			ResetCell();

			_value = value;
            _text.text = value.ToString(TEXT_FORMAT);
		}

		public void Setup(float value)
		{
			StartCoroutine(coroutine_Setup(value));
		}

		private void ResetCell()
		{
			_isPressed = false;
			_isSolved = false;
			_value = 0f;
            _text.text = "";
			_text.color = Color.black;
			_lastStateTime = float.MinValue;
		}

		public void Solve()
		{
			StartCoroutine(coroutine_Solve());
			_stateColor = COLOR_BG_CORRECT;
			// The colour is set at once so the flash starts at full strength, after which Update
			// holds it for 0.5 s and then fades it back.
			_background.color = COLOR_BG_CORRECT;
			_lastStateTime = Time.time;
		}

		public void Incorrect()
		{
			_stateColor = COLOR_BG_INCORRECT;
			_background.color = COLOR_BG_INCORRECT;
			_lastStateTime = Time.time;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (_isSolved)
			{
				return;
			}

			if (_controller == null || _controller.CurrentState != WorkMinigame.State.Interactive)
			{
				return;
			}

			// Only a press that began here under valid conditions arms the release.
			_isPressed = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!_isPressed)
			{
				return;
			}

			// Solved is checked again because the cell can be solved between press and release.
			if (!_isSolved)
			{
				OnClickEvent?.Invoke(this);
			}

			_isPressed = false;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (_isSolved)
			{
				return;
			}

			if (_controller == null || _controller.CurrentState != WorkMinigame.State.Interactive)
			{
				return;
			}

			CursorManager.Instance.MouseOver(gameObject);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			CursorManager.Instance.MouseExit(gameObject);
		}

		private IEnumerator coroutine_Setup(float value)
		{
			// The random delay staggers the cells so a refill pops in unevenly, and the old value
			// stays shown until the delay ends.
			yield return WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.3f));

			ResetCell();

			_value = value;
            _text.text = value.ToString(TEXT_FORMAT);

            const float TIME = 1.1f;
			float t = 0.0f;
			while (t < TIME)
			{
				float p = t / TIME;
				// The text scales from 0 to 1 over 1.1 s, and because the loop may stop short of p
				// = 1, the scale is set to exactly 1 afterwards.
				_textContainer.localScale = Vector3.one * Easing.Ease(Easing.Type.ElasticOut, 0.0f, 1.0f, p);

				t += LocalDeltaTime;
				yield return null;
			}

			_textContainer.localScale = Vector3.one;
		}

		private IEnumerator coroutine_Solve()
		{
			// Set first so the cell refuses clicks during the count-down.
			_isSolved = true;

			const float TIME = 0.4f;
			float t = 0.0f;
			float start = _value;
			float end = 0.0f;

			var startColor = _text.color;
			var endColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

			while (t < TIME)
			{
				float p = t / TIME;
				// Counts the shown amount down to $0 over 0.4 s while greying the text, and _value
				// only drops to 0 after the loop.
				_text.text = Mathf.Lerp(start, end, p).ToString(TEXT_FORMAT);
				_text.color = Color.Lerp(startColor, endColor, p);

				t += LocalDeltaTime;
				yield return null;
			}

			_value = 0.0f;
            _text.text = TEXT_FORMAT;
            _text.color = endColor;
		}

	}
}

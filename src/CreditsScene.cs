/*
 * Auto-scrolls a credits list at a speed that ramps up, lets the stick, the mouse wheel or a drag
 * take over, and resumes auto-scrolling 0.3 s after a drag. Once the view rests at the bottom, the
 * continue button appears; clicking it sets the completion achievement and loads the end landing
 * scene. The credits start at -3000 and are laid out 30 frames later from the canvas height. They
 * are laid out again whenever the aspect enforcer rescales.
 */
using Rewired;
using RektTransform;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditsScene : AbstractMonoBehaviour
{
	#region Fields
	private const float TIME_TO_MAX_SCROLL_SPEED = 4f;
	private const float TIME_BEFORE_TOUCH_HINT = 8f;
	private const float AUTOSCROLL_DELAY = 0.3f;
	/// <summary>
	/// Serves both as the top auto-scroll rate in normalized units, scaled by LocalDeltaTime each
	/// frame, and as the velocity below which the view counts as settled.
	/// </summary>
	private const float SCROLL_VALUE_PER_SECOND_MAX = 0.01f;
	private const float BOTTOM_SPACE = 400;
	private const float CONTROLLER_SCROLL_SPEED = 0.05f;
	private const float MOUSE_WHEEL_SCROLL_SPEED = 0.15f;

	[Header("UI")]
	[SerializeField]
	private RectTransform _mainPanel;
	[SerializeField]
	private ScrollRect _scrollRect;
	[SerializeField]
	private RectTransform _scrollViewContentRect;
	[SerializeField]
	private ScreenSpaceAspectEnforcer _aspectEnforcer;

	[Header("Credits")]
	[SerializeField] private CreditsPrefab _credits;

	[Header("Buttons")]
	[SerializeField]
	private AbstractNavButton _continueButton;

	private RectTransform _canvasRect;
	private float _creditsOffset;
	private bool _isAutoscrolling;
	private float _autoscrollInfluence;
	private float _previousInputTime;
	private bool _isComplete;

	private bool _hasPassedThresshold;
	private GameObject _staticFlorencePanel;

	private bool _lastControllerInputDown;
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();
		GameCore.Init();
		LevelManager.InitInput();

		_isAutoscrolling = true;
		_previousInputTime = Time.time;
		_continueButton.OnClickEvent += OnContinueButtonClicked;
		_canvasRect = _mainPanel.GetComponentInParent<Canvas>().transform as RectTransform;
		_credits.rectTransform.anchoredPosition = new Vector2(0, -3000);
		// The content height is the credits height plus the bottom space plus the offset. A
		// 1080-high canvas gives an offset of 980, so the credits begin 980 below the top.
		FrameDelayedCallback(30, () =>
		{
			// Set top and bottom padding using credits height.
			_creditsOffset = _canvasRect.rect.height - 100;
			_credits.rectTransform.anchoredPosition = new Vector2(0, -_creditsOffset);
			_scrollViewContentRect.SetHeight(_credits.rectTransform.GetHeight() + BOTTOM_SPACE + _creditsOffset);
		});

		_aspectEnforcer.OnAspectScaled += OnAspectScaled;
	}

	protected override void Update()
	{
		base.Update();

		// ScrollRect position 0 is the bottom. The _isComplete flag makes this run only once.
		if (!_isComplete && _scrollRect.verticalNormalizedPosition <= 0 && Mathf.Abs(_scrollRect.velocity.y) < SCROLL_VALUE_PER_SECOND_MAX)
		{
			_isComplete = true;
			_continueButton.SetState(NavButtonState.Visible);
			_continueButton.ControllerInputEnabled = true;

		}

		if (_isAutoscrolling)
		{
			// Auto-scroll pauses for 0.3 s after a drag, and also while the scroll rect still
			// carries momentum from manual input.
			if (Time.time - _previousInputTime < AUTOSCROLL_DELAY)
				return;

			if (Mathf.Abs(_scrollRect.velocity.y) > 0.1f)
				return;


			// The speed uses the influence from before this frame's FrameLerp step. Manual input
			// resets the influence to 0, so the ramp starts again.
			var movementAmount = Mathf.LerpUnclamped(0, SCROLL_VALUE_PER_SECOND_MAX, _autoscrollInfluence) * LocalDeltaTime;
			_autoscrollInfluence = MathUtils.FrameLerp(_autoscrollInfluence, TIME_TO_MAX_SCROLL_SPEED, true);
			var normalized = _scrollRect.verticalNormalizedPosition;
			var newValue = normalized - movementAmount;
			// Capped at the top (1). Reaching the bottom is detected in the completion check
			// above.
			_scrollRect.verticalNormalizedPosition = Mathf.Min(newValue, 1);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_aspectEnforcer.OnAspectScaled -= OnAspectScaled;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// The stick takes priority over the wheel, so only one of them moves the view per frame.
		if (Math.Abs(ControllerUtils.LeftAxis.y) > 0.001f)
		{
			UpdatePosition(ControllerUtils.LeftAxis.y, CONTROLLER_SCROLL_SPEED);
		}
		else if (Math.Abs(Input.mouseScrollDelta.y) > 0.001f)
		{
			UpdatePosition(Input.mouseScrollDelta.y, MOUSE_WHEEL_SCROLL_SPEED);
		}
	}
	private void OnAspectScaled(RectTransform rect)
	{
		// Update offset responsively.
		_creditsOffset = _canvasRect.rect.height - 100;
		_credits.rectTransform.anchoredPosition = new Vector2(0, -_creditsOffset);
		_scrollViewContentRect.SetHeight(_credits.rectTransform.GetHeight() + BOTTOM_SPACE + _creditsOffset);
	}

	private void UpdatePosition(float positionChange, float speed)
	{
		// Positive input raises the normalized position, moving toward the top. The velocity sign
		// follows the input direction, and that momentum holds off auto-scroll in Update until it
		// decays.
		_lastControllerInputDown = positionChange < 0;

		var normalized = _scrollRect.verticalNormalizedPosition;
		var newValue = normalized + positionChange * LocalDeltaTime * speed;
		_scrollRect.verticalNormalizedPosition = Mathf.Min(newValue, 1);
		_scrollRect.velocity = Vector2.up * LocalDeltaTime * (_lastControllerInputDown ? 30000 : -30000);
		_autoscrollInfluence = 0;
	}


	private void OnContinueButtonClicked()
	{
		// Disable autoscroll.
		_isAutoscrolling = false;
		_continueButton.ControllerInputEnabled = false;

		PunkAchievements.AchievementManager.Instance.SetAchievement(PunkAchievements.Achievement.ID.Complete);

		RenmelorLoadingScreen.LoaderFadeInTime = 3;
		RenmelorLoadingScreen.LoaderFadeOutTime = 3;
		SceneLoader.LoadScene(Scenes.scene_end_landing);
	}

	/// <summary>
	/// Restarts the 0.3 s delay window and the speed ramp that Update checks.
	/// </summary>
	public void OnManuallyDragged(BaseEventData eventData)
	{
		_autoscrollInfluence = 0;
		_previousInputTime = Time.time;
	}
	#endregion

}

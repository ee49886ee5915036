/*
 * Base for a menu screen that sits in one column of a horizontal strip and fades in while the
 * owning MenuScene reports it as current. Each frame Update polls the menu and turns changes into
 * show and hide steps. Those steps register the back action and switch controller input.
 * LateUpdate moves a vertical selection from controller input, and subclasses draw hover through
 * SetItemHoverState. All panels share GlobalSize through a static event, so one call to
 * SetGlobalPanelSize resizes and places every live panel. Init must run before the first Update,
 * which reads Menu.
 */
using System;
using FMODUnity;
using RektTransform;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class AbstractMenuPanel : ControllerInputMonoBehaviour
{
	private static readonly Color COLOR_BACKGROUND_DEFAULT = new Color32(251, 249, 244, 255);
	private static readonly Color COLOR_BACKGROUND_YELLOW = new Color32(255, 241, 0, 255);

	/// <summary>
	/// Column index of this panel in the strip; OnSetGlobalSize places the panel at Column times
	/// the panel width.
	/// </summary>
	[SerializeField, Range(0f, 2f)] private int _column = 1;
	[SerializeField] private OverridableColor _backgroundColor = COLOR_BACKGROUND_DEFAULT;

	[Header("Navigation")]
	[SerializeField] private MenuScene.State _previousPanel = MenuScene.State.None;

	[SerializeField] private AbstractNavButton _backButton;

	[Header("Audio")]
	[SerializeField] private StudioEventEmitter _hoverSfx;

	private RectTransform _rectTransform;
	private CanvasGroup _canvasGroup;

	protected abstract void SetItemHoverState(int index, bool isHovered);


	public static Vector2 GlobalSize { get; private set; }
	protected static event Action OnSetGlobalSizeEvent;

	/// <summary>
	/// Width comes from the target aspect ratio and the canvas height, e.g. a 1080 high canvas at
	/// 16/9 gives 1920 by 1080; the event then passes the new size to every subscribed panel.
	/// </summary>
	public static void SetGlobalPanelSize(RectTransform canvasTransform)
	{
		float ratio = ResolutionManager.TargetAspectRatio;
		float height = canvasTransform.GetSize().y;

		GlobalSize = new Vector2(height * ratio, height);
		OnSetGlobalSizeEvent?.Invoke();
	}


	protected bool IsActivePanel { get; private set; }
	protected MenuScene Menu { get; private set; }

	public RectTransform RectTransform { get { return _rectTransform; } }
	public Color BackgroundColor { get { return _backgroundColor.Value; } }
	public int Column { get { return _column; } }

	protected int SelectedIndex { get; set; }
	protected virtual int GetItemsCount { get { return 0; } }
	protected virtual int StartIndex { get { return 0; } }
	protected bool BackButtonControllerEnabled
	{
		set { _backButton.ControllerInputEnabled = value; }
	}


	protected override void Awake()
	{
		base.Awake();

		_rectTransform = GetComponent<RectTransform>();
		_canvasGroup = GetComponent<CanvasGroup>();
		// Starts invisible; Update fades alpha toward 1 only once the menu reports this panel as
		// current.
		_canvasGroup.alpha = 0f;

		// Subscribed in Awake and removed in OnDestroy, so destroyed panels leave the shared
		// static event.
		OnSetGlobalSizeEvent += OnSetGlobalSize;

		if (_backButton != null)
			_backButton.OnClickEvent += OnBackButtonClicked;

		GameCore.OnInputTypeChanged += InputTypeChanged;
	}

	protected override void Start()
	{
		SelectedIndex = StartIndex;

		if (ControllerInputEnabled)
			SetItemHoverState(SelectedIndex, true);

		// Applies the current input type once at start, since the event only reports later
		// changes.
		InputTypeChanged(GameCore.Instance.CurrentInput);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameCore.Instance.UnregisterBackAction(OnBackButtonClicked);
		GameCore.OnInputTypeChanged -= InputTypeChanged;

		OnSetGlobalSizeEvent -= OnSetGlobalSize;
	}

	protected virtual void InputTypeChanged(GameCore.InputType inputType)
	{
		// Hover is drawn only while controller input is on, and the back button is hidden while a
		// controller is in use, where LateUpdate handles ButtonBack instead.
		SetItemHoverState(SelectedIndex, ControllerInputEnabled);

		if (_backButton != null)
			_backButton.gameObject.SetActive(inputType != GameCore.InputType.Controller);
	}


	protected override void Update()
	{
		base.Update();

		// Comparing with the previous frame makes HandleShow and HandleHide run once per change,
		// not every frame.
		bool wasActive = IsActivePanel;
		IsActivePanel = Menu.IsPanelActive(this);

		if (wasActive != IsActivePanel)
		{
			if (IsActivePanel)
				HandleShow();
			else
				HandleHide();
		}

		_canvasGroup.interactable = IsActivePanel;
		_canvasGroup.blocksRaycasts = IsActivePanel;

		// With a LocalDeltaTime of 0.02, smooth is 0.1, so alpha closes a tenth of the remaining
		// gap each frame and approaches its target without a fixed end time.
		float smooth = LocalDeltaTime * 5f;
		_canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, IsActivePanel ? 1f : 0f, smooth);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Panels with no items, or without controller input, skip both navigation and the back
		// check here.
		if (!ControllerInputEnabled || GetItemsCount == 0)
			return;

		int selection = SelectedIndex;
		// Up and Down pressed together cancel out; with 5 items at index 4, Down gives 5, which
		// clamps back to 4, so nothing changes and no hover sound plays.
		if (ControllerUtils.Up)
			selection -= 1;
		if (ControllerUtils.Down)
			selection += 1;

		selection = Mathf.Clamp(selection, 0, GetItemsCount - 1);

		if (selection != SelectedIndex)
			SetSelectedIndex(selection);

		if (ControllerUtils.ButtonBack)
			OnBackButtonClicked();
	}


	/// <summary>
	/// Clears hover on the old index before setting the new one, then records it, so one item shows
	/// hover at a time.
	/// </summary>
	protected void SetSelectedIndex(int newSelection)
	{
		SetItemHoverState(SelectedIndex, false);
		SetItemHoverState(newSelection, true);

		SelectedIndex = newSelection;

		PlayButtonHover();
	}

	public void PlayButtonHover()
	{
		_hoverSfx.Play();
	}

	public void Init(MenuScene menu)
	{
		// If the object was inactive, activating it runs Awake before Menu is assigned, so Awake
		// code must not use Menu.
		gameObject.SetActive(true);

		Menu = menu;
	}

	protected virtual void OnBackButtonClicked()
	{
		// None marks a panel with no parent screen; back then does nothing.
		if (_previousPanel == MenuScene.State.None)
			return;

		Menu.SetState(_previousPanel);
	}

	private void HandleShow()
	{
		GameCore.Instance.RegisterBackAction(OnBackButtonClicked);

		// Controller input returns a frame later, so the new panel reads no controller input in
		// the frame it becomes current.
		this.RunDelayedOneFrame(() =>
		{
			ControllerInputEnabled = true;

			if (ControllerInputEnabled)
				SetItemHoverState(SelectedIndex, true);
		});

		OnShow();
	}

	private void HandleHide()
	{
		// Removing the back action on hide means GameCore no longer routes back presses to this
		// panel.
		GameCore.Instance.UnregisterBackAction(OnBackButtonClicked);
		ControllerInputEnabled = false;

		SetItemHoverState(SelectedIndex, false);

		OnHide();
	}

	private void OnSetGlobalSize()
	{
		if (_rectTransform == null)
			return;

		// A bottom-left anchor and pivot make anchoredPosition the lower-left corner; at a width
		// of 1920, a panel in column 2 sits at x 3840.
		_rectTransform.SetAnchors(Anchors.BottomLeft);
		_rectTransform.pivot = new Vector2(0f, 0f);

		_rectTransform.SetSize(GlobalSize);
		_rectTransform.anchoredPosition = new Vector2(Column * GlobalSize.x, 0f);
	}


	/// <summary>
	/// MenuScene calls this only on the panel chosen at scene start, which it snaps into place
	/// rather than slides.
	/// </summary>
	public virtual void OnShowAsFirstPanel() { }
	protected virtual void OnShow() { }
	protected virtual void OnHide() { }
}

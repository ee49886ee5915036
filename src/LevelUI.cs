/*
 * Runs the in-level overlay: a home button that asks for confirmation before returning to the
 * menu, plus full-screen fader and crossfader images that other code drives through the Set
 * methods. The first enabled instance becomes the static Instance and clears it when destroyed.
 * The exit dialog opens from the button, from the registered back action or from the controller
 * Menu button, and the button is hidden while a controller is in use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : AbstractMonoBehaviour
{
	public const string PATH = "UI/LevelUI";

	public static LevelUI Instance { get; private set; }
	/// <summary>
	/// Static, so it carries over between levels; when it is false at Awake, the navigation panel
	/// starts fully transparent.
	/// </summary>
	public static bool IsVisible = true;

	public event Action OnHomeYesClickedAction;

	[Header("Navigation")]
	[SerializeField]
	private CanvasGroup _navigationPanel;
	[SerializeField]
	private UINavButton _buttonHome;

	[Header("Tips")]
	[SerializeField]
	private LevelUITipManager _tipManager;

	[Header("Effects")]
	[SerializeField]
	private Image _faderImage;
	[SerializeField]
	private RawImage _crossfaderImage;

	#region Constants

	private const float MIN_EFFECT_ALPHA = 0.01f; // hide effects if alpha is close to zero: helps performance on mobile platforms

	#endregion
	#region Members

	CanvasGroup _faderCanvasGroup;

	CanvasGroup _crossfaderCanvasGroup;

	#endregion

	#region Properties

	public LevelUITipManager TipManager { get { return _tipManager; } }

	#endregion

	protected override void OnEnable()
	{
		base.OnEnable();
		if (LevelUI.Instance == null)
		{
			LevelUI.Instance = this;
		}
		_buttonHome.ControllerInputEnabled = true;
	}

	protected override void Awake()
	{
		base.Awake();
		_faderCanvasGroup = _faderImage.GetComponent<CanvasGroup>();
		_crossfaderCanvasGroup = _crossfaderImage.GetComponent<CanvasGroup>();
		SetFaderAlpha(0);
		SetCrossfaderAlpha(0);

		if (!IsVisible)
		{
			Debug.LogWarning($"[LevelUI] { "Home button is NOT visible".Colored(MoreColors.OrangeRed) }");
			_navigationPanel.alpha = 0; // make it transparent if it starts hidden in work
		}
		// Registered here and removed in OnDestroy; both pairs must stay matched, or a destroyed
		// overlay keeps receiving calls.
		GameCore.Instance.RegisterBackAction(OnHomeClicked);
		GameCore.OnInputTypeChanged += InputTypeChanged;
	}

	protected override void Start()
	{
		base.Start();
		_buttonHome.SetState(GameCore.UsingController ? NavButtonState.Invisible : NavButtonState.Normal);
		_buttonHome.OnClickEvent += OnHomeClicked;
	}

	protected override void LateUpdate()
	{
		// Skipped while a dialogue box is up, so pressing Menu again does not open a second dialog
		// over the first.
		if (GameCore.UsingController && ControllerUtils.GetButtonDown(ControllerUtils.Button.Menu) && !Systems.DialogueBox.DialogueBoxUI.IsActive)
		{
			OnHomeClicked();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (LevelUI.Instance == this)
		{
			LevelUI.Instance = null;
		}
		GameCore.Instance.UnregisterBackAction(OnHomeClicked);
		GameCore.OnInputTypeChanged -= InputTypeChanged;
	}

	private void InputTypeChanged(GameCore.InputType input)
	{
		_buttonHome.SetState(input == GameCore.InputType.Controller ? NavButtonState.Invisible : NavButtonState.Normal);
	}

	public void HideAndDestroyHomeButton()
	{
		// Destroy only takes effect at the end of the frame, so interaction is cut off at once to
		// block clicks in the meantime.
		_navigationPanel.interactable = false;
		_navigationPanel.blocksRaycasts = false;
		Destroy(_navigationPanel.gameObject);
	}

	#region Event Handlers

	public void OnHomeClicked()
	{
		// Ignored while a scene is loading, so no dialog opens in the middle of a transition.
		if (SceneLoader.LoadingInProgress)
			return;

		Systems.DialogueBox.DialogueBox.SetupProperties dialogue = new Systems.DialogueBox.DialogueBox.SetupProperties("dialogue/exit level");
		Systems.DialogueBox.DialogueBoxButton.SetupProperties yes = new Systems.DialogueBox.DialogueBoxButton.SetupProperties("general/yes", OnHomeYesClicked);
		Systems.DialogueBox.DialogueBoxButton.SetupProperties no = new Systems.DialogueBox.DialogueBoxButton.SetupProperties("general/no", null);
		// Back input picks No, which has no callback.
		no.isBackEvent = true;

		DialogueBoxManager.ShowDialogueBox(dialogue, yes, no);
	}

	private void OnHomeYesClicked()
	{
		// Listeners run before the loading-screen fade is set to 0.5 s in the default color and
		// before the menu load starts.
		OnHomeYesClickedAction?.Invoke();

		RenmelorLoadingScreen.OverrideLoaderFadeInColor = true;
		RenmelorLoadingScreen.OverrideLoaderFadeInTime = true;
		RenmelorLoadingScreen.LoaderFadeInTime = 0.5f;
		RenmelorLoadingScreen.LoaderFadeInColor = RenmelorLoadingScreen.DEFAULT_COLOR_FADE;

		SceneLoader.LoadScene(Scenes.scene_menu);
	}

	#endregion

	public void SetFaderAlpha(float alpha)
	{
		// Below 0.01 the image is switched off instead of being drawn transparent.
		_faderImage.enabled = alpha > MIN_EFFECT_ALPHA;
		_faderCanvasGroup.alpha = alpha;
	}

	public void SetFaderColor(Color color)
	{
		// Alpha is forced to 1, so only the canvas group alpha controls opacity.
		_faderImage.color = new Color(color.r, color.g, color.b, 1);
	}

	public void SetCrossfaderAlpha(float alpha)
	{
		_crossfaderImage.enabled = alpha > MIN_EFFECT_ALPHA;
		_crossfaderCanvasGroup.alpha = alpha;
	}

	public void SetCrossfaderImage(RenderTexture texture)
	{
		_crossfaderImage.texture = texture;
	}
}

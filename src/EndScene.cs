/*
 * Runs the end screen. It fades in after one second, shows the collage image as a butterfly that
 * zooms in and out on click, and offers social and review buttons. In exhibition mode the social
 * panel is swapped for the exhibition panel. Gallery and main menu both go through
 * OnContinuePressed, which fades out and loads the menu; gallery also sets
 * MenuScene.StartOnGallery. With a controller, Up and Down move a highlight between those two
 * buttons. Butterfly toggling and controller input start only after the fade-in coroutine moves
 * the state to All.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EndScene : ControllerInputMonoBehaviour
{
	/// <summary>
	/// Init lasts until the fade-in ends. Butterfly clicks switch between All and Butterfly. Ending
	/// is set when leaving starts, and clicks are ignored in Init and Ending.
	/// </summary>
	public enum State
	{
		Init = 0,
		All = 1,
		Butterfly = 2,
		Ending = 3
	}

	#region Fields

	[SerializeField] private CanvasGroup _fader;

	[Header("Butterfly")]

	[SerializeField] private UISimpleButton _butterflyButton;
	[SerializeField] private CanvasGroup _butterflyFrameCanvasGroup;
	[SerializeField] private RawImage _butterflyImage;
	[SerializeField] private CanvasGroup _butterflyPanel;
	[SerializeField] private RectTransform _butterflyScaleContainer;

	private Vector3 _butterflyStartScale;
	private Vector2 _butterflyStartAnchoredPosition;

	[Header("Camera")]

	[SerializeField] private LevelCamera _camera;
	[SerializeField] private CameraRegionComponent _regionAll;

	[Header("Buttons")]

	[SerializeField] private UISimpleButton _buttonSocialFacebook;
	[SerializeField] private UISimpleButton _buttonSocialTwitter;
	[SerializeField] private UISimpleButton _buttonSocialInstagram;
	[SerializeField] private UISimpleButton _buttonSocialEmail;
    [SerializeField] private UISimpleButton _buttonReview;
    [SerializeField] private UISimpleButton _buttonContinue;

    [FormerlySerializedAs("_bonusFeatures")]
    [Header("Wide Screen Buttons")]

    [SerializeField] private UISimpleButton _gallery;
	[SerializeField] private UISimpleButton _mainMenu;
	

	[Header("Other")]

	[SerializeField] private GameObject _socialPanel;
    [SerializeField] private GameObject _exhibitionPanel;

    private State _state;
	/// <summary>
	/// Zoom amount for SetButterflyAmount: 0 shows the framed image at its start scale and
	/// position, 1 the panel at triple scale at anchored position zero.
	/// </summary>
	private float _butterflyInfluence;
	private bool _continuing;
	/// <summary>
	/// Controller focus: false means gallery, true means main menu.
	/// </summary>
	private bool _mainMenuButtonHovered;

	[Header("Audio")]

	[SerializeField] private FMODUnity.StudioEventEmitter _confirmSfx;
	[SerializeField] private FMODUnity.StudioEventEmitter _hoverSfx;

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();
		GameCore.Init();
		LevelManager.InitInput();
		RenmelorLoadingScreen.LoaderFadeInAndOutColor = Color.white;

        // Data is initialised here so Start can read CollageImage.
        PlayerData.Data.Init();
        CollageData.Data.Init();

	    // Hidden first, so the exhibition panel shows only in exhibition mode.
	    _exhibitionPanel.SetActive(false);

        if (PlayerData.Data.ExhibitionModeActive)
	    {
	        Debug.Log($"{"EXHIBITION MODE!".RainbowColored()}\r\n[EndScene] Hiding SOCIAL panel, showing EXHIBITION panel");
	        _socialPanel.SetActive(false);
	        _exhibitionPanel.SetActive(true);
        }

	    GameCore.OnInputTypeChanged += InputTypeChanged;
	}

	protected override void Start()
	{
		base.Start();

		_butterflyImage.texture = CollageData.Data.CollageImage;

		// Fader into scene
		_fader.gameObject.SetActive(true);
		// The coroutine sets the fader fully opaque before its first yield, so the scene never
		// shows unfaded.
		StartCoroutine(coroutine_Start());

		_buttonSocialFacebook.OnClickEvent += OnFacebookClicked;
		_buttonSocialTwitter.OnClickEvent += OnTwitterClicked;
		_buttonSocialInstagram.OnClickEvent += OnInstagramClicked;
		_buttonSocialEmail.OnClickEvent += OnEmailClicked;
      _buttonReview.OnClickEvent += OnReviewClicked;
      _buttonContinue.OnClickEvent += OnContinuePressed;

		// Captured before the first SetButterflyAmount call, which interpolates from these values.
		_butterflyStartScale = _butterflyScaleContainer.localScale;
		_butterflyStartAnchoredPosition = _butterflyScaleContainer.anchoredPosition;

		_butterflyButton.OnClickEvent += OnButterflyClicked;
		_butterflyPanel.gameObject.SetActive(true);

		_gallery.OnClickEvent += OnGalleryClicked;
		// Main menu shares the continue handler, so both take the same one-shot fade-out path.
		_mainMenu.OnClickEvent += OnContinuePressed;

		SetButterflyAmount(0);
		_camera.Set(_regionAll.region);

		if (GameCore.UsingController)
		{
			_gallery.SetHoveredState(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameCore.OnInputTypeChanged -= InputTypeChanged;
	}

	private void InputTypeChanged(GameCore.InputType input)
	{
		// Highlights follow the focus flag only with a gamepad; any other input type clears both.
		_gallery.SetHoveredState(input == GameCore.InputType.GamePad && !_mainMenuButtonHovered);
		_mainMenu.SetHoveredState(input == GameCore.InputType.GamePad && _mainMenuButtonHovered);
	}

	private void OnButterflyClicked()
	{
		if (_state == State.All)
		{
			_state = State.Butterfly;
		}
		else if (_state == State.Butterfly)
		{
			_state = State.All;
		}
	}

	protected override void Update()
	{
		base.Update();

		// Butterfly control
		_butterflyInfluence = MathUtils.FrameLerp(_butterflyInfluence, 2, _state == State.Butterfly);
		SetButterflyAmount(_butterflyInfluence);

		if (ControllerInputEnabled)
		{
			// Focus moves only when it changes, so the hover sound plays once per move. Up wins if
			// both are read.
			if (ControllerUtils.Up)
			{
				if (_mainMenuButtonHovered)
				{
					_mainMenuButtonHovered = false;
					_gallery.SetHoveredState(true);
					_mainMenu.SetHoveredState(false);
					_hoverSfx.Play();
				}
			}
			else if (ControllerUtils.Down)
			{
				if (!_mainMenuButtonHovered)
				{
					_mainMenuButtonHovered = true;
					_gallery.SetHoveredState(false);
					_mainMenu.SetHoveredState(true);
					_hoverSfx.Play();
				}
			}
		}
	}

	private void SetButterflyAmount(float value)
	{
		// The panel stays clickable while zoomed or still above 0.01, including while it zooms
		// back out. The fading alpha crossfades the panel against the frame.
		var interactable = _state == State.Butterfly || value > 0.01f;
		_butterflyPanel.interactable = interactable;
		_butterflyPanel.blocksRaycasts = interactable;

		var easedAlpha = Easing.Ease(Easing.Type.CubicOut, 0, 1, value);
		_butterflyPanel.alpha = easedAlpha;
		_butterflyFrameCanvasGroup.alpha = 1 - easedAlpha;

		_butterflyScaleContainer.localScale = Easing.Vector3Ease(Easing.Type.CubicInOut, _butterflyStartScale, _butterflyStartScale * 3, value);
		_butterflyScaleContainer.anchoredPosition = Easing.Vector3Ease(Easing.Type.CubicInOut, _butterflyStartAnchoredPosition, Vector2.zero, value);
	}

	/// <summary>
	/// Each social handler opens a fixed link through Application.OpenURL.
	/// </summary>
	private void OnFacebookClicked()
	{
		Application.OpenURL("https://www.facebook.com/examplestudiogames");
	}

	private void OnTwitterClicked()
	{
		Application.OpenURL("https://twitter.com/examplestudiogames");
	}

	private void OnInstagramClicked()
	{
		Application.OpenURL("https://www.instagram.com/examplestudiogames/");
	}

	private void OnEmailClicked()
	{
		Application.OpenURL("mailto:contact@studio.example");
	}

	private void OnMailingListClicked()
	{
		Application.OpenURL("http://studio.example/paxemail.htm");
	}

    private void OnReviewClicked()
    {
	    ReviewManager.OpenReviewDialogue();
    }

	private void OnGalleryClicked()
	{
		// Ignored unless the base class's raw controller input flag is set, or once leaving has
		// begun.
		if (!RawControllerInputEnabled)
			return;

		if (_continuing)
			return;

		ControllerInputEnabled = false;
		MenuScene.StartOnGallery = true;
		OnContinuePressed();
	}

	private void OnContinuePressed()
	{
		// The _continuing flag makes this one-shot. StopAllCoroutines ends a running fade-in,
		// which would otherwise set the state to All and re-enable controller input after leaving
		// began.
		if (_continuing)
			return;

		ControllerInputEnabled = false;
		_confirmSfx.Play();
		_continuing = true;
		StopAllCoroutines();
		StartCoroutine(coroutine_Complete());
	}

	#region Alpha Functions

	private void SetFader(float alpha)
	{
		// While visible above 0.01, the fader catches pointer input and can be interacted with.
		var interactable = alpha > 0.01f;
		_fader.alpha = alpha;
		_fader.interactable = interactable;
		_fader.blocksRaycasts = interactable;
	}

	#endregion

	#region Coroutines

	private IEnumerator coroutine_Start()
	{
		SetFader(1);

		yield return WaitForSeconds(1);
		yield return TweenValue(1, 0, 0.4f, Easing.Type.Linear, SetFader);

		// Butterfly toggling and controller input are allowed only once the fade-in has finished.
		_state = State.All;

		ControllerInputEnabled = true;
	}

	private IEnumerator coroutine_Complete()
	{
		_state = State.Ending;

		yield return TweenValue(0, 1, 1, Easing.Type.Linear, SetFader);
		// Loads the menu only after the fader has reached full opacity over one second.
		SceneLoader.LoadScene(Scenes.scene_menu);
	}
	#endregion

	#endregion
}

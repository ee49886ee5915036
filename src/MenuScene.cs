/*
 * Owns the menu panels and decides which one is current; panels poll IsPanelActive each frame to
 * show or hide themselves. Changing state only swaps the current panel reference. Update then
 * slides the master panel so that panel's column is on screen, and blends the camera background
 * toward the panel's colour. Static flags set before the scene loads pick the first panel, which
 * Start snaps into place. The class also links the aspect enforcer to the shared panel size and
 * fades the menu music when another scene is about to load.
 */
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

public class MenuScene : AbstractMonoBehaviour
{
	/// <summary>
	/// Top-level screens are spaced by 1000 and their sub-screens use the hundreds below them, e.g.
	/// Settings_Language 2100 under Settings 2000.
	/// </summary>
	public enum State
	{
		None = -1,

		Home = 0,

		About = 1000,
		About_Credits = 1100,

		Settings = 2000,
		Settings_Language = 2100,
		Settings_Graphics = 2200,

		Chapters = 3000,

		Gallery = 4000,
	}

	public static Scenes LastLevelScene;

	/// <summary>
	/// Set before the scene loads to open on a given panel; Start checks Chapters, then Gallery,
	/// then Graphics, and the first one set wins.
	/// </summary>
	public static bool StartOnChapters { get; set; }
	public static bool StartOnGallery { get; set; }
	public static bool StartOnGraphics { get; set; }

	[SerializeField] private LevelCamera _camera;
	[SerializeField] private CameraRegionComponent _cameraRegion;

	[Header("UI Elements")]
	[SerializeField] private Canvas _canvas;
	[SerializeField] private CanvasScaler _canvasScaler;

	[Space(5f)]
	[SerializeField] private ScreenSpaceAspectEnforcer _aspectEnforcer;
	[SerializeField] private RectTransform _masterPanel;

	[Space(10f)]
	[SerializeField] private MenuPanelHome _homePanel;

	[Space(5f)]
	[SerializeField] private MenuPanelAbout _aboutPanel;
	[SerializeField] private MenuPanelAboutCredits _aboutCreditsPanel;

	[Space(5f)]
	[SerializeField] private MenuPanelSettings _settingsPanel;
	[SerializeField] private MenuPanelSettingsLanguages _settingsLanguagePanel;
	[SerializeField] private MenuPanelSettingsGraphics _settingsGraphicsPanel;

	[Space(5f)]
	[SerializeField] private MenuPanelChapters _chaptersPanel;

	[Space(5f)]
	[SerializeField] private MenuPanelGallery _galleryPanel;


	public ScreenSpaceAspectEnforcer AspectEnforcer { get { return _aspectEnforcer; } }

	private Camera Camera { get { return Camera.main; } }

	private RectTransform _canvasTransform;
	private AbstractMenuPanel[] _panels;
	private State _currentState;
	public State CurrentState
	{
		get { return _currentState; }
		// Setting the state also recomputes the current panel, so the state and the panel stay in
		// step.
		private set { UpdateCurrentState(value); }
	}

	private AbstractMenuPanel _currentPanel;


	protected override void Awake()
	{
		base.Awake();

		GameCore.Init();

		_canvasTransform = _canvas.GetComponent<RectTransform>();

		_panels = new AbstractMenuPanel[]
		{
			_homePanel, _aboutPanel, _aboutCreditsPanel,
			_settingsPanel, _settingsLanguagePanel, _settingsGraphicsPanel,
			_chaptersPanel, _galleryPanel
		};

		// Missing panel references stay in the array as null and are skipped here.
		foreach (AbstractMenuPanel panel in _panels)
			if (panel != null)
				panel.Init(this);

		_camera.Set(_cameraRegion.region);

		SceneLoader.OnWillLoadSceneEvent += OnWillLoadScene;

		// Aspect changes from the enforcer resize and reposition every panel through the shared
		// static size.
		_aspectEnforcer.OnAspectScaled += AbstractMenuPanel.SetGlobalPanelSize;
	}

	protected override void Start()
	{
		base.Start();

		State state = State.Home;

		if (StartOnChapters)
			state = MenuScene.State.Chapters;
		else if (StartOnGallery)
			state = MenuScene.State.Gallery;
		else if (StartOnGraphics)
			state = MenuScene.State.Settings_Graphics;

		AbstractMenuPanel panel = GetPanel(state);

		// The Graphics flag is cleared here, while the Chapters and Gallery flags are cleared in
		// OnDestroy.
		StartOnGraphics = false;

		// The first panel's colour and position are applied directly, so the menu does not blend
		// or slide in from its default state.
		Camera.backgroundColor = panel.BackgroundColor;
		// The master panel moves left by column times panel width, e.g. column 1 at width 1920
		// gives x -1920, which brings that column to the origin.
		_masterPanel.anchoredPosition = new Vector2(panel.Column * AbstractMenuPanel.GlobalSize.x * -1f, 0f);

		CurrentState = state;

		panel.OnShowAsFirstPanel();
		GetPanel(state).ControllerInputEnabled = true;

		_aspectEnforcer.ScaleAspectToCanvasSize();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		StartOnChapters = false;
		StartOnGallery = false;

		SceneLoader.OnWillLoadSceneEvent -= OnWillLoadScene;

		_aspectEnforcer.OnAspectScaled -= AbstractMenuPanel.SetGlobalPanelSize;
	}

	protected override void Update()
	{
		base.Update();

		if (_currentPanel == null)
			return;

		float smooth = LocalDeltaTime * 5f;
		// Same target as in Start, but reached gradually; with LocalDeltaTime 0.02, smooth is 0.1,
		// and each frame closes a tenth of the gap.
		Vector2 targetPosition = new Vector2(_currentPanel.Column * AbstractMenuPanel.GlobalSize.x * -1f, 0f);

		Camera.backgroundColor = Color.Lerp(Camera.backgroundColor, _currentPanel.BackgroundColor, smooth);
		_masterPanel.anchoredPosition = Vector2.Lerp(_masterPanel.anchoredPosition, targetPosition, smooth);
	}


	private void OnWillLoadScene(Scenes scene)
	{
		if (MenuSceneMusic.Instance != null)
			MenuSceneMusic.Instance.FadeOut();
	}

	public void SetState(State newState)
	{
		// None is ignored, so the current panel stays as it is.
		if (newState == State.None)
			return;

		CurrentState = newState;
	}

	private void UpdateCurrentState(State newState)
	{
		_currentState = newState;
		_currentPanel = GetPanel(_currentState);
	}

	public bool IsPanelActive(AbstractMenuPanel panel)
	{
		// Reference comparison; every panel calls this in Update to detect its own show and hide.
		return _currentPanel == panel;
	}

	private AbstractMenuPanel GetPanel(State state)
	{
		switch (state)
		{
			case State.Home: return _homePanel;

			case State.About: return _aboutPanel;
			case State.About_Credits: return _aboutCreditsPanel;

			case State.Settings: return _settingsPanel;
			case State.Settings_Language: return _settingsLanguagePanel;
			case State.Settings_Graphics: return _settingsGraphicsPanel;

			case State.Chapters: return _chaptersPanel;

			case State.Gallery: return _galleryPanel;
		}

		// Any unmapped state, including None, falls back to the home panel after a warning.
		Debug.LogWarning("[MenuScene] Panel State." + state + " has not yet been configured");
		return _homePanel;
	}
}

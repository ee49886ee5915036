/*
 * Keeps one persistent core object across scene loads. In the surviving copy's Awake it boots
 * prefs, FMOD buses, settings and save data, volumes, language and analytics, then counts a
 * session. The Instance getter finds or instantiates the object from Resources and runs OnInit
 * whenever it has to resolve a null reference. Each frame adds playtime and sends Escape to the
 * newest back action. A coroutine waits for Rewired, then switches CurrentInput between controller
 * and mouse and raises OnInputTypeChanged on every switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Rewired;
using FMODUnity;
using Systems.DialogueBox;

public class GameCore : AbstractMonoBehaviour
{
	public InputType CurrentInput { get; private set; } = InputType.Mouse;
	public static event Action<InputType> OnInputTypeChanged;
	const string PATH = "Core/GameCore";
	static GameCore _instance;
	public static GameCore Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameCore>();
				if (_instance == null)
					_instance = Instantiate(Resources.Load<GameCore>(PATH));

				_instance.transform.SetAsFirstSibling();
				_instance.name = _instance.name.Replace("(Clone)", "");
				if (Application.isPlaying)
					DontDestroyOnLoad(_instance.gameObject);
				OnInit();
			}

			return _instance;
		}
	}
	/// <summary>
	/// Reading Instance forces the core to exist; callers use the call for that side effect rather
	/// than for its result.
	/// </summary>
	public static bool Init()
	{
		return Instance == null;
	}
	protected override void Start()
	{
		base.Start();
		Init();
	}

	FMOD.Studio.System _fmod;
	FMOD.Studio.Bus _fmodMasterBus;
	FMOD.Studio.Bus _fmodAllBus;
	FMOD.Studio.Bus _fmodSfxBus;
	FMOD.Studio.Bus _fmodMusicBus;
	FMOD.Studio.Bus _fmodMusicMenuBus;

	public const bool IsDemo = false;

	bool _consoleEnabled;

	bool _hasTabletBeenChecked;
	bool _isTablet;

	public bool IsTablet
	{
		get
		{
			CheckTabletOrPhone();

			return _isTablet;
		}
	}
	public bool DebugConsoleEnabled
	{
		get { return _consoleEnabled; }
		set { _consoleEnabled = value; }
	}

	public static bool IsWideScreen
	{
		get { return true; }
	}

	static void OnInit()
	{
		//set frame rate
		Application.targetFrameRate = 60;

		//add loading screens
		SceneLoader.AddLoadingScreen(new SceneLoader.LoadingScreenProperties("loading_screen_RENMELOR_a", "UI/LoadingScreen_Renmelor"));

		SceneLoader.CurrentLoadingScreenKey = "loading_screen_RENMELOR_a";
	}
	protected override void Awake()
	{
		// Once Instance points at another core, this copy deactivates itself and skips all setup,
		// and its OnDestroy leaves the static alone.
		if (Instance != this)
		{
			gameObject.SetActive(false);
			return;
		}

		base.Awake();

		Debug.Log("FLORENCE VERSION NUMBER: " + Application.version);

		PunkPlayerPrefs.Load();

		// The buses are fetched before OnAudioSettingsChanged runs below; otherwise the first
		// volume update would go to unset bus handles.
		_fmod = FMODUnity.RuntimeManager.StudioSystem;
		_fmod.getBus("bus:/", out _fmodMasterBus);
		_fmod.getBus("bus:/All", out _fmodAllBus);
		_fmod.getBus("bus:/All/SFX", out _fmodSfxBus);
		_fmod.getBus("bus:/All/Music", out _fmodMusicBus);
		_fmod.getBus("bus:/Music_Menu", out _fmodMusicMenuBus);

		StartCoroutine(CheckCurrentController());

		SettingsData.Data.Init();
		// Subscribing keeps volumes in step with later settings changes, and the direct call below
		// applies the loaded values once.
		SettingsData.Data.OnSettingsChangedEvent += OnAudioSettingsChanged;

		PlayerData.Data.Init();
		CollageData.Data.Init();

		OnAudioSettingsChanged();
		LocalizationManager.CurrentLanguage = SettingsData.Data.Language;
		LocalizationManager.LocalizeAll(true);

		AnalyticsManager.OnApplicationLaunched();

		PlayerData.Data.TotalSessions += 1;
		PlayerData.Data.TotalSessionsThisPlaythrough += 1;

		CheckTabletOrPhone();

		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
	}
	protected override void Update()
	{
		base.Update();

		UpdatePlayTime();
		CheckAndroidBackButton();
		CheckScreenshot();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_instance == this)
		{
			_instance = null;

			PlayerData.Data.OnDestroy();
			CollageData.Data.OnDestroy();
		}
	}

	void UpdatePlayTime()
	{
		// Time.deltaTime is scaled time, so playtime stops growing while Time.timeScale is 0.
		PlayerData.Data.TotalPlaytime += Time.deltaTime;
		PlayerData.Data.TotalPlaytimeThisPlaythrough += Time.deltaTime;
	}
	/// <summary>
	/// Only the ratio of the short side to the long side decides. A 1536x2048 screen gives 0.75 and
	/// counts as a tablet on Android or iOS, while 1080x1920 gives 0.5625 and does not. The result
	/// is cached after the first call.
	/// </summary>
	void CheckTabletOrPhone()
	{
		if (_hasTabletBeenChecked)
		{
			return;
		}

		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;

		float screenDiagonal = Mathf.Sqrt(Mathf.Pow(screenWidth, 2f) + Mathf.Pow(screenHeight, 2f));
		float minSize = Mathf.Min(screenWidth, screenHeight);
		float maxSize = Mathf.Max(screenWidth, screenHeight);

		float sizeRatio = minSize / maxSize;

		_isTablet = false;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (sizeRatio > 0.68f) _isTablet = true;
		}

		_hasTabletBeenChecked = true;
	}

	void CheckAndroidBackButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !DialogueBoxUI.IsActive)
		{
			ExecuteBackAction();
		}
	}

	/// <summary>
	/// Back actions form a stack: Escape runs only the newest, and that action stays registered
	/// until it is removed.
	/// </summary>
	List<Action> _backButtonActions = new List<Action>();
	public void RegisterBackAction(Action action)
	{
		// Removing first moves an already registered action to the top instead of adding it twice.
		UnregisterBackAction(action);
		_backButtonActions.Add(action);
	}

	public void UnregisterBackAction(Action action)
	{
		if (_backButtonActions.Contains(action))
		{
			_backButtonActions.Remove(action);
		}
	}

	void ExecuteBackAction()
	{
		if (_backButtonActions.Count > 0)
		{
			_backButtonActions[_backButtonActions.Count - 1]();
		}
	}

	void OnAudioSettingsChanged()
	{
		// Settings volumes are scaled by 0.1, so a setting of 7 sets the bus to 0.7 and logs 70%.
		// Menu music follows the music setting.
		_fmodSfxBus.setVolume(SettingsData.Data.SfxVolume * 0.1f);
		_fmodMusicBus.setVolume(SettingsData.Data.MusicVolume * 0.1f);
		_fmodMusicMenuBus.setVolume(SettingsData.Data.MusicVolume * 0.1f);

		Debug.Log("[GameCore] Setting Audio Values\r\n" +
		 "SFX: " + (SettingsData.Data.SfxVolume * 10) + "%, " +
		 "Music: " + (SettingsData.Data.MusicVolume * 10) + "%"
		);
	}

	void CheckScreenshot()
	{
	}

	public enum InputType
	{
		Controller,
		Touch,
		Mouse,
		MouseKeyboard = Mouse,
		GamePad = Controller
	}

	public static bool UsingController
	{
		get { return Instance != null && Instance.CurrentInput == InputType.Controller; }
	}
	public static bool UsingTouch
	{
		get { return Instance != null && Instance.CurrentInput == InputType.Touch; }
	}
	public static bool UsingMouse
	{
		get { return Instance != null && Instance.CurrentInput == InputType.Mouse; }
	}

	IEnumerator CheckCurrentController()
	{
		while (!ReInput.isReady)
		{
			yield return null;
		}

		if (OnInputTypeChanged != null)
		{
			OnInputTypeChanged(CurrentInput);
		}

		// With no Rewired players, player is null and the loop can only ever switch to mouse.
		Player player = ReInput.players.playerCount > 0 ? ReInput.players.GetPlayer(0) : null;
		ControllerUtils.SetPlayer(player);

		while (true) //until game closes
		{
			if (CurrentInput != InputType.Controller && player != null)
			{
				if (CheckForControllerInput(player))
				{
					CurrentInput = InputType.Controller;
					ControllerUtils.SetPlayer(player);

					if (OnInputTypeChanged != null)
					{
						OnInputTypeChanged(CurrentInput);
					}

					yield return null;
				}
			}
			if (CurrentInput != InputType.Mouse && Input.GetMouseButton(0))
			{
				CurrentInput = InputType.Mouse;

				if (OnInputTypeChanged != null)
				{
					OnInputTypeChanged(CurrentInput);
				}

				yield return null;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Any nonzero movement, or a press of any button other than Left and Right, counts as
	/// controller use.
	/// </summary>
	bool CheckForControllerInput(Player player)
	{
		if (player.GetAxis2D("Horizontal", "Vertical") != Vector2.zero) return true;
		if (player.GetAnyButtonDown() && !player.GetButtonDown("Left") && !player.GetButtonDown("Right")) return true;

		return false;
	}

	public static IEnumerator PlayRumblePattern(ControllerUtils.RumbleValue[] pattern)
	{
		for (int i = 0; i < pattern.Length; i++)
		{
			var vals = pattern[i];

			ControllerUtils.PlayRumble(vals);

			// Each step waits for the longer of the left duration and the right duration plus 0.1
			// s. For example, left 0.3 with right 0.5 waits 0.6, while left 1.0 with right 0.2
			// waits 1.0.
			yield return new WaitForSeconds(Mathf.Max(vals.LeftDuration, vals.RightDuration + 0.1f));
		}
	}
}

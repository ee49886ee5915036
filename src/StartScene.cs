using System.Collections;
using UnityEngine;

/// <summary>
/// The first scene that's loaded when the game boots.
/// </summary>
public class StartScene : AbstractMonoBehaviour
{
	[SerializeField] CanvasGroup _fader = null;

	[Header("Content Panels")]
	[SerializeField] StartSceneSplashScreen _annapurna = null;
	[SerializeField] StartSceneSplashScreen _mountains = null;
	[SerializeField] StartSceneSplashScreen _headphones = null;
	[SerializeField] StartSceneSplashScreen _joyconStrap = null;

	private StartSceneSplashScreen[] _panels;

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		GameCore.Init();
		LevelManager.InitInput();

		RenmelorLoadingScreen.LoaderFadeInAndOutColor = Color.black;

		// lock the screen to portrait orientation
		Screen.orientation = ScreenOrientation.Portrait;

		// init panels
		_panels = new[]
		{
			_annapurna,
			_mountains,
			_headphones
		};

		foreach (var panel in _panels)
		{
			panel.gameObject.SetActive(false);
		}
		_joyconStrap.gameObject.SetActive(false);

		// start coroutine
		StartCoroutine(splash_cr());

		// setup menu music
		if (MenuSceneMusic.Instance == null)
		{
			MenuSceneMusic.Init();
		}

		//Hide the mouse as we go into the menu!
		Cursor.visible = false;

		PunkPlayerPrefs.Load();
	}

	#endregion

	#region Animation Events

	void SetFader(float alpha)
	{
		_fader.alpha = alpha;

		bool isVisible = alpha > 0.1f;
		_fader.interactable = isVisible;
		_fader.blocksRaycasts = isVisible;
	}

	void StartPanel(int index)
	{
		// ensure only current panel is visible
		foreach (var panel in _panels)
		{
			panel.gameObject.SetActive(false);
		}
		
		_panels[index].gameObject.SetActive(true);

		// play animation
		_panels[index].StartSplashScreen();
	}

	void EndPanel(int index)
	{
		// play animation
		_panels[index].EndSplashScreen();
	}

	#endregion

	#region Coroutines

	IEnumerator splash_cr()
	{
		// fade to black
		SetFader(1f);

		// wait a moment
		yield return null;

		for (int i = 0; i < _panels.Length; i++)
		{
			// if we've already seen the headphones splash, skip it
			if (_panels[i] == _headphones && SettingsData.Data.HasHeadphonesSplashBeenSeen)
				continue;
			
			// don't play the headphones splash ever
			if (_panels[i] == _headphones)
				continue;

			yield return WaitForSeconds(0.5f);

			// show panel
			StartPanel(i);

			// fade in
			yield return TweenValue(1f, 0f, 0.4f, Easing.Type.Linear, SetFader);

			// wait until panel is complete (or cancelled via input)
			while (!_panels[i].IsComplete)
			{
				yield return null;
			}

			if (_panels[i] == _headphones)
			{
				SettingsData.Data.HasHeadphonesSplashBeenSeen = true;
			}

			// hide panel
			EndPanel(i);

			// fade to black
			yield return TweenValue(0f, 1f, 1f, Easing.Type.Linear, SetFader);
		}

		// wait until bundles have been parsed
		while (!BundleManager.Initialised)
		{
			yield return null;
		}

		// load menu scene
		SceneLoader.LoadScene(Scenes.scene_menu);
	}
	#endregion
}

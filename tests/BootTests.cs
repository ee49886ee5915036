/*
 * Checks the game's start-up path and shared services by driving them through the test engine. It
 * covers splash screens leading to the menu, the single core object, the loading screen between
 * two levels, the byte layout of the save file and its recovery from damage, data kept across
 * runs, level ordering, menu music and small helpers. Tests build scenes through
 * Engine.SceneBuilders or Engine.Build and advance simulated time with Frames, Seconds or
 * Engine.RunUntil, whose second argument bounds the wait. Tests that save call NewRun between
 * writing and reading and expect the saved values to survive it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : TestBase
{
	/// <summary>
	/// This is the local save file. The byte-layout and damage tests read and write it directly.
	/// </summary>
	string SaveFile => Path.Combine(DataPath, PunkPlayerPrefs.FileName);

	/// <summary>
	/// Zeroes the input axes that B2 sets and clears the directory variable that the cloud test
	/// sets, so neither carries into the next test. The base cleanup runs last.
	/// </summary>
	public override void Dispose()
	{
		Rewired.StandInInput.Reset();
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, null);
		base.Dispose();
	}

	// scene_start's BundleManager, with asset bundles disabled as on the stand-in.
	static void DisabledBundles()
	{
		BundleManager bundles = new GameObject("BundleManager").AddComponent<BundleManager>();
		bundles.BundleData = ScriptableObject.CreateInstance<AssetBundleData>();
		bundles.BundleData.AssetBundlesDisabled = true;
	}

	/// <summary>
	/// The second out value from getVolume is discarded, so this returns the volume last set on the
	/// bus, not the final mixed volume.
	/// </summary>
	static float BusVolume(string path)
	{
		RuntimeManager.StudioSystem.getBus(path, out FMOD.Studio.Bus bus);
		bus.getVolume(out float volume, out _);
		return volume;
	}

	/// <summary>
	/// Builds one expected save record: the first 4 bytes of the MD5 of the UTF-8 key, then one
	/// type byte, then the raw value bytes. For example, Entry("count", 2,
	/// BitConverter.GetBytes(7)) is 4 + 1 + 4 = 9 bytes.
	/// </summary>
	static byte[] Entry(string key, byte type, byte[] value) =>
		MD5.HashData(Encoding.UTF8.GetBytes(key)).Take(4).Append(type).Concat(value).ToArray();

	[Fact]
	public void B1_SplashScreensEndByInputOrTimeThenTheMenuLoads()
	{
		StartScene start = null;
		Engine.SceneBuilders["scene_start"] = () => { start = new GameObject("StartScene").AddComponent<StartScene>(); DisabledBundles(); };
		Engine.LoadScene("scene_start");
		StartSceneSplashScreen first = Get<StartSceneSplashScreen>(start, "_annapurna");
		// The first screen is made to wait for input. After 2 seconds it must still be active, and
		// a Space press alone must complete it.
		Set(first, "_continueOnInput", true);
		Seconds(2f);
		Assert.True(first.IsActive);
		Key(KeyCode.Space);
		Assert.True(first.IsComplete);
		StartSceneSplashScreen second = Get<StartSceneSplashScreen>(start, "_mountains");
		// The second screen is timed from the moment the first completes. It must end by itself in
		// 5.4 to 5.7 seconds, and the menu scene must become active within the next RunUntil
		// limit.
		float shown = Time.time;
		Assert.True(Engine.RunUntil(() => second.IsComplete, 60 * 10));
		Assert.InRange(Time.time - shown, 5.4f, 5.7f);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "scene_menu", 60 * 5));
	}

	[Fact]
	public void B2_CoreBootsOnceFromTheSaveAndHandlesBackAndInputType()
	{
		NewRun();
		// Saves a music setting of 3, then starts a new run so the core boots from the saved data.
		// The assert below expects that setting as a bus volume of 0.3.
		SettingsData.Data.MusicVolume = 3;
		PunkPlayerPrefs.Save();
		NewRun();
		GameCore core = GameCore.Instance;
		// A second copy of the core must not replace the first. After the menu loads, Instance is
		// still the original and the saved session count reads 1.
		UnityEngine.Object.Instantiate(core);
		Engine.LoadScene("scene_menu");
		Assert.Same(core, GameCore.Instance);
		Assert.Equal(0.3f, BusVolume("bus:/All/Music"), 3);
		Assert.Equal(1, PlayerData.Data.TotalSessions);

		List<string> ran = new List<string>();
		// Of the two registered back actions, Escape must run only the most recently registered
		// one.
		core.RegisterBackAction(() => ran.Add("older"));
		core.RegisterBackAction(() => ran.Add("newest"));
		Key(KeyCode.Escape);
		Assert.Equal(new[] { "newest" }, ran);

		// A horizontal axis switches the core to controller mode within two frames. The axis is
		// zeroed before the pointer press so that the next frame reports mouse mode.
		Rewired.StandInInput.SetAxis("Horizontal", 1f);
		Frames(2);
		Assert.True(GameCore.UsingController);
		Rewired.StandInInput.SetAxis("Horizontal", 0f);
		PointerDown(Vector2.zero);
		Frames(1);
		Assert.True(GameCore.UsingMouse);
	}

	[Fact]
	public void B3_LoadingScreenFadesFromTheLevelLeftToTheLevelEntered()
	{
		// A new run's values: tests that stop mid-transition leave them set.
		RenmelorLoadingScreen.OverrideLoaderFadeInTime = RenmelorLoadingScreen.OverrideLoaderFadeOutTime = false;
		RenmelorLoadingScreen.ScreenWaitTime = 0.5f;
		GameCore.Init();
		SceneLoader.LoadSceneImmediate(Scenes.scene_level_bubbles);
		float begun = Time.time;
		SceneLoader.LoadScene(Scenes.scene_level_drifting);
		RenmelorLoadingScreen screen = null;
		Assert.True(Engine.RunUntil(() => (screen = UnityEngine.Object.FindObjectOfType<RenmelorLoadingScreen>()) != null, 10));
		// The fade-in time comes from the level being left (its FadeTimeEnd). The fade-out time
		// comes from the level being entered (its FadeTimeStart).
		Assert.Equal(LevelManager.Instance.GetLevelInfoByScene(Scenes.scene_level_bubbles).FadeTimeEnd, RenmelorLoadingScreen.LoaderFadeInTime);
		Assert.Equal(LevelManager.Instance.GetLevelInfoByScene(Scenes.scene_level_drifting).FadeTimeStart, RenmelorLoadingScreen.LoaderFadeOutTime);
		// While the screen is in its Loading state, the master bus is muted and the old level is
		// still the active scene.
		Assert.True(Engine.RunUntil(() => screen.CurrentState == LoadingScreen.State.Loading, 600));
		Assert.Equal(0f, BusVolume("bus:/All"));
		Assert.Equal("scene_level_bubbles", SceneManager.GetActiveScene().name);

		Assert.True(Engine.RunUntil(() => !SceneLoader.LoadingInProgress, 600));
		Assert.Equal("scene_level_drifting", SceneManager.GetActiveScene().name);
		// The whole transition must take 4.5 to 5 seconds from the LoadScene call. Afterwards the
		// master bus is back at 1 and the screen has been destroyed. Unity's == treats a destroyed
		// object as null, which is why the check below uses == rather than Assert.Null.
		Assert.InRange(Time.time - begun, 4.5f, 5f);
		Assert.Equal(1f, BusVolume("bus:/All"));
		Assert.True(screen == null);
		Assert.Equal(0.3f, RenmelorLoadingScreen.LoaderFadeInTime);
	}

	[Fact]
	public void B4_TypedKeysAreWrittenToTheSaveFileAndReadBack()
	{
		NewRun();
		PunkPlayerPrefs.Load();
		PunkPlayerPrefs.SetInt("count", 7);
		PunkPlayerPrefs.SetFloat("volume", 0.5f);
		PunkPlayerPrefs.SetString("name", "Été");
		Assert.True(PunkPlayerPrefs.Save());
		// The file must be exactly the three records back to back, in the order written, with no
		// header. Type 2 is used for the int, 4 for the float and 3 for the string. "Été" is three
		// UTF-16 code units, so its record holds the length 6 followed by 6 bytes of little-endian
		// UTF-16 text.
		Assert.Equal(Entry("count", 2, BitConverter.GetBytes(7))
			.Concat(Entry("volume", 4, BitConverter.GetBytes(0.5f)))
			.Concat(Entry("name", 3, BitConverter.GetBytes(6).Concat(Encoding.Unicode.GetBytes("Été")).ToArray())), File.ReadAllBytes(SaveFile));

		NewRun();
		PunkPlayerPrefs.Load();
		Assert.Equal(7, PunkPlayerPrefs.GetInt("count"));
		Assert.Equal(0.5f, PunkPlayerPrefs.GetFloat("volume"));
		Assert.Equal("Été", PunkPlayerPrefs.GetString("name"));
		// For a missing key, HasKey reports false and GetInt returns the default it is given.
		Assert.False(PunkPlayerPrefs.HasKey("missing"));
		Assert.Equal(3, PunkPlayerPrefs.GetInt("missing", 3));
	}

	[Fact]
	public void B4_DamagedSaveFileKeepsTheEntriesBeforeTheDamage()
	{
		byte[] good = Entry("count", 2, BitConverter.GetBytes(7));
		// A good record is followed by one of two kinds of damage: a record with the unknown type
		// byte 9, or an int record cut to 2 bytes. In both cases the earlier count entry must load
		// and the bad key must be absent.
		foreach (byte[] damage in new[] { Entry("bad", 9, new byte[4]), Entry("bad", 2, new byte[2]) })
		{
			File.WriteAllBytes(SaveFile, good.Concat(damage).ToArray());
			NewRun();
			PunkPlayerPrefs.Load();
			Assert.Equal(7, PunkPlayerPrefs.GetInt("count"));
			Assert.False(PunkPlayerPrefs.HasKey("bad"));
		}
	}

	[Fact]
	public void B4_SteamCloudIsReadBeforeTheLocalFile()
	{
		// Chapter 1 is saved with the directory variable set and chapter 2 with it cleared.
		// Loading then gives 2 without the variable and 1 with it, so the directory's copy wins
		// over the local file when both exist.
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, Path.Combine(DataPath, "steam"));
		NewRun();
		PunkPlayerPrefs.SetInt("chapter", 1);
		PunkPlayerPrefs.Save();
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, null);
		PunkPlayerPrefs.SetInt("chapter", 2);
		PunkPlayerPrefs.Save();

		NewRun();
		PunkPlayerPrefs.Load();
		Assert.Equal(2, PunkPlayerPrefs.GetInt("chapter"));
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, Path.Combine(DataPath, "steam"));
		NewRun();
		PunkPlayerPrefs.Load();
		Assert.Equal(1, PunkPlayerPrefs.GetInt("chapter"));
	}

	[Fact]
	public void B5_ProgressSettingsAndCollageImageAreRestoredInANewRun()
	{
		// Level progress, a setting and a 3 by 2 texture with one red pixel at (2, 1) are saved
		// together in one Save call.
		NewRun();
		PlayerData.Data.SetLevelComplete("drifting");
		SettingsData.Data.SfxVolume = 4;
		Texture2D image = new Texture2D(3, 2);
		image.SetPixel(2, 1, Color.red);
		CollageData.Data.Init();
		CollageData.Data.SaveCollageImageTexture(image);
		PunkPlayerPrefs.Save();

		NewRun();
		// CollageData.Init is called again in the new run before the image state, width and pixel
		// are read back.
		CollageData.Data.Init();
		Assert.True(PlayerData.Data.IsLevelComplete("drifting"));
		Assert.False(PlayerData.Data.IsLevelComplete("bubbles"));
		Assert.Equal(4, SettingsData.Data.SfxVolume);
		Assert.Equal(PlayerCollageImageData.State.Available, CollageData.Data.CollageImageState);
		Assert.Equal(3, CollageData.Data.CollageImage.width);
		Assert.Equal(Color.red, CollageData.Data.CollageImage.GetPixel(2, 1));
	}

	[Fact]
	public void B6_LevelListGivesOrderNeighboursActsAndEnds()
	{
		// Disabled levels are left out of this order. The neighbour lookups below return
		// Scenes.None past either end of the list and for a scene that is not a level.
		LevelManager levels = LevelManager.Instance;
		Assert.Equal("bubbles drifting lettingGo adulthood3 discovery2 crash2 together map2 argument dreams faded erosion movingIn3 movingOut3 fight memories inspiration wakeUp moveOn",
			string.Join(" ", levels.Levels.Where(l => l.Enabled).Select(l => l.LevelID)));
		Assert.Equal("bubbles", levels.GetFirstPlayableLevel().LevelID);
		Assert.Equal("moveOn", levels.GetLastPlayableLevel().LevelID);
		Assert.Equal(Scenes.scene_level_lettingGo, levels.GetNextLevelScene(Scenes.scene_level_drifting));
		Assert.Equal(Scenes.scene_level_drifting, levels.GetPreviousLevelScene(Scenes.scene_level_lettingGo));
		Assert.Equal(Scenes.None, levels.GetPreviousLevelScene(Scenes.scene_level_bubbles));
		Assert.Equal(Scenes.None, levels.GetNextLevelScene(Scenes.scene_level_moveOn));
		Assert.Equal(Scenes.None, levels.GetNextLevelScene(Scenes.scene_menu));
		// The first and the last playable levels are both in act 0, and a scene that is not a
		// level gives -1.
		Assert.Equal(0, levels.GetActNumberByScene(Scenes.scene_level_bubbles));
		Assert.Equal(0, levels.GetActNumberByScene(Scenes.scene_level_moveOn));
		Assert.Equal(-1, levels.GetActNumberByScene(Scenes.scene_menu));
		// lettingGo is third among the enabled levels, so its indexed name is "3. " followed by
		// its display name.
		LevelManagerLevel third = levels.GetLevelInfoByID("lettingGo");
		Assert.Equal("3. " + third.DisplayName, third.IndexedDisplayName);
	}

	[Fact]
	public void B11_MenuMusicPlaysOnceAndFadesOutAndPaperGrainFollowsItsSetting()
	{
		// Calling Init twice must leave a single music object. After a frame, Instance is still
		// the first object, and its emitter has been playing since the first Init.
		MenuSceneMusic music = MenuSceneMusic.Init();
		StudioEventEmitter emitter = Get<StudioEventEmitter>(music, "_musicEvent");
		Assert.True(emitter.IsPlaying());
		MenuSceneMusic.Init();
		Frames(1);
		Assert.Same(music, MenuSceneMusic.Instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuSceneMusic>());
		// Half a second into the fade, the volume parameter must be between 0.4 and 0.6. After 1.1
		// seconds in all, the instance must be gone and the emitter stopped.
		music.FadeOut();
		Seconds(0.5f);
		emitter.EventInstance.getParameterValue("volume", out float volume, out _);
		Assert.InRange(volume, 0.4f, 0.6f);
		Seconds(0.6f);
		Assert.True(MenuSceneMusic.Instance == null);
		Assert.False(emitter.IsPlaying());

		// Paper grain must follow its setting at once: enabled is checked right after each change,
		// with no frame advanced in between.
		NewRun();
		PaperGrainEffect grain = Make<PaperGrainEffect>();
		Frames(1);
		SettingsData.Data.PaperEffectEnabled = false;
		Assert.False(grain.enabled);
		SettingsData.Data.PaperEffectEnabled = true;
		Assert.True(grain.enabled);
	}

	[Fact]
	public void U1_ScenesMapToBuildIndexNameAndPath()
	{
		// The engine is built with DisabledBundles as its setup. Each scene must map both ways
		// between enum value, build index and name, and loading it by name must make it the active
		// scene ID.
		Engine.Build(DisabledBundles);
		foreach ((Scenes scene, int index, string name) in new[] { (Scenes.scene_start, 0, "scene_start"), (Scenes.scene_menu, 4, "scene_menu"),
			(Scenes.scene_debug_touchInput, 9, "scene_debug_touchInput"), (Scenes.scene_level_moveOn, 25, "scene_level_moveOn") })
		{
			Assert.Equal(index, SceneUtility.GetIndex(scene));
			Assert.Equal(scene, SceneUtility.GetSceneID(index));
			Assert.Equal(name, SceneUtility.GetStringName(scene));
			Assert.Equal(scene, SceneUtility.GetSceneIDFromName(name));
			Engine.LoadScene(name);
			Assert.Equal(scene, SceneUtility.GetActiveSceneID());
		}
		// A scene's asset path also resolves to its ID, and an index with no scene gives
		// Scenes.None.
		Assert.Equal(Scenes.scene_menu, SceneUtility.GetSceneID("Assets/_Game/Scenes/Menu/scene_menu.unity"));
		Assert.Equal(Scenes.None, SceneUtility.GetSceneID(99));
	}

	[Fact]
	public void U2_MathsPalettesNumbersTimersAndRanges()
	{
		Assert.Equal("MCMXCIV", 1994.ToRoman());
		// The path goes 1 unit right and then 3 units up, 4 units long in all. Half of that is 2,
		// which is 1 unit past the corner at (1, 0), giving (1, 1).
		Assert.Equal(new Vector2(1, 1), new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 3) }.GetPointAlongPath(0.5f));
		// Converting (2, 1) to a flat index with width 4 and back again must return (2, 1).
		Assert.Equal(new Int2(2, 1), MathUtils.IndexTo2D(MathUtils.IndexFrom2D(2, 1, 4), 4));

		// Seeding the random state makes the palette repeatable. The five colours must all differ,
		// and each must have a channel sum above 0.5.
		UnityEngine.Random.InitState(1);
		List<Color> palette = ColorPaletteGenerator.GenerateColors(5);
		Assert.Equal(5, palette.Distinct().Count());
		Assert.All(palette, c => Assert.True(c.r + c.g + c.b > 0.5f));

		// With Chinese Simplified selected, 14 comes back in Chinese numerals but 21 as plain
		// digits. Arabic gives Arabic-Indic digits, and English gives plain digits.
		I2.Loc.LocalizationManager.CurrentLanguage = "Chinese Simplified";
		Assert.Equal("十四", LocalizationHelpers.GetLocalizedNumber(14));
		Assert.Equal("21", LocalizationHelpers.GetLocalizedNumber(21));
		I2.Loc.LocalizationManager.CurrentLanguage = "Arabic";
		Assert.Equal("١٢", LocalizationHelpers.GetLocalizedNumber(12));
		I2.Loc.LocalizationManager.CurrentLanguage = "English";
		Assert.Equal("12", LocalizationHelpers.GetLocalizedNumber(12));

		// The 1-second timer must still be running at 0.5 seconds and be finished by 1.1 seconds.
		// RangedFloat(0, 10).Evaluate(0.5) must give 5, the midpoint.
		Timer timer = new Timer(1f, true);
		Seconds(0.5f);
		Assert.True(timer.Running);
		Seconds(0.6f);
		Assert.True(timer.Finished);
		Assert.Equal(5f, new RangedFloat(0f, 10f).Evaluate(0.5f));
	}
}

/*
 * Tests the main menu's panels through clicks, key presses and checks on saved data. Menu<T>
 * builds a MenuScene on a canvas, puts one panel of type T into the named field and destroys the
 * placeholders of the other listed panel fields, then runs two frames. Under and Children create
 * RectTransform children and assign them to private fields by reflection, matching the type each
 * field declares. Open changes the state and waits a second for the fades. Dispose restores the
 * language, screen resolution and StartOnGraphics flag, which the language and resolution tests
 * change, before the base cleanup.
 */
using System;
using System.Linq;
using I2.Loc;
using Systems.DialogueBox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class MenuTests : TestBase
{
	/// <summary>
	/// Set by Menu and used by Open and the state checks, so it is null until Menu has run.
	/// </summary>
	private MenuScene _menu;

	public override void Dispose()
	{
		LocalizationManager.CurrentLanguage = "English";
		Screen.SetResolution(1080, 1920, true);
		MenuScene.StartOnGraphics = false;
		base.Dispose();
	}

	#region Helpers
	private static T Under<T>(Component parent, string name = null) where T : Component
	{
		// If no name is given, the type's name is used.
		GameObject go = new GameObject(name ?? typeof(T).Name);
		// The RectTransform is added first. When T is RectTransform, the GetComponent below
		// returns it rather than adding a second one.
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>Sets each named field of the owner to a new child carrying T (and the extra sibling components its code looks up).</summary>
	private static void Children<T>(Component owner, string fields, params Type[] extra) where T : Component
	{
		// Names are split on single spaces, so every field in the list gets its own new child
		// named after the field.
		foreach (string f in fields.Split(' '))
		{
			T c = Under<T>(owner, f);
			foreach (Type t in extra) c.gameObject.AddComponent(t);
			Type ft = null;
			// Checks one class at a time, from the owner's type up through its base types, because
			// a private field is visible only on the class that declares it. The loop ends only
			// when a class declares the field; a name no class declares runs past the root type
			// and throws.
			for (Type t = owner.GetType(); ft == null; t = t.BaseType) ft = t.GetField(f, BF.Instance | BF.NonPublic | BF.DeclaredOnly)?.FieldType;
			// A GameObject field gets the child object itself. Any other field gets the child's
			// component of the declared type, which may be T or one of the extra components. In
			// Home, for example, each button object also carries a LayoutElement.
			Set(owner, f, ft == typeof(GameObject) ? c.gameObject : c.GetComponent(ft));
		}
	}

	/// <summary>The menu scene on a canvas, with the given panel built into its field; the other panels' blank placeholders are removed.</summary>
	private T Menu<T>(string field, Action<T> build = null, MenuScene.State previous = MenuScene.State.Home) where T : AbstractMenuPanel
	{
		T panel = null;
		_menu = Make<MenuScene>(m =>
		{
			Set(m, "_canvas", m.gameObject.AddComponent<Canvas>());
			Set(m, "_aspectEnforcer", Under<ScreenSpaceAspectEnforcer>(m));
			new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			new GameObject("TouchInputManager").AddComponent<TouchInputManager>();
			panel = Under<T>(m);
			// The Escape test relies on this: with About as the previous panel, Back returns to
			// State.About.
			Set(panel, "_previousPanel", previous);
			build?.Invoke(panel);
			// The panel goes into its field only after build has filled it.
			Set(m, field, panel);
		});
		// Every panel field except the one under test loses its placeholder object, so only the
		// built panel remains in the scene.
		foreach (string f in "_homePanel _aboutPanel _aboutCreditsPanel _settingsPanel _settingsLanguagePanel _settingsGraphicsPanel _chaptersPanel _galleryPanel".Split(' '))
			if (f != field) UnityEngine.Object.DestroyImmediate(Get<AbstractMenuPanel>(_menu, f).gameObject);
		// Two frames let the menu and panel set themselves up before the test acts.
		Frames(2);
		return panel;
	}

	/// <summary>
	/// The one-second wait after SetState covers the fades that M1 checks against 0.95 and 0.05
	/// alpha.
	/// </summary>
	private void Open(MenuScene.State state) { _menu.SetState(state); Seconds(1); }
	#endregion

	[Fact]
	public void M1_APanelOpensAndBackReturnsToItsParent()
	{
		MenuPanelAboutCredits credits = Menu<MenuPanelAboutCredits>("_aboutCreditsPanel", previous: MenuScene.State.About);

		Open(MenuScene.State.About_Credits);
		// After opening, the panel's CanvasGroup must be almost fully visible.
		Assert.True(credits.GetComponent<CanvasGroup>().alpha > 0.95f);
		Key(KeyCode.Escape);

		Assert.Equal(MenuScene.State.About, _menu.CurrentState);
		Seconds(1);
		Assert.True(credits.GetComponent<CanvasGroup>().alpha < 0.05f);
	}

	/// <summary>
	/// Builds the home panel with eight buttons, each also carrying a LayoutElement, and None as
	/// the previous state.
	/// </summary>
	private MenuPanelHome Home() => Menu<MenuPanelHome>("_homePanel", p =>
		Children<UISimpleButton>(p, "_newGameButton _continueButton _startButton _chaptersButton _galleryButton _settingsButton _aboutButton _quitButton", typeof(LayoutElement)), MenuScene.State.None);

	[Fact]
	public void M2_ContinueLoadsTheFirstUnfinishedLevel()
	{
		// With the first two chapters complete, Continue is expected to load the third chapter,
		// and the Start button is expected to be hidden.
		PlayerData.Data.SetLevelComplete("bubbles");
		PlayerData.Data.SetLevelComplete("drifting");
		MenuPanelHome home = Home();
		Assert.False(Get<UISimpleButton>(home, "_startButton").gameObject.activeSelf);

		Click(Get<UISimpleButton>(home, "_continueButton"));

		Assert.True(RunUntilScene("scene_level_lettingGo"));
	}

	[Fact]
	public void M2_NewGameAfterConfirmingClearsProgressAndLoadsTheFirstLevel()
	{
		PlayerData.Data.SetLevelComplete("bubbles");
		MenuPanelHome home = Home();

		Click(Get<UISimpleButton>(home, "_newGameButton"));
		Frames(1);
		// Progress must still be there while the dialogue is open. Only the dialogue's first
		// button, clicked next, clears it.
		Assert.True(DialogueBoxUI.IsActive);
		Assert.True(PlayerData.Data.IsLevelComplete("bubbles"));
		Click(UnityEngine.Object.FindObjectsOfType<DialogueBox>().Single().GetComponentsInChildren<Button>().First());

		Assert.False(PlayerData.Data.IsLevelComplete("bubbles"));
		Assert.True(RunUntilScene("scene_level_bubbles"));
	}

	[Fact]
	public void M2_QuitFadesOutAndQuits()
	{
		MenuPanelHome home = Home();
		bool quit = false;
		Action onQuit = () => quit = true;
		Application.quitting += onQuit;
		try
		{
			Click(Get<UISimpleButton>(home, "_quitButton"));
			Seconds(2);
		}
		finally { Application.quitting -= onQuit; }

		// Two seconds after the click covers the fade-out before quitting.
		Assert.True(quit);
	}

	private MenuPanelChapters Chapters() => Menu<MenuPanelChapters>("_chaptersPanel", p =>
	{
		// Row templates carry a button, an animator and a CanvasGroup. Act templates carry only an
		// animator.
		Children<MenuPanelChaptersRow>(p, "_rowTemplate", typeof(UISimpleButton), typeof(Animator), typeof(CanvasGroup));
		Children<MenuPanelChaptersActRow>(p, "_actTemplate", typeof(Animator));
		// Each template gets a localized _text child.
		foreach (Component row in new Component[] { Get<MenuPanelChaptersRow>(p, "_rowTemplate"), Get<MenuPanelChaptersActRow>(p, "_actTemplate") })
			Children<Text>(row, "_text", typeof(Localize));
		// The scroll rect gets its own Viewport and Content objects, since the list is built under
		// them.
		ScrollRect scroll = Under<ScrollRect>(p, "Scroll");
		(scroll.viewport, scroll.content) = (Under<RectTransform>(scroll, "Viewport"), Under<RectTransform>(scroll, "Content"));
		Set(p, "_scrollRect", scroll);
	});

	[Fact]
	public void M3_ChaptersListCompletedAndNextLevelsAndARowLoadsItsChapter()
	{
		PlayerData.Data.SetLevelComplete("bubbles");
		PlayerData.Data.SetLevelComplete("drifting");
		MenuPanelChapters chapters = Chapters();
		Open(MenuScene.State.Chapters);

		MenuPanelChaptersRow[] rows = chapters.GetComponentsInChildren<MenuPanelChaptersRow>();
		// Completed chapters plus the next unfinished one appear, in chapter order, under a single
		// act row.
		Assert.Equal(new[] { "bubbles", "drifting", "lettingGo" }, rows.Select(r => r.Level.LevelID));
		Assert.Single(chapters.GetComponentsInChildren<MenuPanelChaptersActRow>());
		Assert.Equal("Letting Go", Get<Text>(rows[2], "_text").text);
		Click(rows[2].Button);

		Assert.True(RunUntilScene("scene_level_lettingGo"));
	}

	[Fact]
	public void M3_ReturningFromACompletedChapterAfterAnUnfinishedOneShowsTheList()
	{
		PlayerData.Data.SetLevelComplete("bubbles");
		PlayerData.Data.SetLevelComplete("lettingGo");
		// The chapter scene is built with only a LevelTestInput, so completing it goes straight
		// back to the menu.
		Engine.SceneBuilders["scene_level_lettingGo"] = () => new GameObject("Level").AddComponent<LevelTestInput>();
		Engine.LoadScene("scene_level_lettingGo");
		Frames(1);
		UnityEngine.Object.FindObjectOfType<LevelTestInput>().CompleteLevel();
		Assert.True(RunUntilScene("scene_menu"));
		// This wait has no frame limit; the menu is built only after the scene load has ended.
		Engine.RunUntil(() => !SceneLoader.LoadingInProgress);

		MenuPanelChapters chapters = Chapters();
		Debug.Messages.Clear(); // only what happens once the list is up counts here
		Seconds(3);

		// Any exception logged during the three seconds after the list appears fails the test.
		AssertNoException();
		Assert.Equal(MenuScene.State.Chapters, _menu.CurrentState);
		Assert.True(chapters.GetComponent<CanvasGroup>().alpha > 0.95f);
		Assert.Equal(new[] { "bubbles", "drifting" }, chapters.GetComponentsInChildren<MenuPanelChaptersRow>().Select(r => r.Level.LevelID));
	}

	[Fact]
	public void M4_VolumesPaperEffectAndVibrationAreSavedWhenLeavingSettings()
	{
		// Gives each of the twelve settings fields its own MenuPanelSettingsButton child.
		MenuPanelSettings settings = Menu<MenuPanelSettings>("_settingsPanel", p => Children<MenuPanelSettingsButton>(p,
			"_restoreDataButton _languagesButton _graphicButton _musicButton _musicLeftButton _musicRightButton _soundButton _soundLeftButton _soundRightButton _paperButton _vibrationButton _iCloudButton"));
		Open(MenuScene.State.Settings);

		Click(Get<Button>(settings, "_musicLeftButton"));
		Click(Get<Button>(settings, "_musicLeftButton"));
		Click(Get<Button>(settings, "_soundLeftButton"));
		Click(Get<Button>(settings, "_paperButton"));
		Click(Get<Button>(settings, "_vibrationButton"));
		// Two left clicks on music are expected to show 8. The saved check below expects sound at
		// 9 after one left click, and paper effect and vibration both off after one click each.
		Assert.Equal("Music: 8", Get<Text>(settings, "_musicButtonText").text);
		// Escape leaves the settings panel, which is when the values are saved.
		Key(KeyCode.Escape);
		Frames(2);

		// After NewRun the tuple reads the settings as the next run sees them, not the live values
		// from this run.
		NewRun();
		Assert.Equal((8, 9, false, false), (SettingsData.Data.MusicVolume, SettingsData.Data.SfxVolume, SettingsData.Data.PaperEffectEnabled, SettingsData.Data.VibrationEnabled));
	}

	[Fact]
	public void M5_ChoosingALanguageTranslatesTermsAndRemembersIt()
	{
		// The template button carries a Button, and one copy of it is made for each language.
		MenuPanelSettingsLanguages languages = Menu<MenuPanelSettingsLanguages>("_settingsLanguagePanel",
			p => Children<MenuPanelSettingsLanguagesButton>(p, "_buttonTemplate", typeof(Button)), MenuScene.State.Settings);
		Open(MenuScene.State.Settings_Language);

		// The language button is found by the name it is given when built.
		Click(languages.GetComponentsInChildren<Button>().Single(b => b.name == "[BUTTON: Language_Chinese Simplified]"));

		Assert.Equal("是", LocalizationManager.GetTermTranslation("general/yes"));
		// The chosen language is also stored in the settings data, not only applied to the
		// localization.
		Assert.Equal("Chinese Simplified", SettingsData.Data.Language);
	}

	[Fact]
	public void M6_ApplyingAResolutionReloadsTheMenuAndSetsTheScreen()
	{
		// Graphics buttons also carry an Image.
		MenuPanelSettingsGraphics graphics = Menu<MenuPanelSettingsGraphics>("_settingsGraphicsPanel",
			p => Children<MenuPanelSettingsButton>(p, "_resolutionButton _resolutionLeftButton _resolutionRightButton _fullscreenButton _applyButton", typeof(Image)), MenuScene.State.Settings);
		Open(MenuScene.State.Settings_Graphics);

		// One step to the right is expected to show 1920x1080.
		Click(Get<Button>(graphics, "_resolutionRightButton"));
		Assert.Equal("1920x1080", Get<Text>(graphics, "_resolutionButtonText").text);
		Click(Get<Button>(graphics, "_applyButton"));

		Assert.True(RunUntilScene("scene_menu"));
		// Waits up to 600 frames for the reload to finish before reading the screen.
		Assert.True(Engine.RunUntil(() => !SceneLoader.LoadingInProgress, 600));
		Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
		// The menu is expected to come back showing the graphics panel.
		Assert.True(MenuScene.StartOnGraphics);
	}

	[Fact]
	public void M7_AboutOpensLinksAndCreditsAndHidesLinksInExhibitionMode()
	{
		// Builds the about panel's eleven buttons, which open links, the credits and social
		// channels.
		MenuPanelAbout about = Menu<MenuPanelAbout>("_aboutPanel", p => Children<UISimpleButton>(p, "_buttonReview _buttonCredits _buttonPrivacyPolicy _buttonUnityAnalytics _buttonWebsiteMountains _buttonWebsiteDaldenix _buttonWebsiteFlorence _socialButtonFacebook _socialButtonTwitter _socialButtonInstagram _socialButtonEmail"));
		Open(MenuScene.State.About);
		// Cleared after Open, so only the clicks below are recorded.
		Application.OpenedURLs.Clear();

		Click(Get<UISimpleButton>(about, "_socialButtonEmail"));
		Assert.Equal(new[] { "mailto:contact@studio.example" }, Application.OpenedURLs);
		Click(Get<UISimpleButton>(about, "_buttonCredits"));
		Assert.Equal(MenuScene.State.About_Credits, _menu.CurrentState);

		// Exhibition mode is switched on and the panel is reopened, so the hiding happens when the
		// panel opens.
		PlayerData.Data.ExhibitionModeActive = true;
		Open(MenuScene.State.About);
		Assert.False(Get<UISimpleButton>(about, "_buttonWebsiteFlorence").gameObject.activeSelf);
		Assert.False(Get<GameObject>(about, "_socialPanel").activeSelf);
	}

	[Fact]
	public void M8_GalleryImageOpensLargeAndSwipesToTheNext()
	{
		GalleryImages images = ScriptableObject.CreateInstance<GalleryImages>();
		// Five gallery images, each 100 by 100, all made from 1 by 1 sprites.
		images.ImageDetails = Enumerable.Range(0, 5).Select(i => new GalleryImages.Details { Image = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero), Size = new Vector2(100, 100) }).ToArray();
		MenuPanelGallery gallery = Menu<MenuPanelGallery>("_galleryPanel", p =>
		{
			Set(p, "_galleryImages", images);
			// Swipe limits of 0.5 s and 100 px apply to the 600 px leftward drag below.
			Set(p, "_swipeMaxTime", 0.5f);
			Set(p, "_swipeMinDist", 100f);
			Children<MenuPanelGalleryRow>(p, "_rowTemplate");
			Children<MenuPanelGalleryImage>(p, "_imageTemplate");
			Set(p, "_listParent", p.transform);
			Children<UINavButton>(p, "_backButton");
			Children<ScrollRect>(p, "_scrollRect");
			Get<ScrollRect>(p, "_scrollRect").content = Under<RectTransform>(p);
		});
		Open(MenuScene.State.Gallery);
		MenuPanelGalleryImage[] grid = Get<MenuPanelGalleryImage[]>(gallery, "_images");
		// The five images are expected to be laid out in two rows.
		Assert.Equal(2, gallery.GetComponentsInChildren<MenuPanelGalleryRow>().Length);

		Click(grid[1].Button);
		Seconds(1);
		Assert.Equal(1f, Get<CanvasGroup>(gallery, "_largeImageGroup").alpha);
		// Dragging left from image 1 is expected to show image 2 large.
		Drag(new Vector2(800, 500), new Vector2(200, 500));
		Assert.Same(images.ImageDetails[2].Image, Get<Image>(gallery, "_largeImage").sprite);

		Key(KeyCode.Escape);
		Seconds(1);
		// Escape closes the large view first but keeps the gallery state.
		Assert.Equal(0f, Get<CanvasGroup>(gallery, "_largeImageGroup").alpha);
		Assert.Equal(MenuScene.State.Gallery, _menu.CurrentState);
	}

	[Fact]
	public void M9_HiddenCodesOpenTheDebugSceneAndEndExhibitionMode()
	{
		MenuPanelHomeDebug debug = Make<MenuPanelHomeDebug>();
		MenuPanelHomeDebugCorners corners = Make<MenuPanelHomeDebugCorners>();
		PlayerData.Data.ExhibitionModeActive = true;

		// The shorter letter sequence alone leaves exhibition mode on. The longer sequence, with
		// extra letters before and after, turns it off.
		foreach (char c in "aacaa") corners.OnLetterClicked(c.ToString());
		Assert.True(PlayerData.Data.ExhibitionModeActive);
		foreach (char c in "xaacaab") corners.OnLetterClicked(c.ToString());
		Assert.False(PlayerData.Data.ExhibitionModeActive);

		// The debug panel gets its own letter sequence, which opens the debug scene.
		foreach (char c in "freefreecoffee") debug.OnLetterClicked(c.ToString());
		Assert.True(RunUntilScene("scene_debug"));
	}
}

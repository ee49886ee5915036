using System;
using System.IO;
using System.Linq;
using PunkAchievements;
using Rewired;
using Systems.DialogueBox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class SystemTests : TestBase
{
	private string SteamDir => Path.Combine(DataPath, "steam");
	private static Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, null);
		StandInInput.Reset();
		base.Dispose();
	}

	#region Helpers

	private static T Under<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		if (typeof(RectTransform) != typeof(T)) go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>An overlay canvas with the touch input manager and a 200 px touchable image in the screen's centre.</summary>
	private static Touchable TouchableScene(out GraphicRaycaster raycaster)
	{
		Touchable touchable = null;
		GraphicRaycaster r = null;
		Engine.Build(() =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("TouchInputManager").AddComponent<TouchInputManager>();
			Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
			r = canvas.gameObject.AddComponent<GraphicRaycaster>();
			Image image = Under<Image>(canvas.transform, "Piece");
			image.rectTransform.sizeDelta = new Vector2(200, 200);
			touchable = image.gameObject.AddComponent<Touchable>();
		});
		Frames(1);
		raycaster = r;
		return touchable;
	}

	private static LevelTestInput InLevel(string scene)
	{
		LevelTestInput level = null;
		Engine.SceneBuilders[scene] = () => level = new GameObject("Level").AddComponent<LevelTestInput>();
		Engine.LoadScene(scene);
		Frames(1);
		return level;
	}
	#endregion

	[Fact]
	public void B7_CompletingALevelRecordsAndSavesItThenOpensTheChapterList()
	{
		InLevel("scene_level_bubbles").CompleteLevel();

		Assert.True(RunUntilScene("scene_menu"));
		Assert.True(MenuScene.StartOnChapters);
		NewRun();
		Assert.True(PlayerData.Data.IsLevelComplete("bubbles"));
		Assert.False(PlayerData.Data.IsLevelComplete("drifting"));
	}

	[Fact]
	public void B8_TapsAndDragsOnATouchableReachIt()
	{
		Touchable touchable = TouchableScene(out _);
		int taps = 0, drags = 0, dragEnds = 0;
		touchable.OnTapEvent += t => taps++;
		touchable.OnDragBeginEvent += t => drags++;
		touchable.OnDragEndEvent += t => dragEnds++;

		Tap(Centre);
		Drag(Centre, Centre + new Vector2(150, 0));
		Tap(Centre + new Vector2(300, 0));

		Assert.Equal((1, 1, 1), (taps, drags, dragEnds));
		Assert.False(touchable.IsTargeted);
	}

	[Fact]
	public void B8_AMoveBelowTheDragDistanceRaisesNoDrag()
	{
		Touchable touchable = TouchableScene(out _);
		int drags = 0, taps = 0;
		touchable.OnDragBeginEvent += t => drags++;
		touchable.OnTapEvent += t => taps++;

		Drag(Centre, Centre + new Vector2(TouchInputManager.Instance.MinDragDistance * 0.8f, 0));
		Assert.Equal((0, 1), (drags, taps));
	}

	[Fact]
	public void B8_TheControllerFreeCursorPressesAndDragsATouchable()
	{
		Touchable touchable = TouchableScene(out GraphicRaycaster raycaster);
		CursorManager cursor = CursorManager.Instance;
		int taps = 0, clicks = 0, drags = 0, ends = 0;
		touchable.OnTapEvent += t => taps++;
		touchable.OnClickEvent += () => clicks++;
		touchable.OnDragEvent += t => drags++;
		touchable.OnDragEndEvent += t => ends++;
		Input.mousePosition = Centre;
		StandInInput.SetButton("Confirm", true);
		Frames(2);
		Assert.True(GameCore.UsingController);

		cursor.EnableControllerFreeCursor(default, raycaster);
		touchable.RegisterControllerCursorEvents();
		StandInInput.SetButton("Interact", true);
		Frames(2);
		StandInInput.SetAxis(ControllerUtils.ButtonStringHorizontal, 1);
		Frames(10);
		StandInInput.SetAxis(ControllerUtils.ButtonStringHorizontal, 0);
		StandInInput.SetButton("Interact", false);
		Frames(2);

		Assert.Equal((1, 1, 1), (taps, clicks, ends));
		Assert.True(drags > 0);
		Assert.True(cursor.CursorSelectionPoint.x > Centre.x + 50);
	}

	[Fact]
	public void B9_AnUnlockedAchievementIsSavedOnThePlatform()
	{
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, SteamDir);

		AchievementManager.Instance.SetAchievement(Achievement.ID.Complete);
		AchievementManager.Instance.SaveAchievementsOnPlatform();

		Assert.Equal(new[] { "Complete" }, File.ReadAllLines(Path.Combine(SteamDir, "achievements.txt")));
	}

	[Fact]
	public void B10_ConfirmingADialogueBoxRunsItsActionAndClosesIt()
	{
		bool confirmed = false;
		DialogueBox box = DialogueBoxManager.ShowDialogueBox(new DialogueBox.SetupProperties("general/ok"),
			new DialogueBoxButton.SetupProperties("general/ok", () => confirmed = true), new DialogueBoxButton.SetupProperties("general/ok") { isBackEvent = true });
		Frames(1);
		Assert.True(DialogueBoxUI.IsActive);

		Click(box.GetComponentsInChildren<Button>().First());

		Assert.True(confirmed);
		Assert.False(DialogueBoxUI.IsActive);
	}

	[Fact]
	public void B10_AFailedSaveWarnsUntilTheBoxIsDismissed()
	{
		Directory.CreateDirectory(Path.Combine(DataPath, PunkPlayerPrefs.FileName));
		bool done = false;
		DialogueBox.DetermineIfSaveSuccessful(Make<Touchable>(), () => done = true);
		Frames(2);
		Assert.True(DialogueBoxUI.IsActive);
		Assert.False(done);

		Key(KeyCode.Escape);
		Frames(1);

		Assert.True(done);
		Assert.False(DialogueBoxUI.IsActive);
	}

	[Fact]
	public void S1_CreditsScrollToTheEndThenContinueUnlocksAnAchievementAndLoadsTheEndScene()
	{
		Environment.SetEnvironmentVariable(SteamManager.DirectoryVariable, SteamDir);
		AbstractNavButton next = null;
		Make<CreditsScene>(c =>
		{
			RectTransform panel = Under<RectTransform>(new GameObject("Canvas").AddComponent<Canvas>().transform, "Panel");
			ScrollRect scroll = Under<ScrollRect>(panel, "Scroll");
			((RectTransform)scroll.transform).sizeDelta = new Vector2(1000, 800);
			scroll.content = Under<RectTransform>(scroll.transform, "Content");
			scroll.content.pivot = scroll.content.anchorMin = scroll.content.anchorMax = new Vector2(0.5f, 1);
			scroll.content.sizeDelta = new Vector2(1000, 3000);
			CreditsPrefab credits = Under<CreditsPrefab>(scroll.content, "Credits");
			credits.rectTransform.sizeDelta = new Vector2(800, 1000);
			next = new GameObject("Continue").AddComponent<UINavButton>();
			Set(c, "_mainPanel", panel);
			Set(c, "_scrollRect", scroll);
			Set(c, "_scrollViewContentRect", scroll.content);
			Set(c, "_credits", credits);
			Set(c, "_continueButton", next);
		});
		Seconds(2);
		Assert.False(next.CanBePressed);
		Click(next); // a tap before the button shows must not leave it dead

		Assert.True(Engine.RunUntil(() => next.CanBePressed, 60 * 300));
		Click(next);

		Assert.True(RunUntilScene("scene_end_landing"));
		Engine.RunUntil(() => !SceneLoader.LoadingInProgress);
		Assert.Contains("Complete", File.ReadAllLines(Path.Combine(SteamDir, "achievements.txt")));
	}

	[Fact]
	public void S2_EndSceneShowsTheButterflyAndItsGalleryButtonLeadsToTheMenuGallery()
	{
		EndScene end = Make<EndScene>();
		Seconds(2);
		Assert.Same(CollageData.Data.CollageImage, Get<RawImage>(end, "_butterflyImage").texture);

		Click(Get<UISimpleButton>(end, "_butterflyButton"));
		Seconds(2);
		Assert.True(Get<CanvasGroup>(end, "_butterflyPanel").alpha > 0.9f);

		Click(Get<UISimpleButton>(end, "_gallery"));
		Assert.True(RunUntilScene("scene_menu"));
		Assert.True(MenuScene.StartOnGallery);
	}

	[Fact]
	public void S3_DebugCommandsUnlockLevelsToggleExhibitionModeAndResetData()
	{
		DebugSceneCommandsPanel panel = Make<DebugSceneCommandsPanel>();

		Click(Get<UISimpleButton>(panel, "_unlockLevelsButton"));
		Assert.All(LevelManager.Instance.Levels, l => Assert.True(PlayerData.Data.IsLevelComplete(l.LevelID)));
		Click(Get<UISimpleButton>(panel, "_toggleExhibitionModeButton"));
		Assert.True(PlayerData.Data.ExhibitionModeActive);
		Assert.Contains("Enabled", Get<Text>(panel, "_toggleExhibitionModeText").text);

		Click(Get<UISimpleButton>(panel, "_resetDataButton"));
		Assert.False(PlayerData.Data.IsLevelComplete("bubbles"));
		Assert.False(PlayerData.Data.ExhibitionModeActive);
	}

	[Fact]
	public void S4_TheTouchDebuggerShowsTouchesAndTheSessionViewerListsThePlayedChaptersUntilCleared()
	{
		Make<TouchInputDebugger>();
		Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(120, 340), phase = TouchPhase.Began } };
		Frames(1);
		Assert.Contains("current:\r\n(120.00, 340.00)", GUILayout.Drawn);
		Input.Clear();

		foreach (string id in new[] { "bubbles", "drifting" })
		{
			Engine.SceneBuilders["scene_level_" + id] = () => new GameObject("Level").AddComponent<LevelTestInput>();
			SceneLoader.LoadScene(LevelManager.Instance.GetLevelInfoByID(id).SceneID);
			Assert.True(RunUntilScene("scene_level_" + id));
			UnityEngine.Object.FindObjectOfType<LevelTestInput>().CompleteLevel();
			Assert.True(RunUntilScene("scene_menu"));
			Assert.True(Engine.RunUntil(() => !SceneLoader.LoadingInProgress));
		}
		NewRun();
		PunkPlayerPrefs.Load();
		SceneSessionUIScene viewer = Make<SceneSessionUIScene>();
		Frames(2);
		Transform content = Get<RectTransform>(viewer, "_contentParent");
		Assert.Equal(new[] { "Complete", "", "Complete", "2/" + (LevelManager.Instance.Levels.Count - 1) },
			content.GetComponentsInChildren<SceneSessionUIRow>().Select(r => Get<Text>(r, "_status").text));
		Text header = Get<Text>(content.GetComponentInChildren<SceneSessionUIGroup>(), "_header");
		Assert.True(header != null && header.text == "Playthrough 1");

		viewer.Clear();
		Assert.Equal(1, content.childCount);
		viewer.Clear();
		Frames(1);

		Assert.Equal(0, content.GetComponentsInChildren<SceneSessionUIGroup>().Length);
	}

}


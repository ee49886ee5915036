/*
 * Builds each chapter's level scene in code and drives it as a player would, with presses, taps,
 * drags, solved puzzles and clock turns, until the level reports completion. Chapter registers a
 * scene builder, loads that scene and hands back the level object that the test's build callback
 * filled. The other set-up helpers create panels carrying content nodes, chain them into a content
 * sequence and fill named serialized fields through Set and Get. Each test then walks the sequence
 * in order, waiting on nodes and puzzles between inputs, and ends with AssertCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Levels.Erosion;
using Levels.Faded;
using Levels.Fight;
using Puzzles.AIJigsaw;
using Puzzles.Jigsaw;
using Levels.Inspiration;
using Levels.Memories;
using Levels.Minigames.AnalogClock;
using Levels.Minigames.Grid;
using Levels.Minigames.MomTalking;
using Levels.MovingIn3;
using Levels.MovingOut3;
using Levels.MoveOn;
using Levels.WakeUp;
using Puzzles.Dream;
using Renmelor.CSM;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class ChapterTests2 : TestBase
{

	#region Chapter set-up
	/// <summary>Loads the chapter's scene after boot's touch input: main camera, level camera and the level object, filled by build before they wake.</summary>
	private static T Chapter<T>(string id, Action<T> build) where T : AbstractLevel
	{
		// Captured by the builder closure and stays null until the scene builder runs, so the
		// returned level is only filled if loading reached the builder.
		T level = null;
		// Sets up input before the scene loads, so the taps and drags used later go through the
		// same input path as after boot.
		LevelManager.InitInput();
		// The key must match the name passed to LoadScene below, and a later call with the same id
		// replaces the builder.
		Engine.SceneBuilders["scene_level_" + id] = () =>
		{
			LevelCamera rig = new GameObject("LevelCamera").AddComponent<LevelCamera>();
			GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.transform.SetParent(rig.transform, false);
			// Puts the camera 10 units back from its rig, so objects built near the origin are in
			// front of it.
			camera.transform.localPosition = new Vector3(0, 0, -10);
			// Gives the rig its camera component, which the tests reach later through
			// LevelCamera.Instance.Camera for screen positions.
			Set(rig, "_camera", camera.AddComponent<LevelCameraCamera>());
			LevelUI();
			level = new GameObject("Level").AddComponent<T>();
			// Runs the test's set-up on the new level while the scene is still being built, before
			// any frame has run.
			build(level);
		};
		Engine.LoadScene("scene_level_" + id);
		// Runs two frames of the loaded scene before the test starts sending input.
		Frames(2);
		return level;
	}

	/// <summary>The level's UI: home button and faders on a canvas.</summary>
	private static void LevelUI()
	{
		GameObject canvas = new GameObject("LevelUI");
		canvas.AddComponent<RectTransform>();
		LevelUI ui = canvas.AddComponent<LevelUI>();
		// Each UI element is a named child of the canvas with a RectTransform and a CanvasGroup,
		// added by UI<T>.
		Set(ui, "_buttonHome", UI<UINavButton>(canvas, "Home"));
		Set(ui, "_faderImage", UI<Image>(canvas, "Fader"));
		Set(ui, "_crossfaderImage", UI<RawImage>(canvas, "Crossfader"));
	}

	private static T UI<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	/// <summary>A panel of the sequence: a node object carrying the panel component P (or only the node).</summary>
	private static P Panel<P>(Component parent, string name) where P : Component
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the panel at the scene root, which Room relies on.
		go.transform.SetParent(parent?.transform, false);
		// Adds a node only when none exists yet, so a panel never carries two.
		if (go.GetComponent<ContentNode>() == null) go.AddComponent<ContentNode>();
		// When P is ContentNode itself, returns the node just added instead of adding a second
		// one.
		return go.GetComponent<P>() ?? go.AddComponent<P>();
	}

	private static ContentNode Node(Component panel) => panel.GetComponent<ContentNode>();

	/// <summary>
	/// Passes once the node has left Waiting, and fails with the engine's recorded errors if that
	/// has not happened within the 1200 limit given to RunUntil.
	/// </summary>
	private static void Reach(ContentNode node) => Assert.True(Engine.RunUntil(() => node.CurrentState != ContentNode.State.Waiting, 1200), node.name + " never started\n" + Errors());

	private static T Child<T>(Component parent, string name) where T : Component
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.SetParent(parent.transform, false);
		return c;
	}

	/// <summary>A room panel at the root of the scene holding one grid (persistence 3, 4x1 cells, room for Krish's three) and one item (persistence 5) at position.</summary>
	private static P Room<P>(Vector3 itemPosition) where P : Component
	{
		P room = Panel<P>(null, "Kitchen");
		// The room, grid and item ids 7, 3 and 5 are the values L13 expects in the saved layout
		// and L14 restores from.
		Set(room, "_persistenceID", 7);
		GridMinigame grid = new GameObject("Grid").AddComponent<GridMinigame>();
		grid.transform.SetParent(room.transform, false);
		Set(grid, "_persistenceID", 3);
		// A 4 by 1 grid of unit cells; an item placed at x 0.5 is expected to save as cell x 2, as
		// L13 asserts.
		Set(grid, "_cellCount", new Int2(4, 1));
		Set(grid, "_cellSize", Vector2.one);
		GridMinigameItem item = new GameObject("Pot").AddComponent<GridMinigameItem>();
		item.transform.SetParent(room.transform, false);
		item.transform.position = itemPosition;
		Set(item, "_persistenceID", 5);
		return room;
	}

	/// <summary>A content sequence over the nodes, with the transition events the scene's serialized data holds.</summary>
	private static ContentSequence Sequence(Component parent, params Component[] panels)
	{
		ContentSequence sequence = Child<ContentSequence>(parent, "ContentSequence");
		// Appends to the sequence's existing node list, so the order of panels passed in is the
		// order in which the sequence runs them.
		List<ContentSequence.NodeProperties> list = Get<List<ContentSequence.NodeProperties>>(sequence, "_nodes");
		foreach (Component panel in panels)
		{
			ContentSequence.NodeProperties p = new ContentSequence.NodeProperties(Node(panel));
			// Both directions of every node get fresh start, update and end events, standing in
			// for what the serialized scene would hold.
			foreach (TransitionProperties t in new[] { p.ToNext, p.ToPrevious })
				foreach (string e in new[] { "_onStartEvent", "_onUpdateEvent", "_onEndEvent" }) Set(t, e, new TransitionEvent());
			list.Add(p);
		}
		return sequence;
	}

	/// <summary>Fills the owner's serialized reference with a child object carrying T, set up as the scene holds it.</summary>
	private static T Own<T>(Component owner, string field, Action<T> setup = null) where T : Component
	{
		T c = new GameObject(field).AddComponent<T>();
		c.transform.SetParent(owner.transform, false);
		// Setup runs before the reference is stored on the owner, so the child is already
		// configured when the owner receives it.
		setup?.Invoke(c);
		Set(owner, field, c);
		return c;
	}

	/// <summary>
	/// The button starts in the Visible state and can be pressed without first being shown.
	/// </summary>
	private static NavButton ShownButton(Component owner, string field) => Own<NavButton>(owner, field, b => Set(b, "_state", NavButtonState.Visible));

	/// <summary>
	/// The dream puzzle is given a 16 by 16 before-texture to work with.
	/// </summary>
	private static DreamPuzzle Dream(Component owner, string field) => Own<DreamPuzzle>(owner, field, p => Set(p, "_beforeTexture", new Texture2D(16, 16)));

	/// <summary>A scroller from the origin to a region at end, as the panel's scene lays it out.</summary>
	private static ContentScroller Scroller(Component owner, string field, Vector3 end) => Own<ContentScroller>(owner, field, s =>
	{
		Own<CameraRegionComponent>(s, "_startRegion");
		// The start region stays at the owner's origin and only the end region is moved, so the
		// scroll covers the distance from the origin to end.
		Own<CameraRegionComponent>(s, "_endRegion").transform.position = end;
	});

	/// <summary>The player drags the view across the screen to the scroller's end and lets it rest.</summary>
	private static void ScrollToEnd(ContentScroller scroller)
	{
		// Dragging before the scroller accepts input would have no effect, so the helper waits for
		// input first.
		Assert.True(Engine.RunUntil(() => scroller.IsInputEnabled, 1200), "scroller never enabled\n" + Errors());
		// Drags from 10 pixels inside the right edge to 10 pixels inside the left edge at
		// mid-height, moving the view toward the end region.
		Drag(new Vector2(Screen.width - 10, Screen.height / 2f), new Vector2(10, Screen.height / 2f));
		// Gives the scroll 120 frames to move and settle before its value is checked.
		Frames(120);
		// Accepts 0.999 and above instead of exactly 1 to allow for float rounding at rest.
		Assert.True(scroller.ScrollValue >= 0.999f, "scrolled to " + scroller.ScrollValue + "\n" + Errors());
	}

	private static NavButton Button(Component owner, string field) => Get<NavButton>(owner, field);

	/// <summary>The puzzle's own completion path: once solved, its update raises the complete event and completes its node.</summary>
	private static void Solve(AbstractPuzzle puzzle)
	{
		// Waits for the puzzle to start, because marking it solved before then would not go
		// through its completion path.
		Assert.True(Engine.RunUntil(() => puzzle.Started, 1200), puzzle.name + " never started");
		// Marks the puzzle solved directly; the following frame lets its update raise the complete
		// event and finish its node.
		Set(puzzle, "_isSolved", true);
		Frames(1);
	}

	#endregion

	[Fact]
	public void L11_FadedTitleYearTapAndMomTalkRunToTheEndButtonWhichCompletesTheLevel()
	{
		FadedLevelTitlePanel title = null;
		FadedLevelYearPanel year = null;
		FadedLevelPanelMom mom = null;
		MomTalkingMinigame game = null;
		ContentNode end = null;
		FadedLevelPanelWork work = null;
		FadedLevel level = Chapter<FadedLevel>("faded", l =>
		{
			title = Panel<FadedLevelTitlePanel>(l, "Title");
			year = Panel<FadedLevelYearPanel>(l, "Year");
			mom = Panel<FadedLevelPanelMom>(l, "Mom");
			game = Own<MomTalkingMinigame>(mom, "_game", g =>
			{
				g.gameObject.AddComponent<RectTransform>();
				g.gameObject.AddComponent<CanvasGroup>();
				Set(g, "_choiceTemplate", Child<Image>(g, "Choice").gameObject.AddComponent<MomTalkingMinigameChoice>());
				// The minigame reads its terms under this level key, and the assertion below
				// requires at least two of them.
				Set(g, "_levelLocKey", "second");
			});
			Set(mom, "_importantKey", "yes");
			// The end node is created inline so that the test can wait on it after the mom panel
			// finishes.
			Set(l, "_contentSequence", Sequence(l, title, year, mom, end = Panel<ContentNode>(l, "End")));
			ShownButton(l, "_endButton");
			// The work panel is built outside the sequence, so it exists in the scene but is never
			// one of the steps walked.
			work = Panel<FadedLevelPanelWork>(l, "Work");
		});
		Assert.Equal(0, Get<Boiler>(work, "_typingBoiler").transform.childCount); // the work panel's typing boiler has no frames to boil, yet the level runs on
		Assert.True(Get<string[]>(game, "_keys").Length >= 2, "no two mom terms under " + FadedLevelPanelMom.KEY_FORMAT + ": her choices would be dealt for ever");

		Press(Button(title, "_navButton"));
		Reach(Node(year));
		// A tap at screen centre moves the year panel on to the mom panel.
		Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
		Reach(Node(mom));
		// A local function that searches again on each call, because the choices are dealt again
		// for every interaction.
		MomTalkingMinigameChoice[] Choices() => UnityEngine.Object.FindObjectsOfType<MomTalkingMinigameChoice>();
		// Runs once per required interaction, as read from the panel, and each click finishes one
		// round.
		for (int i = 0; i < Get<int>(mom, "_requiredInteractions"); i++)
		{
			Assert.True(Engine.RunUntil(() => Choices().Length == 2 && Choices()[0].IsInteractive, 600), "no choices dealt\n" + Errors());
			// The two choice labels, sorted ordinally, must be exactly "(No)" and "(Yes)"; "(No)"
			// sorts first because N comes before Y.
			Assert.Equal(new[] { "(No)", "(Yes)" }, Choices().Select(c => Get<Text>(c, "_bottom").text).OrderBy(t => t));
			// Clicks whichever choice was found first, since the test only needs some answer for
			// each round.
			Click(Choices()[0]);
		}
		Reach(end);
		Press(Button(level, "_endButton"));

		AssertCompleted("faded");
	}

	[Fact]
	public void L12_ErosionIntroAndKrishPanelsRunToTheEndButtonWhichCompletesTheLevel()
	{
		ErosionLevelIntroPanel intro = null;
		ErosionLevelKrishPanel krish = null;
		ContentNode end = null;
		ErosionLevel level = Chapter<ErosionLevel>("erosion", l =>
		{
			intro = Panel<ErosionLevelIntroPanel>(l, "Intro");
			krish = Panel<ErosionLevelKrishPanel>(l, "Krish");
			Dream(krish, "_puzzle");
			Sequence(l, intro, krish, end = Panel<ContentNode>(l, "End"));
			ShownButton(l, "_endLevelButton");
		});

		Press(Button(intro, "_nextButton"));
		// The Krish panel's next button is pressed only after its dream puzzle has been solved.
		Solve(Get<DreamPuzzle>(krish, "_puzzle"));
		Press(Button(krish, "_nextButton"));
		Reach(end);
		Press(Button(level, "_endLevelButton"));

		AssertCompleted("erosion");
	}

	[Fact]
	public void L13_MovingIn3IntroThenRoomPanelRunToTheOutroWhoseEndButtonSavesTheLayoutAndCompletesTheLevel()
	{
		MovingIn3LevelPanelIntro intro = null;
		ContentNode outro = null;
		MovingIn3Level level = Chapter<MovingIn3Level>("movingIn3", l =>
		{
			// A grid tray at the scene root, alongside the room's grid.
			new GameObject("Tray").AddComponent<GridMinigameTray>();
			intro = Panel<MovingIn3LevelPanelIntro>(l, "Intro");
			Sequence(l, intro, Room<MovingIn3LevelPanelKitchen>(new Vector3(0.5f, 0, 0)), outro = Panel<ContentNode>(l, "Outro"));
			// The outro node is both the sequence's last step and the level's _outro, and the end
			// button is pressed after it is reached.
			Set(l, "_outro", outro);
			ShownButton(l, "_levelEndButton");
		});

		Press(Button(intro, "_nextButton"));
		Reach(outro);
		Press(Button(level, "_levelEndButton"));

		AssertCompleted("movingIn3");
		// Exactly one room's layout must have been saved when the level completed.
		PlayerMovingPanelData room = Assert.Single(PlayerData.Data.GetMovingPanelsData());
		// Checks the saved ids 7, 3 and 5 and that the pot placed at x 0.5 was stored at cell x 2.
		Assert.Equal((7, 3, 5, 2), (room.persistenceID, room.grids[0].persistenceID, room.grids[0].items[0].persistenceID, room.grids[0].items[0].position.x));
	}

	[Fact]
	public void L14_MovingOut3RestoresTheSavedLayoutThenTitleAndRoomPanelsRunToTheEndButtonWhichCompletesTheLevel()
	{
		// Saves a layout before loading that puts item 5 of grid 3 in room 7 at cell (0, 0).
		PlayerData.Data.SetMovingPanelsData(new[] { new PlayerMovingPanelData { persistenceID = 7, grids = new[] {
			new PlayerMovingPanelData.GridData { persistenceID = 3, items = new[] { new PlayerMovingPanelData.GridData.ItemProperties(5, new Int2(0, 0)) } } } } });
		MovingOut3LevelPanelTitle title = null;
		ContentNode end = null;
		MovingOut3Level level = Chapter<MovingOut3Level>("movingOut3", l =>
		{
			new GameObject("Tray").AddComponent<MovingOut3LevelBoxTray>();
			title = Panel<MovingOut3LevelPanelTitle>(l, "Title");
			Sequence(l, title, Room<MovingOut3LevelPanelKitchen>(new Vector3(0.5f, 0, 0)), end = Panel<ContentNode>(l, "End"));
			ShownButton(l, "_levelEndButton");
		});
		// The pot sits at x 0.5, which would be cell 2, so finding it in cell (0, 0) shows the
		// saved layout was restored on load.
		Assert.Equal("Pot", UnityEngine.Object.FindObjectOfType<GridMinigame>().GridItems[0, 0]?.name);

		Press(Button(title, "_nextButton"));
		// After the title's button, the level's own next button moves past the room panel.
		Press(level.NextButton);
		Reach(end);
		Press(Button(level, "_levelEndButton"));

		AssertCompleted("movingOut3");
	}

	[Fact]
	public void L15_FightScrollPhasesMidtrosAndFinalPuzzleLeadToTheEndButtonWhichCompletesTheLevel()
	{
		JigsawPuzzlePiece[] halves = null;
		FightLevelCompoundPuzzle final = null;
		FightLevel level = Chapter<FightLevel>("fight", l =>
		{
			// An event system and a 2D physics raycaster on the main camera let the drags below
			// hit the pieces' 2D colliders.
			new GameObject("EventSystem").AddComponent<EventSystem>();
			Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
			// The scroller accepts input from its start, and its end region is 2 units to the
			// right.
			Set(Scroller(l, "_scroller", new Vector3(2, 0, 0)), "_enabledOnStart", true);
			Own<FightLevelPanelPhaseOne>(l, "_phaseOne", p => Phase(p, "_puzzles", "_hisPuzzles"));
			Own<FightLevelPanelPhaseTwo>(l, "_phaseTwo", p => Phase(p, "_herPuzzleTemplates", "_hisPuzzleTemplates"));
			Set(l, "_midtroFlorence", Node(Panel<FightLevelPanelMidtro>(l, "MidtroFlorence")));
			Set(l, "_midtroKrish", Node(Panel<FightLevelPanelMidtro>(l, "MidtroKrish")));
			final = Own<FightLevelCompoundPuzzle>(l, "_jigsawPuzzle", p =>
			{
				p.gameObject.AddComponent<ContentNode>();
				p.gameObject.AddComponent<CameraRegionComponent>();
				// Two jigsaws, hers and his, placed at x -0.1 and 0.1, each with a single piece
				// 0.3 above it and a 0.05 square collider.
				JigsawPuzzle[] puzzles = { Child<JigsawPuzzle>(p, "Florence"), Child<JigsawPuzzle>(p, "Krish") };
				halves = new JigsawPuzzlePiece[2];
				for (int i = 0; i < 2; i++)
				{
					puzzles[i].transform.localPosition = new Vector3(i * 0.2f - 0.1f, 0, 0);
					halves[i] = Child<JigsawPuzzlePiece>(puzzles[i], "Half");
					halves[i].gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.05f, 0.05f);
					halves[i].transform.localPosition = new Vector3(0, 0.3f, 0);
					Set(puzzles[i], "_pieces", new[] { halves[i] });
				}
				Set(p, "_puzzles", new AbstractPuzzle[] { puzzles[0], puzzles[1] });
			});
		});

		ScrollToEnd(Get<ContentScroller>(level, "_scroller"));
		Press(Button(Get<ContentNode>(level, "_midtroFlorence").GetComponent<FightLevelPanelMidtro>(), "_nextButton"));
		Press(Button(Get<ContentNode>(level, "_midtroKrish").GetComponent<FightLevelPanelMidtro>(), "_nextButton"));
		Reach(Node(final));
		// Resets both pieces' local positions to zero and waits 30 frames so they settle before
		// being dragged.
		foreach (JigsawPuzzlePiece half in halves) Set(half, "_localPosition", Vector2.zero);
		Frames(30);
		Camera cam = LevelCamera.Instance.Camera;
		// A point 0.2 to the left of her half, so the first drag pulls the halves further apart.
		Vector3 apart = halves[0].transform.position + new Vector3(-0.2f, 0, 0);
		Drag(cam.WorldToScreenPoint(halves[0].transform.position), cam.WorldToScreenPoint(apart));
		Frames(10);
		Assert.False(final.IsSolved, "pulling the halves apart merged them");
		Drag(cam.WorldToScreenPoint(halves[0].transform.position), cam.WorldToScreenPoint(halves[1].transform.position));
		// Dragging her half onto his must solve the compound puzzle within a limit of 10.
		Assert.True(Engine.RunUntil(() => final.IsSolved, 10), "pushing her half onto his did not merge them\n" + Errors());
		Press(Button(level, "_endLevelButton"));

		AssertCompleted("fight");
		AssertNoException();
	}

	[Fact]
	public void L16_MemoriesIntroPuzzlesMidtroMathAndClockLeadToTheEndButtonWhichCompletesTheLevel()
	{
		AbstractPuzzle art = null, math = null;
		MemoriesLevelMidtro midtro = null;
		MemoriesLevelTimelineController clock = null;
		MemoriesLevel level = Chapter<MemoriesLevel>("memories", l =>
		{
			ShownButton(l, "_firstIntroButton");
			ShownButton(l, "_endLevelButton");
			// Each puzzle carries a camera region through Framed, so the camera can frame it when
			// its turn comes.
			Set(l, "_artPuzzles", new[] { art = Framed(l, "Art") });
			Set(l, "_mathPuzzles", new[] { math = Framed(l, "Math") });
			Own<MemoriesLevelRenderCamera>(l, "_butterflyRenderCamera", c => c.gameObject.AddComponent<Camera>());
			midtro = Own<MemoriesLevelMidtro>(l, "_midtro", m => m.gameObject.AddComponent<CameraRegionComponent>());
			// The math list builds one item from a template that carries a CanvasGroup.
			Own<MemoriesLevelMathList>(l, "_mathList", m => { Set(m, "_itemCount", 1); Own<MemoriesLevelMathListItem>(m, "_itemTemplate", t => t.gameObject.AddComponent<CanvasGroup>()); });
			// The clock timeline has a single frame behaviour.
			clock = Own<MemoriesLevelTimelineController>(l, "_clockTimeline", t => Set(t, "_frames", new AbstractMemoriesLevelTimelineBehaviour[] { Child<MemoriesLevelTimelineBehaviourFrame1>(t, "Frame") }));
		});

		Press(Button(level, "_firstIntroButton"));
		Press(Button(level, "_secondIntroButton"));
		Solve(art);
		Press(Button(midtro, "_nextButton"));
		Solve(math);
		Press(Button(level, "_windowButton"));
		// The clock is turned only after its timeline reports that it is showing.
		Assert.True(Engine.RunUntil(() => Get<bool>(clock, "_isShowing"), 600));
		TurnClock(Get<AnalogClockMinigame>(clock, "_clock"));
		Press(Button(clock, "_nextButton"));
		Press(Button(level, "_endLevelButton"));

		AssertCompleted("memories");
		// Completing this level also makes the collage image Available.
		Assert.Equal(PlayerCollageImageData.State.Available, CollageData.Data.CollageImageState);
	}

	[Fact]
	public void L17_InspirationPaperThenNotepadPuzzleLeadToTheButtonThatCompletesTheLevel()
	{
		InspirationLevelFlorencePanel florence = null;
		InspirationLevelDrawingPanel drawing = null;
		// An early callback turns the scroller's input on once the scene is loaded, before the scroller's first frame.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> early = (scene, mode) => Get<ContentScroller>(florence, "_scroller").SetInput(true);
		// The callback reads florence, which is assigned only inside build, so it depends on the
		// builder having run before sceneLoaded fires.
		SceneManager.sceneLoaded += early;
		// The finally removes the callback so that scene loads in other tests do not run it.
		try
		{
			Chapter<InspirationLevel>("inspiration", l =>
			{
				florence = Panel<InspirationLevelFlorencePanel>(l, "Florence");
				drawing = Panel<InspirationLevelDrawingPanel>(l, "Drawing");
				Scroller(florence, "_scroller", new Vector3(2, 0, 0));
				Dream(drawing, "_notepadPuzzle");
				Sequence(l, florence, drawing);
				// The drawing panel is both the last node and the level's end panel, and its nav
				// button completes the level.
				Set(l, "_endPanel", drawing);
			});
		}
		finally { SceneManager.sceneLoaded -= early; }
		AssertNoException();

		ScrollToEnd(Get<ContentScroller>(florence, "_scroller"));
		// The paper's puzzle is reached through the Florence panel's _paper component and is
		// solved after the scroll.
		Solve(Get<AbstractPuzzle>(Get<Component>(florence, "_paper"), "_puzzle"));
		Solve(Get<DreamPuzzle>(drawing, "_notepadPuzzle"));
		Press(Button(drawing, "_navButton"));

		AssertCompleted("inspiration");
	}

	[Fact]
	public void L18_WakeUpTitleAndStripPanelsRunToTheEndButtonWhichCompletesTheLevel()
	{
		WakeUpLevelPanelTitle title = null;
		WakeUpLevelPanelStrip strip = null;
		ContentNode end = null;
		WakeUpLevel level = Chapter<WakeUpLevel>("wakeUp", l =>
		{
			title = Panel<WakeUpLevelPanelTitle>(l, "Title");
			strip = Panel<WakeUpLevelPanelStrip>(l, "Strip");
			ShownButton(title, "_button");
			ShownButton(strip, "_button");
			Scroller(strip, "_scroller", new Vector3(2, 0, 0));
			// The end node belongs to a third title panel, so the test waits for it after the
			// strip is done.
			Set(l, "_contentSequence", Sequence(l, title, strip, end = Node(Panel<WakeUpLevelPanelTitle>(l, "End"))));
			ShownButton(l, "_endLevelButton");
		});

		Press(Button(title, "_button"));
		ScrollToEnd(Get<ContentScroller>(strip, "_scroller"));
		Press(Button(strip, "_button"));
		Reach(end);
		Press(Button(level, "_endLevelButton"));

		AssertCompleted("wakeUp");
	}

	[Fact]
	public void L19_MoveOnTitleThenWindowPanelEndButtonCompletesTheLastLevelAndOpensTheCredits()
	{
		MoveOnLevelPanelTitle title = null;
		MoveOnLevelPanelWindow window = null;
		Chapter<MoveOnLevel>("moveOn", l =>
		{
			title = Panel<MoveOnLevelPanelTitle>(l, "Title");
			window = Panel<MoveOnLevelPanelWindow>(l, "Window");
			Set(l, "_contentSequence", Sequence(l, title, window));
			Set(l, "_windowPanel", window);
		});

		Press(Button(title, "_nextButton"));
		Press(Button(window, "_endLevelButton"));

		// Completing the last level is expected to lead to the end credits scene as well.
		AssertCompleted("moveOn", "scene_end_credits");
	}

	#region Fight and Memories set-up
	/// <summary>A fight phase with one puzzle of hers and one of his, one frame of each character, and bubbles drawn by sprites.</summary>
	private static void Phase(Component phase, string hers, string his)
	{
		// Her side gets a plain jigsaw and his side an AI jigsaw, one of each, under whichever
		// field names the phase uses.
		Set(phase, hers, new[] { Child<JigsawPuzzle>(phase, "Her") });
		Set(phase, his, new[] { Child<AIJigsawPuzzle>(phase, "His") });
		Own<FightLevelBubblePool>(phase, "_bubblePool", b =>
		{
			// The four bubble fields all point to sprite children named after those fields.
			foreach (string bubble in new[] { "_hisBubbleTemplate", "_herBubbleTemplate", "_herSmallBubble", "_hisSmallBubble" }) Set(b, bubble, Child<SpriteRenderer>(b, bubble).transform);
		});
		// Each character gets a single sprite frame.
		Own<FightLevelCharacterAnimator>(phase, "_characerAnimator", a =>
		{
			Set(a, "_krishFrames", new[] { Child<SpriteRenderer>(a, "Krish") });
			Set(a, "_florenceFrames", new[] { Child<SpriteRenderer>(a, "Florence") });
		});
	}

	/// <summary>A puzzle the camera frames through its region.</summary>
	private static AbstractPuzzle Framed(Component parent, string name)
	{
		AbstractPuzzle puzzle = Child<AbstractPuzzle>(parent, name);
		// Adds a camera region for the camera to frame, as Memories does for its art and math
		// puzzles.
		puzzle.gameObject.AddComponent<CameraRegionComponent>();
		return puzzle;
	}

	/// <summary>The player turns the clock one full turn clockwise, a step a frame, as the pointer events reach it.</summary>
	private static void TurnClock(AnalogClockMinigame clock)
	{
		// The clock's centre in screen pixels, taken through the level camera.
		Vector2 centre = LevelCamera.Instance.Camera.WorldToScreenPoint(clock.transform.position);
		// The pointer starts 100 pixels to the right of the centre, at angle zero.
		PointerEventData e = new PointerEventData(EventSystem.current) { position = centre + Vector2.right * 100 };
		ExecuteEvents.Execute(clock.gameObject, e, ExecuteEvents.pointerDownHandler);
		for (int i = 1; i <= 60; i++)
		{
			// Step i is at angle -i·π/30; step 15 is -π/2, straight below the centre in screen
			// coordinates where y points up, and step 60 is -2π, back at the start after one full
			// clockwise turn.
			e.position = centre + new Vector2(Mathf.Cos(-i * Mathf.PI / 30), Mathf.Sin(-i * Mathf.PI / 30)) * 100;
			ExecuteEvents.Execute(clock.gameObject, e, ExecuteEvents.dragHandler);
			// One frame for each of the 60 steps, so the clock handles each drag separately.
			Frames(1);
		}
		// Releases at the final position, which is the same point where the press started.
		ExecuteEvents.Execute(clock.gameObject, e, ExecuteEvents.pointerUpHandler);
	}
	#endregion
}

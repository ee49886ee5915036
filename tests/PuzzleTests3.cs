/*
 * Plays the clock timeline, crash tuning and discovery2 chapter through pointer, tap and button
 * input on scenes built in code. Private fields are wired by name with Set and Get, the way a
 * prefab would hold them. Tests count completion events, read puzzle state, or poll with
 * Engine.RunUntil under a frame limit and report logged errors on failure. The chapter test runs
 * from the play button through the whole chapter until scene_menu is active and the level is
 * recorded complete.
 */
using System;
using System.Linq;
using Levels.Clock;
using Levels.Discovery2;
using Levels.Crash;
using Puzzles.Timeline;
using Puzzles.Tuning;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class PuzzleTests3 : TestBase
{

	#region Helpers

	/// <summary>
	/// Counts only completions raised after it is attached; P19 attaches it before running any
	/// frames, the crash tests right after building.
	/// </summary>
	private static Func<int> Completions(AbstractPuzzle puzzle)
	{
		int n = 0;
		puzzle.OnPuzzleCompleteEvent += p => n++;
		return () => n;
	}

	private static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		// GetComponent first means Child<Transform> returns the new object's own transform instead
		// of trying to add a second one; any other type is added.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>The social minigame as its prefab holds it: a card template with its two buttons, and the card pictures.</summary>
	private static Levels.Minigames.Social.SocialMinigame Social(Component parent)
	{
		var g = Child<Levels.Minigames.Social.SocialMinigame>(parent, "Social");
		CanvasGroup panel = Child<CanvasGroup>(g, "Cards");
		// The card panel field gets the RectTransform of the Cards object, added after its
		// CanvasGroup.
		Set(g, "_cardPanel", panel.gameObject.AddComponent<RectTransform>());
		var card = Child<Levels.Minigames.Social.SocialMinigameCard>(panel, "Card");
		card.gameObject.AddComponent<RectTransform>();
		card.gameObject.AddComponent<CanvasGroup>();
		// Each button is a child Image carrying a SocialMinigameCardButton, stored on the card
		// under the field of the same name.
		foreach (string b in new[] { "_buttonRetweet", "_buttonHeart" }) Set(card, b, Child<Image>(card, b).gameObject.AddComponent<Levels.Minigames.Social.SocialMinigameCardButton>());
		Set(g, "_template", card);
		Set(g, "_cardSprites", new[] { new Sprite(), new Sprite() });
		return g;
	}
	#endregion

	[Fact]
	public void P19_Timeline_TurningTheClockHandsTwelveTimesRoundSolvesThePuzzle()
	{
		World();
		TimelinePuzzle puzzle = null;
		Engine.Build(() =>
		{
			Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
			canvas.renderMode = RenderMode.WorldSpace;
			canvas.gameObject.AddComponent<GraphicRaycaster>();
			// The clock sits on a world-space canvas with a GraphicRaycaster, and its rect is
			// sized 4 by 4 on the next line.
			ClockLevelTimelineController clock = Child<ClockLevelTimelineController>(canvas, "Clock");
			((RectTransform)clock.transform).sizeDelta = new Vector2(4, 4);
			puzzle = new GameObject("Timeline").AddComponent<TimelinePuzzle>();
			Set(clock, "_timelinePuzzle", puzzle);
		});
		Func<int> completed = Completions(puzzle);
		Frames(2);

		// A point on the unit circle at step * 5 degrees, starting at the top (sin 0, cos 1) and
		// moving clockwise as x follows the sine; 72 steps make one full turn of 360 degrees.
		Vector2 Round(int step) => At(new Vector3(Mathf.Sin(step * 5 * Mathf.Deg2Rad), Mathf.Cos(step * 5 * Mathf.Deg2Rad), 0));
		PointerDown(Round(0));
		for (int step = 1; step <= 72; step++) PointerMove(Round(step));
		// One turn out of twelve is about 0.083 of the progress, which this range brackets.
		Assert.InRange(puzzle.Progress, 0.07f, 0.09f);
		// Runs to step 866, which is eleven more turns plus 10 degrees, so the hands go just past
		// twelve full turns before release.
		for (int step = 73; step <= 72 * 12 + 2; step++) PointerMove(Round(step));
		PointerUp();

		Assert.True(puzzle.IsSolved);
		Assert.Equal(1, completed());
	}

	/// <summary>A crash level holding one tuning puzzle, its tuner set half way round.</summary>
	private CrashPuzzle Crash(Action<VisualTuner> setup = null)
	{
		World();
		CrashPuzzle puzzle = null;
		Engine.Build(() =>
		{
			CrashLevel level = new GameObject("Level").AddComponent<CrashLevel>();
			level.gameObject.AddComponent<StripScroller>();
			level.gameObject.AddComponent<CameraRegionComponent>();
			puzzle = Child<CrashPuzzle>(level, "Puzzle");
			puzzle.gameObject.AddComponent<ContentNode>();
			puzzle.gameObject.AddComponent<CameraRegionComponent>();
			Child<MeshRenderer>(puzzle, "Quad");
			VisualTuner tuner = Child<VisualTuner>(puzzle, "Tuner");
			tuner.gameObject.AddComponent<BoxCollider>();
			tuner.tunerRenderer = tuner.gameObject.AddComponent<MeshRenderer>();
			tuner.initialValue = 0.5f;
			// The setup callback runs inside the build, before the level's fields are set, so a
			// test can add components to the tuner first.
			setup?.Invoke(tuner);
			Set(level, "_puzzles", new[] { puzzle });
			// The render texture component sits on its own camera object.
			Set(level, "_renderTexture", new GameObject("RenderCamera").AddComponent<Camera>().gameObject.AddComponent<CrashRenderTexture>());
		});
		return puzzle;
	}

	[Fact]
	public void P20_Tuning_TurningTheTunerToItsSolutionAndLettingGoSolvesThePuzzle()
	{
		CrashPuzzle puzzle = Crash();
		Func<int> completed = Completions(puzzle);
		Frames(5);
		Assert.False(puzzle.IsSolved);

		PointerDown(At(Vector3.zero));
		// Ten moves of 0.04 drag the pointer from the origin to x 0.4 while it stays held.
		for (int i = 1; i <= 10; i++) PointerMove(At(new Vector3(0.04f * i, 0, 0)));
		Frames(10);
		// The puzzle must still be unsolved while the pointer is held; only after PointerUp is
		// completion expected.
		Assert.False(puzzle.IsSolved);
		PointerUp();

		// Allows up to 120 frames for the complete event after release.
		Assert.True(Engine.RunUntil(() => completed() == 1, 120));
		Assert.True(puzzle.IsSolved);
	}

	[Fact]
	public void P20_Tuning_ASpinningTunerWithNoSecondRendererSpinsAndSolves()
	{
		CrashPuzzle puzzle = Crash(tuner => tuner.gameObject.AddComponent<SpinTunerBehaviour>());
		TuningRenderContent content = Get<TuningRenderContent>(puzzle, "_renderContent");
		// Clears the second renderer after the build, so the spinning path runs with it null.
		content.secondRenderer = null;
		Func<int> completed = Completions(puzzle);
		Frames(5);
		AssertNoException();
		// The spin flag is on after five frames, showing the null second renderer was exercised on
		// the spinning path without an exception.
		Assert.True(content.spin);

		PointerDown(At(Vector3.zero));
		for (int i = 1; i <= 10; i++) PointerMove(At(new Vector3(0.04f * i, 0, 0)));
		Frames(10);
		PointerUp();
		Assert.True(Engine.RunUntil(() => completed() == 1, 120));
		AssertNoException();
	}

	[Fact]
	public void L5_Discovery2_PhoneCallsThenTheDeadBatteryThenWalkingOnReachTheButtonsThatCompleteTheChapter()
	{
		Discovery2LevelTimelineController timeline = null;
		ContentNode[] nodes = null;
		// The chapter's scene: camera rig and input, the intro, timeline and outro nodes, the timeline's character, dead battery and phone.
		Engine.SceneBuilders["scene_level_discovery2"] = () =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("TouchInputManager").AddComponent<TouchInputManager>();
			Cam = CameraRig();
			Discovery2Level l = new GameObject("Level").AddComponent<Discovery2Level>();
			// Three nodes in order: intro, the timeline puzzle and the tap-to-continue outro, the
			// last two each given a ContentNode beside their puzzle.
			nodes = new[] { Child<ContentNode>(l, "Intro"), Child<TimelinePuzzle>(l, "Timeline").gameObject.AddComponent<ContentNode>(), Child<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(l, "Outro").gameObject.AddComponent<ContentNode>() };
			BoxCollider2D accept = Child<BoxCollider2D>(nodes[2], "Accept");
			// The accept button at (-0.5, -1, 0) is the point tapped to finish the outro.
			accept.transform.position = new Vector3(-0.5f, -1, 0);
			Set(nodes[2].GetComponent<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(), "_accept", accept.gameObject.AddComponent<Touchable>());
			ContentSequence sequence = Child<ContentSequence>(l, "ContentSequence");
			var props = nodes.Select(n => new ContentSequence.NodeProperties(n)).ToList();
			// Every ToNext and ToPrevious transition of each node gets fresh start, update and end
			// event objects.
			foreach (var n in props) foreach (var t in new[] { n.ToNext, n.ToPrevious }) foreach (string e in new[] { "_onStartEvent", "_onUpdateEvent", "_onEndEvent" }) Set(t, e, new Renmelor.CSM.TransitionEvent());
			// With auto-continue off, the sequence waits at the finished timeline node until the
			// next button is pressed.
			Set(props[1], "_autoContinue", false);
			Set(sequence, "_nodes", props);
			timeline = Child<Discovery2LevelTimelineController>(l, "TimelineController");
			Set(timeline, "_timelinePuzzle", nodes[1].GetComponent<TimelinePuzzle>());
			Set(timeline, "_characterStart", Child<Transform>(l, "CharacterStart"));
			Set(timeline, "_characterEnd", Child<Transform>(l, "CharacterEnd"));
			Set(timeline, "_cameraEnd", Child<Transform>(l, "CameraEnd"));
			Set(timeline, "_cameraDistanceEnd", 10f);
			Set(timeline, "_cameraDistanceZoom", 10f);
			// Character end and camera end share the point (1, 0, 0).
			Get<Transform>(timeline, "_characterEnd").position = Get<Transform>(timeline, "_cameraEnd").position = new Vector3(1, 0, 0);
			var character = Child<Discovery2LevelCharacterController>(l, "Character");
			Transform movement = Child<Transform>(character, "Movement");
			Set(character, "_animator", Child<Animator>(movement, "Animator"));
			Set(character, "_collider", Child<BoxCollider2D>(movement, "Collider"));
			Set(timeline, "_character", character);
			var battery = Child<Discovery2LevelDeadBattery>(l, "DeadBattery");
			battery.gameObject.AddComponent<BoxCollider2D>();
			// The battery at (0.4, 2, 0) is tapped by its position once it has been shown.
			battery.transform.position = new Vector3(0.4f, 2, 0);
			Set(timeline, "_deadBattery", battery);
			Set(timeline, "_phoneGame", Social(Child<RectTransform>(l, "Phone")));
			Set(l, "_contentSequence", sequence);
			Set(l, "_intro", nodes[0]);
			Set(l, "_puzzle", nodes[1].GetComponent<TimelinePuzzle>());
			Set(l, "_controller", timeline);
			Set(l, "_outro", nodes[2]);
		};
		// Loading runs the builder registered above for this scene name, as Program does for
		// scene_start.
		Engine.LoadScene("scene_level_discovery2");
		Frames(1);
		Discovery2Level level = UnityEngine.Object.FindObjectOfType<Discovery2Level>();

		Press(Get<UISimpleButton>(level, "_playButton"));
		Assert.True(Engine.RunUntil(() => nodes[1].CurrentState == ContentNode.State.Started, 600), "puzzle never started; errors: " + Errors());
		var phone = Get<Levels.Minigames.Social.SocialMinigame>(timeline, "_phoneGame");
		GameObject batteryShown = Get<GameObject>(Get<Discovery2LevelDeadBattery>(timeline, "_deadBattery"), "_parent");
		// Presses the heart on the current card once a second, at most 20 times, until the battery
		// object becomes active.
		for (int i = 0; i < 20 && !batteryShown.activeSelf; i++)
		{
			Press(Get<Component>(Get<Component>(phone, "_currentCard"), "_buttonHeart"));
			Seconds(1);
		}
		Assert.True(batteryShown.activeSelf, "battery never died; errors: " + Errors());
		Seconds(0.5f);
		Tap(At(Get<Component>(timeline, "_deadBattery").transform.position));

		// Holds the pointer at the right edge, half way up the screen, until the timeline node is
		// complete or 1200 frames pass.
		PointerDown(new Vector2(Screen.width - 1, Screen.height / 2f));
		Assert.True(Engine.RunUntil(() => nodes[1].CurrentState == ContentNode.State.Complete, 1200), "never walked to the end; errors: " + Errors());
		PointerUp();
		Press(Get<NavButton>(level, "_nextButton"));
		Assert.True(Engine.RunUntil(() => nodes[2].CurrentState == ContentNode.State.Started, 600), "outro never started; errors: " + Errors());
		// Taps the accept button placed at (-0.5, -1, 0) in the scene builder.
		Tap(At(new Vector3(-0.5f, -1, 0)));
		Press(Get<NavButton>(level, "_endButton"));

		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "scene_menu", 3000), "menu not loaded; errors: " + Errors());
		// Reaching scene_menu with discovery2 recorded complete matches what
		// AbstractLevel.CompleteLevel does for a level that is not the last playable one.
		Assert.True(PlayerData.Data.IsLevelComplete("discovery2"));
	}
}

/*
 * Drives two chapter levels from start to finish through simulated player input and checks that
 * each records its completion. Chapter<T> registers a scene builder that creates the event system,
 * camera rig, level UI and level object, then runs the test's setup lambda to fill private fields
 * through Set, loads the scene and runs two frames. Node, Sequence, Scroller and Jigsaw build the
 * smallest child objects those fields need. Solve, Scroll and Started then play the level with
 * drags, taps and waits that are bounded by frame counts. Because setup runs inside the builder,
 * the locals it assigns exist only after LoadScene returns.
 */
using System;
using System.Linq;
using Levels.Argument;
using Levels.Bubbles;
using Puzzles.AIJigsaw;
using Puzzles.Flip;
using Puzzles.Jigsaw;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class ChapterTests3 : TestBase
{
	#region Helpers
	/// <summary>Loads the chapter's scene: input, level camera rig with its raycaster, the level UI and the level, set up as its scene data would.</summary>
	private static T Chapter<T>(string id, Action<T> setup) where T : AbstractLevel
	{
		// Stays null until the builder below runs during LoadScene, so the caller receives the
		// level only after the load.
		T level = null;
		LevelManager.InitInput();
		// The key must be the same string that LoadScene gets two lines down, or the load will not
		// find this builder.
		Engine.SceneBuilders["scene_level_" + id] = () =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			CameraRig();
			GameObject ui = new GameObject("LevelUI");
			ui.AddComponent<RectTransform>();
			LevelUI levelUI = ui.AddComponent<LevelUI>();
			// Child<CanvasGroup> puts a CanvasGroup on each fader object. The image is added to
			// that same object, so the UI's fader fields point at it.
			Set(levelUI, "_faderImage", Child<CanvasGroup>(levelUI, "Fader").gameObject.AddComponent<Image>());
			Set(levelUI, "_crossfaderImage", Child<CanvasGroup>(levelUI, "Crossfader").gameObject.AddComponent<RawImage>());
			level = new GameObject("Level").AddComponent<T>();
			// setup runs after the level component exists but before the frames below, so the
			// fields it fills are in place when the level first updates.
			setup(level);
		};
		Engine.LoadScene("scene_level_" + id);
		// Two frames let the new objects run their first updates before the test sends any input.
		Frames(2);
		return level;
	}

	private static T Child<T>(Component parent, string name, float x = 0, float y = 0) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		// The position is local to the parent, so offsets add up. For example, a piece at (0.15,
		// 0.2) under a puzzle at (0, -0.6) ends up at (0.15, -0.4) in the world if nothing is
		// scaled.
		go.transform.localPosition = new Vector3(x, y, 0);
		// GetComponent comes first because a bare GameObject already has some components, such as
		// its Transform. Any other T is added.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A node with its camera region where it sits.</summary>
	private static ContentNode Node(Component parent, string name, float x = 0, float y = 0)
	{
		ContentNode node = Child<ContentNode>(parent, name, x, y);
		// The camera region sits on the node's own object, so it always shares the node's
		// position.
		Set(node, "_cameraRegion", node.gameObject.AddComponent<CameraRegionComponent>());
		return node;
	}

	private static ContentSequence Sequence(Component parent, params ContentNode[] nodes)
	{
		ContentSequence s = Child<ContentSequence>(parent, "ContentSequence");
		// Each node gets one NodeProperties entry, in the order the nodes are given. Both the
		// ToNext and ToPrevious transition of each entry then get new start, update and end
		// events, so none of those six fields is left empty.
		var props = nodes.Select(n => new ContentSequence.NodeProperties(n)).ToList();
		foreach (var p in props) foreach (var t in new[] { p.ToNext, p.ToPrevious }) foreach (string e in new[] { "_onStartEvent", "_onUpdateEvent", "_onEndEvent" }) Set(t, e, new Renmelor.CSM.TransitionEvent());
		Set(s, "_nodes", props);
		return s;
	}

	private static ContentScroller Scroller(Component parent, CameraRegionComponent start, CameraRegionComponent end)
	{
		ContentScroller s = Child<ContentScroller>(parent, "Scroller");
		Set(s, "_startRegion", start);
		Set(s, "_endRegion", end);
		return s;
	}

	/// <summary>A jigsaw of one piece lying off its solution, drawn by a sprite.</summary>
	private static JigsawPuzzle Jigsaw(Component parent, string name, float x = 0, float y = 0)
	{
		JigsawPuzzle puzzle = Child<JigsawPuzzle>(parent, name, x, y);
		// The piece starts 0.15 to the right of and 0.2 above the puzzle's origin. Solve later
		// drags it onto that origin. Its collider, 0.1 by 0.1 units, sits at that offset.
		BoxCollider2D piece = Child<BoxCollider2D>(puzzle, "Piece", 0.15f, 0.2f);
		piece.size = new Vector2(0.1f, 0.1f);
		piece.gameObject.AddComponent<SpriteRenderer>();
		Set(puzzle, "_pieces", new[] { piece.gameObject.AddComponent<JigsawPuzzlePiece>() });
		return puzzle;
	}

	private static Transform[] Sprites(Component parent, int n) => Enumerable.Range(0, n).Select(i => Child<SpriteRenderer>(parent, "Sprite" + i).transform).ToArray();

	/// <summary>
	/// Uses the level camera, which is the one that draws the level, so dragged points land on the
	/// objects they name.
	/// </summary>
	private static Vector2 Screen(Vector3 world) => LevelCamera.Instance.Camera.WorldToScreenPoint(world);

	/// <summary>The player drags the puzzle's piece onto its place once the puzzle shows.</summary>
	private static void Solve(JigsawPuzzle puzzle, Func<bool> shown)
	{
		// The wait is limited to 1200 frames. The failure message includes the logged errors, so a
		// puzzle that never shows can be traced.
		Assert.True(Engine.RunUntil(shown, 1200), puzzle.name + " never showed; errors: " + Errors());
		Seconds(0.5f);
		// The drag goes from the piece's screen point to the puzzle origin's screen point. The
		// IsSolved check below expects that spot to solve a one-piece puzzle built by Jigsaw.
		Drag(Screen(puzzle.Pieces[0].transform.position), Screen(puzzle.transform.position));
		// Allows 60 frames after the drop for the puzzle to report that it is solved.
		Assert.True(Engine.RunUntil(() => puzzle.IsSolved, 60), puzzle.name + " not solved; errors: " + Errors());
	}

	/// <summary>The player drags the view from one screen edge to the other, vertically or horizontally.</summary>
	private static void Scroll(bool vertical)
	{
		float w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
		// Screen y grows upward, so the vertical drag goes from bottom to top: on a 1080x1920
		// screen, from (540, 96) to (540, 1824). The horizontal drag goes from 10 px inside the
		// right edge to 10 px inside the left edge. Both use 20 steps.
		if (vertical) Drag(new Vector2(w / 2, h * 0.05f), new Vector2(w / 2, h * 0.95f), 20);
		else Drag(new Vector2(w - 10, h / 2), new Vector2(10, h / 2), 20);
		// Gives the scroller two seconds to finish moving the view before the next step.
		Seconds(2);
	}

	/// <summary>
	/// Waits up to 3600 frames for the node to leave Waiting.
	/// </summary>
	private static void Started(ContentNode node) => Assert.True(Engine.RunUntil(() => node.CurrentState != ContentNode.State.Waiting, 3600), node.name + " never started; errors: " + Errors());



	#endregion

	[Fact]
	public void L1_Bubbles_YearCardTouchScrollAndBubbleJigsawsLeadToTheKissPuzzleWhoseButtonCompletesTheChapter()
	{
		ContentNode yearCard = null;
		BubblesLevelFrameGroup frame = null;
		JigsawPuzzle[] bubbles = null;
		JigsawPuzzle kiss = null;
		BubblesLevel level = Chapter<BubblesLevel>("bubbles", l =>
		{
			yearCard = Node(l, "YearCard");
			// The frame group is added to the node object placed at (0, -0.6), so the same object
			// serves as a ContentNode and as the first frame.
			frame = Node(l, "Frame", 0, -0.6f).gameObject.AddComponent<BubblesLevelFrameGroup>();
			Set(frame, "_startVisible", true);
			bubbles = new[] { Jigsaw(frame, "Bubble0"), Jigsaw(frame, "Bubble1") };
			BubblesLevelBubbleGroup group = Child<BubblesLevelBubbleGroup>(frame, "Bubbles");
			Set(group, "_puzzles", bubbles);
			Set(group, "_hisBubbles", Sprites(group, 2));
			Set(group, "_herBubbles", Sprites(group, 2));
			Set(frame, "_bubbleGroup", group);
			kiss = Jigsaw(l, "Kiss", 0, -0.6f);
			// Moves the kiss piece to (-0.15, -0.3) in place of Jigsaw's default offset.
			kiss.Pieces[0].transform.localPosition = new Vector3(-0.15f, -0.3f, 0);
			kiss.gameObject.AddComponent<ContentNode>();
			// _nodes lists only the frame and kiss nodes. The year card is handed over on its own
			// through _yearCard.
			Set(l, "_nodes", new[] { frame.GetComponent<ContentNode>(), kiss.GetComponent<ContentNode>() });
			Set(l, "_firstFrame", frame);
			Set(l, "_yearCard", yearCard);
			Set(l, "_finalPuzzle", kiss);
			// The scroller runs from the year card's region to the frame's region; Scroll(true)
			// below drives it.
			Set(l, "_contentScroller", Scroller(l, yearCard.CameraRegionComponent, frame.GetComponent<ContentNode>().CameraRegionComponent));
			Set(l, "_contentSequence", Sequence(l, yearCard, frame.GetComponent<ContentNode>()));
			// The year card is entry 0 of the sequence. Turning off its auto-continue leaves the
			// tap below as the step that must complete it.
			Set(Get<ContentSequence>(l, "_contentSequence").Nodes[0], "_autoContinue", false);
		});

		Seconds(1);
		Tap(new Vector2(10, 10));
		// Checked straight after the tap, with no wait, so the tap itself must complete the card.
		Assert.Equal(ContentNode.State.Complete, yearCard.CurrentState);
		Seconds(1.5f);
		Scroll(true);
		// Each bubble puzzle is solved only after its Started flag is set, in the order the group
		// holds them.
		Solve(bubbles[0], () => bubbles[0].Started);
		Solve(bubbles[1], () => bubbles[1].Started);
		Started(kiss.ContentNode);
		// The kiss node has already started, so the shown check passes at once.
		Solve(kiss, () => true);
		Press(Get<NavButton>(level, "_nextLevelButton"));

		// The chapter counts as done only after the next-level button is pressed.
		AssertCompleted("bubbles");
	}

	[Fact]
	public void L9_Argument_JigsawRacesAgainstHimThenTheTramFlipLeadToTheOutroWhoseButtonCompletesTheChapter()
	{
		ArgumentLevelPanelPhaseOne one = null;
		FlipPuzzle flip = null;
		ContentNode outro = null;
		ArgumentLevel level = Chapter<ArgumentLevel>("argument", l =>
		{
			CameraRegionComponent intro = Child<CameraRegionComponent>(l, "Intro");
			Set(l, "_introCameraRegion", intro);
			one = Child<ArgumentLevelPanelPhaseOne>(l, "PhaseOne", 1.5f);
			// Phase one sits 1.5 units to the right. The intro scroller leads from the intro
			// region to a region under phase one, and the first Scroll(false) drives it.
			Set(l, "_introScroller", Scroller(l, intro, Child<CameraRegionComponent>(one, "Region")));
			Set(Get<ContentScroller>(l, "_introScroller"), "_enabledOnStart", true);
			ArgumentLevelPanelPhaseTwo two = Child<ArgumentLevelPanelPhaseTwo>(l, "PhaseTwo", 1.5f);
			// A 1000-second timeout puts the panel's own timeout far beyond the 180-frame wait
			// used after the race.
			Set(two, "_timeout", 1000f);
			// Both phases get the same parts: a bubble pool with four template transforms, and a
			// character animator with a single sprite frame per character.
			foreach (Component phase in new Component[] { one, two })
			{
				ArgumentLevelBubblePool pool = Child<ArgumentLevelBubblePool>(phase, "Bubbles");
				foreach (string b in new[] { "_hisBubbleTemplate", "_herBubbleTemplate", "_herSmallBubble", "_hisSmallBubble" }) Set(pool, b, Child<SpriteRenderer>(pool, b).transform);
				Set(phase, "_bubblePool", pool);
				ArgumentLevelCharacterAnimator animator = Child<ArgumentLevelCharacterAnimator>(phase, "Characters");
				Set(animator, "_krishFrames", new[] { Child<SpriteRenderer>(animator, "Krish") });
				Set(animator, "_florenceFrames", new[] { Child<SpriteRenderer>(animator, "Florence") });
				Set(phase, "_characerAnimator", animator);
			}
			Set(one, "_puzzles", new[] { Jigsaw(one, "Hers") });
			// The AI puzzle sits 0.3 units to the right of the player's puzzle inside phase one.
			Set(one, "_hisPuzzles", new[] { Child<AIJigsawPuzzle>(one, "His", 0.3f) });
			Set(two, "_herPuzzleTemplates", new[] { Jigsaw(two, "Hers") });
			Set(two, "_hisPuzzleTemplates", new[] { Child<AIJigsawPuzzle>(two, "His", 0.3f) });
			Set(l, "_phaseOne", one);
			Set(l, "_phaseTwo", two);
			// The tram region sits at x = 3 and the flip puzzle at x = 4.5. The tram scroller
			// leads from one to the other through a region added on the flip's own object.
			CameraRegionComponent tram = Child<CameraRegionComponent>(l, "Tram", 3);
			Set(l, "_tram", tram);
			flip = Child<FlipPuzzle>(l, "Flip", 4.5f);
			flip.gameObject.AddComponent<ContentNode>();
			BoxCollider2D flap = Child<BoxCollider2D>(flip, "Flap");
			flap.size = new Vector2(0.4f, 0.8f);
			Set(flip, "_manualSide", flap.gameObject.AddComponent<FlipPuzzleFlap>());
			Set(l, "_flipPuzzle", flip);
			ArgumentLevelFlipPuzzle argumentFlip = Child<ArgumentLevelFlipPuzzle>(flip, "Hug");
			Set(argumentFlip, "_puzzle", flip);
			Set(l, "_argumentFlipPuzzle", argumentFlip);
			Set(l, "_tramScroller", Scroller(l, tram, flip.gameObject.AddComponent<CameraRegionComponent>()));
			// The assignment inside the call also fills the outro local for the later Started
			// check.
			Set(l, "_outro", outro = Node(l, "Outro", 6));
			NavButton end = Child<NavButton>(l, "EndButton");
			// The end button starts Visible, so it can be pressed as soon as the outro starts.
			Set(end, "_state", NavButtonState.Visible);
			Set(l, "_endLevelButton", end);
		});

		Scroll(false);
		// Phase one holds a single player puzzle. It counts as shown once its object is active in
		// the hierarchy.
		JigsawPuzzle hers = Get<JigsawPuzzle[]>(one, "_puzzles")[0];
		Solve(hers, () => hers.gameObject.activeInHierarchy);
		ArgumentLevelPanelPhaseTwo two = Get<ArgumentLevelPanelPhaseTwo>(level, "_phaseTwo");
		// A non-null _activeHerPuzzle is taken as the sign that phase two has begun. The wait is
		// limited to 1200 frames.
		Assert.True(Engine.RunUntil(() => Get<JigsawPuzzle>(two, "_activeHerPuzzle") != null, 1200), "phase two never started; errors: " + Errors());
		Solve(Get<JigsawPuzzle>(two, "_activeHerPuzzle"), () => true);
		// The race is won (his bubble lands first) and the tram shows then, not on the panel's long timeout.
		Assert.True(Engine.RunUntil(() => flip.ContentNode.CurrentState != ContentNode.State.Waiting, 180), "phase two did not end on the win; errors: " + Errors());
		Seconds(2);
		Scroll(false);
		Seconds(2.5f);
		// Drags from the flip's centre to the right by 60% of the screen width.
		Drag(Screen(flip.transform.position), Screen(flip.transform.position) + new Vector2(UnityEngine.Screen.width * 0.6f, 0));
		Seconds(0.5f);
		// A tap near the bottom-left corner follows the flip, before the outro is expected to
		// start.
		Tap(new Vector2(10, 10));
		Started(outro);
		Press(Get<NavButton>(level, "_endLevelButton"));

		AssertCompleted("argument");
	}
}

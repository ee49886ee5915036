/*
 * Plays whole chapters end to end. Each test builds a chapter's scene in code with Chapter<T>. It
 * wires the level's private fields with Set to objects made by Child, Node, Sequence and the other
 * helpers. It then drives the chapter with button presses, drags, taps and private handlers called
 * through Raise, until AssertCompleted confirms the chapter. Started and Play wait on each panel's
 * ContentNode state, so panels must be driven in the order their sequence lists them. Every wait
 * is bounded, and failure messages carry the text from Errors().
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using BF = System.Reflection.BindingFlags;

public class ChapterTests1 : TestBase
{
	#region Helpers
	/// <summary>Loads the chapter's scene holding the level camera rig, the input objects and the level, set up as its scene data would.</summary>
	private static T Chapter<T>(string scene, Action<T> setup = null) where T : AbstractLevel
	{
		T level = null;
		// The builder is registered under the chapter's scene name so that Engine.LoadScene builds
		// it. The event system, touch input manager and camera rig are created before the level,
		// and setup runs right after the level component is added.
		Engine.SceneBuilders["scene_level_" + scene] = () =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("TouchInputManager").AddComponent<TouchInputManager>();
			CameraRig();
			level = new GameObject("Level").AddComponent<T>();
			setup?.Invoke(level);
		};
		Engine.LoadScene("scene_level_" + scene);
		// level is assigned only inside the builder, so it stays null until LoadScene has run it.
		// One frame is then advanced before the level is returned.
		Frames(1);
		return level;
	}

	/// <summary>Child object of the level carrying T, as the scene's hierarchy holds it.</summary>
	private static T Child<T>(Component parent, string name = null) where T : Component
	{
		// Without a name, the object is named after T. It is parented with worldPositionStays
		// false, so its local position is zero under the parent. A component the object already
		// carries, such as its Transform, is returned instead of adding another.
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A panel: a content node carrying T (and its camera region), under the level as the scene holds it.</summary>
	private static T Node<T>(Component parent, string name = null) where T : Component
	{
		T c = Child<T>(parent, name);
		// Node<ContentNode> already got its ContentNode from Child, so no second one is added.
		if (c.GetComponent<ContentNode>() == null) c.gameObject.AddComponent<ContentNode>();
		return c;
	}

	/// <summary>The level's content sequence over its panels, in order, with the scene's default transitions.</summary>
	private static ContentSequence Sequence(Component parent, params Component[] panels)
	{
		ContentSequence s = Child<ContentSequence>(parent, "ContentSequence");
		// Each panel must carry a ContentNode, and the panels' order becomes the node order.
		var nodes = panels.Select(p => new ContentSequence.NodeProperties(p.GetComponent<ContentNode>())).ToList();
		// For every node, both transitions (to next and to previous) get fresh TransitionEvent
		// objects in their start, update and end event fields.
		foreach (var n in nodes) foreach (var t in new[] { n.ToNext, n.ToPrevious }) foreach (string e in new[] { "_onStartEvent", "_onUpdateEvent", "_onEndEvent" }) Set(t, e, new Renmelor.CSM.TransitionEvent());
		Set(s, "_nodes", nodes);
		return s;
	}

	/// <summary>The social minigame as its prefab holds it: a card template with its two buttons, and the card pictures.</summary>
	private static Levels.Minigames.Social.SocialMinigame Social(Component parent)
	{
		var g = Child<Levels.Minigames.Social.SocialMinigame>(parent);
		CanvasGroup panel = Child<CanvasGroup>(g);
		// The card panel object gets a RectTransform beside its CanvasGroup. The card template
		// gets its own CanvasGroup and two Image children carrying the card buttons, stored in the
		// fields they are named after.
		Set(g, "_cardPanel", panel.gameObject.AddComponent<RectTransform>());
		var card = Child<Levels.Minigames.Social.SocialMinigameCard>(panel);
		card.gameObject.AddComponent<CanvasGroup>();
		foreach (string b in new[] { "_buttonRetweet", "_buttonHeart" }) Set(card, b, Child<UnityEngine.UI.Image>(card, b).gameObject.AddComponent<Levels.Minigames.Social.SocialMinigameCardButton>());
		Set(g, "_template", card);
		Set(g, "_cardSprites", new[] { new Sprite(), new Sprite() });
		return g;
	}

	/// <summary>The alarm panel's three snooze frames, under its frames parent.</summary>
	private static void AlarmFrames(Component panel)
	{
		// Three empty children are made under one Frames object, which becomes the panel's
		// _framesParent.
		GameObject frames = new GameObject("Frames");
		frames.transform.SetParent(panel.transform, false);
		for (int i = 0; i < 3; i++) new GameObject("Frame" + i).transform.SetParent(frames.transform, false);
		Set(panel, "_framesParent", frames);
	}

	/// <summary>The player shakes the pan and sets it down, in turns, until the panel's node completes.</summary>
	private static void Shake(Component pad, Component panel)
	{
		// Each round presses and begins a drag at the screen centre, holds for one second, ends
		// the drag, releases, and waits one second. At most 20 rounds run, about 40 simulated
		// seconds, before the assert.
		ContentNode node = Started(panel);
		for (int i = 0; i < 20 && node.CurrentState != ContentNode.State.Complete; i++)
		{
			PointerEventData e = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
			ExecuteEvents.Execute(pad.gameObject, e, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(pad.gameObject, e, ExecuteEvents.beginDragHandler);
			Seconds(1f);
			ExecuteEvents.Execute(pad.gameObject, e, ExecuteEvents.endDragHandler);
			ExecuteEvents.Execute(pad.gameObject, e, ExecuteEvents.pointerUpHandler);
			Seconds(1f);
		}
		Assert.True(node.CurrentState == ContentNode.State.Complete, "shaking never completed; errors: " + Errors());
	}

	/// <summary>The player drags the content up the screen, scrolling it on towards the scroller's end.</summary>
	private static void Scroll()
	{
		// Drags at mid-width from 10% to 95% of the screen height. That is upward, since screen y
		// grows upward. Two seconds then pass before returning.
		Drag(new Vector2(Screen.width / 2f, Screen.height * 0.1f), new Vector2(Screen.width / 2f, Screen.height * 0.95f), 20);
		Seconds(2);
	}

	/// <summary>A camera region this far down the strip, as the scene places it.</summary>
	private static CameraRegionComponent Region(Component parent, float y, string name = "Region")
	{
		// Only the world y is set, and x and z stay at 0. The chapters place regions at falling y,
		// such as 0, -0.5, -1 and -1.5 in Crash2.
		CameraRegionComponent r = Child<CameraRegionComponent>(parent, name);
		r.transform.position = new Vector3(0, y, 0);
		return r;
	}

	/// <summary>Runs a private handler that the player's action raises (a tap, a shake), as the input code would call it.</summary>
	private static void Raise(object target, string handler, params object[] args)
	{
		// The walk up BaseType with DeclaredOnly is needed because GetMethod never returns private
		// methods declared on a base class. The most derived type declaring the name wins, and
		// overloads of that name make GetMethod throw AmbiguousMatchException. One frame passes
		// after a successful call.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			var m = t.GetMethod(handler, BF.Instance | BF.Public | BF.NonPublic | BF.DeclaredOnly);
			if (m != null) { m.Invoke(target, args); Frames(1); return; }
		}
		// Reached only when no type in the chain declares the handler.
		throw new MissingMethodException(target.GetType().Name, handler);
	}

	/// <summary>Waits for the sequence to reach the panel.</summary>
	private static ContentNode Started(Component panel)
	{
		ContentNode node = panel.GetComponent<ContentNode>();
		// Waits up to 1200 steps for the panel's node to reach Started.
		Assert.True(Engine.RunUntil(() => node.CurrentState == ContentNode.State.Started, 1200), panel.name + " never started; errors: " + Errors());
		return node;
	}

	/// <summary>Plays a panel as its player would: the action's handler runs each half second until the panel's node completes.</summary>
	private static void Play(Component panel, string handler, params object[] args)
	{
		ContentNode node = Started(panel);
		// Makes at most 80 calls, half a second apart (about 40 simulated seconds), and stops as
		// soon as the node completes.
		for (int i = 0; i < 80 && node.CurrentState != ContentNode.State.Complete; i++) { Raise(panel, handler, args); Seconds(0.5f); }
		Assert.True(node.CurrentState == ContentNode.State.Complete, panel.name + " never completed; errors: " + Errors());
	}

	#endregion

	[Fact]
	public void L3_LettingGo_WalkingOnToTheEndCompletesTheChapter()
	{
		Levels.LettingGo.LettingGoLevel level = Chapter<Levels.LettingGo.LettingGoLevel>("lettingGo", l =>
		{
			// Each of the two character fields gets its own GameObject carrying a SpriteRenderer
			// and an Animator.
			foreach (string who in new[] { "_flo", "_krish" })
			{
				GameObject go = Child<SpriteRenderer>(l, who).gameObject;
				go.AddComponent<Animator>();
				Set(l, who, go);
			}
			// Walk is a bare ContentNode that serves as the puzzle node and comes first in the
			// sequence, before the outro panel.
			ContentNode walk = Node<ContentNode>(l, "Walk");
			Set(l, "_puzzleNode", walk);
			Set(l, "_outroPanel", Node<LettingGoOutroPanel>(l, "Outro"));
			Sequence(l, walk, Get<LettingGoOutroPanel>(l, "_outroPanel"));
		});

		// _startButton and _endButton are never set in setup, so they must come from the level
		// itself. Pressing both in turn must complete the chapter.
		Press(Get<NavButton>(level, "_startButton"));
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("lettingGo");
	}

	[Fact]
	public void L8_Map2_ShakingEveryPhotoIntoViewCompletesTheChapter()
	{
		Levels.Map2.Map2Level level = Chapter<Levels.Map2.Map2Level>("map2", l =>
		{
			Puzzles.TapToContinuePuzzle.TapToContinuePuzzle intro = Node<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(l, "Intro");
			ContentNode map = Node<ContentNode>(l, "Map");
			// Two photo puzzles under the map node and one date transform fill the level's arrays.
			Set(l, "_puzzles", new[] { Child<Puzzles.Photo.PhotoPuzzle>(map, "Photo1"), Child<Puzzles.Photo.PhotoPuzzle>(map, "Photo2") });
			Set(l, "_fakeDates", new[] { Child<RectTransform>(map, "Date") });
			Set(l, "_contentSequence", Sequence(l, intro, map));
			// Clearing _autoContinue on the first node makes the intro wait. The test then raises
			// OnAccept with touch 0 on the sequence's current node, which is the intro.
			Set(Get<ContentSequence>(l, "_contentSequence").Nodes[0], "_autoContinue", false);
		});
		Frames(2);
		Raise(Get<ContentSequence>(level, "_contentSequence").CurrentNode.GetComponent<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(), "OnAccept", new TouchInfo(0));
		Press(Get<NavButton>(level, "_startButton"));

		foreach (Puzzles.Photo.PhotoPuzzle photo in Get<Puzzles.Photo.PhotoPuzzle[]>(level, "_puzzles"))
		{
			// For each photo, the test presses its dot and sends 20 shake events to its touch
			// input. The photo must be solved within 600 steps. After five more frames, a tap at
			// (10, 10), near the lower-left screen corner, follows.
			Press(photo.Dot);
			for (int i = 0; i < 20; i++) Get<Puzzles.Photo.PhotoPuzzleTouchInput>(photo, "_touchInput").OnShakeEvent();
			Assert.True(Engine.RunUntil(() => photo.IsSolved, 600), "photo not solved; errors: " + Errors());
			Frames(5);
			Tap(new Vector2(10, 10));
		}
		Press(Get<NavButton>(level, "_endLevelButton"));

		AssertCompleted("map2");
	}

	[Fact]
	public void L4_Adulthood3_EveryPanelOfTheDayLeadsToTheButtonThatCompletesTheChapter()
	{
		Levels.Adulthood3.Adulthood3LevelPanelSleepingMorning morning = null;
		Component[] panels = null;
		Levels.Adulthood3.Adulthood3Level level = Chapter<Levels.Adulthood3.Adulthood3Level>("adulthood3", l =>
		{
			// Nine panels in sequence order, used by index below: 1 is the morning panel with
			// alarm frames, 3 the train with the social minigame, 6 the mom panel, 7 the bed with
			// two shadow images, and 8 the night panel.
			panels = new Component[]
			{
				Node<Levels.Adulthood3.Adulthood3LevelTitlePanel>(l), morning = Node<Levels.Adulthood3.Adulthood3LevelPanelSleepingMorning>(l),
				Node<Levels.Adulthood3.Adulthood3LevelPanelBathroom>(l), Node<Levels.Adulthood3.Adulthood3LevelPanelTrain>(l),
				Node<Levels.Adulthood3.Adulthood3LevelPanelWork>(l), Node<Levels.Adulthood3.Adulthood3LevelPanelPhone>(l),
				Node<Levels.Adulthood3.Adulthood3LevelPanelMom>(l), Node<Levels.Adulthood3.Adulthood3LevelPanelBed>(l),
				Node<Levels.Adulthood3.Adulthood3LevelPanelSleepingNight>(l),
			};
			AlarmFrames(morning);
			Set(panels[3], "_game", Social(panels[3]));
			// The mom minigame sits on a child with a CanvasGroup and a RectTransform. Its choice
			// template is an Image child, and its loc key is "first".
			CanvasGroup momUi = Child<CanvasGroup>(panels[6], "Mom");
			momUi.gameObject.AddComponent<RectTransform>();
			var mom = momUi.gameObject.AddComponent<Levels.Minigames.MomTalking.MomTalkingMinigame>();
			Set(mom, "_choiceTemplate", Child<UnityEngine.UI.Image>(mom).gameObject.AddComponent<Levels.Minigames.MomTalking.MomTalkingMinigameChoice>());
			Set(mom, "_levelLocKey", "first");
			Set(panels[6], "_game", mom);
			Set(panels[7], "_shadows", new[] { Child<UnityEngine.UI.Image>(panels[7]), Child<UnityEngine.UI.Image>(panels[7]) });
			// One button is both the level's end button and the night panel's nav button, so the
			// night panel gets no handler of its own below.
			NavButton end = Child<NavButton>(l, "EndButton");
			Set(l, "_endButton", end);
			Set(panels[8], "_navButton", end);
			// Cast checks each element while ToArray runs. A panel not derived from
			// AbstractAdulthood3LevelPanel would throw InvalidCastException here.
			Set(l, "_panels", panels.Cast<Levels.Adulthood3.AbstractAdulthood3LevelPanel>().ToArray());
			Set(l, "_contentSequence", Sequence(l, panels));
		});

		// Panels 1 to 7 are played in sequence order, each through its own handler. The night
		// panel is left to the final end-button press.
		Press(Get<NavButton>(panels[0], "_navButton"));
		Play(panels[1], "OnInteraction");
		Play(panels[2], "OnToothbrushInteraction");
		Play(panels[3], "OnInteraction");
		Play(panels[4], "OnSelectionSolved");
		Play(panels[5], "OnPhoneAnswered");
		Play(panels[6], "OnInteraction");
		Play(panels[7], "OnComplete");
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("adulthood3");
	}

	[Fact]
	public void L7_Together_EveryPanelOfTheSharedDayLeadsToTheButtonThatCompletesTheChapter()
	{
		Component[] panels = null;
		Levels.Together.TogetherLevel level = Chapter<Levels.Together.TogetherLevel>("together", l =>
		{
			panels = new Component[]
			{
				Node<Levels.Together.TogetherLevelTitlePanel>(l), Node<Levels.Together.TogetherLevelPanelSleepingMorning>(l),
				Node<Levels.Together.TogetherLevelPanelBreakfast>(l), Node<Levels.Together.TogetherLevelPanelTrainMorning>(l),
				Node<Levels.Together.TogetherLevelPanelWork>(l), Node<Levels.Together.TogetherLevelPanelCooking>(l),
				Node<Levels.Together.TogetherLevelPanelDrawing>(l), Node<Levels.Together.TogetherLevelPanelMovie>(l),
				Node<Levels.Together.TogetherLevelPanelSexytime>(l), Node<Levels.Together.TogetherLevelPanelSleepingNight>(l),
			};
			// The title panel also gets a TapToContinuePuzzle, and the first node's _autoContinue
			// is cleared, so the title waits for OnAccept.
			panels[0].gameObject.AddComponent<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>();
			AlarmFrames(panels[1]);
			RectTransform pan = Child<RectTransform>(panels[5], "Cooking");
			Set(panels[5], "_game", pan.gameObject.AddComponent<Levels.Minigames.Cooking.CookingMinigame>());
			// The start button is shared by the level and the title panel. The end button is
			// shared by the level and the last panel.
			NavButton start = Child<NavButton>(l, "StartButton"), end = Child<NavButton>(l, "EndButton");
			Set(l, "_startButton", start);
			Set(panels[0], "_navButton", start);
			Set(l, "_endButton", end);
			Set(panels[9], "_navButton", end);
			Set(l, "_contentSequence", Sequence(l, panels));
			Set(Get<ContentSequence>(l, "_contentSequence").Nodes[0], "_autoContinue", false);
		});

		Raise(panels[0].GetComponent<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(), "OnAccept", new TouchInfo(0));
		Press(Get<NavButton>(level, "_startButton"));
		Play(panels[1], "OnInteraction");
		Play(panels[2], "OnComplete");
		Play(panels[3], "OnGameInteraction");
		Play(panels[4], "OnSelectionSolved");
		// The cooking panel is passed by shaking its minigame with pointer drags, not through a
		// handler.
		Shake(Get<Levels.Minigames.Cooking.CookingMinigame>(panels[5], "_game"), panels[5]);
		Started(panels[6]);
		// new object[] { null } passes a single null argument. A bare null would bind to Raise's
		// params array itself, and Invoke would then get no arguments for the handler's parameter.
		Raise(panels[6], "OnPuzzleComplete", new object[] { null });
		Press(Get<NavButton>(panels[6], "_navButton"));
		Play(panels[7], "OnGameInteraction");
		// The handler of panel 8 takes a Vector2, here (0, 40).
		Play(panels[8], "OnInteraction", new Vector2(0, 40));
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("together");
	}

	[Fact]
	public void L6_Crash2_ScrollingToEachDialAndTurningItHomeCompletesTheChapter()
	{
		Levels.Crash2.Crash2Level level = Chapter<Levels.Crash2.Crash2Level>("crash2", l =>
		{
			// The start and end regions sit at y 0 and -1.5, with the two dials between them at
			// -0.5 and -1. Each dial's object is itself a camera region that also carries the
			// puzzle and its ContentNode.
			Set(l, "_cameraRegionStart", Region(l, 0));
			Set(l, "_cameraRegionEnd", Region(l, -1.5f));
			Puzzles.Dial.DialPuzzle[] dials = new[] { -0.5f, -1f }.Select(y =>
			{
				Puzzles.Dial.DialPuzzle dial = Region(l, y, "Dial").gameObject.AddComponent<Puzzles.Dial.DialPuzzle>();
				dial.gameObject.AddComponent<ContentNode>();
				Set(dial, "_dialPuzzleRenderer", Child<Puzzles.Dial.Frame2DialRenderer>(dial));
				var input = Child<Puzzles.Dial.DialPuzzleInput>(dial);
				// Each dial input gets one row and a single domain of 1.
				Set(input, "_dials", new[] { Child<Puzzles.Dial.DialPuzzleInputRow>(input) });
				Set(input, "_domains", new[] { 1f });
				Set(dial, "_dialPuzzleInput", input);
				return dial;
			}).ToArray();
			Set(l, "_puzzles", dials);
			ContentScroller scroller = Child<ContentScroller>(l);
			Set(scroller, "_startRegion", Get<CameraRegionComponent>(l, "_cameraRegionStart"));
			// Here the scroller runs from the start region to the first dial's region and is
			// enabled on start.
			Set(scroller, "_endRegion", dials[0].GetComponent<CameraRegionComponent>());
			Set(scroller, "_enabledOnStart", true);
			Set(l, "_contentScroller", scroller);
		});

		// For each dial the test waits 2 seconds and scrolls. It then checks that the level shows
		// a puzzle with index 0 or 1, and calls HandleInput with (0, 0, true). The dial must be
		// solved within 60 steps.
		foreach (Puzzles.Dial.DialPuzzle dial in Get<Puzzles.Dial.DialPuzzle[]>(level, "_puzzles"))
		{
			Seconds(2);
			Scroll();
			Assert.True(level.CurrentPuzzleIndex < 2 && Get<bool>(level, "_currentPuzzleShowing"), "dial not scrolled to; errors: " + Errors());
			Raise(Get<Puzzles.Dial.DialPuzzleInput>(dial, "_dialPuzzleInput"), "HandleInput", 0f, 0, true);
			Assert.True(Engine.RunUntil(() => dial.IsSolved, 60), "dial not solved; errors: " + Errors());
		}
		// After the last dial, one more scroll comes before the end button is pressed.
		Seconds(2);
		Scroll();
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("crash2");
	}

	[Fact]
	public void L10_Dreams_PaintingEachDreamAndRidingTheTramReachTheOutroThatCompletesTheChapter()
	{
		Component[] panels = null;
		Levels.Dreams.DreamsLevel level = Chapter<Levels.Dreams.DreamsLevel>("dreams", l =>
		{
			// Seven panels: 0 is the title, 1 and 2 the first two dream puzzles, 3 the tram, 4 the
			// strip, 5 the scroll puzzle and 6 the outro.
			panels = new Component[]
			{
				Node<Game.Levels.Dreams.DreamsLevelTitlePanel>(l), Node<Game.Levels.Dreams.DreamsLevelPuzzlePanel>(l, "KrishFirst"),
				Node<Game.Levels.Dreams.DreamsLevelPuzzlePanel>(l, "KrishFinal"), Node<Game.Levels.Dreams.DreamsLevelTramPanel>(l),
				Node<Game.Levels.Dreams.DreamsLevelScrollPanel>(l, "Strip"), Node<Game.Levels.Dreams.DreamsLevelScrollPuzzlePanel>(l, "Florence"),
				Node<Game.Levels.Dreams.DreamsLevelScrollPanel>(l, "Outro"),
			};
			// Panels 1, 2 and 5 each get a DreamPuzzle child. The panel's _puzzle field and the
			// level field named beside it both hold that puzzle.
			foreach ((string field, int panel) in new[] { ("_firstKrishPuzzle", 1), ("_finalKrishPuzzle", 2), ("_firstFlorencePuzzle", 5) })
			{
				var puzzle = Child<Puzzles.Dream.DreamPuzzle>(panels[panel]);
				Set(panels[panel], "_puzzle", puzzle);
				Set(l, field, puzzle);
			}
			// The level refers to panels 2 to 6 by their ContentNodes.
			foreach ((string field, int panel) in new[] { ("_finalKrishPuzzlePanel", 2), ("_midtro", 3), ("_midtroStrip", 4), ("_firstFlorencePuzzlePanel", 5), ("_outro", 6) })
				Set(l, field, panels[panel].GetComponent<ContentNode>());
			// Each of the tram panel's two scrolling images gets an Image child.
			foreach (string image in new[] { "_scrollingBackground", "_scrollingForeground" })
				Get<Game.Levels.Dreams.DreamsLevelTramPanel.ScrollingImage>(panels[3], image).image = Child<UnityEngine.UI.Image>(panels[3], image);
			ContentScroller scroller = Child<ContentScroller>(panels[5]);
			// The scroller under panel 5 runs from a region at y 0 to one at y -1.
			Set(scroller, "_startRegion", Region(panels[5], 0));
			Set(scroller, "_endRegion", Region(panels[5], -1));
			Set(panels[5], "_scroller", scroller);
			NavButton strip = Child<NavButton>(panels[4], "StripEndButton"), end = Child<NavButton>(l, "EndButton");
			Set(panels[4], "_button", strip);
			// Both buttons are set to start in the Visible state.
			Set(strip, "_state", NavButtonState.Visible);
			Set(end, "_state", NavButtonState.Visible);
			Set(l, "_endButton", end);
			Set(panels[6], "_button", end);
			// Unlike the other chapters, this sequence is not stored on the level.
			Sequence(l, panels);
		});

		Press(Get<NavButton>(panels[0], "_button"));
		// Each of panels 1 and 2 completes by raising OnPuzzleComplete with its own puzzle, after
		// which its button is pressed.
		foreach (int i in new[] { 1, 2 })
		{
			Started(panels[i]);
			Raise(panels[i], "OnPuzzleComplete", Get<Puzzles.Dream.DreamPuzzle>(panels[i], "_puzzle"));
			Press(Get<NavButton>(panels[i], "_button"));
		}
		Started(panels[3]);
		Press(Get<NavButton>(panels[3], "_button"));
		Started(panels[4]);
		Press(Get<NavButton>(panels[4], "_button"));
		Started(panels[5]);
		Scroll();
		// Scrolling must have set the panel's _hasScrolled before the puzzle is completed.
		Assert.True(Get<bool>(panels[5], "_hasScrolled"), "never scrolled to the puzzle; errors: " + Errors());
		Raise(panels[5], "OnPuzzleComplete", Get<Puzzles.Dream.DreamPuzzle>(panels[5], "_puzzle"));
		Press(Get<NavButton>(panels[5], "_button"));
		Started(panels[6]);
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("dreams");
	}

	[Fact]
	public void L2_Drifting_PuttingTheDriftingPiecesTogetherCompletesTheChapter()
	{
		Levels.Drifting.DriftingLevel level = Chapter<Levels.Drifting.DriftingLevel>("drifting", l =>
		{
			Puzzles.TapToContinuePuzzle.TapToContinuePuzzle intro = Node<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(l, "Intro");
			var puzzle = Region(l, 0, "Jigsaw").gameObject.AddComponent<Puzzles.Jigsaw.JigsawPuzzle>();
			Set(puzzle, "<ContentNode>k__BackingField", puzzle.gameObject.AddComponent<ContentNode>()); // the jigsaw has woken before the level in the scene
			// Two pieces with 0.1 by 0.1 box colliders: the first at the origin, the loose one at
			// (0.3, 0.3).
			Set(puzzle, "_pieces", new[] { Vector3.zero, new Vector3(0.3f, 0.3f, 0) }.Select(p =>
			{
				BoxCollider2D piece = Child<BoxCollider2D>(puzzle, "Piece");
				piece.size = new Vector2(0.1f, 0.1f);
				piece.transform.localPosition = p;
				return piece.gameObject.AddComponent<Puzzles.Jigsaw.JigsawPuzzlePiece>();
			}).ToArray());
			Set(puzzle.Pieces[1], "_solutionOffset", new Vector3(0.1f, 0, 0));
			Set(l, "_puzzle", puzzle);
			Set(l, "_contentSequence", Sequence(l, intro, puzzle));
			Set(Get<ContentSequence>(l, "_contentSequence").Nodes[0], "_autoContinue", false);
		});
		Raise(Get<ContentSequence>(level, "_contentSequence").CurrentNode.GetComponent<Puzzles.TapToContinuePuzzle.TapToContinuePuzzle>(), "OnAccept", new TouchInfo(0));
		Press(Get<NavButton>(level, "_startButton"));
		Seconds(1);

		Puzzles.Jigsaw.JigsawPuzzlePiece loose = Get<Puzzles.Jigsaw.JigsawPuzzle>(level, "_puzzle").Pieces[1];
		Camera cam = LevelCamera.Instance.Camera;
		Assert.False(level.IsComplete);
		// The drag goes from the loose piece's screen position to that of (0.1, 0, 0). That point
		// is the first piece's position (the origin) plus the loose piece's solution offset.
		// Before the drag, the level must not be complete.
		Drag(cam.WorldToScreenPoint(loose.transform.position), cam.WorldToScreenPoint(new Vector3(0.1f, 0, 0)));
		Press(Get<NavButton>(level, "_endButton"));

		AssertCompleted("drifting");
		AssertNoException();
	}
}

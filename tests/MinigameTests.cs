/*
 * Tests single minigames in isolation. Each one is built from the fewest child objects its private
 * fields need, then driven by clicks, taps, pointer strokes or events sent straight to it. Ui
 * creates RectTransform objects, and OnCanvas places a 400 px image pad with a raycaster in the
 * middle of an overlay canvas. LevelCameraPixelsPerUnit sets up a camera and reports its scale, so
 * strokes can be sized in world units. Stroke presses at the centre plus the first offset and
 * moves through the other offsets, leaving the pointer down until the test calls PointerUp.
 * Achievement checks read the manager's private set of achieved IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Levels.Adulthood3;
using Levels.Minigames.AnalogClock;
using Levels.Minigames.Conversation;
using Levels.Minigames.Cooking;
using Levels.Minigames.Dial;
using Levels.Minigames.Dialing;
using Levels.Minigames.Food;
using Levels.Minigames.Grid;
using Levels.Minigames.MomTalking;
using Levels.Minigames.Painting;
using Levels.Minigames.PhoneAnswering;
using Levels.Minigames.Push;
using Levels.Minigames.Sexytime;
using Levels.Minigames.Shelf;
using Levels.Minigames.Social;
using Levels.Minigames.Texting;
using Levels.Minigames.Toothbrush;
using Levels.Minigames.Work;
using PunkAchievements;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MinigameTests : TestBase
{

	#region Helpers
	/// <summary>A UI object (with a RectTransform) carrying T, under the given parent.</summary>
	private static T Ui<T>(Component parent, string name = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.AddComponent<RectTransform>();
		// A null parent leaves the object at the scene root, as the canvas and the mom-talking
		// game need.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	private static void Send<H>(Component c, ExecuteEvents.EventFunction<H> f, PointerEventData e = null) where H : IEventSystemHandler
	{
		// Executes the handler on the component's own object, so no raycast is needed. Without an
		// event argument, a new PointerEventData is used.
		ExecuteEvents.Execute(c.gameObject, e ?? new PointerEventData(EventSystem.current), f);
	}

	/// <summary>
	/// Uses float division, so odd sizes keep their half pixel. On a 1080x1920 screen the centre is
	/// (540, 960).
	/// </summary>
	private static Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

	/// <summary>A 400 px touch pad in the screen's centre of an overlay canvas, with the event system.</summary>
	private static T OnCanvas<T>() where T : Component
	{
		T c = null;
		Engine.Build(() =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("TouchInputManager").AddComponent<TouchInputManager>();
			Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
			canvas.gameObject.AddComponent<GraphicRaycaster>();
			Image image = Ui<Image>(canvas, typeof(T).Name);
			// A new RectTransform is anchored and placed at its parent's centre, so the 400 px pad
			// is centred on the canvas.
			image.rectTransform.sizeDelta = new Vector2(400, 400);
			// T goes on the image's object, so the image is the graphic that pointer raycasts hit
			// for it.
			c = image.gameObject.AddComponent<T>();
		});
		Frames(1);
		return c;
	}

	/// <summary>The level camera (tagged main) 10 units in front of the z = 0 plane, and how many pixels one world unit spans there.</summary>
	private static float LevelCameraPixelsPerUnit()
	{
		Camera camera = Make<LevelCamera>().Camera;
		camera.gameObject.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 0, -10);
		// This is the screen distance between the world origin and one unit to its right. For
		// example, if the origin maps to x = 540 and (1, 0, 0) maps to x = 732, the result is 192.
		return camera.WorldToScreenPoint(Vector3.right).x - camera.WorldToScreenPoint(Vector3.zero).x;
	}

	private static Vector2 ToScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	/// <summary>Presses at the first point (offset from the centre) and moves through the others, still pressed.</summary>
	private static void Stroke(params Vector2[] points)
	{
		PointerDown(Centre + points[0]);
		// Each segment becomes ten moves, starting from j = 1 so the earlier point is not sent
		// twice. From (0, 0) to (60, 0), for example, the moves land at 6, 12, … 60.
		for (int i = 1; i < points.Length; i++)
			for (int j = 1; j <= 10; j++) PointerMove(Centre + Vector2.Lerp(points[i - 1], points[i], j / 10f));
	}

	/// <summary>
	/// Reads the private set rather than a public query.
	/// </summary>
	private static bool Unlocked(Achievement.ID id) => Get<HashSet<Achievement.ID>>(AchievementManager.Instance, "_achieved").Contains(id);
	#endregion

	[Fact]
	public void G2_EachTapSendsHerBubbleThenHisReplyUntilComplete()
	{
		ConversationMinigameButton button = null;
		ConversationMinigame game = Make<ConversationMinigame>(g =>
		{
			Set(g, "_bubbleHer", Ui<ConversationMinigameBubble>(g));
			Set(g, "_bubbleHim", Ui<ConversationMinigameBubble>(g));
			Set(g, "_button", button = Ui<ConversationMinigameButton>(g));
		});
		int Bubbles() => UnityEngine.Object.FindObjectsOfType<ConversationMinigameBubble>().Length;

		Click(button);
		// A tap shows her bubble first. His reply follows within 1.1 seconds.
		Assert.Equal(1, Bubbles());
		Seconds(1.1f);
		Assert.Equal(2, Bubbles());
		// After OnComplete, the tap below must add no bubbles.
		game.OnComplete();
		Click(button);
		Seconds(1.1f);
		Assert.Equal(2, Bubbles());
	}

	[Fact]
	public void G5_DialledDigitsShowUpToTenAndCallingTheNumberCompletes()
	{
		DialingMinigameButton[] keys = null;
		UISimpleButton delete = null, call = null;
		Text text = null;
		DialingMinigame game = Make<DialingMinigame>(g =>
		{
			// The keys come from "04", so keys[0] dials 0 and keys[1] dials 4.
			keys = "04".Select(ch => { var k = Ui<DialingMinigameButton>(g); Set(k, "_value", ch.ToString()); Set(k, "_button", k.gameObject.AddComponent<UISimpleButton>()); return k; }).ToArray();
			Set(g, "_buttons", keys);
			Set(g, "_deleteButton", delete = Ui<UISimpleButton>(g));
			Set(g, "_callButton", call = Ui<UISimpleButton>(g));
			Set(g, "_currentText", text = Ui<Text>(g));
		});
		int completed = 0;
		game.OnMinigameComplete += () => completed++;
		Frames(1);

		// Eleven digits are typed. The check below expects the eleventh to be dropped once ten are
		// shown.
		foreach (char ch in "04000000009") Click(keys[ch == '4' ? 1 : 0]);
		Assert.Equal("0400000000", text.text);
		Click(delete);
		// Delete removes the last digit, leaving nine. Calling with nine digits must not complete.
		Assert.Equal("040000000", text.text);
		Click(call);
		Assert.Equal(0, completed);
		// A tenth digit makes the number complete. The two calls below must complete only once,
		// and the key pressed afterwards must not change the text.
		Click(keys[0]);
		Click(call);
		Click(call);
		Click(keys[1]);
		Assert.Equal(1, completed);
		Assert.Equal("0400000000", text.text);
	}

	[Fact]
	public void G11_PushingFastEnoughFillsTheBarAndCompletes()
	{
		PushMinigame game = Make<PushMinigame>();
		bool complete = false;
		float shown = 0;
		game.OnCompleteEvent += () => complete = true;
		game.OnValueChangedEvent += v => shown = v;
		Frames(1);
		UISimpleButton button = Get<UISimpleButton>(game, "_button");
		game.StartMinigame();

		// Three clicks are not enough. After two seconds the value has fallen back below 0.01.
		for (int i = 0; i < 3; i++) Click(button);
		Seconds(2);
		Assert.True(game.Value < 0.01f);
		// Twenty clicks, 0.1 s apart, fill the bar to 1.
		for (int i = 0; i < 20; i++) { Click(button); Seconds(0.1f); }
		Seconds(1);
		Assert.True(complete);
		Assert.Equal(1f, shown);
	}

	[Fact]
	public void G6_BitingEveryFoodItemCompletesTheMeal()
	{
		FoodMinigameItem[] items = null;
		FoodMinigame game = Make<FoodMinigame>(g =>
		{
			g.gameObject.AddComponent<RectTransform>();
			items = Enumerable.Range(0, 2).Select(i =>
			{
				var item = Ui<FoodMinigameItem>(g);
				Set(item, "_arrayIndex", i);
				Set(item, "_images", new[] { Ui<Image>(item), Ui<Image>(item), Ui<Image>(item) });
				return item;
			}).ToArray();
		});
		int complete = 0;
		game.OnCompleteEvent += () => complete++;
		Seconds(0.25f);

		Click(items[0]);
		Click(items[0]);
		// The second click, with no wait between, is not counted.
		Assert.Equal(1, items[0].Interactions);
		// After this loop, items[0] has been clicked four times in all, one of them rejected
		// above, and items[1] twice. Both must end up complete, with the complete event fired
		// once.
		foreach (FoodMinigameItem item in new[] { items[0], items[1], items[1], items[0] })
		{
			Seconds(0.25f);
			Click(item);
		}
		Assert.Equal(1, complete);
		Assert.True(items.All(i => i.IsComplete));
	}

	[Fact]
	public void G17_MatchingEveryPairDealsANewBoard()
	{
		WorkMinigame game = Make<WorkMinigame>(g =>
		{
			RectTransform mask = Ui<RectTransform>(g);
			mask.sizeDelta = new Vector2(300, 300);
			Set(g, "_maskPanel", mask);
			// The template cell sits inside a 300 px mask panel, which holds the board's cells.
			Set(g, "_templateCell", Ui<WorkMinigameCell>(mask));
		});
		int solved = 0;
		game.OnSelectionSolved += () => solved++;
		game.StartGame();
		Seconds(1.5f);
		List<WorkMinigameCell> cells = Get<List<WorkMinigameCell>>(game, "_cells");

		// Groups cells by value and splits each group into pairs, dropping any leftover single
		// cell. The check below expects four such pairs.
		foreach (var pair in cells.GroupBy(c => c.Value).SelectMany(p => p.Chunk(2)).Where(p => p.Length == 2).ToList())
		{
			foreach (WorkMinigameCell cell in pair) Click(cell);
			Seconds(0.3f);
		}
		Assert.Equal(4, solved);
		Seconds(2);
		// After two seconds a new board is dealt: every cell is unsolved again and holds a
		// positive value.
		Assert.True(cells.All(c => !c.IsSolved && c.Value > 0));
	}

	[Fact]
	public void G17_ThreeWrongPairsUnlockTheBadAccountantAchievement()
	{
		WorkMinigame game = Make<WorkMinigame>(g =>
		{
			RectTransform mask = Ui<RectTransform>(g);
			Set(g, "_maskPanel", mask);
			Set(g, "_templateCell", Ui<WorkMinigameCell>(mask));
		});
		game.StartGame();
		Seconds(1.5f);
		List<WorkMinigameCell> cells = Get<List<WorkMinigameCell>>(game, "_cells");
		// b is the first cell whose value differs from a's, so each pick of a and b is a wrong
		// pair.
		WorkMinigameCell a = cells[0], b = cells.First(c => c.Value != a.Value);

		// Three wrong pairs, 0.4 s apart, unlock the achievement, and neither cell ends up solved.
		for (int i = 0; i < 3; i++) { Click(a); Click(b); Seconds(0.4f); }
		Assert.True(Unlocked(Achievement.ID.BadAccountant));
		Assert.False(a.IsSolved || b.IsSolved);
	}

	[Fact]
	public void G14_LikingACardDealsTheNextAndNeverRebloggingUnlocksInfluencer()
	{
		Canvas canvas = null;
		Engine.Build(() =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			canvas = Ui<Canvas>(null, "Canvas");
			canvas.gameObject.AddComponent<GraphicRaycaster>();
		});
		Image heart = null;
		SocialMinigame game = Make<SocialMinigame>(g =>
		{
			CanvasGroup panel = Ui<CanvasGroup>(canvas);
			Set(g, "_cardPanel", panel.GetComponent<RectTransform>());
			SocialMinigameCard card = Ui<SocialMinigameCard>(panel);
			// The card sits 300 px above the panel's centre, and its heart 200 px below the card's
			// centre.
			card.gameObject.AddComponent<CanvasGroup>();
			((RectTransform)card.transform).anchoredPosition = new Vector2(0, 300);
			Set(card, "_buttonRetweet", Ui<Image>(card).gameObject.AddComponent<SocialMinigameCardButton>());
			heart = Ui<Image>(card);
			heart.rectTransform.anchoredPosition = new Vector2(0, -200);
			Set(card, "_buttonHeart", heart.gameObject.AddComponent<SocialMinigameCardButton>());
			Set(g, "_template", card);
			// Two card sprites for the game to choose from.
			Set(g, "_cardSprites", new[] { new Sprite(), new Sprite() });
		});
		int likes = 0;
		game.OnInteractionEvent += () => likes++;
		game.StartGame();
		Seconds(1);
		SocialMinigameCard first = Get<SocialMinigameCard>(game, "_currentCard");

		Tap(heart.transform.position); // where the template shows its heart: on an overlay canvas world units are pixels
		Seconds(1);
		// The game is completed before the achievement check, since the influencer check looks at
		// the whole game.
		game.CompleteGame();
		Assert.Equal(1, likes);
		// Unity's null comparison treats a destroyed object as false, so this checks that the
		// first card was removed after the like.
		Assert.False(first);
		Assert.NotNull(Get<SocialMinigameCard>(game, "_currentCard"));
		Assert.True(Unlocked(Achievement.ID.Influencer));
	}

	[Fact]
	public void G1_TurningTheClockFaceMovesItsHands()
	{
		LevelCameraPixelsPerUnit();
		AnalogClockMinigame clock = Make<AnalogClockMinigame>();
		// The touch starts 100 px to the right of the centre. The drags below go down to the
		// bottom, a quarter turn clockwise.
		PointerEventData touch = new PointerEventData(EventSystem.current) { position = Centre + new Vector2(100, 0) };

		Send(clock, ExecuteEvents.pointerDownHandler, touch);
		foreach (Vector2 p in new[] { new Vector2(70, -70), new Vector2(0, -100) })
		{
			touch.position = Centre + p;
			Send(clock, ExecuteEvents.dragHandler, touch);
		}
		Send(clock, ExecuteEvents.pointerUpHandler, touch);
		Frames(1);
		Assert.Equal(18f, clock.Minutes, 2);
		// 18 minutes at 6° per minute is 108°. The hand turns clockwise, so its z angle reads 360
		// − 108 = 252.
		Assert.Equal(360f - 108f, Get<Transform>(clock, "_minuteHand").localEulerAngles.z, 1);
	}

	[Fact]
	public void G3_OnlyShakingThePanCooksIt()
	{
		CookingMinigame game = OnCanvas<CookingMinigame>();
		Seconds(1);
		Assert.Equal(0f, game.Progress);

		// A side-to-side shake of 60 px each way around the centre cooks the pan past half and
		// lifts it above 1.05 scale while held.
		Stroke(Vector2.zero, new Vector2(60, 0), new Vector2(-60, 0), new Vector2(60, 0), new Vector2(-60, 0), Vector2.zero);
		Assert.True(game.Progress > 0.5f);
		Assert.True(Get<RectTransform>(game, "_pan").localScale.x > 1.05f);
		PointerUp();

		// The controller path needs a camera, so one is added before controller input is turned
		// on.
		Set(game, "_camera", new GameObject("Camera").AddComponent<Camera>());
		game.ControllerInputEnabled = true;
		game.DisableInput(); // while the pan is not held
		Rewired.StandInInput.SetAxis("Horizontal", 1f);
		Seconds(1);
		Rewired.StandInInput.SetAxis("Horizontal", 0f);
		// Confirms the stick input was seen as controller use, so the scale check tests the
		// controller path.
		Assert.True(GameCore.UsingController);
		Assert.True(Get<RectTransform>(game, "_pan").localScale.x < 1.01f, "the stick still lifts the pan; errors: " + Errors());
	}

	[Fact]
	public void G12_DraggingOnThePadReportsTheMovement()
	{
		SexytimeMinigame game = OnCanvas<SexytimeMinigame>();
		Vector2 total = Vector2.zero;
		game.OnInteractionEvent += d => total += d;

		// A stroke of 200 px across the 400 px pad gives 0.5 in pad units, and the check allows
		// 0.4 to 0.5.
		Stroke(new Vector2(-100, 0), new Vector2(100, 0));
		PointerUp();
		Assert.InRange(total.x, 0.4f, 0.5f); // from where the drag began
		Assert.Equal(0f, total.y, 2);
	}

	[Fact]
	public void G16_BrushingBackAndForthChangesDirection()
	{
		ToothbrushMinigame game = OnCanvas<ToothbrushMinigame>();
		int changes = 0;
		game.OnDirectionChange += () => changes++;

		// The strokes go right, then left, then right, so the direction changes twice.
		Stroke(new Vector2(-100, 0), new Vector2(100, 0), new Vector2(-100, 0), new Vector2(100, 0));
		Assert.Equal(2, changes);
		PointerUp();
		// When released, the touch position goes back to the pad's centre, (0.5, 0.5).
		Assert.Equal(new Vector2(0.5f, 0.5f), game.TouchPosition);
	}

	[Fact]
	public void G10_DecliningRingsAgainAndAnsweringTakesTheCall()
	{
		PhoneAnsweringMinigame phone = null;
		UISimpleButton answer = null, end = null;
		// The phone is built inside the chapter scene, because the phone runs in the context of a
		// level.
		Engine.SceneBuilders["scene_level_together"] = () =>
		{
			new GameObject("Level").AddComponent<LevelTestInput>();
			phone = new GameObject("Phone").AddComponent<PhoneAnsweringMinigame>();
			Set(phone, "_answerButton", answer = Ui<Image>(phone).gameObject.AddComponent<UISimpleButton>());
			Set(phone, "_endButton", end = Ui<Image>(phone).gameObject.AddComponent<UISimpleButton>());
		};
		Engine.LoadScene("scene_level_together");
		Frames(1);
		int ended = 0, answered = 0;
		phone.OnCallEndedEvent += () => ended++;
		phone.OnCallAnsweredEvent += () => answered++;
		phone.StartPhone();

		// While it rings, End declines the call. The answer that follows at once does not take it.
		Click(end);
		Click(answer);
		Assert.Equal((1, 0), (ended, answered));
		// After 2.1 seconds the phone rings again. Answer now takes the call, and the End that
		// follows does not count as another ended call.
		Seconds(2.1f);
		Click(answer);
		Click(end);
		Assert.Equal((1, 1), (ended, answered));
	}

	[Fact]
	public void G18_PressingTheRingingAlarmSilencesItAndTheNextShowsTheNextPanel()
	{
		// A LevelUI exists before the alarm is built.
		Make<LevelUI>();
		Adulthood3LevelGameAlarm alarm = OnCanvas<Adulthood3LevelGameAlarm>();
		GameObject[] panels = { new GameObject("a"), new GameObject("b") };
		Set(alarm, "_alarmPanels", panels);
		int shakes = 0, presses = 0;
		alarm.OnShakeEvent += () => shakes++;
		alarm.OnInteractionEvent += () => presses++;

		alarm.Show();
		// After 1.2 seconds of ringing there have been at least two shakes. The first tap silences
		// the alarm, and after that the shake count must not change.
		Seconds(1.2f);
		Tap(Centre);
		int shakesWhenPressed = shakes;
		Seconds(1.2f);
		// A second tap while silent does not count as another press.
		Tap(Centre);
		Assert.Equal(1, presses);
		Assert.True(shakesWhenPressed >= 2);
		Assert.Equal(shakesWhenPressed, shakes);
		// Each Show moves to the next panel, so after the second Show only the second panel is
		// active.
		alarm.Show();
		Assert.Equal(new[] { false, true }, panels.Select(p => p.activeSelf));
	}

	[Fact]
	public void G19_MatchingTwoIconsPopsThemToTheBottomOfTheirColumns()
	{
		Adulthood3LevelGameMatching game = Make<Adulthood3LevelGameMatching>(g =>
		{
			Adulthood3LevelGameMatchingCell cell = Ui<CanvasGroup>(g).gameObject.AddComponent<Adulthood3LevelGameMatchingCell>();
			Set(cell, "_icon", Ui<Adulthood3LevelGameMatchingCellIcon>(cell));
			Set(g, "_templateCell", cell);
		});
		int solved = 0;
		game.OnSelectionSolved += () => solved++;
		game.StartGame();
		List<Adulthood3LevelGameMatchingCell> cells = Get<List<Adulthood3LevelGameMatchingCell>>(game, "_cells");
		Adulthood3LevelGameMatchingCell a = cells[0], wrong = cells.First(c => c.CurrentIcon != a.CurrentIcon);
		// b holds the same icon as a but is in another column. wrong is chosen first to show a
		// failed match before the real one.
		Adulthood3LevelGameMatchingCell b = cells.First(c => c != a && c.CurrentIcon == a.CurrentIcon && c.transform.parent != a.transform.parent);

		Click(a); Click(wrong);
		Seconds(0.4f);
		Click(a); Click(b);
		Frames(2);
		foreach (var c in new[] { a, b }) Get<Adulthood3LevelGameMatchingCellIcon>(c, "_icon").Animator.Play("popped"); // as the icon's controller would after "pop"
		Seconds(0.4f);
		Assert.Equal(1, solved);
		// Each popped cell ends at the last index of its column, 256 units per step. In a column
		// of five, for example, Y = 4 and y = 1024.
		foreach (var c in new[] { a, b })
			Assert.Equal((c.transform.parent.childCount - 1, (c.transform.parent.childCount - 1) * 256f), (c.Y, ((RectTransform)c.transform).anchoredPosition.y));
	}

	[Fact]
	public void G20_TheSliderFollowsTheDragAndSpringsBack()
	{
		float unit = LevelCameraPixelsPerUnit();
		Touchable handle = OnCanvas<Touchable>();
		// A slider of length 1, with its input on the canvas pad.
		SliderMinigame slider = Make<SliderMinigame>(s => { Set(s, "_handleInput", handle); Set(s, "_length", 1f); });
		Frames(1);

		// The stroke goes from 0.25 to 0.75 units right of the centre, a drag of 0.5 units.
		Stroke(new Vector2(unit * 0.25f, 0), new Vector2(unit * 0.75f, 0)); // grabbed off-centre: moves by the drag, doesn't jump
		Assert.InRange(slider.Value, 0.4f, 0.5f); // from where the drag began
		PointerUp();
		Seconds(3);
		// Three seconds after release, the slider has sprung back to below 0.01, and its visual
		// follows the value.
		Assert.True(slider.Value < 0.01f);
		Assert.Equal(slider.Value, Get<Transform>(slider, "_handleVisual").localPosition.x, 3);
	}

	[Fact]
	public void G4_SpinningTheDialSlowlyToItsMarkSolvesIt()
	{
		float unit = LevelCameraPixelsPerUnit();
		Touchable touchable = OnCanvas<Touchable>();
		DialMinigame dial = Make<DialMinigame>(d => { Set(d, "_touchable", touchable); Set(d, "_useSolutionThreshold", true); });
		bool solved = false;
		dial.OnInput += (value, id, isSolved) => solved = isSolved;
		dial.Setup(0, 1f);
		// The start value is read after Setup, so the drag below can be sized from it.
		float start = Get<float>(dial, "_value");

		PointerDown(Centre);
		// The 100 steps add up to (0.97 − start) / 2 units. For example, with a start of 0.1 the
		// total is 0.435 units.
		for (int i = 1; i <= 100; i++) PointerMove(Centre + new Vector2(unit * (0.97f - start) / 2f * i / 100f, 0));
		// While the dial is still held it does not count as solved. Solving happens after release
		// and the settling time.
		Assert.False(solved);
		PointerUp();
		Seconds(3);
		Assert.True(solved);
	}

	[Fact]
	public void G15_SendingUpToThreeEmojisAnswersHimAndHeRepliesAgain()
	{
		UISimpleButton send = null;
		TextingMinigame game = Make<TextingMinigame>(g =>
		{
			Set(g, "_bubbleHer", Ui<LayoutElement>(g).gameObject.AddComponent<TextingMinigameBubbleHer>());
			Set(g, "_bubbleHim", Ui<LayoutElement>(g).gameObject.AddComponent<TextingMinigameBubbleHim>());
			Set(g, "_sendButton", send = Ui<UISimpleButton>(g));
			// The first sprite, named as a heart, gives emoji button 0 below.
			Set(g, "_emojiSprites", new[] { new Sprite { name = "emoji_heart" }, new Sprite { name = "emoji_smile" } });
		});
		int sent = 0;
		game.OnInteractionEvent += () => sent++;
		TextingMinigameBubbleHer Her() => UnityEngine.Object.FindObjectsOfType<TextingMinigameBubbleHer>().Last();
		TextingMinigameEmojiButton heart = Get<TextingMinigameEmojiButton[]>(game, "_emojiButtons")[0];
		game.StartGame();
		Seconds(2.1f);

		Click(send);
		// Four taps on the heart are expected to add only three emojis.
		for (int i = 0; i < 4; i++) Click(heart);
		Assert.Equal(3, Her().EmojiCount);
		Click(send);
		// After sending, a 2.6 s wait lets his reply appear. Her new bubble starts empty.
		Seconds(2.6f);
		Assert.Equal(1, sent);
		Assert.True(game.OnlyUsedHearts);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TextingMinigameBubbleHim>().Length);
		Assert.Equal(0, Her().EmojiCount);
	}

	[Fact]
	public void G8_PickingAnAnswerToMomDealsNewOnesUntilComplete()
	{
		MomTalkingMinigame game = null;
		Engine.SceneBuilders["scene_level_adulthood3"] = () =>
		{
			new GameObject("Level").AddComponent<LevelTestInput>();
			game = Ui<CanvasGroup>(null).gameObject.AddComponent<MomTalkingMinigame>();
			Set(game, "_choiceTemplate", Ui<Image>(game).gameObject.AddComponent<MomTalkingMinigameChoice>());
			// "first" is the level's localization key for the choice texts.
			Set(game, "_levelLocKey", "first");
		};
		Engine.LoadScene("scene_level_adulthood3");
		int answers = 0;
		game.OnInteractionEvent += () => answers++;
		MomTalkingMinigameChoice[] Choices() => UnityEngine.Object.FindObjectsOfType<MomTalkingMinigameChoice>();
		game.StartGame();
		Seconds(0.5f);

		MomTalkingMinigameChoice[] first = Choices();
		// The first pair of choices is sorted by its bottom text, so the order they are found in
		// does not matter.
		Assert.Equal(new[] { "(No)", "(Yes)" }, first.Select(c => Get<Text>(c, "_bottom").text).OrderBy(t => t));
		Click(first[0]);
		Seconds(1.5f);
		Assert.Equal(1, answers);
		Assert.Equal(2, Choices().Length);
		// The new pair must not include the choice that was just clicked.
		Assert.DoesNotContain(first[0], Choices());
		game.CompleteGame();
		MomTalkingMinigameChoice[] last = Choices();
		Click(last[0]);
		Seconds(1.5f);
		// Once the game is complete, clicking a choice leaves the same choices in place.
		Assert.Equal(last, Choices());
	}

	[Fact]
	public void G9_AStrokeOnTheCanvasPaintsWithTheBrushSoundRising()
	{
		float unit = LevelCameraPixelsPerUnit();
		// The 3D quad needs a physics raycaster on the camera to receive pointer events.
		Camera.main.gameObject.AddComponent<PhysicsRaycaster>();
		PaintingMinigame painting = Make<PaintingMinigame>();
		PaintingMinigameInputBridge bridge = null;
		Engine.Build(() =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
			bridge = quad.AddComponent<PaintingMinigameInputBridge>();
			bridge.paintingMinigame = painting;
		});
		Frames(1);
		bridge.ShowCursor();
		// The brush is silent before any stroke.
		Assert.Equal(0f, painting.SfxVolume);

		// Three points in world units make two strokes. The volume must be above 0.9 while the
		// pointer still moves.
		Stroke(new Vector2(-0.3f, 0) * unit, new Vector2(0.3f, 0) * unit, new Vector2(-0.3f, 0.2f) * unit);
		Assert.True(painting.SfxVolume > 0.9f);
		PointerUp();
		// Half a second after release the brush is silent again.
		Seconds(0.5f);
		Assert.Equal(0f, painting.SfxVolume);
	}

	[Fact]
	public void G7_DraggingAnItemMovesItIntoTheCellOfAnotherGrid()
	{
		LevelCameraPixelsPerUnit();
		Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
		Make<EventSystem>();
		// Each grid has cells 0.5 units wide, whose centres lie 0.25 units either side of the
		// grid's position.
		GridMinigame Grid(float x) => Make<GridMinigame>(g => { g.transform.position = new Vector3(x, 0, 0); Set(g, "_cellSize", new Vector2(0.5f, 0.5f)); });
		GridMinigame from = Grid(-1), to = Grid(1);
		// The item sits 0.25 left of and 0.25 above the grid at x = −1, which is that grid's cell
		// [0, 0].
		GridMinigameItem item = Make<GridMinigameItem>(i => { i.transform.position = new Vector3(-1.25f, 0.25f, 0); i.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f); });
		Frames(1);
		Assert.Same(item, from.GridItems[0, 0]);

		// The drop point lies 0.2 right of and 0.3 below the grid at x = 1. The item is expected
		// to snap to cell [1, 1], centred at (1.25, −0.25).
		Drag(ToScreen(item.transform.position), ToScreen(new Vector3(1.2f, -0.3f, 0)));
		Seconds(1);
		Assert.Equal((0, 1), (from.ItemCount, to.ItemCount));
		Assert.Same(item, to.GridItems[1, 1]);
		Assert.True(Vector2.Distance(new Vector2(1.25f, -0.25f), item.transform.position) < 0.01f);
	}

	[Fact]
	public void G13_AnItemDroppedOnTheShelfIsShelvedAlongItsLine()
	{
		LevelCameraPixelsPerUnit();
		Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
		Make<EventSystem>();
		Make<TouchInputManager>();
		ShelfMinigame shelf = Make<ShelfMinigame>(s =>
		{
			s.transform.position = new Vector3(0, -1, 0);
			Set(s, "_end", new Vector2(1, 0));
			// The shelf collider spans x from −0.1 to 1.1 and y from −1.3 to −0.7. A drop at (0.5,
			// −0.9) lands inside it, and the item is placed on the line y = −1.
			BoxCollider2D box = s.gameObject.AddComponent<BoxCollider2D>();
			(box.offset, box.size) = (new Vector2(0.5f, 0), new Vector2(1.2f, 0.6f));
		});
		ShelfMinigameItem Item() => Make<ShelfMinigameItem>(i =>
		{
			i.transform.position = new Vector3(-1, 1, 0);
			i.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			i.gameObject.AddComponent<Touchable>();
			// The item's width is 0.2, the same as its collider.
			Set(i, "_width", 0.2f);
		});
		ShelfMinigameItem item = Item();
		Frames(1);

		Drag(ToScreen(item.transform.position), ToScreen(new Vector3(0.5f, -0.9f, 0)));
		Seconds(1);
		Assert.Same(shelf, item.Shelf);
		Assert.Equal(1, shelf.ItemCount);
		Assert.True(Vector2.Distance(new Vector2(0.5f, -1f), item.transform.position) < 0.01f);

		// an item enabled after the shelf started can be shelved too
		ShelfMinigameItem later = Item();
		// The second item is created after the shelf has started, so this drop covers items that
		// appear later.
		Frames(1);
		Drag(ToScreen(later.transform.position), ToScreen(new Vector3(0.2f, -0.9f, 0)));
		Seconds(1);
		Assert.Same(shelf, later.Shelf);
		Assert.Equal(2, shelf.ItemCount);
	}
}

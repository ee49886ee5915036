/*
 * Drives each puzzle type end to end through simulated pointer input. Every test builds a small
 * scene inside Engine.Build, lets frames or seconds pass, then taps or drags at world points. It
 * asserts on how many times OnPuzzleCompleteEvent fired, plus a few puzzle properties. The helpers
 * at the top make child objects with 2D colliders or world-space UI rects, so pointer input has
 * something to hit. Fields are filled by name through Set, and waits with Frames and Seconds give
 * animations and coroutines time to finish before each assertion.
 */
using System;
using System.Collections.Generic;
using Puzzles.AIJigsaw;
using Puzzles.Art;
using Puzzles.Box;
using Puzzles.Dial;
using Puzzles.Dots;
using Puzzles.Flip;
using Puzzles.Jigsaw;
using Puzzles.Math;
using Puzzles.Photo;
using Puzzles.Polaroid;
using Puzzles.Push;
using Puzzles.Swapping;
using Puzzles.TapToContinuePuzzle;
using Puzzles.TearAway;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own scene. Puzzle references are declared outside the Build lambda and
/// assigned inside it, so the test body can use them afterwards.
/// </summary>
public class PuzzleTests : TestBase
{

	#region Helpers

	/// <summary>
	/// Both world points go through At before the drag, so callers can think in world coordinates.
	/// </summary>
	private void DragWorld(Vector3 from, Vector3 to) => Drag(At(from), At(to));

	/// <summary>A drag that comes to rest before letting go.</summary>
	private void DragAndHold(Vector3 from, Vector3 to)
	{
		// The ten moves are evenly spaced at i/10 = 0.1 … 1.0 of the way, so the last move lands
		// exactly on the target. The ten still frames before release let puzzles that react to a
		// resting pointer see it before PointerUp.
		PointerDown(At(from));
		for (int i = 1; i <= 10; i++) PointerMove(At(Vector3.Lerp(from, to, i / 10f)));
		Frames(10);
		PointerUp();
	}

	/// <summary>Counts the puzzle's complete events.</summary>
	private static Func<int> Completions(AbstractPuzzle puzzle)
	{
		// The lambda captures n, so the returned function reads the live count. Tests hook this
		// before their gestures, so only completions caused by those gestures are counted.
		int n = 0;
		puzzle.OnPuzzleCompleteEvent += p => n++;
		return () => n;
	}

	private static T Child<T>(Transform parent, Vector3 localPosition, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// With worldPositionStays false, the localPosition set next is measured from the parent.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go.AddComponent<T>();
	}

	/// <summary>A child with a 1 unit square collider, as a touchable piece has.</summary>
	private static T Piece<T>(Transform parent, Vector3 localPosition, string name = "Piece") where T : Component
	{
		// Child returns the collider, not its GameObject. The newest child, at index childCount -
		// 1, is the one just made, and T is added to that same object.
		Child<BoxCollider2D>(parent, localPosition, name);
		return parent.GetChild(parent.childCount - 1).gameObject.AddComponent<T>();
	}

	/// <summary>A world-space canvas in front of the level camera.</summary>
	private Canvas WorldCanvas()
	{
		Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
		// A world-space canvas with a GraphicRaycaster lets UI graphics be hit by pointer events
		// sent at world points through the level camera.
		canvas.renderMode = RenderMode.WorldSpace;
		canvas.worldCamera = Cam;
		canvas.gameObject.AddComponent<GraphicRaycaster>();
		return canvas;
	}

	private static RectTransform Rect(Transform parent, Vector3 position, float size, string name)
	{
		RectTransform rect = new GameObject(name).AddComponent<RectTransform>();
		rect.SetParent(parent, false);
		// The world position is set after parenting, so callers give world coordinates whatever
		// the parent's transform. sizeDelta makes the rect a square of the given size.
		rect.position = position;
		rect.sizeDelta = new Vector2(size, size);
		return rect;
	}
	#endregion

	#region P1 Jigsaw
	/// <summary>
	/// Builds a fixed piece at the origin and a loose piece at the given spot. The loose piece's
	/// solution offset of (1,0,0) puts its solved place one unit right of the fixed piece. With
	/// floating set, the loose piece also gets FloatingPieceBehaviour, and merging is both enabled
	/// and required.
	/// </summary>
	private JigsawPuzzle Jigsaw(Vector3 loose, bool floating = false)
	{
		World();
		JigsawPuzzle puzzle = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Jigsaw");
			JigsawPuzzlePiece fixedPiece = Piece<JigsawPuzzlePiece>(go.transform, Vector3.zero);
			JigsawPuzzlePiece loosePiece = Piece<JigsawPuzzlePiece>(go.transform, loose);
			Set(loosePiece, "_solutionOffset", new Vector3(1, 0, 0));
			if (floating) loosePiece.gameObject.AddComponent<FloatingPieceBehaviour>();
			puzzle = go.AddComponent<JigsawPuzzle>();
			puzzle.mergingEnabled = puzzle.requireMerged = floating;
			// The bounds limit is turned off for these tests.
			puzzle.limitPiecesToBounds = false;
			Set(puzzle, "_pieces", new[] { fixedPiece, loosePiece });
		});
		// Two frames pass after the build before the puzzle is returned to the test.
		Frames(2);
		return puzzle;
	}

	[Fact]
	public void P1_DraggingTheLastPieceNearItsPlaceSnapsItAndSolvesTheJigsaw()
	{
		JigsawPuzzle puzzle = Jigsaw(new Vector3(2, 3, 0));
		Func<int> completed = Completions(puzzle);
		// The drop point is 0.05 off the solved spot (1,0) on each axis, about 0.07 away. The
		// assert then expects the piece at exactly (1,0), so it must have snapped.
		DragWorld(new Vector3(2, 3, 0), new Vector3(1.05f, 0.05f, 0));
		Frames(30);
		Assert.Equal(1, completed());
		Assert.Equal(new Vector2(1, 0), puzzle.Pieces[1].LocalPosition);
	}

	[Fact]
	public void P1_APieceDroppedOutsideTheSnapDistanceStaysUnsolved()
	{
		JigsawPuzzle puzzle = Jigsaw(new Vector3(2, 3, 0));
		Func<int> completed = Completions(puzzle);
		// Here the drop is 0.3 from the solved spot, which the test expects to be beyond snapping
		// range.
		DragWorld(new Vector3(2, 3, 0), new Vector3(1.3f, 0, 0));
		Frames(30);
		Assert.Equal(0, completed());
		Assert.False(puzzle.Pieces[1].IsSolved);
	}

	[Fact]
	public void P1_ADriftingPieceStopsDriftingOnceJoinedToItsFixedNeighbour()
	{
		JigsawPuzzle puzzle = Jigsaw(new Vector3(2, 3, 0), true);
		JigsawPuzzlePiece drifting = puzzle.Pieces[1];
		Func<int> completed = Completions(puzzle);
		// The floating piece starts with its snap override on. After it joins the fixed piece, the
		// override is expected to be off and the fixed piece to be its parent.
		Assert.True(drifting.overrideSnapToPosition.enabled);
		DragWorld(new Vector3(2, 3, 0), new Vector3(1.05f, 0.05f, 0));
		Frames(30);
		Assert.False(drifting.overrideSnapToPosition.enabled);
		Assert.Equal(puzzle.Pieces[0], drifting.Parent);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P1_TheAIOpponentSolvesItsJigsawPieceByPiece()
	{
		// Two AI pieces sit at (0,3) and (3,3). Each has a Solution child at local (-i,0,0): piece
		// 0's is on itself, and piece 1's is one unit to its left. A linear easing curve is set.
		AIJigsawPuzzle ai = null;
		Engine.Build(() =>
		{
			ai = new GameObject("AI").AddComponent<AIJigsawPuzzle>();
			AIJigsawPuzzlePiece[] pieces = new AIJigsawPuzzlePiece[2];
			for (int i = 0; i < 2; i++)
			{
				pieces[i] = Child<MeshRenderer>(ai.transform, new Vector3(i * 3, 3, 0), "Piece").gameObject.AddComponent<AIJigsawPuzzlePiece>();
				Set(pieces[i], "_solutionPosition", Child<Transform>(pieces[i].transform, new Vector3(-i, 0, 0), "Solution"));
			}
			Set(ai, "_pieces", pieces);
			Set(ai, "_easing", AnimationCurve.Linear(0, 0, 1, 1));
		});
		Frames(1);
		int completed = 0;
		// The counter is hooked by hand here, after one frame has passed.
		ai.OnPuzzleCompleteEvent += p => completed++;
		ai.gameObject.SetActive(true);
		// Timeline: show, wait 0.5 s, Solve, and after 0.6 s exactly one piece is solved with no
		// completion yet. After another 0.6 s the puzzle has completed once.
		ai.StartCoroutine(ai.coroutine_Show());
		Seconds(0.5f);
		ai.Solve();
		Seconds(0.6f);
		Assert.Equal(1, Array.FindAll(ai.Pieces, p => p.IsSolved).Length);
		Assert.Equal(0, completed);
		Seconds(0.6f);
		Assert.Equal(1, completed);
		// Picks the piece whose Solution child has a negative x, which is piece 1, and expects it
		// at local (1,0,0).
		Assert.Equal(new Vector3(1, 0, 0), Array.Find(ai.Pieces, p => p.name == "Piece" && p.transform.GetChild(0).localPosition.x < 0).transform.localPosition);
	}
	#endregion

	[Fact]
	public void P2_DraggingEverySwatchPieceOntoTheCanvasSolvesTheArtPuzzle()
	{
		World();
		ArtPuzzle puzzle = null;
		Engine.Build(() =>
		{
			// The swatch and its piece template both sit at (0,-3) in world space, which is where
			// each drag starts. The target region is a 2-unit square centred at (0,2).
			Canvas canvas = WorldCanvas();
			ArtPuzzleSwatch swatch = Rect(canvas.transform, new Vector3(0, -3, 0), 1, "Swatch").gameObject.AddComponent<ArtPuzzleSwatch>();
			RectTransform template = Rect(swatch.transform, new Vector3(0, -3, 0), 0.5f, "Template");
			template.gameObject.AddComponent<Image>();
			Set(swatch, "_pieceTemplate", template.gameObject.AddComponent<ArtPuzzlePiece>());
			puzzle = Rect(canvas.transform, Vector3.zero, 1, "Art").gameObject.AddComponent<ArtPuzzle>();
			Set(puzzle, "_swatches", new[] { swatch });
			Set(puzzle, "_region", Rect(canvas.transform, new Vector3(0, 2, 0), 2, "Region"));
		});
		Frames(1);
		puzzle.StartPuzzle();
		// The counter is hooked after StartPuzzle, so anything StartPuzzle fires is not counted.
		Func<int> completed = Completions(puzzle);
		// Zero completions are asserted before every drag, so only the drag of the last of
		// PIECE_COUNT pieces may complete the puzzle.
		for (int i = 0; i < ArtPuzzleSwatch.PIECE_COUNT; i++)
		{
			Assert.Equal(0, completed());
			DragWorld(new Vector3(0, -3, 0), new Vector3(0, 2, 0));
		}
		Frames(1);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P3_SwingingBothFlapsOpenSolvesTheBox()
	{
		World();
		BoxPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Box").AddComponent<BoxPuzzle>();
			// Flaps sit at x = -1 and x = 1, each with a 3D BoxCollider. The left one is assigned
			// to _left and the right one to _right.
			foreach (int side in new[] { -1, 1 })
			{
				GameObject flap = new GameObject("Flap");
				flap.transform.SetParent(puzzle.transform, false);
				flap.transform.localPosition = new Vector3(side, 0, 0);
				flap.AddComponent<BoxCollider>();
				Set(puzzle, side < 0 ? "_left" : "_right", flap.AddComponent<BoxPuzzleFlap>());
			}
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// Swings only the right flap outward, passing 3 as Drag's extra argument. Four seconds
		// later the puzzle must still be unsolved, because the left flap is still closed.
		Drag(At(new Vector3(1, 0, 0)), At(new Vector3(2.5f, 0, 0)), 3);
		Seconds(4);
		Assert.Equal(0, completed());
		Drag(At(new Vector3(-1, 0, 0)), At(new Vector3(-2.5f, 0, 0)), 3);
		Seconds(3);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P7_DraggingTheFlapOverSolvesTheFlipPuzzle()
	{
		World();
		FlipPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Flip").AddComponent<FlipPuzzle>();
			Set(puzzle, "_manualSide", Piece<FlipPuzzleFlap>(puzzle.transform, Vector3.zero, "Flap"));
		});
		Frames(1);
		// The Manual side is started, and 2.1 s pass before the counter is hooked and the flap is
		// dragged.
		puzzle.StartPuzzle(FlipPuzzle.Side.Manual);
		Seconds(2.1f);
		Func<int> completed = Completions(puzzle);
		// The drag starts just left of the flap's centre and ends 2.5 units right of it.
		DragWorld(new Vector3(-0.3f, 0, 0), new Vector3(2.5f, 0, 0));
		Seconds(1);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P17_TappingAcceptSolvesTheTapToContinuePuzzle()
	{
		World();
		TapToContinuePuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Tap").AddComponent<TapToContinuePuzzle>();
			Set(puzzle, "_accept", Piece<Touchable>(puzzle.transform, new Vector3(0, -2, 0), "Accept"));
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// The tap at the origin hits nothing that accepts, since Accept sits at (0,-2), so no
		// completion is expected.
		Tap(At(new Vector3(0, 0, 0)));
		Assert.Equal(0, completed());
		Tap(At(new Vector3(0, -2, 0)));
		Frames(1);
		Assert.Equal(1, completed());
	}

	/// <summary>A shown dial puzzle drawn by TRenderer, its rows one under another, each turning over a domain of 1.</summary>
	private DialPuzzle Dial<TRenderer>(DialPuzzleInputRow[] rows) where TRenderer : Component
	{
		// Rows are placed 2 units apart downward (y = 0, -2, -4 …). Each collider is widened to
		// 5×1 so a horizontal drag stays on its row. Every row gets a domain of 1. The caller's
		// array is filled in place, so tests can read the rows back.
		World();
		DialPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Dial").AddComponent<DialPuzzle>();
			Set(puzzle, "_dialPuzzleRenderer", Child<TRenderer>(puzzle.transform, Vector3.zero, "Renderer"));
			DialPuzzleInput input = Child<DialPuzzleInput>(puzzle.transform, Vector3.zero, "Input");
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = Piece<DialPuzzleInputRow>(input.transform, new Vector3(0, -2 * i, 0), "Row");
				rows[i].GetComponent<BoxCollider2D>().size = new Vector2(5, 1);
				Set(rows[i], "_touchable", rows[i].gameObject.AddComponent<Touchable>());
			}
			Set(input, "_dials", rows);
			Set(input, "_domains", Array.ConvertAll(rows, r => 1f));
			Set(puzzle, "_dialPuzzleInput", input);
		});
		Frames(1);
		// The puzzle is shown, and two seconds pass before input.
		puzzle.ShowPuzzle();
		Seconds(2);
		return puzzle;
	}

	[Fact]
	public void P4_TurningTheDialBackToItsSolvedEndSolvesTheDialPuzzle()
	{
		DialPuzzleInputRow[] rows = new DialPuzzleInputRow[1];
		DialPuzzle puzzle = Dial<Frame2DialRenderer>(rows);
		Func<int> completed = Completions(puzzle);
		// The row's current _value is read after setup. The drag goes left by half of it, for
		// example to x = -0.3 if _value is 0.6, which the test expects to bring the dial to its
		// solved end.
		float value = Get<float>(rows[0], "_value");
		DragAndHold(Vector3.zero, new Vector3(-value / 2, 0, 0));
		Seconds(2);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P4_TheFourthFrameRendererWithTwoDialsDrawsWithoutErrorAndSolves()
	{
		DialPuzzleInputRow[] rows = new DialPuzzleInputRow[2];
		DialPuzzle puzzle = Dial<Frame4DialRenderer>(rows);
		// Checked both right after the Frame4 renderer has shown two dials and again after
		// solving.
		AssertNoException();
		Func<int> completed = Completions(puzzle);
		foreach (DialPuzzleInputRow row in rows)
		{
			// Each row is dragged from its own position, with a two-second wait between rows.
			Vector3 at = row.transform.position;
			DragAndHold(at, at + new Vector3(-Get<float>(row, "_value") / 2, 0, 0));
			Seconds(2);
		}
		Assert.Equal(1, completed());
		AssertNoException();
	}

	[Fact]
	public void P5_JoiningTheDotsInOrderSolvesTheDotsPuzzle()
	{
		World();
		DotsPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Dots").AddComponent<DotsPuzzle>();
			DotsPuzzleInteractionLayer layer = Child<DotsPuzzleInteractionLayer>(puzzle.transform, Vector3.zero, "Layer");
			DotsPuzzleImageLayer image = Child<SpriteRenderer>(puzzle.transform, Vector3.zero, "Image").gameObject.AddComponent<DotsPuzzleImageLayer>();
			Set(layer, "_parent", puzzle);
			Set(image, "_parent", puzzle);
			Set(puzzle, "_interactionLayer", layer);
			Set(puzzle, "_revealLayer", image);
			List<DotsPuzzleDot> dots = new List<DotsPuzzleDot>();
			for (int i = 0; i < 3; i++)
			{
				// Three dots lie at x = -1, 0 and 1, each a sphere of radius 0.3 with a Touchable.
				// The layer, the image and every dot are given their _parent.
				SphereCollider collider = Child<SphereCollider>(layer.transform, new Vector3(i - 1, 0, 0), "Dot");
				collider.radius = 0.3f;
				collider.gameObject.AddComponent<Touchable>();
				dots.Add(collider.gameObject.AddComponent<DotsPuzzleDot>());
				Set(dots[i], "_parent", layer);
			}
			Set(layer, "_dots", dots);
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// Joining dot 0 to dot 1 leaves the puzzle unsolved. Joining dot 1 to dot 2 next completes
		// it.
		DragAndHold(new Vector3(-1, 0, 0), new Vector3(0, 0, 0));
		Frames(1);
		Assert.Equal(0, completed());
		DragAndHold(new Vector3(0, 0, 0), new Vector3(1, 0, 0));
		Frames(1);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P14_TappingTheButtonFastEnoughPushesTheCharacterToTheEnd()
	{
		World();
		PushPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Push").AddComponent<PushPuzzle>();
			UISimpleButton button = Piece<SpriteRenderer>(puzzle.transform, new Vector3(0, -2, 0), "Button").gameObject.AddComponent<UISimpleButton>();
			Set(puzzle, "_button", button);
		});
		Frames(1);
		puzzle.StartPuzzle();
		// StartPuzzle and 1.1 s run before the counter is hooked.
		Seconds(1.1f);
		Func<int> completed = Completions(puzzle);
		// The taps have no waits between them. Ten taps are not enough, and by the thirteenth the
		// puzzle must have completed exactly once.
		for (int i = 0; i < 10; i++) Tap(At(new Vector3(0, -2, 0)));
		Assert.Equal(0, completed());
		for (int i = 0; i < 3; i++) Tap(At(new Vector3(0, -2, 0)));
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P18_TearingAwayEveryLoosePieceSolvesTheTearAwayPuzzle()
	{
		World();
		TearAwayPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("TearAway").AddComponent<TearAwayPuzzle>();
			TearAwayPuzzlePiece[] pieces = new TearAwayPuzzlePiece[3];
			for (int i = 0; i < 3; i++)
			{
				// Three pieces lie at x = -1, 0 and 1. Only the piece at x = 1 is listed as
				// static, so it never has to be torn.
				pieces[i] = Piece<SpriteRenderer>(puzzle.transform, new Vector3(i - 1, 0, 0)).gameObject.AddComponent<TearAwayPuzzlePiece>();
			}
			Set(puzzle, "_pieces", pieces);
			Set(puzzle, "_staticPieces", new[] { pieces[2] });
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// This 0.05 nudge of the left piece is expected not to tear it. The middle piece is then
		// pulled 2 units up.
		DragWorld(new Vector3(-1, 0, 0), new Vector3(-1, 0.05f, 0));
		DragWorld(new Vector3(0, 0, 0), new Vector3(0, 2, 0));
		Seconds(1);
		// The left loose piece is still attached, so there is no completion yet. Pulling it 2
		// units down completes the puzzle.
		Assert.Equal(0, completed());
		DragWorld(new Vector3(-1, 0, 0), new Vector3(-1, -2, 0));
		Frames(1);
		Assert.Equal(1, completed());
	}

	/// <summary>A swapping puzzle of pieces in a row, each a neighbour of the next.</summary>
	private SwappingPuzzle Swapping(SwappingPuzzlePiece[] pieces)
	{
		World();
		SwappingPuzzle puzzle = null;
		Engine.Build(() =>
		{
			Transform holder = new GameObject("Pieces").transform;
			for (int i = 0; i < pieces.Length; i++)
			{
				// Pieces are placed left to right at x = i - 1 under one holder, each with a
				// Touchable, slicer metadata and the piece component.
				GameObject piece = Piece<MeshRenderer>(holder, new Vector3(i - 1, 0, 0)).gameObject;
				piece.AddComponent<Touchable>();
				piece.AddComponent<ImageSlicerMetadata>();
				pieces[i] = piece.AddComponent<SwappingPuzzlePiece>();
			}
			// Neighbours are the pieces whose index differs by one. For three pieces, the middle
			// piece has both ends, and each end has only the middle.
			for (int i = 0; i < pieces.Length; i++)
				Set(pieces[i].GetComponent<ImageSlicerMetadata>(), "_neighbors", Array.ConvertAll(Array.FindAll(pieces, p => Mathf.Abs(Array.IndexOf(pieces, p) - i) == 1), p => p.gameObject));
			GameObject go = new GameObject("Swapping");
			go.AddComponent<MeshImageSlicer>();
			puzzle = go.AddComponent<SwappingPuzzle>();
			// The holder is parented only after the slicer and puzzle components exist on the new
			// object.
			holder.SetParent(go.transform, false);
			Set(puzzle, "_pieces", pieces);
		});
		// Sixty frames pass before returning. After them, the two-piece test expects the pieces
		// already out of place.
		Frames(60);
		return puzzle;
	}

	[Fact]
	public void P16_SwappingMixedPiecesBackByTappingPairsSolvesTheSwappingPuzzle()
	{
		SwappingPuzzlePiece[] pieces = new SwappingPuzzlePiece[3];
		SwappingPuzzle puzzle = Swapping(pieces);
		Func<int> completed = Completions(puzzle);
		foreach (SwappingPuzzlePiece piece in pieces)
		{
			// Pieces already in place are skipped. Each other piece is tapped where it is and then
			// at its own start position, swapping it home.
			if (piece.IsSolved) continue;
			Assert.Equal(0, completed());
			Tap(At(piece.Position));
			Tap(At(piece.StartPosition));
			Frames(60);
		}
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P16_ATwoPiecePuzzleStartsSwappedAndOneSwapSolvesIt()
	{
		SwappingPuzzlePiece[] pieces = new SwappingPuzzlePiece[2];
		SwappingPuzzle puzzle = Swapping(pieces);
		Func<int> completed = Completions(puzzle);
		Assert.False(puzzle.IsSolved);
		// Piece 0 is expected to begin on piece 1's start position, so tapping both pieces swaps
		// them back.
		Assert.Equal((Vector2)pieces[1].StartPosition, pieces[0].Position);
		Tap(At(pieces[0].Position));
		Tap(At(pieces[1].Position));
		Frames(60);
		Assert.Equal(1, completed());
		AssertNoException();
	}

	[Fact]
	public void P13_TappingThePolaroidThenShakingItAboutDevelopsAndSolvesIt()
	{
		World();
		PolaroidPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Polaroid").AddComponent<PolaroidPuzzle>();
			PolaroidPuzzleImageExpandedDimensions dimensions = Child<PolaroidPuzzleImageExpandedDimensions>(puzzle.transform, new Vector3(0, 1, 0), "Dimensions");
			// The dimensions object uses its own transform as its start position.
			Set(dimensions, "_startPosition", dimensions.transform);
			PolaroidPuzzleImage image = Piece<Touchable>(puzzle.transform, new Vector3(0, 1, 0), "Image").gameObject.AddComponent<PolaroidPuzzleImage>();
			Set(image, "_dimensions", dimensions);
			Set(puzzle, "_dimensions", dimensions);
			Set(puzzle, "_image", image);
			Set(puzzle, "_dot", Piece<Touchable>(puzzle.transform, new Vector3(0, -3, 0), "Dot").gameObject.AddComponent<PolaroidPuzzleDot>());
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// Tapping the dot at (0,-3) starts the puzzle. Three seconds are allowed before Started is
		// checked.
		Tap(At(new Vector3(0, -3, 0)));
		Seconds(3);
		Assert.True(puzzle.Started);
		PointerDown(At(new Vector3(0, 1, 0)));
		// Holds the image at (0,1) and shakes it between x = 1 and x = -1 four times without
		// completing. Two more shakes and the release then complete it.
		for (int i = 0; i < 4; i++) PointerMove(At(new Vector3(i % 2 == 0 ? 1 : -1, 1, 0)));
		Frames(2);
		Assert.Equal(0, completed());
		for (int i = 0; i < 2; i++) PointerMove(At(new Vector3(i % 2 == 0 ? 1 : -1, 1, 0)));
		PointerUp();
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P11_TappingTheDotThenShakingThePhotoDevelopsAndSolvesIt()
	{
		World();
		PhotoPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("Photo").AddComponent<PhotoPuzzle>();
			Set(puzzle, "_polaroid", Child<CanvasGroup>(puzzle.transform, Vector3.zero, "Polaroid").gameObject.AddComponent<PhotoPuzzlePolaroid>());
			Set(puzzle, "_touchable", Piece<Touchable>(puzzle.transform, new Vector3(0, 1, 0), "Touch"));
			Set(puzzle, "_dot", Piece<UISimpleButton>(puzzle.transform, new Vector3(0, -3, 0), "Dot"));
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// Tapping the dot starts the photo. The shake is between x = 0.5 and x = -0.5: eighteen
		// moves are not enough, and four more plus the release complete it.
		Tap(At(new Vector3(0, -3, 0)));
		Seconds(1);
		PointerDown(At(new Vector3(0, 1, 0)));
		for (int i = 0; i < 18; i++) PointerMove(At(new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 1, 0)));
		Frames(2);
		Assert.Equal(0, completed());
		for (int i = 0; i < 4; i++) PointerMove(At(new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 1, 0)));
		PointerUp();
		Frames(1);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P8_DroppingTheMissingTermOnTheAnswerSolvesTheMathPuzzleAndAWrongOneDoesNot()
	{
		World();
		MathPuzzle puzzle = null;
		Engine.Build(() =>
		{
			Canvas canvas = WorldCanvas();
			RectTransform grid = Rect(canvas.transform, new Vector3(0, -2, 0), 2, "Grid");
			grid.gameObject.AddComponent<CanvasGroup>();
			// The grid has four columns of 0.4 cells with 0.1 spacing. The template piece has one
			// Image target and one Text child.
			GridLayoutGroup layout = grid.gameObject.AddComponent<GridLayoutGroup>();
			layout.cellSize = new Vector2(0.4f, 0.4f);
			layout.spacing = new Vector2(0.1f, 0.1f);
			layout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
			layout.constraintCount = 4;
			RectTransform template = Rect(grid, grid.position, 0.4f, "Template");
			MathPuzzlePiece piece = template.gameObject.AddComponent<MathPuzzlePiece>();
			Set(piece, "_targets", new Graphic[] { template.gameObject.AddComponent<Image>() });
			Set(piece, "_text", Rect(template, template.position, 0.4f, "Text").gameObject.AddComponent<Text>());
			puzzle = Rect(canvas.transform, Vector3.zero, 1, "Math").gameObject.AddComponent<MathPuzzle>();
			Set(puzzle, "_pieceTemplate", piece);
			Set(puzzle, "_answerField", Rect(canvas.transform, new Vector3(0, 2, 0), 0.5f, "Answer").gameObject.AddComponent<Image>());
			Set(puzzle, "_firstTermLabel", Rect(canvas.transform, new Vector3(-1, 3, 0), 0.4f, "First").gameObject.AddComponent<Text>());
			Set(puzzle, "_solutionLabel", Rect(canvas.transform, new Vector3(1, 3, 0), 0.4f, "Solution").gameObject.AddComponent<Text>());
			// Both flags are set before the build ends.
			Set(puzzle, "_isFirstPuzzle", true);
			Set(puzzle, "_isFinalPuzzle", true);
		});
		Frames(2);
		puzzle.StartPuzzle();
		Seconds(1.5f);
		Func<int> completed = Completions(puzzle);
		// The first-term label's trailing '+' and spaces are trimmed off, and the solution label's
		// leading '=' and spaces. For labels "3 +" and "= 7", missing is "4".
		int first = int.Parse(Get<Text>(puzzle, "_firstTermLabel").text.TrimEnd('+', ' '));
		string missing = (int.Parse(Get<Text>(puzzle, "_solutionLabel").text.TrimStart('=', ' ')) - first).ToString();
		MathPuzzlePiece[] pieces = puzzle.GetComponentInParent<Canvas>().GetComponentsInChildren<MathPuzzlePiece>();
		// Any piece whose text differs from the missing term will do as the wrong piece.
		MathPuzzlePiece wrong = Array.Find(pieces, p => Get<Text>(p, "_text").text != missing);
		Vector3 home = wrong.transform.position;
		// Dropped at (1.5,2), beside the 0.5 answer field at (0,2). The test expects the piece to
		// go back to within 0.01 of where it started.
		DragWorld(home, new Vector3(1.5f, 2, 0));
		Seconds(1);
		Assert.True(Vector3.Distance(home, wrong.transform.position) < 0.01f, "dropped beside the answer, the piece went to " + wrong.transform.position);
		// The wrong piece is dropped on the answer from wherever it now is. The test expects
		// GotWrong to be set with no completion.
		DragWorld(wrong.transform.position, new Vector3(0, 2, 0));
		Seconds(1);
		Assert.True(puzzle.GotWrong);
		Assert.Equal(0, completed());
		// Dropping the piece that shows the missing term on the answer completes the puzzle.
		DragWorld(Array.Find(pieces, p => Get<Text>(p, "_text").text == missing).transform.position, new Vector3(0, 2, 0));
		Frames(1);
		Assert.Equal(1, completed());
	}
}

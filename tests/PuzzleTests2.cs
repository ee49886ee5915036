/*
 * Builds the navigation and note-stream puzzles in code, taps short of their goal to check that no
 * completion is counted, then taps the goal and expects exactly one.
 */
using System;
using System.Collections.Generic;
using Puzzles.Navigation;
using Puzzles.NoteStream;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The photo app and roller puzzles have no completion rule, so no test can reach their complete event.
public class PuzzleTests2 : TestBase
{

	/// <summary>
	/// Hooks a counter onto the complete event and returns a reader for it; completions raised
	/// before this call are not counted.
	/// </summary>
	private static Func<int> Completions(AbstractPuzzle puzzle)
	{
		int n = 0;
		puzzle.OnPuzzleCompleteEvent += p => n++;
		return () => n;
	}

	[Fact]
	public void P9_TappingTheEndOfTheRouteCompletesAndTappingShortOfItDoesNot()
	{
		World();
		NavigationPuzzle puzzle = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Navigation");
			// The 6 by 2 box is centred on the puzzle and reaches x from -3 to 3, so it covers the
			// three points at local x 0, 1 and 2 and both tap positions below.
			go.AddComponent<BoxCollider2D>().size = new Vector2(6, 2);
			puzzle = go.AddComponent<NavigationPuzzle>();
			List<NavigationPuzzlePoint> points = new List<NavigationPuzzlePoint>();
			for (int i = 0; i < 3; i++)
			{
				GameObject p = new GameObject("Point");
				p.transform.SetParent(go.transform, false);
				p.transform.localPosition = new Vector3(i, 0, 0);
				points.Add(p.AddComponent<NavigationPuzzlePoint>());
			}
			Set(puzzle, "_points", points);
			Set(puzzle, "_touchable", go.AddComponent<Touchable>());
			Set(puzzle, "_camera", Cam);
			// 2 is the local x of the last point (i = 2), so the goal is the end of the route.
			Set(puzzle, "_solutionPosition", 2f);
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		// x 1.5 lies between the second and third points, short of the solution position.
		Tap(At(new Vector3(1.5f, 0.5f, 0)));
		Seconds(3);
		Assert.Equal(0, completed());
		// x 2.5 lies past the last point, at the end of the route.
		Tap(At(new Vector3(2.5f, 0.5f, 0)));
		Seconds(3);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P10_TappingEnoughNotesCompletesAndFewerDoNot()
	{
		World();
		NoteStreamPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("NoteStream").AddComponent<NoteStreamPuzzle>();
			Set(puzzle, "_endPuzzleThreshold", 3f);
			for (int i = 0; i < 3; i++)
			{
				GameObject note = new GameObject("Note");
				note.transform.SetParent(puzzle.transform, false);
				// Notes sit at x -1.5, 0 and 1.5 (i * 1.5 - 1.5), one apart enough for each tap to
				// hit only its own collider.
				note.transform.localPosition = new Vector3(i * 1.5f - 1.5f, 0, 0);
				note.AddComponent<BoxCollider2D>();
				Set(note.AddComponent<NoteStreamPuzzleNote>(), "_note", note.transform);
			}
		});
		Frames(1);
		puzzle.StartPuzzle();
		Func<int> completed = Completions(puzzle);
		Tap(At(puzzle.transform.GetChild(0).position));
		Tap(At(puzzle.transform.GetChild(1).position));
		Seconds(3);
		// Two of three notes with a threshold of 3 must not complete; the third tap below must.
		Assert.Equal(0, completed());
		Tap(At(puzzle.transform.GetChild(2).position));
		Seconds(3);
		Assert.Equal(1, completed());
	}
}

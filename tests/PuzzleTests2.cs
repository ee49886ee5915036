using System;
using System.Collections.Generic;
using Puzzles.Navigation;
using Puzzles.NoteStream;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// P12 (photo app) and P15 (roller) have no completion rule in the first commit, so no test can reach their complete event.
// P9 and P10 set a target from the player's taps, but nothing moves the current position to it: each test drives the tap
// as far as the code goes, then sets the position (as a mover would) to check the solve rule raises the complete event.
public class PuzzleTests2 : TestBase
{

	private static Func<int> Completions(AbstractPuzzle puzzle)
	{
		int n = 0;
		puzzle.OnPuzzleCompleteEvent += p => n++;
		return () => n;
	}

	[Fact]
	public void P9_TappingAheadOnTheRouteSetsTheTargetAndReachingTheEndCompletes()
	{
		World();
		NavigationPuzzle puzzle = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Navigation");
			go.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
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
			Set(puzzle, "_solutionPosition", 2f);
		});
		Frames(1);
		Func<int> completed = Completions(puzzle);
		Tap(At(new Vector3(1.5f, 0.5f, 0)));
		Assert.Equal(1.5f, Get<float>(puzzle, "_targetPosition"), 3);
		Assert.Equal(0, completed());
		Set(puzzle, "_currentPosition", 2f);
		Frames(2);
		Assert.Equal(1, completed());
	}

	[Fact]
	public void P10_TappingANoteDrawsTheStripOnAndReachingTheEndCompletes()
	{
		World();
		NoteStreamPuzzle puzzle = null;
		Engine.Build(() =>
		{
			puzzle = new GameObject("NoteStream").AddComponent<NoteStreamPuzzle>();
			GameObject note = new GameObject("Note");
			note.transform.SetParent(puzzle.transform, false);
			note.AddComponent<BoxCollider2D>();
			Set(note.AddComponent<NoteStreamPuzzleNote>(), "_note", note.transform);
		});
		Frames(1);
		puzzle.StartPuzzle();
		Func<int> completed = Completions(puzzle);
		Tap(At(puzzle.transform.GetChild(0).position));
		Assert.Equal(1f, Get<float>(puzzle, "_targetPosition"));
		Assert.Equal(0, completed());
		Set(puzzle, "_currentPosition", 25f);
		Frames(2);
		Assert.Equal(1, completed());
	}
}

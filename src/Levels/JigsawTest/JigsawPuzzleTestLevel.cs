/*
 * Subscribes one completion handler to both an inner and an outer puzzle at start, and logs each
 * puzzle's name as it completes.
 */
using UnityEngine;

namespace Levels.JigsawTest
{
  public class JigsawPuzzleTestLevel : AbstractLevel
  {
    [SerializeField]
    AbstractPuzzle _inner;

    [SerializeField]
    AbstractPuzzle _outer;

    protected override void Start()
    {
      base.Start();
      _inner.OnPuzzleCompleteEvent += OnPuzzleComplete;
      _outer.OnPuzzleCompleteEvent += OnPuzzleComplete;
    }

    void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
      Debug.Log("Puzzle Complete: " + puzzle.Name);
    }
  }
}

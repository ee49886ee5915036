/*
 * A level with no members of its own, behaving exactly as AbstractLevel does.
 */
using UnityEngine;
using Puzzles.Swapping;

namespace Levels.SwappingPuzzleTest
{
  public class SwappingPuzzleTestLevel : AbstractLevel
  {

  }
}

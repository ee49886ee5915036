/*
 * A level with no members of its own, behaving exactly as AbstractLevel does.
 */
using UnityEngine;

namespace Levels.BlinkingTest
{
  public class BlinkingTestLevel : AbstractLevel
  {

  }
}

/*
 * A level with no members of its own, relying wholly on AbstractLevel's inherited behaviour.
 */
using UnityEngine;

namespace Levels.TestNavButton
{
  public class TestNavButtonLevel : AbstractLevel
  {
  }
}

/*
 * Keeps a nav button hidden from start and reveals it once this panel's content node completes.
 */
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelTitlePanel : AbstractTogetherLevelPanel
  {
    [SerializeField]
    NavButton _navButton;

    protected override void Start()
    {
      base.Start();
      _navButton.SetStateImmediate(NavButtonState.Hidden);
    }

    protected override void OnNodeComplete()
    {
      base.OnNodeComplete();
      _navButton.SetState(NavButtonState.Visible);
    }
  }
}

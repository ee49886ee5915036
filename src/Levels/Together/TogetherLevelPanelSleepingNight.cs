/*
 * Keeps a nav button hidden at start, then reveals it and enables its controller input when the
 * panel starts.
 */
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelPanelSleepingNight : AbstractTogetherLevelInteractivePanel
  {
    [SerializeField]
    NavButton _navButton;

    protected override void Start()
    {
      base.Start();
      _navButton.SetStateImmediate(NavButtonState.Hidden);
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      _navButton.SetState(NavButtonState.Visible);
      _navButton.ControllerInputEnabled = true;
    }
  }
}

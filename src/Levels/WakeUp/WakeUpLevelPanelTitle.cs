/*
 * Title panel whose button click completes its content node, subscribed in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelTitle : AbstractWakeUpLevelPanel
  {
	  [SerializeField]
	  private NavButton _button;

    protected override void Start()
    {
      base.Start();

      _button.OnClickEvent += CompleteContentNode;
    }
  }
}

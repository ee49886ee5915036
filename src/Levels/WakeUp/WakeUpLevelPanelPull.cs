using UnityEngine;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelPull : AbstractWakeUpLevelPanel
  {
    [SerializeField]
    private WakeUpLevelPanelPullPaintObject _paint;
    [SerializeField]
    private TouchHint _touchHint;

    protected override void Start()
    {
      base.Start();
      _paint.OnCompleteAction += OnMinigameComplete;
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      TimeDelayedCallback(3f, _touchHint.Play);
      CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.WakeUp_FlorenceHandMonoChrome, null);
    }

    private void OnMinigameComplete()
    {
      CursorManager.Instance.DisableControllerCursor();
      CompleteContentNode();
      _touchHint.Stop();
    }
  }
}

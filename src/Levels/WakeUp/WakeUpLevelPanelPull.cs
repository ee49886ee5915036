/*
 * Pull panel: when the panel starts, it enables a controller cursor and schedules a touch hint
 * after 3 seconds. When the paint object reports completion, it disables that cursor, completes
 * the content node and stops the hint.
 */
using UnityEngine;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelPull : AbstractWakeUpLevelPanel
  {
    [SerializeField]
    private WakeUpLevelPanelPullPaintObject _paint;
    [SerializeField]
    private TouchHint _touchHint;

    private bool _minigameComplete;

    protected override void Start()
    {
      base.Start();
      _paint.OnCompleteAction += OnMinigameComplete;
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      TimeDelayedCallback(3f, PlayTouchHint);
      CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.WakeUp_FlorenceHandMonoChrome, null);
    }

    private void PlayTouchHint()
    {
      // Skipped if the pull has already finished during the 3-second delay.
      if (!_minigameComplete)
        _touchHint.Play();
    }

    private void OnMinigameComplete()
    {
      _minigameComplete = true;
      CursorManager.Instance.DisableControllerCursor();
      CompleteContentNode();
      _touchHint.Stop();
    }
  }
}

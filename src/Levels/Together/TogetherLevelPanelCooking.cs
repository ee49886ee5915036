/*
 * When the panel starts, shows a progress bar and enables controller input for a cooking minigame.
 * Each frame the bar eases toward game progress divided by _targetProgress. Once progress reaches
 * the target, input is disabled and the content node is completed, only once thanks to
 * _isComplete.
 */
using Levels.Minigames;
using Levels.Minigames.Cooking;
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelPanelCooking : AbstractTogetherLevelInteractivePanel
  {
    [Header("Cooking")]

    [SerializeField]
    MinigameProgressBar _bar;

    [SerializeField, Range(0.5f, 10)]
    float _targetProgress = 5;

    [SerializeField]
    CookingMinigame _game;

    bool _isComplete;

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      _bar.Show();
      _game.ControllerInputEnabled = true;
    }

    protected override void Update()
    {
      base.Update();
      _bar.Value = Mathf.Lerp(_bar.Value, _game.Progress / _targetProgress, LocalDeltaTime * 10);

      // The bar keeps easing after completion; only the completion check is latched.
      if (_isComplete) return;

      if(_game.Progress >= _targetProgress)
      {
        _isComplete = true;
        OnComplete();
      }
    }

    void OnComplete()
    {
      _game.ControllerInputEnabled = false;
      _game.DisableInput();
      CompleteContentNode();
    }
  }
}

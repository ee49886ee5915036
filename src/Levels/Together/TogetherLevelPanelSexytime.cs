/*
 * Fills a progress bar from the summed magnitudes of the interaction deltas a minigame reports,
 * and completes the content node once the sum reaches _maximumDelta. Until then, the sum drains
 * whenever no interaction has arrived for RETURN_DELAY seconds, so the bar only fills under steady
 * input.
 */
using UnityEngine;
using Levels.Minigames;
using Levels.Minigames.Sexytime;

namespace Levels.Together
{
  public class TogetherLevelPanelSexytime : AbstractTogetherLevelInteractivePanel
  {
    const float RETURN_DELAY = 0.2f;

    [Header("Sexytime")]

    [SerializeField]
    MinigameProgressBar _bar;

    [SerializeField]
    float _maximumDelta = 30;

    [SerializeField]
    float _returnTime = 10;

    [SerializeField]
    SexytimeMinigame _sexytimeGame;

    bool _isComplete;
    float _lastInteractionTime;
    float _currentDelta;

    protected override void Awake()
    {
      base.Awake();
      _sexytimeGame.OnInteractionEvent += OnInteraction;
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      _bar.Show();
    }

    void OnInteraction(Vector2 normalizedDelta)
    {
      _lastInteractionTime = Time.time;
      // Uses the magnitude, so movement in any direction adds to progress.
      _currentDelta += normalizedDelta.magnitude;

      if(_currentDelta >= _maximumDelta) OnComplete();
    }

    void OnComplete()
    {
      CompleteContentNode();
      _isComplete = true;
    }

    protected override void Update()
    {
      base.Update();
      _bar.Value = Mathf.Lerp(_bar.Value, _currentDelta / _maximumDelta, LocalDeltaTime * 10);
      
      if (_isComplete) return;

      // Drains the full range in _returnTime seconds. With the defaults, that is 30 / 10 = 3 units
      // per second.
      if (Time.time - _lastInteractionTime > RETURN_DELAY) _currentDelta -= (_maximumDelta / _returnTime) * LocalDeltaTime;

      // The clamp keeps the bar fraction between 0 and 1 and stops the drain from going negative.
      _currentDelta = Mathf.Clamp(_currentDelta, 0, _maximumDelta);
    }
  }
}

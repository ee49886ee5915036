/*
 * Counts solved selections from a work minigame, pumping the progress bar on each one and easing
 * it toward matches over _requiredMatches. When the matches reach the requirement, it completes
 * the game. After half a second it hides the bar, and after another half second it completes the
 * content node.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Work;
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelPanelWork : AbstractTogetherLevelInteractivePanel
  {
    const float BAR_LERP_SPEED = 10;

    [Header("Visual Components")]

    [SerializeField]
    MinigameProgressBar _bar;

    [Header("Puzzle")]

    [SerializeField]
    int _requiredMatches = 4;

    [SerializeField]
    WorkMinigame _workGame;

    int _matches;

    protected override void Awake()
    {
      base.Awake();
      _workGame.OnSelectionSolved += OnSelectionSolved;
    }

    protected override void Update()
    {
      base.Update();
      // Eases the bar toward the match fraction; for example, 2 of 4 matches moves it toward 0.5.
      _bar.Value = Mathf.Lerp(_bar.Value, _matches / (float)_requiredMatches, LocalDeltaTime * BAR_LERP_SPEED);
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      StartCoroutine(coroutine_Start());
    }

    void OnSelectionSolved()
    {
      _matches += 1;
      _bar.Pump();

      if(_matches >= _requiredMatches)
      {
        StartCoroutine(coroutine_Complete());        
      }
    }

    IEnumerator coroutine_Start()
    {
      // Waits one frame before showing the bar and starting the game.
      yield return null;
      _bar.Show();

      _workGame.StartGame();
    }

    IEnumerator coroutine_Complete()
    {
      _workGame.CompleteGame();
      yield return WaitForSeconds(0.5f);
      _bar.Hide();
      yield return WaitForSeconds(0.5f);
      CompleteContentNode();
    }
  }
}

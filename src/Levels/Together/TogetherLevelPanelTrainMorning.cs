/*
 * Counts texting-minigame interactions toward _requiredInteractions and eases a progress bar
 * toward that fraction. When the count is reached, it completes the game, then completes the
 * content node after two half-second waits. A looping coroutine started in Awake scrolls the
 * background blur's UV rect sideways. When the node completes, the heart achievement is set if the
 * game reports that only hearts were used.
 */
using System.Collections;
using System.Collections.Generic;
using Levels.Minigames;
using Levels.Minigames.Texting;
using PunkAchievements;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Together
{
  public class TogetherLevelPanelTrainMorning : AbstractTogetherLevelInteractivePanel
  {
    [Header("Visual Components")]

    [SerializeField]
    MinigameProgressBar _bar;

    [Header("Game")]

    [SerializeField]
    int _requiredInteractions = 3;

    [SerializeField]
    TextingMinigame _game;

    [Header("Tram Visuals")]

    [SerializeField]
    RawImage _backgroundBlur;

    public Vector3 Test;

    int _interactions;

    protected override void Awake()
    {
      base.Awake();
      _game.OnInteractionEvent += OnGameInteraction;
      StartCoroutine(coroutine_TramAnimation());
    }

    protected override void Update()
    {
      base.Update();
      _bar.Value = Mathf.Lerp(_bar.Value, _interactions / (float)_requiredInteractions, LocalDeltaTime * 10);
    }

    void OnGameInteraction()
    {
      _interactions += 1;
      // Clamping caps the bar fraction at 1, for example 3/3, even if more interactions arrive.
      _interactions = Mathf.Clamp(_interactions, 0, _requiredInteractions);

      if(_interactions >= _requiredInteractions)
      {
        StartCoroutine(coroutine_Complete());
        _game.OnComplete();
      }
    }
    
    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      StartCoroutine(coroutine_Start());
    }

    IEnumerator coroutine_Start()
    {
      // Waits one frame before showing the bar and starting the game.
      yield return null;
      _bar.Show();
      _game.StartGame();
    }

    protected override void OnNodeComplete()
    {
      if(_game.OnlyUsedHearts)
      {
        AchievementManager.Instance.SetAchievement(Achievement.ID.Heart);
      }

      base.OnNodeComplete();
    }

    IEnumerator coroutine_Complete()
    {
      yield return WaitForSeconds(0.5f);
      _bar.Hide();
      yield return WaitForSeconds(0.5f);
      CompleteContentNode();
    }

    IEnumerator coroutine_TramAnimation()
    {
      float x = 0;

      // Keeps looping until the image is unassigned or destroyed, because Unity's null check
      // treats a destroyed object as null.
      while(_backgroundBlur != null)
      {
        x += 2 * LocalDeltaTime;
        // Scrolls two UV widths per second. Repeat wraps x back into 0 to 1, so 0.9 plus a step of
        // 0.2 becomes 0.1.
        x = Mathf.Repeat(x, 1);
        Rect r = new Rect(x, 0, 1, 1);
        _backgroundBlur.uvRect = r;

        yield return null;
      }
    }
  }
}

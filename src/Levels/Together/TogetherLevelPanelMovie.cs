/*
 * Counts interactions from a conversation minigame toward _requiredInteractions and eases a
 * progress bar toward the completed fraction each frame. When the count is reached, it tells the
 * game it is complete. After half a second it hides the bar, and after another half second it
 * completes the content node.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Conversation;
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelPanelMovie : AbstractTogetherLevelInteractivePanel
  {
    [Header("Visual Components")]

    [SerializeField]
    MinigameProgressBar _bar;

    [Header("Game")]

    [SerializeField]
    int _requiredInteractions = 4;

    [SerializeField]
    ConversationMinigame _game;

    int _interactions;

    protected override void Awake()
    {
      base.Awake();
      _game.OnInteractionEvent += OnGameInteraction;
    }

    protected override void Update()
    {
      base.Update();
      _bar.Value = Mathf.Lerp(_bar.Value, _interactions / (float)_requiredInteractions, LocalDeltaTime * 10);
    }

    void OnGameInteraction()
    {
      _interactions += 1;
      // Clamping caps the bar fraction at 1, for example 4/4, even if more interactions arrive.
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
      // Waits one frame before showing the bar.
      yield return null;
      _bar.Show();
    }

    IEnumerator coroutine_Complete()
    {
      yield return WaitForSeconds(0.5f);
      _bar.Hide();
      yield return WaitForSeconds(0.5f);
      CompleteContentNode();
    }
  }
}

/*
 * Wraps a food minigame in a panel. Once the content node starts, it waits a frame, shows the
 * progress bar and starts the game. Each food interaction pumps the bar, adds to the count and
 * triggers an eating or drinking animation. When the game reports completion, the bar hides and
 * the content node completes after two half-second waits. A separate loop triggers the second
 * animator's eating animation at random intervals for as long as the panel runs.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Levels.Minigames;
using Levels.Minigames.Food;

namespace Levels.Together
{
  public class TogetherLevelPanelBreakfast : AbstractTogetherLevelInteractivePanel
  {
    #region CONSTANTS

    private const string EATING_TRIGGER_PROPERTY = "Eating";
    private const string DRINKING_TRIGGER_PROPERTY = "Drinking";

    private const string COFFEE_FOOD_TAG = "Coffee";

    private const float BAR_LERP_SPEED = 10f;

    #endregion

    #region SERIALIZABLE PROPERTIES

    [Header("Visual Elements")]
    [SerializeField]
    private MinigameProgressBar _bar;
    
    [SerializeField]
    private FoodMinigame _game;
    
    [SerializeField]
    private Animator _florenceAnimator;

    [SerializeField]
    private Animator _krishAnimator;

    #endregion

    #region PRIVATE PROPERTIES

    private int _totalInteractionCount;
    private int _interactionCount;

    #endregion
    
    #region OVERRIDE METHODS
    
    protected override void Awake()
    {
      base.Awake();

      _game.OnCompleteEvent += OnComplete;
      _game.OnFoodInteractionEvent += OnFoodInteraction;
    }

    protected override void Start()
    {
      base.Start();

      // Update divides the interaction count by this total, so the bar target is the fraction of
      // interactions done.
      _totalInteractionCount = _game.TotalInteractionCount;

      StartCoroutine(coroutine_KrishEatAnimation());
    }

    protected override void Update()
    {
      base.Update();

      // Eases the bar toward the completed fraction; e.g. 3 of 6 interactions targets 0.5, closing
      // the gap at ten times local delta time per frame.
      _bar.Value = Mathf.Lerp(_bar.Value, (float)_interactionCount / (float)_totalInteractionCount, LocalDeltaTime * BAR_LERP_SPEED);
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();

      StartCoroutine(coroutine_Start());
    }

    #endregion

    #region PRIVATE METHODS

    private void OnComplete()
    {
      StartCoroutine(coroutine_Complete());
    }

    private void OnFoodInteraction(FoodMinigameItem item)
    {
      _bar.Pump();

      ++_interactionCount;

      // Matches by GameObject name, so only an item named exactly "Coffee" plays the drinking
      // animation.
      if (item.gameObject.name == COFFEE_FOOD_TAG)
      {
        _florenceAnimator.SetTrigger(DRINKING_TRIGGER_PROPERTY);
      }
      else
      {
        _florenceAnimator.SetTrigger(EATING_TRIGGER_PROPERTY);
      }
    }

    private IEnumerator coroutine_Start()
    {
      yield return null;

      _bar.Show();
      _game.StartGame();
    }

    private IEnumerator coroutine_Complete()
    {
      _game.CompleteGame();

      yield return WaitForSeconds(0.5f);
      _bar.Hide();
      yield return WaitForSeconds(0.5f);

      CompleteContentNode();

      yield break;
    }

    private IEnumerator coroutine_KrishEatAnimation()
    {
      while (true)
      {
        // The gap between triggers is a random 2 to 4 seconds. The loop never ends, so it runs
        // until the coroutine is stopped by disabling or destroying the object.
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));

        _krishAnimator.SetTrigger(EATING_TRIGGER_PROPERTY);
      }
    }

    #endregion
  }
}

/*
 * Runs a two-choice conversation minigame. On Awake it gathers localization terms found under
 * minigame/mom/ plus the level key. After StartGame it repeatedly shows a pair of
 * MomTalkingMinigameChoice instances cloned from a hidden template. Picking one records the
 * response per term index, raises OnInteractionEvent and hides both choices, then after one second
 * draws a new pair unless CompleteGame has run. ForceKey queues one or two specific terms for the
 * next pair only, and controller input moves a hover highlight between the two choices and
 * forwards interact presses to the hovered one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Levels.Minigames.MomTalking {
  public class MomTalkingMinigame : ControllerInputMonoBehaviour {
    [SerializeField]                 private RectTransform              _choiceContainer;
    [SerializeField]                 private MomTalkingMinigameChoice   _choiceTemplate;
    [HeaderAttribute("Audio")]
    [SerializeField]                 private FMODUnity.StudioEventEmitter _sfxSelection;
    [SerializeField]                 private FMODUnity.StudioEventEmitter _sfxRefresh;
    [SerializeField]                 private FMODUnity.StudioEventEmitter _sfxHover;
    [HeaderAttribute("Keys", order = -1)]
    [Comment("Loc key: minigame/mom/{?}")] [SerializeField] private string             _levelLocKey;
    [HeaderAttribute("Controller")]
    [SerializeField]                 private RectTransform              _selectionTransform;

    /// <summary>
    /// The current pair, with position 0 on top and 1 below; it is rebuilt by each SetupNewChoices.
    /// </summary>
    private MomTalkingMinigameChoice[] _choices;

    private RectTransform _rectTransform;
    private CanvasGroup   _canvasGroup;

    private Vector2 _startPosition;
    private Vector2 _startScale;

    /// <summary>
    /// _keys holds the term names, and _keyDisplayCount counts how often each term, by its index in
    /// _keys, was shown in a pair.
    /// </summary>
    private string[] _keys;
    private int[]    _keyDisplayCount;

    private bool _isComplete;

    private bool   _shouldOverride;
    private string _overrideKey;

    private bool   _shouldOverrideBoth;
    private string _overrideKeyBoth;

    public const string KEY_REPLACE = "{?}";
    public const string KEY_FORMAT = "minigame/mom/" + KEY_REPLACE;
    
    /// <summary>
    /// Maps a term index to how many times the player chose it. Every key is seeded with zero so
    /// the increment in OnChoiceInteraction always finds an entry, and the map is sent to analytics
    /// on completion.
    /// </summary>
    private Dictionary<int, int> _responseTracker;

    public event Action OnInteractionEvent;

    protected override void Awake() {
      base.Awake();

      _rectTransform = GetComponent<RectTransform>();
      _canvasGroup   = GetComponent<CanvasGroup>();

      _startPosition = _rectTransform.anchoredPosition;
      _startScale    = _rectTransform.localScale;

      // The template stays inactive so it never shows itself; InstanceTemplate turns it on only
      // while cloning.
      _choiceTemplate.gameObject.SetActive(false);

      // For example, a _levelLocKey of park gives the search term minigame/mom/park.
      string key = KEY_FORMAT.Replace(KEY_REPLACE, _levelLocKey);
      List<string> list = I2.Loc.LocalizationManager.GetTermsList(key);

      string log = "[MomTalkingMinigame] ".Colored(MoreColors.DodgerBlue) + "Getting loc keys for minigame. ";
      log += "Search Term: " + key.Colored(MoreColors.Gold);
      log += "\r\nKeys Found: " + list.Count.ToString().Bold().Colored(list.Count > 0 ? MoreColors.GreenYellow : MoreColors.Red);
      for (int i = 0; i < list.Count; i++)
      {
        log += "\r\n   " + list[i];
      }

      Debug.Log(log);
      _keys            = list.ToArray();
      _keyDisplayCount = new int[_keys.Length];

      _responseTracker = new Dictionary<int, int>();
      for (int i = 0; i < _keys.Length; i++)
      {
        _responseTracker.Add(i, 0);
      }
      
      // Show the selection marker only when a controller is the current input.
      _selectionTransform.gameObject.SetActive(GameCore.UsingController);
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      // Unsubscribe here as well, because the object can be destroyed before CompleteGame runs.
      GameCore.OnInputTypeChanged -= InputTypeChanged;
    }

    protected override void LateUpdate() {
      // ControllerInputEnabled is set true when a new pair is built and false once a choice is
      // picked.
      if (!ControllerInputEnabled) return;

      // Interact presses the hovered choice. While that choice stays pressed only the release is
      // checked, so the hover cannot move mid-press.
      if (ControllerUtils.InteractDown) {
        _choices[_hoveredIndex].OnPointerDown(null);
      } else if (_choices[_hoveredIndex].IsPressed) {
        if (ControllerUtils.InteractUp)
          _choices[_hoveredIndex].OnPointerUp(null);
      } else {
        int index = _hoveredIndex;

        // Up and down step the index and clamp it to the valid range. With two choices, Up on
        // index 0 stays 0, so nothing changes and no hover sound plays.
        if (ControllerUtils.Up) {
          index--;
          if (index < 0)
            index = 0;
        } else if (ControllerUtils.Down) {
          index++;
          if (index >= _choices.Length)
            index = _choices.Length - 1;
        }

        if (index != _hoveredIndex) {
          _choices[_hoveredIndex].IsHovered = false;
          _choices[index].IsHovered         = true;
          _hoveredIndex                     = index;

          _selectionTransform.position = _choices[index].transform.position;

          if (_sfxHover != null)
            _sfxHover.Play();
        }
      }
    }

    private void InputTypeChanged(GameCore.InputType input) {
      _selectionTransform.gameObject.SetActive(input == GameCore.InputType.Controller);

      // There is nothing to highlight before the first pair exists.
      if (_choices is not { Length: > 0 })
        return;

      switch (input) {
        case GameCore.InputType.Controller:
          // Switching to a controller restores the highlight on the last hovered choice and runs
          // Update right away.
          _choices[_hoveredIndex].IsHovered = true;
          Update();

          break;
        default:
          foreach (MomTalkingMinigameChoice choice in _choices)
            choice.IsHovered = false;

          break;
      }
    }

    private int _hoveredIndex;

    /// <summary>
    /// This must be called to begin; the first pair appears one frame later through
    /// coroutine_Start.
    /// </summary>
    public void StartGame() {
      _selectionTransform.gameObject.SetActive(GameCore.UsingController);
      GameCore.OnInputTypeChanged += InputTypeChanged;
      StartCoroutine(coroutine_Start());
    }

    public void CompleteGame() {
      _canvasGroup.interactable   = false;
      _canvasGroup.blocksRaycasts = false;
      // _isComplete stops a pending coroutine_OnChoiceInteraction from drawing another pair.
      _isComplete                 = true;

      GameCore.OnInputTypeChanged -= InputTypeChanged;
      
      AnalyticsManager.OnMinigameMomConversationCompleted(LevelManager.CurrentLevel.LevelInfo.SceneID, _responseTracker);
    }

    public int GetKeyDisplayCount(string key) {
      // Unknown keys report zero rather than failing.
      int index = Array.IndexOf(_keys, key);
      if (index < 0)
        return 0;

      return _keyDisplayCount[index];
    }

    /// <summary>
    /// The forced key applies to the next pair only, because SetupNewChoices clears the flag after
    /// use. The log reads the translation at language index 0.
    /// </summary>
    public void ForceKey(string key) {
      _shouldOverride = true;
      _overrideKey    = key;

      string translation = I2.Loc.LocalizationManager.GetTermData(key)
                                       .GetTranslation(0,
                                                       I2.Loc.eTransTag_Input.Any,
                                                       I2.Loc.eTransTag_Plural.Any);
      Debug.Log("Forcing key: " + translation);
    }

    /// <summary>
    /// Forces both keys of the next pair, which then appear in random order.
    /// </summary>
    public void ForceKey(string key1, string key2) {
      _shouldOverride     = true;
      _shouldOverrideBoth = true;

      _overrideKey     = key1;
      _overrideKeyBoth = key2;

      string translation1 = I2.Loc.LocalizationManager.GetTermData(key1)
                                        .GetTranslation(0,
                                                        I2.Loc.eTransTag_Input.Any,
                                                        I2.Loc.eTransTag_Plural.Any);

      string translation2 = I2.Loc.LocalizationManager.GetTermData(key2)
                                       .GetTranslation(0,
                                                       I2.Loc.eTransTag_Input.Any,
                                                       I2.Loc.eTransTag_Plural.Any);
      Debug.Log("Forcing keys: " + translation1 + " and " + translation2);
    }

    private void OnChoiceInteraction(int index) {
      // index is the choice's position in the pair, so it is mapped to the choice's term index
      // before counting.
      _responseTracker[_choices[index].KeyIndex]++;
      OnInteractionEvent?.Invoke();
      StartCoroutine(coroutine_OnChoiceInteraction(index));
    }

    /// <summary>
    /// Once one choice is pressed, both stop accepting input so a second pick cannot start.
    /// </summary>
    private void OnPointerDown(int index) {
      foreach (var choice in _choices) {
        choice.IsInteractive = false;
      }
    }

    private void SetupNewChoices() {
      // Old choices are destroyed before new ones are cloned into the container.
      _choiceContainer.DestroyChildren();

      _sfxRefresh.Play();

      // Random.Range with ints excludes the upper bound, so key1 is a valid index into _keys.
      int key1 = Random.Range(0, _keys.Length);
      int key2 = key1;

      if (_shouldOverride) {
        int index = Array.IndexOf(_keys, _overrideKey);
        if (index >= 0) key1 = index;
      }

      // With two forced keys, key2 takes the second one when it is found. Otherwise key2 is
      // redrawn until it differs from key1, which needs at least two entries in _keys.
      if (_shouldOverrideBoth) {
        int index = Array.IndexOf(_keys, _overrideKeyBoth);
        if (index >= 0) key2 = index;
        _shouldOverrideBoth = false;
      } else
        while (key1 == key2) key2 = Random.Range(0, _keys.Length);

      if (_shouldOverride) {
        // A forced pair is swapped half of the time, so the forced key lands on top or bottom at
        // random; the override is then spent.
        if (Random.value > 0.5f) {
          int index = key1;
          key1 = key2;
          key2 = index;
        }

        _shouldOverride = false;
      }

      MomTalkingMinigameChoice choiceA = InstanceTemplate();
      MomTalkingMinigameChoice choiceB = InstanceTemplate();

      choiceA.Setup(0, _keys[key1], key1);
      choiceB.Setup(1, _keys[key2], key2);

      choiceA.OnInteractionEvent += OnChoiceInteraction;
      choiceB.OnInteractionEvent += OnChoiceInteraction;

      choiceA.OnPointerDownEvent += OnPointerDown;
      choiceB.OnPointerDownEvent += OnPointerDown;

      // Positions 0 and 1 match the indices passed to Setup, which OnChoiceInteraction uses to
      // look up _choices.
      _choices = new[] {
        choiceA,
        choiceB
      };

      _keyDisplayCount[key1]++;
      _keyDisplayCount[key2]++;

      ControllerInputEnabled = true;
      
      // With a controller, the remembered hover index is highlighted on the fresh pair.
      if (GameCore.UsingController)
        _choices[_hoveredIndex].IsHovered = true;
    }

    private MomTalkingMinigameChoice InstanceTemplate() {
      // Activating the template first makes the clone start active, and the template is
      // deactivated again right after.
      _choiceTemplate.gameObject.SetActive(true);
      var newChoice = Instantiate(_choiceTemplate, _choiceContainer, true);
      _choiceTemplate.gameObject.SetActive(false);

      return newChoice;
    }

    private IEnumerator coroutine_Start() {
      // Waits one frame before the first pair is built.
      yield return null;
      SetupNewChoices();
    }

    private IEnumerator coroutine_OnChoiceInteraction(int index) {
      _sfxSelection.Play();
      HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
      // Controller input stays off until the next SetupNewChoices turns it back on.
      ControllerInputEnabled = false;

      foreach (var choice in _choices)
        choice.Hide();

      yield return WaitForSeconds(1f);

      if (!_isComplete) SetupNewChoices();
    }
  }
}

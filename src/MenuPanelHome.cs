/*
 * Builds the main menu from the player's progress. Awake reads whether the first and last playable
 * levels are complete and shows one of three button sets. It records the visible buttons, in
 * top-to-bottom order, in a list that drives controller navigation and the item count. The button
 * handlers either switch the menu state or start a scene load through the loading screen. Quitting
 * waits on the save-check dialogue and then fades to black when a fader exists.
 */
using Systems.DialogueBox;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelHome : AbstractMenuPanel
{
    #region Inspector Variables

    [Header("Buttons"), SerializeField]
    private UISimpleButton _newGameButton;
    [SerializeField]
    private UISimpleButton _continueButton;
    [SerializeField]
    private UISimpleButton _startButton;
    [SerializeField]
    private UISimpleButton _chaptersButton; // Only used after the game has been started, not first start.
    [SerializeField]
    private UISimpleButton _galleryButton;
    [SerializeField]
    private UISimpleButton _settingsButton;
    [SerializeField]
    private UISimpleButton _aboutButton;
    [SerializeField]
    private UISimpleButton _quitButton;
    #endregion

    #region Member Variables

    /// <summary>
    /// Stays zero until Awake has filled the list.
    /// </summary>
    protected override int GetItemsCount => _selectableButtons?.Count ?? 0;
    private System.Collections.Generic.List<UISimpleButton> _selectableButtons; // A list containing all the selectable buttons so that they may be used with controller navigation
    #endregion
    protected override void Awake()
    {
        base.Awake();

        // Player Progress
        bool gameBeenStarted = PlayerData.Data.IsLevelComplete(LevelManager.Instance.GetFirstPlayableLevel().LevelID);
        // Finishing the last playable level counts as completing the game, which is the third of
        // the three button layouts.
        bool gameBeenCompleted = PlayerData.Data.IsLevelComplete(LevelManager.Instance.GetLastPlayableLevel().LevelID);
        // The About button's font size and layout height are the normal baseline. They are later
        // copied onto whichever of Continue or New Game should not stand out.
        int normalButtonFontSize = _aboutButton.ButtonText.fontSize;
        float normalButtonHeight = _aboutButton.GetComponent<LayoutElement>().preferredHeight;

        // Setup
        _chaptersButton.gameObject.SetActive(false);
        // All progress-dependent buttons start hidden, and each branch below turns on only the
        // ones it needs.
        _startButton.gameObject.SetActive(false);
        _continueButton.gameObject.SetActive(false);
        _newGameButton.gameObject.SetActive(false);

        // Events - Core
        _aboutButton.OnClickEvent += OnAboutButtonPressed;
        // These handlers are always attached, even for the Chapters button, which stays hidden on
        // a first start.
        _settingsButton.OnClickEvent += OnSettingsButtonPressed;
        _chaptersButton.OnClickEvent += OnChaptersButtonPressed;
        _galleryButton.OnClickEvent += OnGalleryButtonPressed;
        _quitButton.OnClickEvent += OnQuitPressed;

        // Events - Conditional
        if (!gameBeenStarted)
        {
            // Not started: only Start is shown. Gallery, Settings, About and Quit follow it in
            // navigation order.
            _startButton.gameObject.SetActive(true);
            _startButton.OnClickEvent += OnStartPressed;
            _selectableButtons = new System.Collections.Generic.List<UISimpleButton>()
            {
                _startButton,
                _galleryButton,
                _settingsButton,
                _aboutButton,
                _quitButton
            };
        }
        else
        {
            // Started: Chapters is shown whether or not the game is complete.
            _chaptersButton.gameObject.SetActive(true);
            // Continue
            if (!gameBeenCompleted)
            {
                // Set New Game to be prominent if exhibition mode is enabled, otherwise set Continue to be prominent
                _continueButton.gameObject.SetActive(true);
                _newGameButton.gameObject.SetActive(true);

                _newGameButton.OnClickEvent += OnNewGamePressed;
                _continueButton.OnClickEvent += OnContinuePressed;

                // Prominence
                if (PlayerData.Data.ExhibitionModeActive)
                {
                    // With exhibition mode on, Continue is shrunk to the normal size, which leaves
                    // New Game as the larger button.
                    _continueButton.ButtonText.fontSize = normalButtonFontSize;
                    _continueButton.GetComponent<LayoutElement>().preferredHeight = normalButtonHeight;
                }
                else
                {
                    // Otherwise New Game is shrunk, so Continue stays prominent.
                    _newGameButton.ButtonText.fontSize = normalButtonFontSize;
                    _newGameButton.GetComponent<LayoutElement>().preferredHeight = normalButtonHeight;
                }

                // The list order must match the on-screen order, because controller index 0 is the
                // top entry.
                _selectableButtons = new System.Collections.Generic.List<UISimpleButton>()
                {
                    _continueButton,
                    _newGameButton,
                    _chaptersButton,
                    _galleryButton,
                    _settingsButton,
                    _aboutButton,
                    _quitButton
                };
            }
            // Completed
            else
            {
                // Completed: Continue is not shown, since no unfinished level remains. New Game
                // leads the list.
                _newGameButton.gameObject.SetActive(true);
                _newGameButton.OnClickEvent += OnNewGamePressed;

                _selectableButtons = new System.Collections.Generic.List<UISimpleButton>()
                {
                    _newGameButton,
                    _chaptersButton,
                    _galleryButton,
                    _settingsButton,
                    _aboutButton,
                    _quitButton
                };
            }
        }
    }

    /// <summary>
    /// The index points into _selectableButtons, not the child order, so hidden buttons never take
    /// an index.
    /// </summary>
    protected override void SetItemHoverState(int index, bool isHovered)
    {
        // Sets the hover state of the given index of _selectableButtons, which is dependent on the active state of the buttons
        _selectableButtons[index].SetHoveredState(isHovered);
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Creates the menu music only if no instance exists yet, so returning to this panel does
        // not start a second copy.
        if (MenuSceneMusic.Instance == null)
        {
            MenuSceneMusic.Init();
        }
    }

    #region Start Game

    private void StartNewGame()
    {
        // Input is cut first, so another press cannot start a second load while the scene changes.
        DisableInteractions();
        // These static settings are shared by the loading screen: 1 s fade in, 1 s hold, 2 s fade
        // out, through black.
        RenmelorLoadingScreen.LoaderFadeInTime = 1f;
        RenmelorLoadingScreen.LoaderFadeOutTime = 2f;
        RenmelorLoadingScreen.ScreenWaitTime = 1f;
        RenmelorLoadingScreen.LoaderFadeInAndOutColor = Color.black;

        // Clears level progress before anything else, so the first playable level is the next to
        // load.
        PlayerData.Data.ResetLevelData();

        // Analytics
        PlayerData.Data.TotalSessionsThisPlaythrough = 1;
        PlayerData.Data.TotalPlaytimeThisPlaythrough = 0;
        // Start and completion dates are both set to now; the completion date is overwritten later
        // in the playthrough.
        PlayerData.Data.PlaythroughStartDate = System.DateTime.Now;
        PlayerData.Data.PlaythroughCompleteDate = System.DateTime.Now;
        // Reports the playthrough count as it stands; it is not changed here.
        AnalyticsManager.OnNewGameStarted(PlayerData.Data.GamePlaythroughCount);

        SceneLoader.LoadScene(LevelManager.Instance.GetFirstPlayableLevel().SceneID);
    }
    #endregion

    #region Buttons

    private void OnAboutButtonPressed()
    {
        Menu.SetState(MenuScene.State.About);
    }

    private void OnSettingsButtonPressed()
    {
        Menu.SetState(MenuScene.State.Settings);
    }

    private void OnChaptersButtonPressed()
    {
        Menu.SetState(MenuScene.State.Chapters);
    }

    private void OnGalleryButtonPressed()
    {
        Menu.SetState(MenuScene.State.Gallery);
    }

    private void OnStartPressed()
    {
        StartNewGame();
    }

    private void OnNewGamePressed()
    {
        // Asks for confirmation before wiping progress. Only the "yes" button carries a callback,
        // StartNewGame; "no" just closes the box.
        DialogueBox.SetupProperties setup = new DialogueBox.SetupProperties("dialogue/new game warning");
        DialogueBoxButton.SetupProperties confirmButton = new DialogueBoxButton.SetupProperties("general/yes", StartNewGame);
        DialogueBoxButton.SetupProperties cancelButton = new DialogueBoxButton.SetupProperties("general/no");
        DialogueBoxManager.ShowDialogueBox(setup, confirmButton, cancelButton);
    }

    private void OnContinuePressed()
    {
        DisableInteractions();
        RenmelorLoadingScreen.LoaderFadeInTime = 1f;
        RenmelorLoadingScreen.LoaderFadeOutTime = 2f;
        RenmelorLoadingScreen.ScreenWaitTime = 1f;
        RenmelorLoadingScreen.LoaderFadeInAndOutColor = Color.black;

        // Find the level to play based on level completed bools and the ordering of LevelManager.Levels - stops at first level with false bool value
        // Begins with the first level as the default, in case LevelManager.Levels list is not ordered.
        Scenes levelToPlay = LevelManager.Instance.GetFirstPlayableLevel().SceneID;
        // Example: for levels A (enabled, complete), B (disabled), C (enabled, incomplete), A is
        // recorded and passed over, B is skipped, and C is chosen. If every enabled level is
        // complete, the last enabled one is loaded.
        for (int i = 0; i < LevelManager.Instance.Levels.Count; i++)
        {
            LevelManagerLevel level = LevelManager.Instance.Levels[i];
            if (!level.Enabled) // Ignore if this level is disabled
            {
                continue;
            }
            levelToPlay = level.SceneID;
            if (!PlayerData.Data.IsLevelComplete(level.LevelID))
            {
                break;
            }
        }

        SceneLoader.LoadScene(levelToPlay);
    }

    private void OnQuitPressed()
    {
        // FadeAndQuit is passed as the callback, so the fade and the quit wait on the save check.
        DialogueBox.DetermineIfSaveSuccessful(this, FadeAndQuit);
    }

    private void FadeAndQuit()
    {
        // Without a fader in the scene the game quits at once, with no fade.
        if (MenuSceneFader.Instance != null)
        {
            StartCoroutine(FadeCoroutine());
        }
        else
        {
            Quit();
        }
    }

    private System.Collections.IEnumerator FadeCoroutine()
    {
        MenuSceneFader.Instance.SetFaderColor(Color.black);
        // Waits for the fader alpha to go from 0 to 1 over one second, then quits.
        yield return Easing.TweenValue(0, 1, 1f, Easing.Type.Linear, MenuSceneFader.Instance.SetFaderAlpha);
        Quit();
    }

    private void Quit()
    {
        Application.Quit();
    }

    #endregion

    private void DisableInteractions()
    {
        // The panel's controller input and that of the three scene-loading buttons are switched
        // off. The other buttons keep their state.
        ControllerInputEnabled = false;

        _startButton.ControllerInputEnabled = false;
        _continueButton.ControllerInputEnabled = false;
        _newGameButton.ControllerInputEnabled = false;
    }
}

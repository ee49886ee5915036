/*
 * Runs the graphics settings panel, where the player picks a resolution and a fullscreen mode and
 * then applies them by reloading the menu scene. The fullscreen and windowed resolution lists each
 * keep their own pending index; `ResolutionManager` supplies the lists and the starting values
 * each time the panel is shown. Any change rewrites the labels and turns on the apply button,
 * which joins the navigable list only while it is enabled. Controller input in `LateUpdate` moves
 * the selection up and down, and left or right cycles the resolution while the resolution row is
 * selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using FMODUnity;

public class MenuPanelSettingsGraphics : AbstractMenuPanel
{
    #region Inspector Variables
    /// <summary>
    /// Played for each controller left/right step on the resolution row; mouse clicks on the arrows
    /// do not play it.
    /// </summary>
    [SerializeField] private StudioEventEmitter _changeResolutionClip = null;
    #endregion

    #region Private Variables
    [Header("Buttons")]
    [SerializeField] private Button _resolutionButton = null;
    [SerializeField] private Button _resolutionLeftButton = null;
    [SerializeField] private Button _resolutionRightButton = null;
    [SerializeField, Space(5f)] private Button _fullscreenButton = null;
    [SerializeField] private Button _applyButton = null;
    /// <summary>
    /// Tint for the apply button's image while it is disabled; the enabled tint is read from the
    /// image in `Awake`.
    /// </summary>
    [SerializeField] private Color _buttonDisabledColor;

    [Header("Dynamic Localization")]
    [SerializeField] private Text _resolutionButtonText = null;
    [SerializeField] private Text _fullscreenButtonText = null;
    [SerializeField] private Text _applyButtonText = null;

    /// <summary>
    /// Navigable rows in the order resolution, fullscreen, apply. `SelectedIndex` indexes this
    /// list, and removing the disabled apply button drops the count from 3 to 2, so up/down cannot
    /// reach it.
    /// </summary>
    private List<MenuPanelSettingsButton> _buttons = null;
    /// <summary>
    /// The fullscreen and windowed lists keep separate pending indices, so switching mode keeps
    /// each list's choice. Each max is that list's `Count - 1`, set in `InitResolutionFields`.
    /// </summary>
    private int _fullscreenResIndex = 0;
    private int _fullscreenResIndexMax = 0;
    private int _windowResIndex = 0;
    private int _windowResIndexMax = 0;
    /// <summary>
    /// Pending mode chosen in the panel, not the live screen state; it is reset from
    /// `Screen.fullScreen` on every show.
    /// </summary>
    private bool _fullscreen = false;

    /// <summary>
    /// Kept in step with whether `_applySettingsButton` is in `_buttons`.
    /// </summary>
    private bool _applyEnabled = false;
    private MenuPanelSettingsButton _applySettingsButton = null;
    private Image _applyButtonImage = null;
    private Color _applyButtonColor;
    #endregion

    #region AbstractMenuPanel Implementation
    /// <summary>
    /// Zero until `Awake` builds the list.
    /// </summary>
    protected override int GetItemsCount => _buttons?.Count ?? 0;
    #endregion

    #region MonoBehaviour Messages
    protected override void Awake()
    {
        base.Awake();

        // Dynamic Localization
        LocalizationManager.OnLocalizeEvent += UpdateDynamicLocalization;
        // `GetResolutionString` yields an empty label here if the resolution manager is not ready
        // yet.
        UpdateDynamicLocalization();

        // Button Listeners
        _resolutionButton.onClick.AddListener(OnResolutionButtonPressed);
        _resolutionLeftButton.onClick.AddListener(DecrementResolutionIndex);
        _resolutionRightButton.onClick.AddListener(IncrementResolutionIndex);
        _fullscreenButton.onClick.AddListener(OnFullscreenButtonPressed);
        _applyButton.onClick.AddListener(OnApplyButtonPressed);

        // Apply Button
        _applySettingsButton = _applyButton.GetComponent<MenuPanelSettingsButton>();
        _applyButtonImage = _applyButton.GetComponent<Image>();
        // Captured before any `ToggleApplyButton` call so that re-enabling can restore the
        // original tint.
        _applyButtonColor = _applyButtonImage.color;

        // Create Button List
        _buttons = new List<MenuPanelSettingsButton>()
        {
            _resolutionButton.GetComponent<MenuPanelSettingsButton>(),
            _fullscreenButton.GetComponent<MenuPanelSettingsButton>(),
            _applySettingsButton
        };
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the handler from the static event so a destroyed panel is no longer called on
        // language changes.
        LocalizationManager.OnLocalizeEvent -= UpdateDynamicLocalization;
    }

    protected override void LateUpdate()
    {
        if (!ControllerInputEnabled)
        {
            return;
        }

        // The `SelectedIndex` bound check guards against a list that has just shrunk when the
        // apply button was removed.
        if (_buttons != null
            && SelectedIndex < _buttons.Count
            && _buttons[SelectedIndex].gameObject == _resolutionButton.gameObject)
        {
            if (ControllerUtils.Left)
            {
                DecrementResolutionIndex();
                _changeResolutionClip.Play();
            }
            if (ControllerUtils.Right)
            {
                IncrementResolutionIndex();
                _changeResolutionClip.Play();
            }
        }

        // Pressing Up and Down on the same frame cancels out.
        int selectedIndex = SelectedIndex;
        if (ControllerUtils.Up)
        {
            --selectedIndex;
        }
        if (ControllerUtils.Down)
        {
            ++selectedIndex;
        }
        // No wrap-around: with three rows, Down on index 2 gives 3, which clamps back to 2.
        selectedIndex = Mathf.Clamp(selectedIndex, 0, GetItemsCount - 1);

        // Set new index if different.
        if (selectedIndex != SelectedIndex)
        {
            SetSelectedIndex(selectedIndex);
        }

        if (ControllerUtils.ButtonBack)
        {
            OnBackButtonClicked();
        }
    }

    protected override void SetItemHoverState(int index, bool isHovered)
    {
        // Does nothing before `Awake` has built the list.
        _buttons?[index]?.SetHoveredState(isHovered);
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Init resolution fields if it hasn't been set.
        InitResolutionFields();

        // Update Fullscreen bool.
        _fullscreen = Screen.fullScreen;

        // Labels are rewritten after the indices and mode are reset, so any unapplied choices from
        // the last visit are dropped from view.
        UpdateDynamicLocalization();

        if (MenuSceneMusic.Instance == null)
        {
            MenuSceneMusic.Init();
        }
    }
    #endregion

    #region API
    /// <summary>
    /// Sets the flag, the interactable state, the hover component and the tint together, and adds
    /// or removes the button from navigation. The `Contains` check prevents a duplicate entry, and
    /// `Remove` on an absent item does nothing.
    /// </summary>
    private void ToggleApplyButton(bool enable)
    {
        _applyEnabled = enable;
        _applyButton.interactable = enable;
        _applySettingsButton.enabled = enable;
        _applyButtonImage.color = enable ? _applyButtonColor : _buttonDisabledColor;

        if (enable)
        {
            if (!_buttons.Contains(_applySettingsButton)) _buttons.Add(_applySettingsButton);
        }
        else
        {
            _buttons.Remove(_applySettingsButton);
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// A click steps forward only, wrapping past the last entry.
    /// </summary>
    private void OnResolutionButtonPressed()
    {
        IncrementResolutionIndex();
    }

    private void IncrementResolutionIndex()
    {
        UpdateResolutionIndex(1);
    }

    private void DecrementResolutionIndex()
    {
        UpdateResolutionIndex(-1);
    }

    /// <summary>
    /// Only the list for the current pending mode moves; the other list's index is left as it was.
    /// </summary>
    private void UpdateResolutionIndex(int increment)
    {
        if (_fullscreen)
        {
            _fullscreenResIndex = ClampResolutionIndex(_fullscreenResIndex + increment, _fullscreenResIndexMax);
        }
        else
        {
            _windowResIndex = ClampResolutionIndex(_windowResIndex + increment, _windowResIndexMax);
        }

        UpdateDynamicLocalization();

        // Turn on applyButton if not already on.
        if (!_applyEnabled)
        {
            ToggleApplyButton(true);
        }
    }

    /// <summary>
    /// Wraps in both directions: with `maxIndex` 4, 5 becomes 0 and -1 becomes 4.
    /// </summary>
    private int ClampResolutionIndex(int currentIndex, int maxIndex)
    {
        if (currentIndex > maxIndex)
        {
            return 0;
        }
        else if (currentIndex < 0)
        {
            return maxIndex;
        }
        return currentIndex;
    }

    private void OnFullscreenButtonPressed()
    {
        // Only flips the pending mode; the screen is unchanged until Apply. The label then shows
        // the other list's saved index.
        _fullscreen = !_fullscreen;
        UpdateDynamicLocalization();

        // Turn on applyButton if not already on.
        if (!_applyEnabled)
        {
            ToggleApplyButton(true);
        }
    }

    private void OnApplyButtonPressed()
    {
        ReloadGraphics();
    }

    private void ReloadGraphics()
    {
        // Load the menu scene then open resolution menu.
        MenuScene.StartOnGraphics = true;
        SceneLoader.LoadScene(Scenes.scene_menu, () =>
        {
            // The callback reads this panel's fields when the load completes, and passes the index
            // for whichever list matches the pending mode.
            ResolutionManager.Instance.SetResolution(_fullscreen ? _fullscreenResIndex : _windowResIndex, _fullscreen, null);
        });
    }

    private void UpdateDynamicLocalization()
    {
        // Resolution
        Font useFont = _fullscreenButtonText.font;
        string onString = LocalizationManager.GetTermTranslation("general/on");
        string offString = LocalizationManager.GetTermTranslation("general/off");

        _resolutionButtonText.font = useFont;
        _fullscreenButtonText.font = useFont;
        _applyButtonText.font = useFont;

        // The fullscreen flag picks which list and index are shown.
        _resolutionButtonText.text = GetResolutionString();

        // Fullscreen
        _fullscreenButtonText.text = GetSettingsText("menu/settings/fullscreen", _fullscreen ? onString : offString);


        // Apply
        _applyButtonText.text = LocalizationManager.GetTermTranslation("menu/settings/apply").ToTitleCase();
    }

    private string GetSettingsText(string term, string value)
    {
        // In right-to-left languages the value comes first and the colon sits on the right, e.g.
        // "On :Fullscreen" rather than "Fullscreen: On".
        string translation = LocalizationManager.GetTermTranslation(term).ToTitleCase();
        if (!LocalizationManager.IsRight2Left)
        {
            return $"{translation}: {value}";
        }
        else
        {
            return $"{value} :{translation}";
        }
    }

    private string GetResolutionString()
    {
        if (ResolutionManager.Instance == null || !ResolutionManager.Instance.Initialized)
        {
            return "";
        }

        Vector2 res = _fullscreen ? ResolutionManager.Instance.FullscreenResolutions[_fullscreenResIndex] : ResolutionManager.Instance.WindowedResolutions[_windowResIndex];
        // A 1920×1080 entry becomes "1920x1080".
        return $"{res.x.ToString()}x{res.y.ToString()}";
    }

    private void InitResolutionFields()
    {
        if (ResolutionManager.Instance == null || !ResolutionManager.Instance.Initialized)
        {
            return;
        }

        // Cycling starts from the resolution the manager reports as current.
        _fullscreenResIndex = ResolutionManager.Instance.CurrentFullscreenRes;
        _windowResIndex = ResolutionManager.Instance.CurrentWindowedRes;
        _fullscreenResIndexMax = ResolutionManager.Instance.FullscreenResolutions.Count - 1;
        _windowResIndexMax = ResolutionManager.Instance.WindowedResolutions.Count - 1;

        // The pending values now equal the current ones, so Apply starts disabled and leaves
        // navigation.
        ToggleApplyButton(false);
    }
    #endregion
}

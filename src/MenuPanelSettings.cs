/*
 * Drives the settings menu panel. It wires each button to a handler and keeps local music and
 * sound volume steps in the range 0 to 10, which it writes straight into SettingsData. It rebuilds
 * every label's font and text through UpdateDynamicLocalization whenever a value or the language
 * changes. Mouse clicks reach the handlers through Button.onClick, while controller input is
 * polled in LateUpdate, which adjusts volume on the music or sound row, moves the selection up or
 * down through _buttons and handles Back. The order of _buttons set in Awake is the controller
 * navigation order, and SetItemHoverState maps a selected index onto that list.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using I2.Loc;

using FMODUnity;

using Systems.DialogueBox;

public class MenuPanelSettings : AbstractMenuPanel
{
    /// <summary>
    /// Played by LateUpdate each time a controller Left or Right press really changes a volume
    /// step; clicks on the arrow buttons don't play it from this class.
    /// </summary>
    [SerializeField]
    private StudioEventEmitter _changeVolumeClip = null;

    #region Inspector Fields

    /// <summary>
    /// Parent objects shown or hidden by SetVibrationButtonVisibility and
    /// SetiCloudButtonVisibility, rather than the buttons themselves.
    /// </summary>
    [Header("Root References")]
    [SerializeField]
    private GameObject _vibrationButtonRoot = null;
    [SerializeField]
    private GameObject _iCloudButtonRoot = null;

    [Header("Buttons")]
    [SerializeField]
    private Button _restoreDataButton = null;
    [SerializeField]
    private Button _languagesButton = null;
    [SerializeField]
    private Button _graphicButton = null;
    /// <summary>
    /// The music and sound row buttons get no click listener in Awake; they act as controller
    /// selection targets, while their left and right arrow buttons step the volume.
    /// </summary>
    [SerializeField]
    [Space(5f)]
    private Button _musicButton = null;
    [SerializeField]
    private Button _musicLeftButton = null;
    [SerializeField]
    private Button _musicRightButton = null;
    [SerializeField]
    [Space(5f)]
    private Button _soundButton = null;
    [SerializeField]
    private Button _soundLeftButton = null;
    [SerializeField]
    private Button _soundRightButton = null;
    [SerializeField]
    [Space(5f)]
    private Button _paperButton = null;
    [SerializeField]
    private Button _vibrationButton = null;
    [SerializeField]
    private Button _iCloudButton = null;

    [Header("Dynamic Localization")]
    [SerializeField]
    private Text _restoreDataButtonText = null;
    [SerializeField]
    private Text _languageButtonText = null;
    [SerializeField]
    private Text _graphicsButtonText = null;
    [SerializeField]
    private Text _soundButtonText = null;
    [SerializeField]
    private Text _musicButtonText = null;
    [SerializeField]
    private Text _paperEffectText = null;
    [SerializeField]
    private Text _vibrationText = null;
    [SerializeField]
    private Text _iCloudText = null;

    #endregion

    #region Private Fields

    /// <summary>
    /// Volume steps shown in the labels and kept in 0..max by ClampResolutionIndex; OnShow
    /// overwrites both from SettingsData, so these starting values only matter before the first
    /// show.
    /// </summary>
    private int _musicIndex = 0;
    private int _soundIndex = 10;

    private const int SoundIndexMax = 10;
    private const int MusicIndexMax = 10;

    /// <summary>
    /// Rows in controller navigation order: language, graphics, music, sound and paper, then
    /// vibration if supported. SelectedIndex indexes this list, so its order decides what Up and
    /// Down move to.
    /// </summary>
    private List<MenuPanelSettingsButton> _buttons;

    #endregion

    /// <summary>
    /// Reports 0 until Awake has built the list.
    /// </summary>
    protected override int GetItemsCount { get { return _buttons?.Count ?? 0; } }

    #region Unity

    protected override void Awake()
    {
        base.Awake();

        // add callback for when the language changes to update it dynamically
        LocalizationManager.OnLocalizeEvent += UpdateDynamicLocalization;

        // Fills the labels right away so they are correct before any language change event
        // arrives.
        UpdateDynamicLocalization();

        // Language
        _languagesButton.onClick.AddListener(OnLanguagesButtonPressed);
        // Graphics
        _graphicButton.onClick.AddListener(OnGraphicsButtonPressed);
        // Paper Effect
        _paperButton.onClick.AddListener(OnPaperButtonPressed);
        // Vibration
        _vibrationButton.onClick.AddListener(OnVibrationButtonPressed);
        // iCloud
        _iCloudButton.onClick.AddListener(OniCloudButtonPressed);
        // Music
        _musicLeftButton.onClick.AddListener(DecrementMusicIndex);
        _musicRightButton.onClick.AddListener(IncrementMusicIndex);
        // Sound
        _soundLeftButton.onClick.AddListener(DecrementSoundIndex);
        _soundRightButton.onClick.AddListener(IncrementSoundIndex);

        // create list of buttons to support controller
        _buttons = new List<MenuPanelSettingsButton>
        {
            _languagesButton.GetComponent<MenuPanelSettingsButton>(),
            _graphicButton.GetComponent<MenuPanelSettingsButton>(),
            _musicButton.GetComponent<MenuPanelSettingsButton>(),
            _soundButton.GetComponent<MenuPanelSettingsButton>(),
            _paperButton.GetComponent<MenuPanelSettingsButton>()
        };

        // add vibration button last in the list
        SetVibrationButtonVisibility();

        // add iCloud button last in the list
        SetiCloudButtonVisibility();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The event is static, so unsubscribing keeps it from calling into a destroyed panel.
        LocalizationManager.OnLocalizeEvent -= UpdateDynamicLocalization;
    }

    #endregion

    /// <summary>
    /// Volume keys are handled before navigation, so in one frame a Left press on the music row can
    /// change the volume and an Up or Down press can then move the selection.
    /// </summary>
    protected override void LateUpdate()
    {
        if (!ControllerInputEnabled)
            return;

        // music and sound volume controls
        if (_buttons != null && SelectedIndex < _buttons.Count)
        {
            // Rows are matched by GameObject rather than by a fixed index, so this still works
            // when optional rows are appended to the list.
            if (_buttons[SelectedIndex].gameObject == _musicButton.gameObject)
            {
                // The bound check means the clip plays only when the step will really change; at
                // step 0 a Left press does nothing and stays silent.
                if (ControllerUtils.Left && _musicIndex > 0)
                {
                    DecrementMusicIndex();
                    _changeVolumeClip.Play();
                }

                if (ControllerUtils.Right && _musicIndex < MusicIndexMax)
                {
                    IncrementMusicIndex();
                    _changeVolumeClip.Play();
                }
            }
            else if (_buttons[SelectedIndex].gameObject == _soundButton.gameObject)
            {
                if (ControllerUtils.Left && _soundIndex > 0)
                {
                    DecrementSoundIndex();
                    _changeVolumeClip.Play();
                }

                if (ControllerUtils.Right && _soundIndex < SoundIndexMax)
                {
                    IncrementSoundIndex();
                    _changeVolumeClip.Play();
                }
            }
        }

        var index = SelectedIndex;

        if (ControllerUtils.Up)
            index--;
        if (ControllerUtils.Down)
            index++;

        // Clamping stops at the ends instead of wrapping: with five rows and SelectedIndex 4, Down
        // gives 5, which is clamped back to 4, so the selection stays put.
        index = Mathf.Clamp(index, 0, GetItemsCount - 1);

        if (index != SelectedIndex)
            SetSelectedIndex(index);

        if (ControllerUtils.ButtonBack)
            OnBackButtonClicked();
    }

    #region Single Methods

    /// <summary>
    /// Appends the vibration row only where haptics are supported, placing it after the fixed rows
    /// in navigation order; otherwise its root is hidden and controller navigation skips it.
    /// </summary>
    private void SetVibrationButtonVisibility()
    {
        var active = HapticFeedback.IsPlatformSupported;

        _vibrationButtonRoot.SetActive(active);

        if (active)
            _buttons.Add(_vibrationButton.GetComponent<MenuPanelSettingsButton>());
    }

    /// <summary>
    /// With active set to false, the iCloud root is deactivated and the button is not added to
    /// _buttons, so the controller can't reach it.
    /// </summary>
    private void SetiCloudButtonVisibility()
    {
        var active = false;

        _iCloudButtonRoot.SetActive(active);

        if (active)
            _buttons.Add(_iCloudButton.GetComponent<MenuPanelSettingsButton>());
    }

    #endregion

    #region References Methods

    /// <summary>
    /// Relies on index being a valid position in _buttons.
    /// </summary>
    protected override void SetItemHoverState(int index, bool isHovered)
    {
        _buttons[index].SetHoveredState(isHovered);
    }

    #endregion

    #region Enable Methods

    /// <summary>
    /// Reloads the volume steps from SettingsData each time the panel opens, so the labels and the
    /// arrow clamping start from the stored values.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();

        _musicIndex = SettingsData.Data.MusicVolume;
        _soundIndex = SettingsData.Data.SfxVolume;

        UpdateDynamicLocalization();
    }

    #endregion

    #region Button Events

    void OnLanguagesButtonPressed()
    {
        Menu.SetState(MenuScene.State.Settings_Language);
    }

    void OnGraphicsButtonPressed()
    {
        Menu.SetState(MenuScene.State.Settings_Graphics);
    }

    /// <summary>
    /// Each toggle handler flips the stored flag directly in SettingsData, then refreshes the
    /// labels so the On or Off text follows.
    /// </summary>
    private void OnPaperButtonPressed()
    {
        SettingsData.Data.PaperEffectEnabled = !SettingsData.Data.PaperEffectEnabled;
        
        UpdateDynamicLocalization();
    }

    private void OnVibrationButtonPressed()
    {
        SettingsData.Data.VibrationEnabled = !SettingsData.Data.VibrationEnabled;

        UpdateDynamicLocalization();
    }

    private void OniCloudButtonPressed()
    {
        SettingsData.Data.CloudSavesEnabled = !SettingsData.Data.CloudSavesEnabled;

        UpdateDynamicLocalization();
    }

    private void OnMusicButtonPressed()
    {
        IncrementMusicIndex();
    }

    /// <summary>
    /// Steps music volume by one and writes the clamped result to SettingsData; at 10 an increment
    /// gives 11, which is clamped back to 10, and 10 is written again.
    /// </summary>
    private void IncrementMusicIndex()
    {
        UpdateVolumeIndex(ref _musicIndex, MusicIndexMax, 1);

        SettingsData.Data.MusicVolume = _musicIndex;
    }

    private void DecrementMusicIndex()
    {
        UpdateVolumeIndex(ref _musicIndex, MusicIndexMax, -1);

        SettingsData.Data.MusicVolume = _musicIndex;
    }

    private void OnSoundButtonPressed()
    {
        IncrementSoundIndex();
    }

    private void IncrementSoundIndex()
    {
        UpdateVolumeIndex(ref _soundIndex, SoundIndexMax, 1);

        SettingsData.Data.SfxVolume = _soundIndex;
    }

    private void DecrementSoundIndex()
    {
        UpdateVolumeIndex(ref _soundIndex, SoundIndexMax, -1);

        SettingsData.Data.SfxVolume = _soundIndex;
    }

    /// <summary>
    /// currentIndex is passed by ref so one helper can update either _musicIndex or _soundIndex;
    /// the labels are refreshed here, before the caller writes the value to SettingsData.
    /// </summary>
    void UpdateVolumeIndex(ref int currentIndex, int maxIndex, int increment)
    {
        currentIndex = ClampResolutionIndex(currentIndex + increment, maxIndex);

        UpdateDynamicLocalization();
    }

    /// <summary>
    /// Keeps the value within 0..maxIndex: -1 becomes 0, 11 with a max of 10 becomes 10, and 7
    /// stays 7.
    /// </summary>
    int ClampResolutionIndex(int currentIndex, int maxIndex)
    {
        if (currentIndex > maxIndex)
            return maxIndex;

        if (currentIndex < 0)
            return 0;

        return currentIndex;
    }

    #endregion

    #region Update Methods

    /// <summary>
    /// base.OnHide is handed over as a callback instead of being called here, so whether and when
    /// the panel finishes hiding is up to DetermineIfSaveSuccessful.
    /// </summary>
    protected override void OnHide()
    {
        DialogueBox.DetermineIfSaveSuccessful(this, base.OnHide);
    }

    /// <summary>
    /// Rebuilds the font and text of each label from the current state; it runs on a language
    /// change, on show and after every value change.
    /// </summary>
    void UpdateDynamicLocalization()
    {
        // The font name comes from the fonts/normal term; if the localization assets don't hold
        // that font, ResourceManager is asked for one by the same name.
        var fontToUse = LocalizationManager.FindAsset(LocalizationManager.GetTermTranslation("fonts/normal")) as Font;
        if (fontToUse == null)
            fontToUse = ResourceManager.pInstance.GetAsset<Font>(LocalizationManager.GetTermTranslation("fonts/normal"));

        var boolOn = LocalizationManager.GetTermTranslation("general/on");
        var boolOff = LocalizationManager.GetTermTranslation("general/off");

        var language = LocalizationManager.GetTermTranslation("language/local").ToTitleCase();

        // Without an initialized ResolutionManager, the graphics label shows 0x0.
        var resolution = Vector2.zero;

        if (ResolutionManager.Instance != null && ResolutionManager.Instance.Initialized)
            resolution = ResolutionManager.Instance.CurrentResolution;

        // A resolution of (1920, 1080) gives 1920x1080.
        var resolutionText = resolution.x + "x" + resolution.y;

        _languageButtonText.font = fontToUse;
        _graphicsButtonText.font = fontToUse;
        _soundButtonText.font = fontToUse;
        _musicButtonText.font = fontToUse;
        _paperEffectText.font = fontToUse;
        _vibrationText.font = fontToUse;
        _iCloudText.font = fontToUse;

        _languageButtonText.text = GetSettingsText("general/language", language);
        _graphicsButtonText.text = GetSettingsText("general/graphics", resolutionText);
        _soundButtonText.text = GetSettingsText("general/sound", _soundIndex.ToString());
        _musicButtonText.text = GetSettingsText("general/music", _musicIndex.ToString());
        _paperEffectText.text = GetSettingsText("menu/settings/paper effect", SettingsData.Data.PaperEffectEnabled ? boolOn : boolOff);
        _vibrationText.text = GetSettingsText("menu/settings/vibration", SettingsData.Data.VibrationEnabled ? boolOn : boolOff);
        _iCloudText.text = GetSettingsText("menu/settings/icloud", SettingsData.Data.CloudSavesEnabled ? boolOn : boolOff);
    }

    /// <summary>
    /// Puts the translated, title-cased term and the value together, with the value first for
    /// right-to-left languages; a term translated as Music with value 7 gives Music: 7, or 7 :Music
    /// when IsRight2Left is set.
    /// </summary>
    string GetSettingsText(string term, string value)
    {
        var localizedText = LocalizationManager.GetTermTranslation(term).ToTitleCase();

        if (!LocalizationManager.IsRight2Left)
            return localizedText + ": " + value;

        return value + " :" + localizedText;
    }

    #endregion
}

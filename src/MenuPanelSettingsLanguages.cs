/*
 * Builds the language picker by cloning one template button per language that I2 Localization
 * reports, stacking the clones downward in a scroll view. Each clone gets its native name and font
 * from localization terms and is marked active if it matches the current language. After any
 * clone's click, `OnButtonClicked` marks the active language again, and hovering a row scrolls it
 * to the centre of the view.
 */
using I2.Loc;
using RektTransform;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelSettingsLanguages : AbstractMenuPanel
{
    #region Private Variables
    [Header("UI")]
    [SerializeField] private RectTransform _contentPanel = null;
    [SerializeField] private ScrollRect _scrollRect = null;

    [Header("Buttons")]
    [SerializeField] private MenuPanelSettingsLanguagesButton _buttonTemplate = null;
    private List<MenuPanelSettingsLanguagesButton> _buttons = null;
    #endregion

    #region AbstractMenuPanel Implementation
    protected override int GetItemsCount => _buttons?.Count ?? 0;
    #endregion

    #region MonoBehaviour Messages
    protected override void Awake()
    {
        base.Awake();

        // Both terms are read per language at index `i`, so their per-language entries must be in
        // the same order as this key list.
        List<string> languageKeys = LocalizationManager.GetAllLanguages();
        TermData localLanguageNames = LocalizationManager.GetTermData("language/local");
        TermData fontNames = LocalizationManager.GetTermData("fonts/clean");

        _buttons = new List<MenuPanelSettingsLanguagesButton>();
        float buttonHeight = _buttonTemplate.RectTransform.GetHeight();

        // Content height is one button height per language, plus one extra button height, plus 60.
        // For example, 5 languages at height 80 give 80 × 6 + 60 = 540.
        _contentPanel.SetHeight(buttonHeight * (languageKeys.Count + 1) + 60);

        for (int i = 0; i < languageKeys.Count; i++)
        {
            string languageKey = languageKeys[i];
            // The i-th clone is placed i button heights below the template, so the first clone
            // takes the template's spot; the template is hidden afterwards.
            MenuPanelSettingsLanguagesButton newButton = Instantiate(_buttonTemplate, _buttonTemplate.transform.parent, true);

            // Position below template.
            newButton.transform.SetLocalPosition(null, _buttonTemplate.transform.localPosition.y - i * buttonHeight, null);

            // Name the button. Setup.
            newButton.name = $"[BUTTON: Language_{languageKey}]";
            newButton.Setup(
                localLanguageNames.Languages[i].ToTitleCase(),
                languageKey,
                fontNames.Languages[i]);

            // If this language is the currently loaded one, mark it as active.
            newButton.SetActive(languageKey == LocalizationManager.CurrentLanguage);

            newButton.OnClickEvent += OnButtonClicked;
            _buttons.Add(newButton);
        }

        // Only the clones stay visible.
        _buttonTemplate.gameObject.SetActive(false);
    }

    private void OnButtonClicked()
    {
        // Runs after the clicked button has tried to set the language, so only buttons whose key
        // matches the resulting language stay active.
        foreach (MenuPanelSettingsLanguagesButton button in _buttons)
        {
            bool selected = button.LanguageKey == LocalizationManager.CurrentLanguage;
            button.SetActive(selected);
        }
    }

    protected override void SetItemHoverState(int index, bool isHovered)
    {
        _buttons[index].SetHovered(isHovered);

        if (!isHovered)
        {
            return;
        }

        // The view scrolls only when a row gains hover, not when it loses it.
        UIUtilities.ScrollToCeneter(_scrollRect, _buttons[index].RectTransform);
    }
    #endregion
}

/*
 * About screen with link buttons, a credits entry and a row of social buttons, navigated by
 * controller in two directions. Index 0 of the vertical list is the first social button and
 * represents the whole row. While that index is selected, left and right move a second, horizontal
 * selection across the row. SetItemHoverState sends index 0 to the horizontal selection, so
 * vertical and row navigation share one hover path. Exhibition mode is read from player data in
 * Awake and on each show; it hides the website buttons and the social panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelAbout : AbstractMenuPanel
{
	[Header("Buttons")]
	[SerializeField] private UISimpleButton _buttonReview;
	[SerializeField] private UISimpleButton _buttonCredits;
	[SerializeField] private UISimpleButton _buttonPrivacyPolicy;
	[SerializeField] private UISimpleButton _buttonUnityAnalytics;

	[Space(10f)]
	[SerializeField] private UISimpleButton _buttonWebsiteMountains;
	[SerializeField] private UISimpleButton _buttonWebsiteDaldenix;
	[SerializeField] private UISimpleButton _buttonWebsiteFlorence;

	[Space(10f)]
	[SerializeField] private UISimpleButton _socialButtonFacebook;
	[SerializeField] private UISimpleButton _socialButtonTwitter;
	[SerializeField] private UISimpleButton _socialButtonInstagram;
	[SerializeField] private UISimpleButton _socialButtonEmail;
	[SerializeField] private GameObject _socialPanel;

	[SerializeField] private Text _aboutText;
	[SerializeField] private Text _versionText;

	private List<UISimpleButton> _verticalSelectableButtons;
	private List<UISimpleButton> _horizontalSelectableButtons;
	private int _horizontalSelectedIndex;


	protected override int GetItemsCount
	{
		// Reads 0 while the list is not yet built in Awake.
		get { return _verticalSelectableButtons?.Count ?? 0; }
	}

	protected override int StartIndex
	{
		// Selection starts on the credits button, index 1 in the vertical list.
		get { return 1; }
	}


	protected override void Awake()
	{
		base.Awake();

		_buttonPrivacyPolicy.OnClickEvent += OnPrivacyPolicyButtonPressed;
		_buttonUnityAnalytics.OnClickEvent += OnUnityAnalyticsButtonPressed;
		_buttonReview.OnClickEvent += OnReviewPressed;
		_buttonCredits.OnClickEvent += OnCreditsButtonPressed;
		_buttonReview.gameObject.SetActive(false);

		_buttonWebsiteMountains.OnClickEvent += OnWebsiteMountainsPressed;
		_buttonWebsiteDaldenix.OnClickEvent += OnWebsiteDaldenixPressed;
		_buttonWebsiteFlorence.OnClickEvent += OnWebsiteFlorencePressed;

		_socialButtonFacebook.OnClickEvent += OnFacebookPressed;
		_socialButtonTwitter.OnClickEvent += OnTwitterPressed;
		_socialButtonInstagram.OnClickEvent += OnInstagramPressed;
		_socialButtonEmail.OnClickEvent += OnEmailPressed;

		// The order sets controller navigation: index 0 is the social row, then credits, then the
		// three website buttons.
		_verticalSelectableButtons = new List<UISimpleButton>() { _socialButtonFacebook, _buttonCredits, _buttonWebsiteMountains, _buttonWebsiteDaldenix, _buttonWebsiteFlorence };
		_horizontalSelectableButtons = new List<UISimpleButton>() { _socialButtonFacebook, _socialButtonTwitter, _socialButtonInstagram, _socialButtonEmail };

		UpdateExhibitionModeContent();
		// Text alignment follows the language direction; it is reapplied on every localisation
		// change and once here for the current language.
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateDynamicLocalization;
		UpdateDynamicLocalization();

		_versionText.text = Application.version;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateDynamicLocalization;
	}


	protected override void SetItemHoverState(int index, bool isHovered)
	{
		// Index 0 means the social row, so hover goes to whichever row button is selected there.
		if (index == 0)
		{
			_horizontalSelectableButtons[_horizontalSelectedIndex].SetHoveredState(isHovered);
			return;
		}

		_verticalSelectableButtons[index].SetHoveredState(isHovered);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Row navigation applies only while the social row holds the vertical selection; it runs
		// after the base LateUpdate, so an Up or Down in the same frame is applied first.
		if (SelectedIndex != 0)
			return;

		int selection = _horizontalSelectedIndex;
		// Left wins when both are pressed; with 4 row buttons, Right at index 3 clamps back to 3
		// and plays no sound.
		if (ControllerUtils.Left)
			selection -= 1;
		else if (ControllerUtils.Right)
			selection += 1;

		selection = Mathf.Clamp(selection, 0, _horizontalSelectableButtons.Count - 1);

		if (selection != _horizontalSelectedIndex)
		{
			_horizontalSelectableButtons[_horizontalSelectedIndex].SetHoveredState(false);
			_horizontalSelectableButtons[selection].SetHoveredState(true);

			_horizontalSelectedIndex = selection;
			PlayButtonHover();
		}
	}


	private void UpdateDynamicLocalization()
	{
		_aboutText.alignment = I2.Loc.LocalizationManager.IsRight2Left ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
	}

	protected override void OnShow()
	{
		base.OnShow();

		// Reading the setting again on each show picks up exhibition mode changes made since
		// Awake.
		UpdateExhibitionModeContent();
	}

	private void OnCreditsButtonPressed()
	{
		Menu.SetState(MenuScene.State.About_Credits);
	}

	private void OnPrivacyPolicyButtonPressed()
	{
		Application.OpenURL("http://studio.example/");
	}

	private void OnUnityAnalyticsButtonPressed()
	{
	}

	private void OnReviewPressed()
	{
		ReviewManager.OpenReviewDialogue();
	}

	private void OnWebsiteMountainsPressed()
	{
		Application.OpenURL("http://studio.example/");
	}

	private void OnWebsiteDaldenixPressed()
	{
		Application.OpenURL("http://publisher.example/interactive");
	}

	private void OnWebsiteFlorencePressed()
	{
		Application.OpenURL("http://game.example/");
	}

	private void OnFacebookPressed()
	{
		Application.OpenURL("http://www.facebook.com/examplestudio");
	}

	private void OnTwitterPressed()
	{
		Application.OpenURL("http://twitter.com/examplestudio");
	}

	private void OnInstagramPressed()
	{
		Application.OpenURL("http://www.instagram.com/examplestudio");
	}

	private void OnEmailPressed()
	{
		Application.OpenURL("mailto:contact@studio.example");
	}

	private void UpdateExhibitionModeContent()
	{
		// Exhibition mode hides every external website and social link, while the credits button
		// stays.
		bool state = PlayerData.Data.ExhibitionModeActive;

		_buttonWebsiteMountains.gameObject.SetActive(!state);
		_buttonWebsiteDaldenix.gameObject.SetActive(!state);
		_buttonWebsiteFlorence.gameObject.SetActive(!state);

		_socialPanel.gameObject.SetActive(!state);
	}
}

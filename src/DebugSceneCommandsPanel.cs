/*
 * Debug panel that wires buttons to global state. The buttons mark every level complete, reset
 * player data, clear achievements, toggle level UI visibility or exhibition mode, and return to
 * the menu. GameCore.Init runs before any handler can touch that state. Each toggle label is
 * rebuilt from its current flag on awake and after every press.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSceneCommandsPanel : AbstractMonoBehaviour
{
	#region Fields
	[SerializeField]
	private UISimpleButton _unlockLevelsButton;
	[SerializeField]
	private UISimpleButton _resetDataButton;
	[SerializeField]
	private UISimpleButton _resetAchievementsButton;
	[SerializeField]
	private UISimpleButton _toggleUiButton;
	[SerializeField]
	private UISimpleButton _toggleExhibitionModeButton;

	[Space(10), SerializeField]
	private Text _toggleUiText;
	[SerializeField]
	private Text _toggleExhibitionModeText;

	[SerializeField]
	private AbstractNavButton _exitButton;
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();
		GameCore.Init();

		_unlockLevelsButton.OnClickEvent += UnlockLevels;
		_resetDataButton.OnClickEvent += ResetData;
		_resetAchievementsButton.OnClickEvent += ResetAchievements;
		_toggleUiButton.OnClickEvent += OnToggleUI;
		_toggleExhibitionModeButton.OnClickEvent += OnToggleExhibitionMode;
		_exitButton.OnClickEvent += OnReturnToMenuPressed;

		// Filled at start so the labels show the real state before any toggle.
		UpdateToggleUiText();
		UpdateToggleExhibitionMode();
	}

	private void UpdateToggleUiText()
	{
		// A visible UI reads "Toggle UI Visibility (Visible)" with the state word in lawn green,
		// or "Hidden" in orange-red.
		var text = "Toggle UI Visibility     (";
		text += LevelUI.IsVisible ? "Visible".Colored(MoreColors.LawnGreen) : "Hidden".Colored(MoreColors.OrangeRed);
		text += ")";

		_toggleUiText.text = text;
	}

	private void UpdateToggleExhibitionMode()
	{
		var text = "Toggle Exhibition Mode     (";
		text += PlayerData.Data.ExhibitionModeActive ? "Enabled".Colored(MoreColors.LawnGreen) : "Disabled".Colored(MoreColors.OrangeRed);
		text += ")";

		_toggleExhibitionModeText.text = text;
	}

	private void UnlockLevels()
	{
		foreach (LevelManagerLevel level in LevelManager.Instance.Levels)
		{
			PlayerData.Data.SetLevelComplete(level.LevelID);
		}
	}

	private void ResetData()
	{
		PlayerData.ResetData();
	}

	private void ResetAchievements()
	{
		// The null-conditional call does nothing when no achievement manager instance exists.
		PunkAchievements.AchievementManager.Instance?.ForceClearAchievements();
	}

	private void OnToggleUI()
	{
		LevelUI.IsVisible = !LevelUI.IsVisible;

		UpdateToggleUiText();
	}

	private void OnToggleExhibitionMode()
	{
		PlayerData.Data.ExhibitionModeActive = !PlayerData.Data.ExhibitionModeActive;

		UpdateToggleExhibitionMode();
	}

	private void OnReturnToMenuPressed()
	{
		SceneLoader.LoadScene(Scenes.scene_menu);
	}
	#endregion
}

using System.Collections;
using System.Collections.Generic;
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelChapters : AbstractMenuPanel
{
	[Header("Rows")]
	[SerializeField] private MenuPanelChaptersRow _rowTemplate = null;
	[SerializeField] private MenuPanelChaptersActRow _actTemplate = null;
	[Header("UI")]
	[SerializeField] private ScrollRect _scrollRect = null;
	[SerializeField] private RectTransform _scrollRectList = null;
	[Header("Audio")]
	[SerializeField] private FMODUnity.StudioEventEmitter _chapterCompleteSound = null;
	[SerializeField] private FMODUnity.StudioEventEmitter _actRevealSound = null;
	
	private LevelManager.LevelCompleteData _completedLevel = null;
	private int _completedLevelRowIndex = 0;
	private List<MenuPanelChaptersRow> _rows = null;
	private List<MenuPanelChaptersActRow> _acts = null;

	protected override int GetItemsCount => _rows?.Count ?? 0;
	protected override int StartIndex
	{
		get
		{
			if (!MenuScene.StartOnChapters)
				return 0;

			Scenes nextLevel = LevelManager.Instance.GetNextLevelScene(MenuScene.LastLevelScene);
			int levelIndex = _rows.FindIndex(row => row.Level.SceneID == nextLevel);

			return levelIndex >= 0 ? levelIndex : 0;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_completedLevel = LevelManager.CompletedLevel;
		
		LevelManager.OnLevelSelectAwake();
		
		_rows = new List<MenuPanelChaptersRow>();
		_acts = new List<MenuPanelChaptersActRow>();

		LevelManagerLevel previousLevel = null;
		int levelCounter = 0;
		int actNumber = -1; // start at -1 so we always show act 0 first!
		
		for (int i = 0; i < LevelManager.Instance.Levels.Count; i++)
		{
			LevelManagerLevel level = LevelManager.Instance.Levels[i];

			if (!level.Enabled || !level.ShowInMenu)
				continue;
			
			// which rows to show as incomplete...
			bool isHiddenUntilCompleted = true;
			bool isComplete = PlayerData.Data.IsLevelComplete(level.LevelID);

			if (_completedLevel != null)
			{
				if (_completedLevel.id == level.LevelID)
				{
					_completedLevelRowIndex = levelCounter;
					isComplete = false;
				}

				if (previousLevel != null &&
				    _completedLevel.id == previousLevel.LevelID &&
				    PlayerData.Data.GetLevelCompleteCount(previousLevel.LevelID) <= 1)
				{
					isHiddenUntilCompleted = false;
				}
			}

			// if this level is starting a new act, show that at the top
			if (level.Act > actNumber)
			{
				actNumber = level.Act;

				bool hideAct = true;

				if (previousLevel != null && _completedLevel != null)
				{
					if (PlayerData.Data.GetLevelCompleteCount(_completedLevel.levelInfo.LevelID) < 2 &&
					    PlayerData.Data.IsLevelComplete(previousLevel.LevelID) &&
					    !PlayerData.Data.IsLevelComplete(level.LevelID))
					{
						// we're not 2+ loops past the last level exit level, 
						// the previous levels is complete, but this nex one isn't,
						// don't show act...
						hideAct = false;
					}
				}

				var actRow = Instantiate(_actTemplate, _actTemplate.transform.parent, true);

				actRow.Setup(actNumber, hideAct);
				_acts.Add(actRow);
			}

			var row = Instantiate(_rowTemplate, _rowTemplate.transform.parent, true);

			row.Setup(level, isHiddenUntilCompleted, isComplete);
			row.Button.OnClickEvent += DisableInteractions;
			_rows.Add(row);

			levelCounter++;
			previousLevel = level;
			
			// we don't need to show the next level in the menu until we complete the current one!
			if (!PlayerData.Data.IsLevelComplete(level.LevelID))
				break;
		}

		_rowTemplate.gameObject.SetActive(false);
		_actTemplate.gameObject.SetActive(false);

		// spacer
		var spacer = new GameObject("[SPACE]").AddComponent<LayoutElement>();
		spacer.preferredHeight = 200f;
		spacer.transform.SetParent(_rowTemplate.transform.parent);
	}

	protected override void Update()
	{
		base.Update();
		
		// resize the scroll content panel to match the scrollable list height
		_scrollRect.content.SetHeight(_scrollRectList.GetHeight());
	}

	protected override void SetItemHoverState(int index, bool isHovered)
	{
		_rows[index].Button.SetHoveredState(isHovered);

		if (!isHovered)
			return;
		
		// smooth scroll to button
		UIUtilities.ScrollToCeneter(_scrollRect, _rows[index].RectTransform);
	}

	public override void OnShowAsFirstPanel()
	{
		base.OnShowAsFirstPanel();
		
		if (_completedLevel != null)
		{
			StartCoroutine(coroutine_AnimateCompleteAndShow(_completedLevel));
		}
	}

	private void SetScroll(float value)
	{
		_scrollRect.verticalNormalizedPosition = value;
	}

	private IEnumerator coroutine_AnimateCompleteAndShow(LevelManager.LevelCompleteData completedLevel)
	{
		int levelRow = -1;

		// check which row to complete
		for (int i = 0; i < _rows.Count; i++)
		{
			if (_rows[i].Level.LevelID == completedLevel.levelInfo.LevelID)
				levelRow = i;
		}

		if (levelRow < 0)
			yield break;

		int nextLevelRow = levelRow + 1;
		bool hasNextRow = nextLevelRow < _rows.Count;

		yield return null;

		// check if scroll is needed now layout has updated
		bool needsScroll = _scrollRect.content.GetHeight() > _scrollRect.viewport.GetHeight();
		
		// jump to level complete row and wait for scroll to settle before starting animation
		SetScroll(1f - (_completedLevelRowIndex / (float)_rows.Count));
		
		yield return WaitForSeconds(0.5f);
		
		// complete level!
		_rows[levelRow].Complete();
		_chapterCompleteSound.Play();
		
		yield return WaitForSeconds(0.5f);

		// which rows to show?
		if (PlayerData.Data.GetLevelCompleteCount(completedLevel.levelInfo.LevelID) < 2)
		{
			yield return WaitForSeconds(0.5f);
			
			// scroll to bottom?
			if (needsScroll)
			{
				yield return Easing.TweenValue(_scrollRect.verticalNormalizedPosition,0f, 0.8f,
					Easing.Type.SineInOut, SetScroll);
			}

			if (hasNextRow)
			{
				// show next act title?
				if (_rows[nextLevelRow].Level.IsAnActBeginning)
				{
					_acts[_rows[nextLevelRow].Level.Act].Show();
					_actRevealSound.Play();
					yield return WaitForSeconds(1f);
				}
				
				// show next level!
				_rows[nextLevelRow].Show();
			}
		}
	}

	private void DisableInteractions()
	{
		ControllerInputEnabled = false;
		BackButtonControllerEnabled = false;
		
		foreach (var r in _rows)
			r.Button.ControllerInputEnabled = false;
	}
}

/*
 * Runs an items panel as a content node. On start it sets up the tray, shows the level's Next
 * button and enables the controller's free cursor. Pressing Next completes the node. Completion
 * undoes all of this, turns off input on every grid item below the panel, and flushes the tray.
 */
using Levels.Minigames.Grid;
using UnityEngine;

namespace Levels.MovingOut3
{
	public abstract class AbstractMovingOut3LevelItemsPanel : AbstractMovingOut3LevelPanel
	{
		#region Members

		// Matches the PlayerMovingPanelData that the moving-in panel of the same room saved
		[SerializeField] private int _persistenceID = 0;

		private NavButton _nextButton;

		#endregion
		#region Properties

		public int PersistenceID
		{
			get { return _persistenceID; }
		}

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			// A MovingOut3Level must already be in the scene when the panel wakes, or the lookup
			// returns null.
			_nextButton = FindObjectOfType<MovingOut3Level>().NextButton;
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();

			_tray.Setup(true);

			_nextButton.OnClickEvent += OnNextPressed;
			_nextButton.SetState(NavButtonState.Visible);
			_nextButton.ControllerInputEnabled = true;

			CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.MovingOut_FlorenceHand);
		}

		protected override void OnNodeComplete()
		{
			base.OnNodeComplete();

			// The button is shared through the level, so an unremoved handler would complete this
			// node again when a later panel's Next is pressed.
			_nextButton.OnClickEvent -= OnNextPressed;
			_nextButton.ControllerInputEnabled = false;
			_nextButton.SetState(NavButtonState.Hidden);

			CursorManager.Instance.DisableControllerCursor();

			foreach(GridMinigameItem item in GetComponentsInChildren<GridMinigameItem>())
			{
				item.SetInputEnabled(false);
			}

			_tray.Flush();
		}

		#endregion
		#region Event Handlers

		private void OnNextPressed()
		{
			_contentNode.CompleteNode();
		}

		#endregion
	}
}

/*
 * Title panel that hides its next button in Awake and shows it with controller input when the node
 * starts. Pressing it disables that input and completes the node.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelTitle : AbstractMovingOut3LevelPanel
	{
		#region Members

		[SerializeField] private NavButton _nextButton = null;

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			_nextButton.SetStateImmediate(NavButtonState.Hidden);
			_nextButton.OnClickEvent += OnNextButtonPressed;
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();

			_nextButton.SetState(NavButtonState.Visible);
			_nextButton.ControllerInputEnabled = true;
		}

		#endregion
		#region Partial Event Handlers

		private void OnNextButtonPressed()
		{
			_nextButton.ControllerInputEnabled = false;
			_contentNode.CompleteNode();
		}

		#endregion
	}
}

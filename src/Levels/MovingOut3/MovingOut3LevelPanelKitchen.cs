/*
 * Kitchen panel that adds nothing to AbstractMovingOut3LevelItemsPanel.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelKitchen : AbstractMovingOut3LevelItemsPanel
	{
		#region Members

		#endregion
	}
}

/*
 * Adds no members; all panel behaviour comes from AbstractMovingOut3LevelItemsPanel.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	/// <summary>
	/// Unity adds a ContentNode when this component is added.
	/// </summary>
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelShoes : AbstractMovingOut3LevelItemsPanel
	{

	}
}

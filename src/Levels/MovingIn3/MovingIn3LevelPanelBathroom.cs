/*
 * Bathroom panel whose tray is set up without storage.
 */
using UnityEngine;

namespace Levels.MovingIn3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingIn3LevelPanelBathroom : AbstractMovingIn3LevelItemsPanel
	{
		protected override bool UseStorage
		{
			get { return false; }
		}
	}
}

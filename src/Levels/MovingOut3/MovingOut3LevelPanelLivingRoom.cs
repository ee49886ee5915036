/*
 * Living room panel that also hides the tray once its node completes.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelLivingRoom : AbstractMovingOut3LevelItemsPanel
	{
		#region Methods

		protected override void OnNodeComplete()
		{
			base.OnNodeComplete();
			_tray.IsVisible = false;
		}

		#endregion
	}
}

/*
 * Runs the outro and end of the moving-in level. Start wires up the end button and the outro node
 * and puts the saved collage image on the butterfly material. When the outro starts, scrolling and
 * the end button are enabled. Pressing the button disables it, saves every root-level items panel
 * that opts in, and completes the level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Levels.Minigames.Grid;

namespace Levels.MovingIn3
{
    public class MovingIn3Level : AbstractLevel
	{
		#region Members

		[Header("Outro")]
		[SerializeField] private ContentNode _outro = null;
		[SerializeField] private ContentScroller _scroller = null;
		[SerializeField] private NavButton _levelEndButton = null;

		[SerializeField] private Material _butterflyMaterial = null;

		#endregion
		#region Methods

		protected override void Start()
		{
			base.Start();
		    _levelEndButton.OnClickEvent += OnEndButtonPressed;
			_outro.OnStartEvent += OnOutroStart;

			LoadSavedTexture();
		}

		#endregion
		#region Event Handlers

		private void OnOutroStart()
		{
			_scroller.SetInput(true);
			_levelEndButton.ControllerInputEnabled = true;
			_levelEndButton.EnableWhenVisible = true;
		}

		private void OnEndButtonPressed()
		{
			_levelEndButton.ControllerInputEnabled = false;
			
			// Runs before CompleteLevel so the panel layouts are already in PlayerData when the
			// level ends.
			SavePanelData();
			
			CompleteLevel();
		}

		#endregion
		#region Partial Event Handlers

		#endregion
		private void SavePanelData()
		{
			var panels = new System.Collections.Generic.List<PlayerMovingPanelData>();

			var scene = SceneManager.GetActiveScene();
			foreach(GameObject go in scene.GetRootGameObjects())
			{
				// Only panels on root objects of the active scene are found; panels nested under
				// other objects are not visited.
				AbstractMovingIn3LevelItemsPanel panel = go.GetComponent<AbstractMovingIn3LevelItemsPanel>();
				if(panel != null && panel.SaveData)
				{
					// Sent before SaveGridData, which adds and removes grid items, so the event
					// lists the items the player placed.
					panel.SendAnalyticEvent();
					panel.SaveGridData();
					panels.Add(panel.PanelData);
				}
			}

			PlayerData.Data.SetMovingPanelsData(panels.ToArray());
		}

		private void LoadSavedTexture()
		{
			if(_butterflyMaterial == null)
			{
				return;
			}

			if(CollageData.Data.CollageImageState == PlayerCollageImageData.State.Available)
			{
				_butterflyMaterial.mainTexture = CollageData.Data.CollageImage;
			}
			else
			{
				Debug.LogWarning("No render texture saved!");
			}
		}
	}
}

/*
 * Rebuilds the moving-out scene from the grid layouts saved at the end of the moving-in level.
 * Start wires up the end button and matches each saved panel record to a root panel by
 * persistenceID. For each match it deactivates all of that panel's items, then reactivates and
 * places only those listed in the matching saved grid. It also shows the saved collage image on
 * the butterfly sprite.
 */
using UnityEngine;
using Levels.Minigames.Grid;
using UnityEngine.SceneManagement;

namespace Levels.MovingOut3
{
	public class MovingOut3Level : AbstractLevel
	{
		#region Members

		[Header("Navigation")]
		[SerializeField] private NavButton _persistentNextButton = null;
		[SerializeField] private NavButton _levelEndButton = null;

		[SerializeField]  private SpriteRenderer _butterflyRenderer = null;

		#endregion
		#region Properties

		public NavButton NextButton
		{
			get { return _persistentNextButton; }
		}

		#endregion
		#region Methods

		protected override void Start()
		{
			base.Start();

			_levelEndButton.OnClickEvent += OnEndButtonPressed;

			PopulateWithPlayerData();

			LoadSavedTexture();
		}

		#endregion
		#region Event Handlers

		private void OnEndButtonPressed()
		{
			CompleteLevel();
		}

		#endregion
		private void PopulateWithPlayerData()
		{
			PlayerMovingPanelData[] data = PlayerData.Data.GetMovingPanelsData();
			if(data == null) 
			{
				Debug.LogWarning("No moving panel player data found");
				return;  
			}

			Scene scene = SceneManager.GetActiveScene();
			foreach(GameObject go in scene.GetRootGameObjects())
			{
				AbstractMovingOut3LevelItemsPanel panel = go.GetComponent<AbstractMovingOut3LevelItemsPanel>();
				if(panel == null) continue;

				// The first record with a matching ID is used; panels with no record keep their
				// scene layout.
				for(int i = 0; i < data.Length; i++) 
				{
					if(data[i].persistenceID == panel.PersistenceID) 
					{
						Debug.Log(Serialization.Json.Serialize(data[i]));
						PopulatePanel(panel, data[i]);
						break;
					}
				}
			}
		}

		private static void PopulatePanel(AbstractMovingOut3LevelItemsPanel panel, PlayerMovingPanelData panelData)
		{
			GridMinigame[] grids = panel.GetComponentsInChildren<GridMinigame>();
			GridMinigameItem[] items = panel.GetComponentsInChildren<GridMinigameItem>();
			foreach(GridMinigameItem item in items)
			{
				item.RemoveFromGrid();
				// Every item is cleared first, so any item missing from the saved data stays
				// hidden.
				item.gameObject.SetActive(false);
			}
			foreach(GridMinigame grid in grids)
			{
				for(int g = 0; g < panelData.grids.Length; g++)
				{
					if(panelData.grids[g].persistenceID == grid.PersistenceID)
					{
						PopulateGrid(grid, panelData.grids[g], items);
						break;
					}
				}
			}
		}

		private static void PopulateGrid(GridMinigame grid, PlayerMovingPanelData.GridData gridData, GridMinigameItem[] items)
		{
			foreach(GridMinigameItem item in items)
			{
				for(int i = 0; i < gridData.items.Length; i++)
				{
					if(gridData.items[i].persistenceID == item.PersistenceID)
					{
						// Saved positions are an item's leftmost cell, so a wide item is shifted
						// right by half its extra width. For example, CellSize.x 0.5 and Size.x 3
						// give 0.5 * 2 * 0.5 = 0.5.
						float centerOffset = grid.CellSize.x * (item.Size.x - 1) * 0.5f;
						Vector3 position = grid.transform.position + (Vector3)grid.GetCellPosition(gridData.items[i].position) + centerOffset * Vector3.right;
						item.gameObject.SetActive(true);
						item.AddToGrid(grid, position);
						break;
					}
				}
			}
		}

		private void LoadSavedTexture()
		{
			if(_butterflyRenderer == null)
			{
				return;
			}

			// Takes a 512x512 region with a centered pivot at 2048 pixels per unit, so the sprite
			// is 0.25 units square.
			_butterflyRenderer.sprite = Sprite.Create(CollageData.Data.CollageImage, new Rect(0,0,512,512), Vector2.one*0.5f, 2048);
		}
	}
}

/*
 * Base for the moving-in room panels, where the player drags items from the tray into grids. Awake
 * flags the configured tray items as KrishsItem, and node start hands them to the shared tray. The
 * node completes once the tray is empty and no finger is down. Completion then locks every child
 * item and flushes the tray. At level end, SaveGridData fills the remaining empty cells, keeping
 * room for items whose name contains "his", and stores every grid's layout in PanelData for the
 * level to persist.
 */
using Levels.Minigames.Grid;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.MovingIn3
{
	public abstract class AbstractMovingIn3LevelItemsPanel : AbstractMovingIn3LevelPanel
	{
	    #region Constants

	    /// <summary>
	    /// Target number of placed "his" items for SaveGridData, and the number of free cells it
	    /// makes sure exist before filling.
	    /// </summary>
	    private const int KRISH_REQUIRED_ITEM_COUNT = 3;

	    #endregion
		#region Members

		[SerializeField] private int _persistenceID = 0;
		[SerializeField] private bool _saveData = true;
		/// <summary>
		/// Items that start in the tray; they are flagged in Awake and passed to the tray on node
		/// start.
		/// </summary>
		[SerializeField] private GridMinigameItem[] _trayedItems = null;

	    private bool _completed;


		#endregion
		#region Properties

		/// <summary>
		/// Null until SaveGridData runs; it then holds the snapshot that the level collects.
		/// </summary>
		public PlayerMovingPanelData PanelData
		{
			get;
			private set;
		}

	    public bool SaveData
	    {
	        get { return _saveData; }
	    }

		protected virtual bool UseStorage
		{
			get { return true; }
		}

	    #endregion
		#region Methods


		protected override void Awake()
		{
			base.Awake();

			foreach(GridMinigameItem item in _trayedItems)
			{
				item.KrishsItem = true;
			}
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();

			_tray.Setup(true, UseStorage, _trayedItems);

			CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.MovingIn_GenericCursor);
		}

		protected override void OnNodeComplete()
		{
			base.OnNodeComplete();

			CursorManager.Instance.DisableControllerCursor();

			var items = GetComponentsInChildren<GridMinigameItem>();
			foreach(GridMinigameItem item in items)
			{
				item.SetInputEnabled(false);
			}

			_tray.Flush();
		}

		#endregion
		#region Update/LateUpdate

		protected override void Update()
		{
			base.Update();

			// The touch check stops the node completing while a finger is still down, for example
			// while the last item is being dragged.
			if(_contentNode.IsActiveNode && _tray.TrayedItemCount < 1 && Input.touchCount == 0)
			{
				_contentNode.CompleteNode();
			}
		}

		#endregion
		#region Methods

		public void SendAnalyticEvent()
		{
			var trayedItems = GetComponentsInChildren<GridMinigameItem>().Where((item) => item.IsPlaced).Select((i) => i.PersistenceID.ToString()).ToList();
			AnalyticsManager.OnMovingInPanelComplete(name, trayedItems);
		}

		public void SaveGridData()
		{
			var grids = GetComponentsInChildren<GridMinigame>();

			// Both lists are sorted widest first, so at each empty cell wider items are tried
			// before narrower ones.
			var krishItems = GetComponentsInChildren<GridMinigameItem>()
				.Where((item) => item.name.Contains("his") && !item.IsPlaced).OrderByDescending(item => item.Size.x).ToList();
			var gridItems = GetComponentsInChildren<GridMinigameItem>()
				.Where((item) => !item.name.Contains("his") && !item.IsPlaced).OrderByDescending(item => item.Size.x).ToList();

			// "His" items the player already placed count toward the target.
			int krishItemCount = GetComponentsInChildren<GridMinigameItem>().Count((item) => item.name.Contains("his") && item.IsPlaced);
			bool isKrish = true;

			// make sure there is enough room for krish items, remove other placed items from grid if not
			int emptySlots = 0;
			foreach(GridMinigame grid in grids)
			{
				GridMinigameItem[,] items = grid.GridItems;
				int uy = items.GetUpperBound(0);
				int ux = items.GetUpperBound(1);
				for(int y = items.GetLowerBound(0); y <= uy; ++y)
				{
					for(int x = items.GetLowerBound(1); x <= ux; ++x)
					{
						if(items[y, x] == null)
							emptySlots++;
					}
				}
			}
			// The loop counts one freed cell per removed item, whatever the item's size. For
			// example, with 1 empty cell it removes at most 2 placed non-"his" items, in child
			// order, and deactivates them.
			if(emptySlots < KRISH_REQUIRED_ITEM_COUNT)
			{
				Debug.Log("Not enough slots (" + emptySlots + ") for Krish's items(" + KRISH_REQUIRED_ITEM_COUNT + ")");
				var removedItems = GetComponentsInChildren<GridMinigameItem>()
					.Where((item) => !item.name.Contains("his") && item.IsPlaced).ToList();
				for(; emptySlots < KRISH_REQUIRED_ITEM_COUNT && removedItems.Count > 0; ++emptySlots)
				{
					var item = removedItems.First();
					item.RemoveFromGrid();
					item.gameObject.SetActive(false);
					removedItems.RemoveAt(0);
				}
			}

			// Scans every cell. At an empty cell it tries the preferred list (the "his" items
			// while isKrish is set), then the other list, and places the first item that fits and
			// accepts this grid's ID. Adding a width-2 item at x=0 moves the scan on to x=2. Once
			// the target count is reached, later cells prefer the other items.
			for(int g = 0; g < grids.Length; g++)
			{
				for(int y = 0; y < grids[g].GridItems.GetLength(1); y++)
				{
					for(int x = 0; x < grids[g].GridItems.GetLength(0); x++)
					{
						if(grids[g].GridItems[x, y] == null)
						{
							bool filled = false;
							var items = isKrish ? krishItems : gridItems;
							foreach(GridMinigameItem item in items)
							{
								if(grids[g].CanItemBeAdded(item, new Int2(x, y)) && item.IsGridIdValid(grids[g].GridID))
								{
									grids[g].AddItem(item, new Int2(x, y));
									items.Remove(item);

									if(isKrish)
									{
										krishItemCount++;
									}

									x += item.Size.x - 1;
									filled = true;
									break;
								}
							}

							if(!filled)
							{
								items = !isKrish ? krishItems : gridItems;
								foreach(GridMinigameItem item in items)
								{
									if(grids[g].CanItemBeAdded(item, new Int2(x, y)) && item.IsGridIdValid(grids[g].GridID))
									{
										grids[g].AddItem(item, new Int2(x, y));
										items.Remove(item);

										// Here the fallback list is the "his" list, so this
										// placement counts toward the target.
										if(!isKrish)
										{
											krishItemCount++;
										}

										x += item.Size.x - 1;
										filled = true;
										break;
									}
								}
							}

							if(krishItemCount >= KRISH_REQUIRED_ITEM_COUNT) isKrish = false;
						}
					}
				}
			}

			PanelData = new PlayerMovingPanelData();
			PanelData.persistenceID = _persistenceID;
			PanelData.grids = new PlayerMovingPanelData.GridData[grids.Length];
			// Each item is stored once at its leftmost cell. Skipping by its width keeps a wide
			// item from being recorded again for the other cells it covers in the row.
			for (var i = 0; i < grids.Length; i++)
			{
				var items = new List<PlayerMovingPanelData.GridData.ItemProperties>();
				for(int y = 0; y < grids[i].GridItems.GetLength(1); y++)
				{
					for(int x = 0; x < grids[i].GridItems.GetLength(0); x++)
					{
						GridMinigameItem item = grids[i].GridItems[x, y];
						if(item != null)
						{
							items.Add(new PlayerMovingPanelData.GridData.ItemProperties(item.PersistenceID, new Int2(x, y)));
							x += item.Size.x - 1;
						}
					}
				}
				PanelData.grids[i] = new PlayerMovingPanelData.GridData(){ persistenceID = grids[i].PersistenceID, items = items.ToArray() };
			}
		}

	    #endregion

	}
}

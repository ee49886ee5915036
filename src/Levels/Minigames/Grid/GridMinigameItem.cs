/*
 * Makes a scene object a draggable grid item. Three StateProperties records hold where it rests on
 * a grid, where the pointer drags it and where a grid is previewing it. Update blends between
 * these records every frame. Pointer events fill the drag state, tell the grid under the pointer
 * as the item enters, moves over and leaves it, and on release commit the item to that grid if the
 * grid ID is allowed and the cells are free. A static field allows only one held item at a time.
 * On Start, an item that is not yet placed places itself on the highest-priority grid under it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;
using UnityEngine.Rendering;
using System.Collections.Generic;

namespace Levels.Minigames.Grid
{
	[SelectionBase]
	public class GridMinigameItem : AbstractMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// In PreviewState, grid is the grid under the pointer. In PlacedState, it is the grid that
		/// holds the item.
		/// </summary>
		public class StateProperties
		{
			public Vector3 position;
			public float scale;
			public int sortingOrder;
			public AbstractGridMinigameGrid grid;

			public StateProperties(Vector3 position, float scale, int sortingOrder)
			{
				this.position = position;
				this.scale = scale;
				this.sortingOrder = sortingOrder;
			}
		}

		#region Static
		/// <summary>
		/// These values set draw order: tray items below storage items, which sit below default
		/// placed items, which sit below a dragged item.
		/// </summary>
		public const int SORTING_ORDER_DEFAULT = 30000;
		public const int SORTING_ORDER_DRAG = 31000;
		public const int SORTING_ORDER_TRAY = 10000;
		public const int SORTING_ORDER_STORAGE = 15000;
		#endregion

		#region Inspector
		[SerializeField] private int       _persistenceID;
		[SerializeField] private Int2      _size = new Int2(1, 1);
		[SerializeField] private Vector2   _offset = Vector2.zero;
		/// <summary>
		/// Awake adds TRAY and STORAGE to this list when the item allows them.
		/// </summary>
		[SerializeField] private string[]  _validGrids = new string[] { GridMinigame.ID_DEFAULT };
		[Header("Audio")]
		[SerializeField] private StudioEventEmitter _sfxUp;
		[SerializeField] private StudioEventEmitter _sfxDown;
		[Header("Tray and Storage")]
		[SerializeField] private bool      _canTray = true;
		[SerializeField] private bool      _canStore = true;
		[Header("Achievements")]
		[SerializeField] private bool _vegemiteJar;
		[SerializeField] private bool _photo;
		#endregion

		#region Members
		private SortingGroup _sortingGroup;
		private Rigidbody2D _rigidbody;
		private bool _canBeInteractedWith = true;
		private PointerEventData _touchInfo;
		private float _touchInfluence;
		private float _previewInfluence;
		/// <summary>
		/// This field is shared by all items, so a second item cannot be picked up while one is
		/// held.
		/// </summary>
		private static GridMinigameItem _itemAlreadyHeld = null;
		private bool _overrideCursor = false;
		#endregion Members

		#region Properties
		public int         PersistenceID { get { return _persistenceID; } }
		public Int2        Size { get { return _size; } }
		public Vector2     CellOffset { get { return _offset; } }
		public bool        CanTray { get { return _canTray; } }
		public bool        CanStore { get { return _canStore; } }
		public bool        IsBeingTouched { get { return _touchInfo != null; } }
		public bool        IsBeingPreviewed { get { return PreviewState.grid != null; } }
		public bool        IsPlaced { get { return PlacedState.grid != null; } }
		public bool        IsTrayed { get { return (PlacedState.grid != null) && (PlacedState.grid is GridMinigameTrayGrid); } }
		public bool        IsStorred { get { return (PlacedState.grid != null) && (PlacedState.grid is GridMinigameTrayStorageGrid); } }
		public string      CurrentGridID { get { return PlacedState.grid != null ? PlacedState.grid.GridID : string.Empty; } }
		#endregion

		#region Properties (State)
		private StateProperties DragState    { get; set; }
		private StateProperties PreviewState { get; set; }
		private StateProperties PlacedState  { get; set; }

		/// <summary>
		/// Returns the pointer's world position during a drag. A GridMinigame copies it into the
		/// preview state.
		/// </summary>
		public Vector3 DragPosition { get { return DragState.position; } }
		public bool KrishsItem { get; set; }

		public bool VegemiteJar { get { return _vegemiteJar; } }
		public bool Photo { get { return _photo; } }
		#endregion Properties (State)

		#region Continuous Methods
		/// <summary>
		/// The SortingGroup and Rigidbody2D are added only if missing. The static body links the
		/// colliders to _rigidbody, so SetInputEnabled can find them without physics moving the
		/// item.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			_sortingGroup = GetComponent<SortingGroup>();
			if (_sortingGroup == null)
			{
				_sortingGroup = gameObject.AddComponent<SortingGroup>();
			}

			_rigidbody = GetComponent<Rigidbody2D>();
			if (_rigidbody == null)
			{
				_rigidbody = gameObject.AddComponent<Rigidbody2D>();
			}

			_rigidbody.bodyType = RigidbodyType2D.Static;

			DragState    = new StateProperties(transform.position, 1.0f, SORTING_ORDER_DRAG);
			PreviewState = new StateProperties(transform.position, 1.0f, SORTING_ORDER_DEFAULT);
			PlacedState  = new StateProperties(transform.position, 1.0f, SORTING_ORDER_DEFAULT);

			List<string> validGridIDs = new List<string>(_validGrids);
			if (CanTray)
			{
				validGridIDs.Add(GridMinigame.ID_TRAY);
			}
			if (CanStore)
			{
				validGridIDs.Add(GridMinigame.ID_STORAGE);
			}
			_validGrids = validGridIDs.ToArray();

			// The cursor-override flag depends only on the current scene.
			_overrideCursor = LevelManager.CurrentScene == Scenes.scene_level_movingIn3;
		}

		/// <summary>
		/// Skips placement if something already placed the item before Start. Otherwise the item
		/// places itself on the highest-priority grid under it, if that grid accepts it. The grid
		/// ID list is not consulted here, only the grid's own placement test.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			if (PlacedState.grid != null)
				return;

			AbstractGridMinigameGrid grid = GetGridFromWorldPosition(transform.position);
			if (grid != null && grid.CanItemBeAdded(this, transform.position))
			{
				PlacedState.grid = grid;
				PlacedState.grid.AddItem(this, transform.position);
			}
		}

		/// <summary>
		/// Both influences are eased and used as blend weights. The position blends from placed
		/// toward drag by the touch weight, then toward preview by the preview weight, so a preview
		/// takes over while one is active.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			// Animate the touch influence effect
			_touchInfluence = MathUtils.FrameLerp(_touchInfluence, 0.3f, IsBeingTouched);
			float t = Easing.Ease(IsBeingTouched ? Easing.Type.ExponentialOut : Easing.Type.ExponentialIn, 0.0f, 1.0f, _touchInfluence);

			// Animate the preview influence effect
			_previewInfluence = MathUtils.FrameLerp(_previewInfluence, 0.3f, IsBeingPreviewed);
			float tTray = Easing.Ease(IsBeingPreviewed ? Easing.Type.ExponentialOut : Easing.Type.ExponentialIn, 0.0f, 1.0f, _previewInfluence);

			Vector3 p = Vector3.Lerp(PlacedState.position, DragState.position, t);
			float s = Mathf.Lerp(PlacedState.scale, DragState.scale, t);
			// Sorting starts at the drag order. A preview overrides it, and a placed item that is
			// not being touched uses its placed order instead.
			int sort = DragState.sortingOrder;

			p = Vector3.Lerp(p, PreviewState.position, tTray);
			s = Mathf.Lerp(s, PreviewState.scale, tTray);
			if (IsBeingPreviewed) // If so, we should be overriding sorting with the incoming value
			{
				sort = PreviewState.sortingOrder;
			}

			// Apply placed state to sort
			if (IsPlaced && !IsBeingTouched)
			{
				sort = PlacedState.sortingOrder;
			}

			// Handle updating the position
			float speed = 30.0f;
			// Position is applied directly, while scale eases toward its target at a rate scaled
			// by LocalDeltaTime.
			transform.position = p;
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * s, LocalDeltaTime * speed);

			// Update the sorting
			SetSortingOrder(sort);

			// An open dialogue box releases any held item, once on every frame it stays open.
			if (Systems.DialogueBox.DialogueBoxUI.IsActive)
			{
				DisableInput();
			}
		}

		public void DisableInput()
		{
			if (IsBeingTouched)
			{
				OnPointerUp(_touchInfo);
			}
		}
		#endregion

		#region Grid Helpers
		/// <summary>
		/// Picks the first grid in scene order that contains the screen point, without regard to
		/// priority.
		/// </summary>
		private AbstractGridMinigameGrid GetGridFromTouch(PointerEventData eventData)
		{
			AbstractGridMinigameGrid result = null;
			for (int i = 0; i < AbstractGridMinigameGrid.SceneCount; i++)
			{
				AbstractGridMinigameGrid grid = AbstractGridMinigameGrid.GetSceneGrid(i);
				if (grid.ContainsScreenPoint(eventData.position))
				{
					result = grid;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Where grids overlap, the one with the highest GridPriority wins. On equal priority the
		/// earlier grid is kept.
		/// </summary>
		private AbstractGridMinigameGrid GetGridFromWorldPosition(Vector3 position)
		{
			AbstractGridMinigameGrid result = null;
			int priority = int.MinValue;

			for (int i = 0; i < AbstractGridMinigameGrid.SceneCount; i++)
			{
				AbstractGridMinigameGrid grid = AbstractGridMinigameGrid.GetSceneGrid(i);
				if (grid.ContainsWorldPoint(position))
				{
					if (grid.GridPriority > priority)
					{
						result = grid;
						priority = grid.GridPriority;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The grid under the pointer first gets OnItemPreviewEnd if it is a different grid from
		/// last time. A new grid gets OnItemPreviewBegin, and the current grid gets
		/// OnItemPreviewing on every call, before PreviewState.grid is updated.
		/// </summary>
		private void HandleGridDrag(PointerEventData eventData)
		{
			Vector3 position = GridMinigame.ScreenToWorldPosition(eventData.position);
			AbstractGridMinigameGrid prevGrid = PreviewState.grid;
			AbstractGridMinigameGrid newGrid = GetGridFromTouch(eventData);

			// We left the old grid so we need to notify it that we are no longer previewing it
			if ((prevGrid != null) && (newGrid != prevGrid))
			{
				prevGrid.OnItemPreviewEnd(this, position);
			}

			// If there is a new grid touched, we should notify it that we are previewing it
			if (newGrid != null)
			{
				if (newGrid != prevGrid)
				{
					newGrid.OnItemPreviewBegin(this, position);
				}

				newGrid.OnItemPreviewing(this, position);
			}

			PreviewState.grid = newGrid;
		}

		/// <summary>
		/// A drop counts only if the previewed grid's ID is allowed and the grid accepts the cells.
		/// The item then leaves its old grid first, so the old cells are freed before it is added.
		/// On a failed drop, the placed state is unchanged and Update blends the item back to where
		/// it rested.
		/// </summary>
		private void HandleGridDrop(PointerEventData eventData)
		{
			Vector3 position = GridMinigame.ScreenToWorldPosition(eventData.position);
			if (PreviewState.grid != null)
			{
				PreviewState.grid.OnItemPreviewEnd(this, position);
				if (IsGridIdValid(PreviewState.grid.GridID) && PreviewState.grid.CanItemBeAdded(this, position))
				{
					if (PlacedState.grid != null)
					{
						PlacedState.grid.RemoveItem(this);
					}

					// These values are provisional. AddItem on a GridMinigame overwrites them with
					// the snapped position and the grid's own sorting order.
					PlacedState.sortingOrder = PreviewState.sortingOrder;
					PlacedState.position = PreviewState.position;
					AddToGrid(PreviewState.grid, position);
				}

				PreviewState.grid = null;
			}
		}

		/// <summary>
		/// Disabling the colliders stops pointer raycasts from hitting the item. Disabling also
		/// releases the item if it is held and clears the hover cursor.
		/// </summary>
		public void SetInputEnabled(bool isEnabled)
		{
			_canBeInteractedWith = isEnabled;

			Collider2D[] colliders = new Collider2D[_rigidbody.attachedColliderCount];
			_rigidbody.GetAttachedColliders(colliders);
			foreach (Collider2D c in colliders)
			{
				c.enabled = isEnabled;
			}

			if (!isEnabled)
			{
				if (_itemAlreadyHeld == this)
				{
					OnPointerUp(_touchInfo);
				}

				CursorManager.Instance.MouseExit(gameObject);
			}
		}

		public void AddToGrid(AbstractGridMinigameGrid grid, Vector3 position)
		{
			PlacedState.grid = grid;
			PlacedState.grid.AddItem(this, position);
		}

		public void RemoveFromGrid()
		{
			if (PlacedState.grid != null)
			{
				PlacedState.grid.RemoveItem(this);
				PlacedState.grid = null;
			}
		}

		/// <summary>
		/// The comparison ignores case, so "tray" matches ID_TRAY.
		/// </summary>
		public bool IsGridIdValid(string testID)
		{
			foreach (string id in _validGrids)
			{
				if (id.ToLower() == testID.ToLower())
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Public Methods
		public void SetPreviewProperties(Vector3 position, float scale, int sortingOrder)
		{
			PreviewState.position = position;
			PreviewState.scale = scale;
			PreviewState.sortingOrder = sortingOrder;
		}

		public void SetPlacedProperties(Vector3 position, float scale, int sortingOrder)
		{
			PlacedState.position = position;
			PlacedState.scale = scale;
			PlacedState.sortingOrder = sortingOrder;
		}

		public void SetPlacedSortingOrder(int sortingOrder)
		{
			PlacedState.sortingOrder = sortingOrder;
		}

		/// <summary>
		/// Sets every state and the transform at once, and resets both influences to zero, so
		/// Update does not blend in from an old drag or preview.
		/// </summary>
		public void SetPlacedPropertiesInstantly(Vector3 position, float scale, int sortingOrder = 0)
		{
			SetPlacedProperties(position, scale, sortingOrder);

			DragState.position = position;
			DragState.scale = scale;
			_touchInfluence = 0.0f;
			_previewInfluence = 0.0f;

			transform.position = position;
			transform.localScale = Vector3.one * scale;
			SetSortingOrder(sortingOrder);
		}

		private void SetSortingOrder(int sortingOrder)
		{
			_sortingGroup.sortingOrder = sortingOrder;
		}
		#endregion

		#region IPointer Delegate Methods
		/// <summary>
		/// Pressing an item that is already held releases it first, then picks it up again. The
		/// press is ignored while another item is held, while input is disabled or while a touch is
		/// in progress.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if (_itemAlreadyHeld == this)
			{
				OnPointerUp(eventData);
			}

			if( _itemAlreadyHeld != null )
			{
				return;
			}

			if (_canBeInteractedWith == false)
				return;

			if (_touchInfo != null)
				return;

			_touchInfo = eventData;
			_itemAlreadyHeld = this;
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
			if (_sfxUp != null)
			{
				_sfxUp.Play();
			}

			DragState.position = GridMinigame.ScreenToWorldPosition(_touchInfo.position);
			DragState.scale = 1.0f;
			DragState.sortingOrder = SORTING_ORDER_DRAG;
			HandleGridDrag(eventData);
		}

		/// <summary>
		/// Only the pointer that started the touch moves the item. Events from other pointers are
		/// ignored.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if (eventData?.pointerId != _touchInfo?.pointerId)
				return;

			DragState.position = GridMinigame.ScreenToWorldPosition(_touchInfo.position);
			DragState.scale = 1.0f;
			DragState.sortingOrder = SORTING_ORDER_DRAG;
			HandleGridDrag(eventData);
		}

		/// <summary>
		/// The pointer ID must match the touch that is stored. DisableInput and SetInputEnabled
		/// pass _touchInfo itself so that this check passes.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData?.pointerId != _touchInfo?.pointerId)
				return;

			HandleGridDrop(eventData);
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			if (_sfxDown != null)
			{
				_sfxDown.Play();
			}

			// Handle items with no grid
			if (PlacedState.grid == null)
			{
				// An item dropped off any grid stays where it was released, at the drag sorting
				// order.
				PlacedState.position = GridMinigame.ScreenToWorldPosition(_touchInfo.position);
				PlacedState.scale = 1.0f;
				PlacedState.sortingOrder = SORTING_ORDER_DRAG;
			}

			_touchInfo = null;
			_itemAlreadyHeld = null;
		}
		#endregion

		#region Input Methods
		/// <summary>
		/// The hover cursor is shown only while interaction is enabled. Exit always clears it.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (_canBeInteractedWith)
			{
				CursorManager.Instance.MouseOver(gameObject);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			CursorManager.Instance.MouseExit(gameObject);
		}
		#endregion
	}
}

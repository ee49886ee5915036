/*
 * Base for drop targets in a drag-and-drop shelving minigame. While enabled, each item registers
 * in a shared static list, and each shelf subscribes to the move events of every listed item, both
 * at Start and on every Update, so items enabled later are picked up. Each frame, Update rebuilds
 * the shelf's shelved and previewed snapshots from the items' own Shelf and PreviewShelf fields
 * and tracks which fingers are over the shelf collider. Move events then drive a begin-preview,
 * preview, end-preview and shelve sequence that subclasses implement through the abstract hooks.
 * Each step is gated by the item's list of valid shelf IDs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	[RequireComponent(typeof(Touchable))]
	public abstract class ShelfMinigameAbstractShelf : AbstractMonoBehaviour
	{
		public abstract string ShelfID { get; }

		/// <summary>
		/// These working lists are rebuilt every Update; ShelvedItems and PreviewedItems expose
		/// array copies of them.
		/// </summary>
		private List<ShelfMinigameItem> _previewedItems;
		private List<ShelfMinigameItem> _shelvedItems;
		/// <summary>
		/// Lists the items whose three move events this shelf has hooked, so each item is
		/// subscribed once and unhooked in OnDestroy.
		/// </summary>
		private readonly List<ShelfMinigameItem> _subscribedItems = new List<ShelfMinigameItem>();

		/// <summary>
		/// Duplicate registrations are ignored, so an item appears at most once in SceneItems.
		/// </summary>
		public static void RegisterItem(ShelfMinigameItem item)
		{
			if (!SceneItems.Contains(item))
			{
				SceneItems.Add(item);
			}
		}

		public static void UnregisterItem(ShelfMinigameItem item)
		{
			if (SceneItems.Contains(item))
			{
				SceneItems.Remove(item);
			}
		}

		/// <summary>
		/// Shared by every shelf subclass; items add themselves in OnEnable and remove themselves
		/// in OnDisable.
		/// </summary>
		protected static List<ShelfMinigameItem> SceneItems { get; private set; }

		static ShelfMinigameAbstractShelf()
		{
			SceneItems = new List<ShelfMinigameItem>();
		}

		protected Touchable _touchable { get; private set; }
		/// <summary>
		/// Holds the finger IDs of active touches over the collider. Update maintains it, and
		/// OnSceneItemMoved reads it to decide whether a drag previews here.
		/// </summary>
		protected List<int> _hoveringTouches { get; private set; }

		protected Collider2D _collider { get; private set; }

		/// <summary>
		/// Returns 0 before Awake has created the list.
		/// </summary>
		public int ItemCount => _shelvedItems?.Count ?? 0;
		protected ShelfMinigameItem[] ShelvedItems { get; private set; }
		protected ShelfMinigameItem[] PreviewedItems { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			_hoveringTouches = new List<int>();
			_touchable = GetComponent<Touchable>();
			_collider = GetComponent<Collider2D>();
			_previewedItems = new List<ShelfMinigameItem>();
			_shelvedItems = new List<ShelfMinigameItem>();
		}

		protected override void Start()
		{
			base.Start();
			SubscribeSceneItems();
		}

		private void SubscribeSceneItems()
		{
			foreach (var item in SceneItems)
			{
				if (_subscribedItems.Contains(item)) continue;
				item.OnMoveBeginEvent += OnSceneItemMoveBegin;
				item.OnMoveEvent += OnSceneItemMoved;
				item.OnMoveEndEvent += OnSceneItemMoveEnd;
				_subscribedItems.Add(item);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			foreach (var item in _subscribedItems)
			{
				// ReferenceEquals skips only a true null, not a destroyed Unity object, which
				// compares equal to null only through Unity's overloaded ==.
				if (ReferenceEquals(item, null)) continue;
				item.OnMoveBeginEvent -= OnSceneItemMoveBegin;
				item.OnMoveEvent -= OnSceneItemMoved;
				item.OnMoveEndEvent -= OnSceneItemMoveEnd;
			}
			_subscribedItems.Clear();
		}

		protected override void Update()
		{
			base.Update();
			SubscribeSceneItems();
			// Any item held here last frame whose Shelf now points elsewhere gets OnItemUnshelved.
			// This must run before the lists are cleared, or the previous membership is lost.
			foreach (var item in SceneItems)
			{
				if (_shelvedItems.Contains(item) && item.Shelf != this)
				{
					OnItemUnshelved(item);
				}
			}
			_shelvedItems.Clear();
			_previewedItems.Clear();
			// The item's Shelf and PreviewShelf fields are the source of truth; this shelf only
			// mirrors them.
			foreach (var item in SceneItems)
			{
				if (item.Shelf == this)
				{
					_shelvedItems.Add(item);
				}
				if (item.PreviewShelf == this)
				{
					_previewedItems.Add(item);
				}
			}
			ShelvedItems = _shelvedItems.ToArray();
			PreviewedItems = _previewedItems.ToArray();

			var manager = TouchInputManager.Instance;
			// Polls every touch slot. An active finger is added when its world position lies
			// inside the collider and removed once it leaves; inactive slots leave the list
			// unchanged.
			for (var i = 0; i < manager.MaxTouches; i++)
			{
				var info = manager.GetTouch(i);
				if (info.active == false) continue;
				if (_collider.OverlapPoint(ShelfMinigame.ScreenToWorldPosition(info.position)))
				{
					if (_hoveringTouches.Contains(info.fingerId) == false)
					{
						_hoveringTouches.Add(info.fingerId);
					}
				}
				else if (_hoveringTouches.Contains(info.fingerId))
				{
					_hoveringTouches.Remove(info.fingerId);
				}
			}
		}

		public bool IsItemPreviewed(ShelfMinigameItem item) => _previewedItems.Contains(item);
		public bool IsItemShelved(ShelfMinigameItem item) => _shelvedItems.Contains(item);

		/// <summary>
		/// Disables input on the shelf and passes OnComplete to every item currently shelved here.
		/// </summary>
		public virtual void OnComplete()
		{
			_touchable.enabled = false;
			foreach (var item in _shelvedItems)
			{
				item.OnComplete();
			}
		}

		protected abstract void OnPreviewItemBegin(ShelfMinigameItem item, Vector2 worldPosition,
			TouchInfo touchInfo);

		protected abstract void OnPreviewItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo);
		protected abstract void OnPreviewItemEnd(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo);
		protected abstract void OnShelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo);
		protected abstract void OnUnshelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo);

		protected abstract bool CanItemFit(ShelfMinigameItem item);

		private void OnSceneItemMoveBegin(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			var isShelved = IsItemShelved(item);
		}

		private void OnSceneItemMoved(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			var canFit = CanItemFit(item);
			// Previewing happens only while the dragging finger is over this shelf and the item
			// fits. The first such move begins the preview, and every move updates it. Leaving the
			// shelf while previewed ends the preview.
			if (_hoveringTouches.Contains(touchInfo.fingerId))
			{
				if (canFit == false) return;
				if (IsItemPreviewed(item) == false)
				{
					BeginPreviewingItem(item, worldPosition, touchInfo);
				}

				PreviewItem(item, worldPosition, touchInfo);
			}
			else if (IsItemPreviewed(item))
			{
				EndPreviewingItem(item, worldPosition, touchInfo);
			}
		}

		private void OnSceneItemMoveEnd(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			// A release shelves the item only if it was previewed here as of the last Update, so a
			// drop with no preview is ignored.
			if (IsItemPreviewed(item) == false) return;
			ShelveItem(item, worldPosition, touchInfo);
		}

		private void BeginPreviewingItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			OnPreviewItemBegin(item, worldPosition, touchInfo);
		}

		private void PreviewItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			OnPreviewItem(item, worldPosition, touchInfo);
		}

		private void EndPreviewingItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			OnPreviewItemEnd(item, worldPosition, touchInfo);
		}

		/// <summary>
		/// Public so callers can shelve an item directly with a null touch, as the tray does during
		/// setup.
		/// </summary>
		public virtual void ShelveItem(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelfValid(this) == false) return;
			OnShelveItem(item, worldPosition, touchInfo);
		}

		private void OnItemUnshelved(ShelfMinigameItem item)
		{
			// Passes the item's current position and a null touch, so OnUnshelveItem overrides
			// must accept a null touchInfo.
			OnUnshelveItem(item, item.transform.position, null);
		}
	}
}

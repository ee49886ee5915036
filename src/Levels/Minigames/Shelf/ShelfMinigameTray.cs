/*
 * Builds and animates a slide-in tray at the bottom of the camera view. Setup creates a container
 * with a tray shelf spanning the view width and, when asked, a storage shelf in one slot on the
 * right, then shelves the given items into the tray. Update slides the tray between hidden and
 * shown Y positions, and the storage panel between hidden and shown X positions, using cubic
 * easing. LateUpdate re-pins the tray to the camera's X. OnComplete passes completion to both
 * shelves and to the container, which animates away and destroys itself.
 */
using UnityEngine;

namespace Levels.Minigames.Shelf
{
	public class ShelfMinigameTray : AbstractMonoBehaviour
	{
		/// <summary>
		/// Height of one tray row in world units.
		/// </summary>
		public const float HEIGHT = 0.17f;
		private const float STORAGE_WIDTH = 0.21f;
		private const float STORAGE_SLOT_WIDTH = 0.19999999f;

		public bool IsVisible { get; set; }
		public bool IsStorageVisible { get; private set; }
		public int SlotCount { get; private set; }

		public float PositionX => LevelCamera.Instance.transform.position.x;

		public int TrayedItemCount => _shelf.ItemCount;
		public int StorageItemCount => _storage != null ? _storage.ItemCount : 0;

		[Header("Storage")]
		[SerializeField] private SpriteRenderer _storagePanel;
		[Space(5)]
		[SerializeField] private Transform _storageIconContainer;
		[SerializeField] private SpriteRenderer _storageIconBack;
		[SerializeField] private SpriteRenderer _storageIconFront;

		private ShelfMinigameTrayContainer _container;
		private ShelfMinigameTrayShelf _shelf;
		private ShelfMinigameTrayStorageShelf _storage;

		/// <summary>
		/// _influence and _storageInfluece hold progress from 0 (hidden) to 1 (shown), advanced
		/// each frame by FrameLerp.
		/// </summary>
		private float _influence;
		private float _inY;
		private float _outY;

		private float _storageInfluece;
		private float _storageInX;
		private float _storageOutX;

		protected override void Awake()
		{
			base.Awake();
			// Only items that exist at Awake are hooked here.
			var items = FindObjectsOfType<ShelfMinigameItem>();
			foreach (var item in items)
			{
				item.OnMoveEndEvent += OnItemReleased;
			}

			IsVisible = false;
			IsStorageVisible = false;
			_inY = -0.65f;
			_outY = -0.65f;
		}

		private void OnItemReleased(ShelfMinigameItem item, Vector2 worldPosition, TouchInfo touchInfo)
		{
			if (item.IsShelved) return;
			if (item.IsBeingPreviewed) return;
			if (item.IsBeingTouched) return;
		}

		public void Setup(bool enabled, bool showStorage, int slotCount, params ShelfMinigameItem[] trayedItems)
		{
			IsVisible = enabled;
			IsStorageVisible = showStorage;
			SlotCount = slotCount;

			var container = new GameObject("[Shelves]").AddComponent<ShelfMinigameTrayContainer>();
			container.transform.SetParent(transform);
			container.transform.ResetLocalTransforms();
			_container = container;

			// The rect is centered on the origin with the full orthographic view size, so yMin and
			// xMax are offsets from the camera center.
			var cameraRect = RectUtils.NewFromCenter(0, 0, LevelCamera.Instance.Camera.GetOrthographicWidth() * 2f,
				LevelCamera.Instance.Camera.orthographicSize * 2f);
			// The shown Y raises the tray one HEIGHT above the view bottom; the hidden Y leaves it
			// just below.
			_inY = cameraRect.yMin + HEIGHT; // show one slot
			_outY = cameraRect.yMin; // show none
			_storageInX = cameraRect.xMax - STORAGE_WIDTH;
			_storageOutX = cameraRect.xMax;

			// The tray rect sits just below the container origin and spans the full view width.
			// With storage it gives up STORAGE_SLOT_WIDTH on the right, and the storage rect below
			// takes that space.
			var shelfRect = new Rect(-cameraRect.width / 2f, -HEIGHT, cameraRect.width, HEIGHT);
			if (showStorage)
			{
				shelfRect.width -= STORAGE_SLOT_WIDTH;
			}
			var shelfContainer = new GameObject("[Shelf]");
			shelfContainer.transform.SetParent(container.transform, false);
			shelfContainer.transform.ResetLocalTransforms();
			// The collider is sized to the rect, so the shelf's hover tests match its layout area.
			shelfContainer.transform.localPosition = shelfRect.center;
			var shelfCollider = shelfContainer.AddComponent<BoxCollider2D>();
			shelfCollider.size = new Vector2(shelfRect.width, shelfRect.height);
			var shelf = shelfContainer.AddComponent<ShelfMinigameTrayShelf>();
			shelf.Setup(slotCount);
			_shelf = shelf;

			if (showStorage)
			{
				var storageRect = shelfRect;
				storageRect.x += storageRect.width;
				storageRect.width = STORAGE_SLOT_WIDTH;
				var storageContainer = new GameObject("[Storage]");
				storageContainer.transform.SetParent(container.transform, false);
				storageContainer.transform.ResetLocalTransforms();
				storageContainer.transform.localPosition = storageRect.center;
				var storageCollider = storageContainer.AddComponent<BoxCollider2D>();
				storageCollider.size = new Vector2(storageRect.width, storageRect.height);
				var storage = storageContainer.AddComponent<ShelfMinigameTrayStorageShelf>();
				_storage = storage;
			}

			for (var i = 0; i < trayedItems.Length; i++)
			{
				// A null touch shelves items without a drag; ShelveItem still rejects items whose
				// valid IDs lack TRAY.
				_shelf.ShelveItem(trayedItems[i], trayedItems[i].transform.position, null);
			}
		}

		public void OnComplete()
		{
			_shelf.OnComplete();
			if (_storage != null)
			{
				_storage.OnComplete();
			}
			_container.OnComplete();
		}

		protected override void Update()
		{
			base.Update();
			var influence = _influence;
			influence = MathUtils.FrameLerp(influence, 0.3f, IsVisible);
			_influence = influence;
			var eased = Easing.Ease(Easing.Type.CubicOut, 0f, 1f, influence);
			// LerpUnclamped keeps any easing overshoot: y is _outY at 0 and _inY at 1.
			var y = Mathf.LerpUnclamped(_outY, _inY, eased);
			transform.SetLocalPosition(PositionX, y, null);

			var storageInfluece = _storageInfluece;
			storageInfluece = MathUtils.FrameLerp(storageInfluece, 0.3f, IsStorageVisible);
			_storageInfluece = storageInfluece;
			eased = Easing.Ease(Easing.Type.CubicOut, 0f, 1f, storageInfluece);
			var x = Mathf.LerpUnclamped(_storageOutX, _storageInX, eased);
			_storagePanel.transform.SetLocalPosition(x, null, null);
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			// Runs after all Update calls, so the tray follows a camera moved during Update in the
			// same frame.
			transform.SetLocalPosition(PositionX, null, null);
		}
	}
}

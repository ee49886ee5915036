/*
 * Builds and animates a side tray attached to the level camera for the grid minigame. Setup
 * measures the camera view and creates a container holding a tray grid and, optionally, a storage
 * grid below it, each sized by a BoxCollider2D. It then hands the starting items to the tray grid.
 * Update slides the tray in from the right edge and the storage panel up from the bottom as
 * IsVisible and IsStorageVisible change. Flush freezes both grids and records whether storage
 * holds any flagged items, then lets the container sink and destroy itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Grid
{
	public class GridMinigameTray : AbstractMonoBehaviour
	{
		[Header("Storage")]
		[SerializeField] private Transform _storagePanel = null;
		[SerializeField] private bool _startStorageVisible = true;

		[Header("Audio")]
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxStorageAdd = null;
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxStorageRemove = null;

		private GridMinigameTrayContainer _container = null;
		private GridMinigameTrayGrid _trayGrid = null;
		private GridMinigameTrayStorageGrid _storageGrid = null;

		private float _influence = 0f;
		private float _inX = 0f;
		private float _outX = 0f;
		private float _storageInfluece = 0f;
		private float _storageInY = 0f;
		private float _storageOutY = 0f;
	
		public bool StoredAnyOfKrishesItems { get; private set; }
		public bool IsVisible { get; set; }
		public bool IsStorageVisible { get; private set; }
		public float PositionY { get { return LevelCamera.Instance.transform.position.y; } }
		public int TrayedItemCount { get { return _trayGrid.ItemCount; } }
		public int StorageItemCount { get { return _storageGrid != null ? _storageGrid.ItemCount : 0; } }

		/// <summary>
		/// Both properties read _storageGrid directly, so they need Setup to have run with
		/// showStorage true.
		/// </summary>
		public bool KeptAllVegemiteJars { get { return !_storageGrid.HasAnyVegemiteJars(); } }
		public bool KeptAllPhotos { get { return !_storageGrid.HasAnyPhotos(); } }

		public const float WIDTH = 0.35f;
		public const float IPHONE_X_PADDING = 0.05f;

		// Storage
		private const float STORAGE_HEIGHT = 0.26f;
		private const float STORAGE_WIDTH_MULTIPLIER = 1.15f;

		// Home
		private const float HOME_BUTTON_HEIGHT = 0.12f;

		protected override void Awake()
		{
			base.Awake();

			IsVisible = false;
			IsStorageVisible = _startStorageVisible;

			// Equal in and out positions park the tray at x = -7 until Setup measures the camera,
			// whatever the visibility.
			_inX = _outX = -7f;
		}

		protected override void Start()
		{
			base.Start();

			transform.SetParent(LevelCamera.Instance.transform);
		}

		public void Setup(bool enabled, bool showStorage, GridMinigameItem[] trayedItems)
		{
			IsVisible = enabled;
			IsStorageVisible = showStorage;

			// Container
			_container = new GameObject("[Shelves]").AddComponent<GridMinigameTrayContainer>();
			_container.transform.SetParent(transform);
			_container.transform.ResetLocalTransforms();

			// Rect
			var cameraRect = RectUtils.NewFromCenter(0f, 0f, LevelCamera.Instance.Camera.GetOrthographicWidth() * 2f, LevelCamera.Instance.Camera.orthographicSize * 2f);
			Debug.Log(cameraRect);

			// Monitor X/Y
			_inX = cameraRect.xMax - WIDTH;
			_outX = cameraRect.xMax + WIDTH;

			// Storage
			_storageInY = cameraRect.yMin + STORAGE_HEIGHT;
			_storageOutY = cameraRect.yMin;
	
			// Requirements
			var rect = new Rect(0f, -(cameraRect.height / 2f), WIDTH, cameraRect.height - HOME_BUTTON_HEIGHT);
			if (showStorage)
			{
				rect.height -= STORAGE_HEIGHT;
				rect.position = new Vector2(rect.x, rect.y + STORAGE_HEIGHT);
			}

			Debug.Log(rect);

			// Tray Grid
			var gridGO = new GameObject("[TrayGrid]");
			gridGO.transform.SetParent(_container.transform, false);

			gridGO.transform.ResetLocalTransforms();
			gridGO.transform.localPosition = rect.center;

			var gridCollider = gridGO.AddComponent<BoxCollider2D>();
			gridCollider.size = new Vector2(rect.width, rect.height);

			_trayGrid = gridGO.AddComponent<GridMinigameTrayGrid>();

			// Storage
			if (showStorage)
			{
				var storageBounds = rect;
				storageBounds.width = rect.width * STORAGE_WIDTH_MULTIPLIER;
				storageBounds.height = STORAGE_HEIGHT;
				
				var storageGO = new GameObject("[Storage]");
				storageGO.transform.SetParent(_container.transform, false);

				storageGO.transform.ResetLocalTransforms();
				// Centred horizontally on the tray and 0.13, half of STORAGE_HEIGHT, below the
				// tray's bottom edge, so the storage box fills the freed strip.
				storageGO.transform.localPosition = new Vector3(rect.xMax - rect.width / 2f, rect.yMin - 0.13f);

				var storageCollider = storageGO.AddComponent<BoxCollider2D>();
				storageCollider.size = new Vector2(storageBounds.width, storageBounds.height);

				_storageGrid = storageGO.AddComponent<GridMinigameTrayStorageGrid>();

				_storageGrid.OnItemAddedEvent += OnItemAddedToStorage;
				_storageGrid.OnItemRemovedEvent += OnItemRemovedFromStorage;
			}

			// Tray
			_trayGrid.Setup(trayedItems);
		}

		protected override void Update()
		{
			base.Update();

			// Update monitor position
			_influence = MathUtils.FrameLerp(_influence, 0.5f, IsVisible);
			// The eased influence blends from _outX at 0 to _inX at 1, and Y follows the camera.
			transform.SetLocalPosition(Mathf.LerpUnclamped(_outX, _inX, Easing.Ease(Easing.Type.CubicOut, 0f, 1f, _influence)), PositionY);

			// Update storage position
			_storageInfluece = MathUtils.FrameLerp(_storageInfluece, 0.5f, IsStorageVisible);
			// The storage panel eases between the view bottom and STORAGE_HEIGHT above it.
			_storagePanel.transform.SetLocalPosition(null, Mathf.LerpUnclamped(_storageOutY, _storageInY, Easing.Ease(Easing.Type.CubicOut, 0f, 1f, _storageInfluece)));
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			transform.SetLocalPosition(null, PositionY);
		}

		public void Flush()
		{
			_trayGrid.Freeze();

			if (_storageGrid != null)
			{
				// Checked before freezing and before the container is destroyed, so the flag keeps
				// its value after the flush.
				if (_storageGrid.HasAnyOfKrishesItems())
				{
					StoredAnyOfKrishesItems = true;
				}
				_storageGrid.Freeze();
			}

			_container.Flush();
		}

		private void OnItemAddedToStorage(GridMinigameItem item)
		{
			if (_sfxStorageAdd != null)
				_sfxStorageAdd.Play();
		}

		private void OnItemRemovedFromStorage(GridMinigameItem item)
		{
			if (_sfxStorageRemove != null)
				_sfxStorageRemove.Play();
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(0f, 1f, 0f, 0.2f);

			if (LevelCamera.Instance == null)
				return;

			var rect = RectUtils.NewFromCenter(LevelCamera.Instance.transform.position.x, 0f, LevelCamera.Instance.Camera.GetOrthographicWidth() *2f, LevelCamera.Instance.Camera.orthographicSize *2f);
			Gizmos.DrawCube(rect.center, rect.size);

			if (_storageGrid == null)
				return;

			Gizmos.color = new Color(0f, 0f, 1f, 0.2f);

			// The offset of 0.175 is half of WIDTH, which centres the blue strip on the storage
			// grid's X.
			var storageRect = new Rect(_storageGrid.transform.position.x - 0.175f, -(rect.height / 2f), WIDTH, rect.height);
			Gizmos.DrawCube(storageRect.center, storageRect.size);
		}
	}

	/// <summary>
	/// Container for a shelf, acts as wrapper. Used for easing-out to handle items in 'Flush'.
	/// </summary>
	public class GridMinigameTrayContainer : AbstractMonoBehaviour
	{
		public void Flush()
		{
			StartCoroutine(coroutine_Flush());
		}

		/// <summary>
		/// Waits 0.5 s and sinks the container one unit over 0.5 s with a sine ease-in. It then
		/// destroys the container along with the grids parented under it.
		/// </summary>
		private IEnumerator coroutine_Flush()
		{
			yield return WaitForSeconds(0.5f);
			
			float t = 0f;

			while (t < 0.5f)
			{
				float p = t / 0.5f;

				var yPosition = Easing.Ease(Easing.Type.SineIn, 0f, -1f, p);
				transform.SetLocalPosition(null, yPosition);

				t += LocalDeltaTime;
				yield return null;
			}

			Destroy(gameObject);
		}
	}
}

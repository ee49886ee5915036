/*
 * Keeps a tray strip pinned to the camera's x and slides it up from below the view when it is
 * shown. Setup creates a shelves container and a child grid object with a
 * MovingOut3LevelBoxTrayGrid and a copy of the box panel's position and collider. Setup also works
 * out the shown and hidden heights from the bottom of the camera view. Flush freezes that grid and
 * flushes the container.
 */
using UnityEngine;
using Levels.Minigames.Grid;

using Rect = UnityEngine.Rect;

namespace Levels.MovingOut3
{
	public class MovingOut3LevelBoxTray : AbstractMonoBehaviour
	{
		#region Constants

		/// <summary>
		/// How far above the camera's bottom edge the tray rests when shown.
		/// </summary>
		public const float HEIGHT = 0.17f;

		#endregion
		#region Members

		[SerializeField] private Transform _boxPanel = null;
		[SerializeField] private BoxCollider2D _boxCollider = null;

		private GridMinigameTrayContainer _container;
		private MovingOut3LevelBoxTrayGrid _grid;

		private float _influence;
		private float _inY;
		private float _outY;

		#endregion
		#region Properties

		public bool IsGridValid
		{
			get { return _grid != null; }
		}

		public bool IsVisible
		{
			get;
			set;
		}

		public float PositionX
		{
			get { return LevelCamera.Instance.transform.position.x; }
		}

		public int TrayedItemCount
		{
			get { return _grid.ItemCount; }
		}

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();
			IsVisible = false;
			// Both heights are the same until Setup, so the tray does not move before it is set
			// up.
			_inY = -0.65f;
			_outY = -0.65f;
		}

		public void Setup(bool enabled)
		{
			IsVisible = enabled;
			
			//Create container for all shelves to reside.
			_container = (new GameObject("[Shelves]")).AddComponent<GridMinigameTrayContainer>();
			_container.transform.SetParent(transform);
			_container.transform.ResetLocalTransforms();
			// The rect is centered on 0, so yMin is minus the orthographic size. With size 5, _inY
			// is -4.83 and _outY is -5.2.
			var camRect = RectUtils.NewFromCenter(0, 0, LevelCamera.Instance.Camera.GetOrthographicWidth() * 2, LevelCamera.Instance.Camera.orthographicSize * 2);
			Debug.Log(camRect);
			_inY = camRect.yMin + HEIGHT;
			_outY = camRect.yMin - 0.2f;

			//New GameObject creation and prepare transform.
			var gridGO = new GameObject("[TrayGrid]");
			gridGO.transform.SetParent(_container.transform, false);
			gridGO.transform.ResetLocalTransforms();
			gridGO.transform.localPosition = _boxPanel.localPosition;
			var boxCollider = gridGO.AddComponent<BoxCollider2D>();
			boxCollider.size = _boxCollider.size;
			boxCollider.offset = _boxCollider.offset;

			_grid = gridGO.AddComponent<MovingOut3LevelBoxTrayGrid>();

		}

		#endregion
		#region Update/LateUpdate

		protected override void Update()
		{
			base.Update();

			_influence = MathUtils.FrameLerp(_influence, 1f, (IsVisible));
			
			// Eases between the hidden and shown heights along a cubic-out curve of _influence.
			transform.SetLocalPosition(x: PositionX, y: Mathf.LerpUnclamped(_outY, _inY, Easing.Ease(Easing.Type.CubicOut, 0f, 1f, _influence)));
			
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			
			// Sets x again after all Updates, so the tray follows camera movement made earlier in
			// the frame.
			transform.SetLocalPosition(x: PositionX);
		}

		#endregion
		#region Methods
		
		public void Flush()
		{
			_grid.Freeze();
			_container.Flush();
		}

		#endregion
	}
}

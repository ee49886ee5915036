/*
 * Places a tray along the bottom edge of the camera view and creates, at runtime, the grid that
 * holds items dropped into it. Setup must run before TrayedItemCount or Flush are used, because it
 * builds the container and the MoveOnLevelPanelDeskTrayGrid and copies the serialized box
 * collider's shape onto the new grid object. Update moves the tray between a hidden Y at the
 * view's bottom edge and a shown Y that is HEIGHT above it, and both Update and LateUpdate pin X
 * to the camera.
 */
using UnityEngine;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelDeskTray : AbstractMonoBehaviour
    {
        /// <summary>
        /// World-unit distance the tray rises above the bottom edge of the view when it is shown.
        /// </summary>
        public const float HEIGHT = 0.17f;

        [SerializeField]
        private Transform _boxPanel;
        [SerializeField]
        private BoxCollider2D _boxCollider;

        private Minigames.Grid.GridMinigameTrayContainer _container;
        private MoveOnLevelPanelDeskTrayGrid _grid;

        private float _influence;
        private float _inY;
        private float _outY;

        public bool IsGridValid
        {
            get { return _grid != null; }
        }
        public bool IsVisible { get; set; }
        public float PositionX
        {
            get
            {
                return LevelCamera.Instance.transform.position.x;
            }
        }

        public int TrayedItemCount
        {
            get { return _grid.ItemCount; }
        }

        protected override void Awake()
        {
            base.Awake();

            IsVisible = false;
            // Both positions are equal until Setup runs, so before then the tray holds still at
            // -0.65.
            _inY = -0.65f;
            _outY = -0.65f;
        }

        public void Setup(bool enabled)
        {
            IsVisible = enabled;

            _container = new GameObject("[Shelves]").AddComponent<
                Minigames.Grid.GridMinigameTrayContainer>();
            _container.transform.SetParent(transform);
            _container.transform.ResetLocalTransforms();

            // Setup bounds
            Rect bounds = RectUtils.NewFromCenter(
                0,
                0,
                LevelCamera.Instance.Camera.GetOrthographicWidth() * 2,
                LevelCamera.Instance.Camera.orthographicSize * 2);

            _inY = bounds.yMin + HEIGHT;
            _outY = bounds.yMin;

            GameObject trayGridObject = new GameObject("[TrayGrid]");
            trayGridObject.transform.SetParent(_container.transform, false);
            trayGridObject.transform.ResetLocalTransforms();
            trayGridObject.transform.localPosition = _boxPanel.localPosition;

            BoxCollider2D collider =
                trayGridObject.AddComponent<BoxCollider2D>();
            collider.size = _boxCollider.size;
            collider.offset = _boxCollider.offset;
            // Turns off the serialized collider so that only the copy on the grid object is
            // active.
            _boxCollider.enabled = false;

            _grid = trayGridObject.AddComponent<
                MoveOnLevelPanelDeskTrayGrid>();
        }

        protected override void Update()
        {
            base.Update();

            // _influence moves toward 1 while the tray is visible and drops to 0 as soon as
            // IsVisible is false, so hiding is instant and only showing is eased with CubicOut.
            _influence = MathUtils.FrameLerp(_influence, 1, IsVisible);

            if (!IsVisible)
            {
                _influence = 0;
            }

            transform.SetLocalPosition(
                x: PositionX,
                y: Mathf.LerpUnclamped(
                    _outY,
                    _inY,
                    Easing.Ease(Easing.Type.CubicOut, 0, 1, _influence)));
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Sets X again in LateUpdate so the tray follows camera moves made later in the frame.
            transform.SetLocalPosition(x: PositionX);
        }

        public void Flush()
        {
            _grid.Freeze();
            _container.Flush();
        }
    }
}

/*
 * Passes painting input from mouse, touch and the controller cursor to a PaintingMinigame, as
 * positions scaled to the mesh collider's bounds. Pointer events paint while the first tracked
 * pointer drags over this object, and controller cursor movement paints through UpdateCursor while
 * ControllerInputEnabled is on. The bridge also switches the shown cursor between a painting
 * circle over the area and a per-scene cursor elsewhere.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Minigames.Painting
{
	public class PaintingMinigameInputBridge : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		public override bool ControllerInputEnabled
		{
			get => base.ControllerInputEnabled;
			// Turning controller input on or off also subscribes or unsubscribes UpdateCursor from
			// the cursor manager's move event.
			set
			{
				base.ControllerInputEnabled = value;

				if (value)
					CursorManager.Instance.OnControllerCursorMoved += UpdateCursor;
				else
					CursorManager.Instance.OnControllerCursorMoved -= UpdateCursor;
			}
		}

		private CursorConfig.Cursors Cursor
		{
			get
			{
				// The cursor shown outside the paint area, chosen by the current scene.
				switch (LevelManager.CurrentScene)
				{
					case Scenes.scene_level_erosion:
						return CursorConfig.Cursors.Erosion_KrishHand;
					case Scenes.scene_level_dreams:
						return CursorConfig.Cursors.Dreams_FlorenceHand;
					default:
						return CursorConfig.Cursors.General_BaseCursor;
				}
			}
		}

		private Vector2 BoundsSizeOffset
		{
			// Only the erosion scene shifts the corner used by ShowCursor, moving it down by 0.16
			// world units.
			get => LevelManager.CurrentScene switch
			{
				Scenes.scene_level_erosion => new Vector2(0f, -0.16f),
				_                          => Vector2.zero
			};
		}

		public PaintingMinigame paintingMinigame;

		private MeshCollider     _collider;
		private PointerEventData _touch;

		private Camera _camera;
		private Bounds _colliderBounds;

		private bool _wasOverPaintArea;

		protected override void Awake()
		{
			base.Awake();

			_collider = GetComponent<MeshCollider>();
		}

		protected override void Start()
		{
			base.Start();

			_camera = LevelCamera.Instance.Camera;
		}

		protected override void OnDestroy()
		{
			CursorManager.Instance.OnControllerCursorMoved -= UpdateCursor;
		}

		private void UpdateCursor(Vector2 cursorPosition)
		{
			if (!ControllerInputEnabled) return;

			// Bounds are refreshed here and in ShowCursor, and drag painting reuses the last
			// stored value.
			_colliderBounds = _collider.bounds;

			// The depth is the negated camera z, so for a camera at negative z looking along +z
			// the screen point maps onto the world plane z = 0.
			Vector3 screenPosition = new(cursorPosition.x, cursorPosition.y, -_camera.transform.position.z);
			Vector3 worldPosition  = _camera.ScreenToWorldPoint(screenPosition);

			UpdateShownCursor(worldPosition, true);

			UpdatePainting(worldPosition);
		}

		public void ShowCursor()
		{
			_colliderBounds = _collider.bounds;

			Vector2 posA = _camera.WorldToScreenPoint(_colliderBounds.center);
			// The rect given to the cursor manager starts at the projected bounds centre and
			// reaches the projected upper-right corner, shifted by BoundsSizeOffset.
			Vector2 posB = _camera.WorldToScreenPoint(_colliderBounds.center + _colliderBounds.extents + (Vector3)BoundsSizeOffset);

			CursorManager.Instance.OverrideCursorAreaBounds(new Rect(posA, posB - posA));

			Vector3 screenPosition = new(CursorManager.Instance.CursorSelectionPoint.x,
			                             CursorManager.Instance.CursorSelectionPoint.y,
			                             -_camera.transform.position.z);
			Vector3 worldPosition  = _camera.ScreenToWorldPoint(screenPosition);
			UpdateShownCursor(worldPosition, true);
		}

		private void UpdateShownCursor(Vector3 cursorPosition, bool forceUpdate = false)
		{
			// && binds tighter than ||, so with a controller the cursor always counts as inside.
			// With a mouse, the point must lie strictly within the x and y bounds.
			if (GameCore.UsingController ||
			    _colliderBounds.max.x > cursorPosition.x && _colliderBounds.min.x < cursorPosition.x &&
			    _colliderBounds.max.y > cursorPosition.y && _colliderBounds.min.y < cursorPosition.y)
			{
				// The cursor is switched only on entering or leaving, unless forceUpdate requests
				// it on every call.
				if (!_wasOverPaintArea || forceUpdate)
					CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_Circle);

				_wasOverPaintArea = true;
			}
			else
			{
				if (_wasOverPaintArea || forceUpdate)
					CursorManager.Instance.EnableControllerFreeCursor(Cursor);

				_wasOverPaintArea = false;
			}
		}

		private void OnMouseEnter()
		{
			CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Dreams_Circle);
		}

		private void OnMouseExit()
		{
			CursorManager.Instance.RemoveMouseCursorOverride(CursorConfig.Cursors.Dreams_Circle);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Only the first pointer down is tracked, and others are ignored until it lifts.
			if (_touch != null) return;

			_touch = eventData;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData != _touch) return;

			_touch = null;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_touch == null) return;
			if (eventData != _touch) return;
			// Paints only while the tracked pointer's raycast still hits this object.
			if (eventData.pointerCurrentRaycast.gameObject != gameObject) return;

			UpdatePainting(eventData.pointerCurrentRaycast.worldPosition);
		}

		private void UpdatePainting(Vector2 position)
		{
			// Each axis becomes the point's place between the stored bounds' min and max, computed
			// by MathUtils.GetPercentage.
			Vector2 localPoint = new(MathUtils.GetPercentage(_colliderBounds.min.x, _colliderBounds.max.x, position.x),
			                         MathUtils.GetPercentage(_colliderBounds.min.y, _colliderBounds.max.y, position.y));

			paintingMinigame.Paint(localPoint);
		}

		private bool IsRaycastHitValid(RaycastHit hit)
		{
			// A hit counts only when its collider belongs to this game object.
			if (hit.collider == null) return false;
			if (hit.collider.gameObject == null) return false;
			if (hit.collider.gameObject != gameObject) return false;

			return true;
		}

		private void LogRaycastInfo(RaycastHit hit)
		{
			string log = ("RAYCAST: (" + hit.point + ") \r\n").Colored(MoreColors.Yellow);

			if (hit.collider != null)
			{
				log += "  Collider: " + hit.collider + "\r\n";

				if (hit.collider.gameObject != null)
				{
					log += "    GameObject: " + hit.collider.gameObject.name + "\r\n";

					log += "      Is this? " + gameObject.name + "\r\n        ";

					if (hit.collider.gameObject == gameObject)
						log += "TRUE".Colored(MoreColors.Green);
					else
						log += "FALSE".Colored(MoreColors.Red);
				}
			}

			log += "\r\n";

			Debug.Log(log);
		}
	}
}

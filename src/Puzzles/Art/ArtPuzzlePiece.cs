/*
 * A draggable UI piece that follows one pointer at a time, grows when grabbed and can tween back
 * to the tray spot it had when its swatch was assigned. It reports grab and release through events
 * and leaves placement to their listeners. An optional mirror copy follows it, reflected across
 * the swatch's puzzle position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Puzzles.Art
{
	public class ArtPuzzlePiece : AbstractMonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		private const float SCALE_TIME = 0.2f;
		private const float RETURN_TIME = 0.5f;

		public delegate void PieceAction(ArtPuzzlePiece piece);

		public event PieceAction OnTouchBeginEvent;
		public event PieceAction OnTouchEndEvent;

		private ArtPuzzleSwatch _swatch;
		private Vector3 _trayPosition;
		private PointerEventData _touch;
		private Vector3 _touchOffset;
		private bool _inputEnabled = true;

		public RectTransform RectTransform => GetComponent<RectTransform>();
		public Transform MirrorPiece { get; private set; }
		public bool IsPlaced { get; set; }
		public bool IsOnLeft => transform.position.x < _swatch.PuzzlePosition.x;

		// Set once the piece sits in its tray, which is where it returns to
		public ArtPuzzleSwatch Swatch
		{
			get { return _swatch; }
			set
			{
				_swatch = value;
				// Captured at assignment, so the piece must already sit at its tray spot when the
				// swatch is set.
				_trayPosition = transform.localPosition;
			}
		}

		public bool InputEnabled
		{
			get { return _inputEnabled; }
			set
			{
				_inputEnabled = value;
				// Includes inactive children so hidden graphics match too; with raycast targets
				// off the event system no longer sends this piece pointer events.
				foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
				{
					graphic.raycastTarget = value;
				}
			}
		}

		// The mirror piece copies this piece across the middle of the puzzle's region
		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (MirrorPiece == null || !MirrorPiece.gameObject.activeSelf) return;

			Vector3 position = transform.position;
			// Reflects x about the puzzle's centre: with that centre at x 0, a piece at x 2 puts
			// the mirror at x -2; the negated x scale flips its image. Running in LateUpdate picks
			// up this frame's drag.
			MirrorPiece.position = new Vector3(2f * _swatch.PuzzlePosition.x - position.x, position.y, position.z);
			MirrorPiece.localScale = Vector3.Scale(transform.localScale, new Vector3(-1f, 1f, 1f));
		}

		public void GenerateMirrorPiece()
		{
			// Clones the whole object under the same parent; its graphics stop taking raycasts so
			// the copy cannot be grabbed.
			ArtPuzzlePiece mirror = Instantiate(this, transform.parent);
			mirror.name = name + " [MIRROR]";
			mirror.InputEnabled = false;
			MirrorPiece = mirror.transform;
			MirrorPiece.gameObject.SetActive(false);
			// Destroying the component removes only the clone's ArtPuzzlePiece, leaving its
			// visuals; the copy stays hidden until a grab.
			Destroy(mirror);
		}

		public void ReturnToTray()
		{
			if (MirrorPiece != null) MirrorPiece.gameObject.SetActive(false);

			// Stops coroutines already running on this piece before the return tweens start.
			StopAllCoroutines();
			TweenLocalPosition(transform.localPosition, _trayPosition, RETURN_TIME, Easing.Type.QuadOut);
			TweenScale(transform.localScale, Vector3.one, RETURN_TIME, Easing.Type.QuadOut);
		}

		#region POINTER EVENT HANDLERS

		public void OnPointerDown(PointerEventData eventData)
		{
			// A press is ignored while another pointer holds the piece, so a second finger cannot
			// take it over.
			if (!_inputEnabled || _touch != null) return;

			_touch = eventData;
			// Keeps the grab point under the pointer instead of jumping the piece's centre to it.
			_touchOffset = transform.position - ScreenToWorldPosition(eventData.position);
			StopAllCoroutines();

			OnTouchBeginEvent?.Invoke(this);

			if (MirrorPiece != null) MirrorPiece.gameObject.SetActive(true);
			// Grows to the swatch's size-up value times its scale offset.
			TweenScale(transform.localScale, Vector3.one * _swatch.SizeUpValue * _swatch.ScaleOffset, SCALE_TIME, Easing.Type.BackOut);
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Drags from any pointer other than the one that grabbed are ignored.
			if (_touch == null || _touch.pointerId != eventData.pointerId) return;

			transform.position = ScreenToWorldPosition(eventData.position) + _touchOffset;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_touch == null || _touch.pointerId != eventData.pointerId) return;

			// Only ends the hold; OnTouchEndEvent listeners decide whether the piece is placed or
			// returned.
			_touch = null;
			OnTouchEndEvent?.Invoke(this);
		}

		#endregion

		private Vector3 ScreenToWorldPosition(Vector2 screenPosition)
		{
			Camera camera = LevelCamera.Instance.Camera;
			// ScreenToWorldPoint reads z as depth from the camera, so the z gap between camera and
			// piece keeps the point on the piece's plane.
			return camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Mathf.Abs(transform.position.z - camera.transform.position.z)));
		}
	}
}

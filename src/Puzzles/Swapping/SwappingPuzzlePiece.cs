/*
 * One draggable tile of the swapping puzzle. It keeps a target slot (_position) separate from its
 * transform and eases toward that slot each frame unless a finger is holding it. Selection
 * smoothly blends in a rocking tilt, a smaller scale and a hover offset in z. Taps and drops raise
 * OnSelectEvent so the parent can pair pieces up and swap them. PreInit must run before Update,
 * because nearly every step reads the parent's settings.
 */
using UnityEngine;

namespace Puzzles.Swapping
{
	[RequireComponent (typeof (Touchable))]
	public class SwappingPuzzlePiece : AbstractMonoBehaviour
	{
		const string FLASH_PROPERTY_NAME = "_FlashValue";

		Touchable 					_touchable;
		ImageSlicerMetadata			_metadata;
		MeshRenderer				_renderer;
		Collider2D					_collider;

		// Puzzle parent
		SwappingPuzzle				_puzzle;

		/// <summary>
		/// The solved slot, taken from the local position in Awake.
		/// </summary>
		Vector2						_startPosition;
		/// <summary>
		/// The target slot: x and y mark where the piece settles, and z carries the hover offset.
		/// </summary>
		Vector3						_position;
		Vector3						_scale;
		float						_rotation;

		float						_time;
		/// <summary>
		/// A 0..1 blend between the resting pose and the selected pose.
		/// </summary>
		float						_selectionInfluence;

		LineBorder					_border;

		public delegate void		OnSelectHandler(SwappingPuzzlePiece piece);
		public event OnSelectHandler	OnSelectEvent;

		TouchInfo					_currentTouch;
		Vector2						_dragOffset;


		#region Computed properties
		public bool IsSolved
		{
			get
			{
				// Uses 2D distance, so the hover z doesn't affect it.
				return Vector2.Distance(Position, _startPosition) <= _puzzle.solvedDistanceThresshold;
			}
		}

		public bool IsSelected
		{
			get
			{
				return _puzzle.IsPuzzleSelected(this);
			}
		}
		
		public string ID
		{
			get
			{
				return _metadata.ID;
			}
		}

		public Vector3 StartPosition
		{
			get { return _startPosition; }
		}
		
		public Vector2 Position
		{
			get { return _position; }
			// Leaves z alone so the hover offset survives a swap.
			set { _position.x = value.x; _position.y = value.y; }
		}

		public bool IsDragging
		{
			get
			{
				return _currentTouch != null;
			}
		}
		#endregion
		
		#region MonoBehaviours

		protected override void Awake()
		{
			base.Awake();

			_touchable = GetComponent<Touchable>();
			_metadata = GetComponent<ImageSlicerMetadata>();
			_renderer = GetComponent<MeshRenderer>();
			_collider = GetComponent<Collider2D>();

			_startPosition = transform.localPosition;

			_touchable.OnTapEvent += OnTap;
			_touchable.OnDragBeginEvent += OnDragBegin;
			_touchable.OnDragEvent += OnDrag;
			_touchable.OnDragEndEvent += OnDragEnd;
			_touchable.OnDropEvent += OnDrop;

			// Create outline border
			_border = LineBorder.Create(_renderer.bounds.size);
			_border.transform.SetParent(transform, false);
			_border.transform.SetLocalPosition(z:-0.001f);
		}

		protected override void Start()
		{
			base.Start();
		}

		public void PreInit(SwappingPuzzle puzzle)
		{
			_puzzle = puzzle;
			// Uses sharedMaterial so every piece draws with the parent's material copy.
			_renderer.sharedMaterial = puzzle.PuzzleMaterial;
		}

		public void SetPosition(SwappingPuzzle puzzle)
		{
			// The argument is not used; the current local position, z included, becomes the
			// target.
			_position = transform.localPosition;
		}

		protected override void Update ()
		{
			base.Update();

			// Calculate properties
			CalculateRotateAndScale();

			if (!IsDragging)
				transform.localPosition = Vector3.Lerp(transform.localPosition, _position, LocalDeltaTime * _puzzle.pieceMoveSpeed);

			// PingPong over selectionRotationTime, eased, swings the angle between
			// -selectionRotation and +selectionRotation degrees.
			_rotation = Mathf.Lerp(-_puzzle.selectionRotation, _puzzle.selectionRotation, Easing.Ease(Easing.Type.SineInOut, 0f, 1f, Mathf.PingPong(_time, _puzzle.selectionRotationTime) / _puzzle.selectionRotationTime));
			_time += LocalDeltaTime;

			// Releases the drag whenever the input manager reports no touch, even if OnDragEnd
			// never arrived.
			if (!TouchInputManager.Instance.IsTouching && _currentTouch != null)
			{
				_currentTouch = null;
				_dragOffset = Vector2.zero;
				_collider.enabled = true;
			}

			// The collider stays on the target slot while the visible piece moves, so hits land on
			// slots rather than on pieces that are still moving.
			_collider.offset = _position - transform.localPosition;

			// The flash is cleared in every Update; a dragged piece's LateUpdate then lights up
			// only the piece under the finger, for this frame.
			_renderer.material.SetFloat(FLASH_PROPERTY_NAME, 0f);
		}
		
		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (IsDragging)
			{
				// The dragged piece's collider has been off since OnDragBegin, so this raycast
				// finds the piece beneath it.
				GameObject go = _currentTouch.pointerData.pointerCurrentRaycast.gameObject;
				if (go != null)
				{
					SwappingPuzzlePiece piece = go.GetComponent<SwappingPuzzlePiece>();
					if (piece != null && piece != this)
					{
						piece._renderer.material.SetFloat(FLASH_PROPERTY_NAME, _puzzle.dropIndicatorFadeValue);
					}
				}
			}
		}

		#endregion

		public void Solve()
		{
			Position = StartPosition;
		}
		
		private void CalculateRotateAndScale()
		{
			_selectionInfluence = Mathf.Lerp(_selectionInfluence, IsSelected ? 1 : 0, LocalDeltaTime * _puzzle.selectionInfluenceSpeed);

			// Hovering
			CalculateHover();

			// Set local transform
			transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(new Vector3(0f, 0f, _rotation)), _selectionInfluence);
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * _puzzle.selectionScale, _selectionInfluence);
		}

		private void CalculateHover()
		{
			// The piece hovers while selected, or while it is still more than the threshold away
			// from its target, for example during a swap glide.
			_position.z = IsSelected || Vector2.Distance(transform.localPosition, _position) > _puzzle.selectionHoverDistanceThresshold ? _puzzle.selectionHoverDistance : 0f;
		}

		#region Event Handling

		private void OnTap(TouchInfo touch)
		{
			// If the puzzle is disabled, ignore taps
			if (!_puzzle.enabled) return;

			// Check if the puzzle is solved
			if (_puzzle.lockSolved && IsSolved) return;

			// If the puzzle is still dragging the other puzzle pieces, ignore taps
			if (_puzzle.IsDraggingAnyPiece) return;

			// Fire selection
			if (OnSelectEvent != null)
				OnSelectEvent(this);
		}

		private void OnDragBegin(TouchInfo touch)
		{
			// If the puzzle is disabled, ignore taps
			if (!_puzzle.enabled) return;

			// Check if the puzzle is solved
			if (_puzzle.lockSolved && IsSolved) return;

			// If there's no current touch, assign it
			if (_currentTouch == null)
			{
				// Calculate offset between touch position and local position
				_dragOffset = LevelCamera.Instance.Camera.ScreenToWorldPoint(touch.position) - _position;
				_currentTouch = touch;

				// Disable collider
				_collider.enabled = false;
			}
		}

		private void OnDrag(TouchInfo touch)
		{
			// If the puzzle is disabled, ignore taps
			if (!_puzzle.enabled) return;

			// Check if the puzzle is solved
			if (_puzzle.lockSolved && IsSolved) return;

			// If this is the current touch
			if (_currentTouch != null && _currentTouch.fingerId == touch.fingerId)
			{
				// Drag
				transform.localPosition = (Vector2)LevelCamera.Instance.Camera.ScreenToWorldPoint(touch.position) - _dragOffset;
				// Depth grows with the finger index: finger 0 uses selectionHoverDistance and
				// finger 1 uses twice that.
				transform.localPosition = transform.localPosition.Set(z: _puzzle.selectionHoverDistance * (_currentTouch.fingerId + 1));

				_currentTouch = touch;
			}
		}

		private void OnDragEnd(TouchInfo touch)
		{
			// If this is the current touch
			if (_currentTouch != null && _currentTouch.fingerId == touch.fingerId)
			{
				// Reset current touch
				_currentTouch = null;
				_dragOffset = Vector2.zero;

				// Enable collider
				_collider.enabled = true;
			}
		}

		private void OnDrop(TouchInfo touch)
		{
			SwappingPuzzlePiece selection = touch.dropTarget.GetComponent<SwappingPuzzlePiece>();
			if (selection == null) return;

			// Reset selection
			selection._selectionInfluence = 0f;

			// If the puzzle is disabled, ignore taps
			if (!_puzzle.enabled) return;

			// Check if the puzzle is solved
			if (_puzzle.lockSolved && IsSolved) return;

			// Fire selection
			if (OnSelectEvent != null)
			{
				// Both pieces go through this piece's event and the parent toggles each one into
				// its selection. If the selection was empty, the second call makes two and
				// triggers the swap.
				OnSelectEvent(this);
				OnSelectEvent(selection);
			}
		}

		#endregion

		internal void SetInteractionEnabled(bool enabled)
		{
			// Set touchable property
			if (_touchable != null)
				_touchable.enabled = enabled;

			// Set collider 
			if (_collider != null)
				_collider.enabled = enabled;
		}

		#region Outline Methods

		internal void UpdateBorderThickness()
		{
			_border.Thickness = _puzzle.PieceOutlineThickness;
		}

		internal void UpdateBorderColor()
		{
			_border.Color = _puzzle.PieceOutlineColor;
		}

		#endregion
	}
}

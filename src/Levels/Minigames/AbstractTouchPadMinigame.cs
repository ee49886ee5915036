/*
 * Turns pointer events and controller left-stick input into normalized positions within this
 * object's RectTransform and passes them to the virtual OnInteraction, which subclasses extend.
 * Only one pointer is tracked at a time, in _touch. In controller mode, LateUpdate simulates down,
 * begin-drag, drag and up with null event data, and GetControllerTouchPosition turns the stick
 * into a smoothed screen point. Drag deltas are measured against _lastTouchPosition, which
 * OnBeginDrag seeds and OnDrag advances. Each drag delta is also raised through
 * OnInteractionEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Minigames
{
	[RequireComponent(typeof(CanvasGroup))]
	public abstract class AbstractTouchPadMinigame : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler,
		IDragHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public delegate void OnInteractionHandler( Vector2 normalizedDelta );

		/// <summary>
		/// Raised only from OnDrag, with the normalized delta since the previous drag step; press
		/// and release do not raise it.
		/// </summary>
		public event OnInteractionHandler OnInteractionEvent;

		protected RectTransform _rectTransform;

		private   CanvasGroup              _canvasGroup;
		/// <summary>
		/// Event data of the tracked pointer. In controller mode it stays null while the stick is
		/// held, because the simulated events pass null.
		/// </summary>
		private   PointerEventData         _touch;
		protected Vector2                  _lastTouchPosition;
		protected bool                     IsTouching { get; private set; }
		protected bool                     IsDragging { get; private set; }
		private   float                    _totalDelta;
		private   float                    _previousHapticDelta;
		private   Camera                   _camera;
		private   Vector2                  _previousLocalPosition;

		protected override void Awake()
		{
			base.Awake();

			_rectTransform = GetComponent<RectTransform>();
			_canvasGroup   = GetComponent<CanvasGroup>();
			_camera        = Camera.main;
		}

		public void DisableInput()
		{
			// Ends an active touch with the stored event data, so OnPointerUp's identity check
			// passes before controller input is switched off.
			if (IsTouching)
			{
				OnPointerUp( _touch );
			}
			ControllerInputEnabled = false;
		}

		protected override void LateUpdate()
		{
			if (!ControllerInputEnabled)
			{
				return;
			}

			Vector2 leftAxis = ControllerUtils.LeftAxis;
			// Dead zone: the stick counts as active only when either axis exceeds 0.1 in
			// magnitude.
			bool isActive    = Mathf.Abs( leftAxis.x ) > .1 || Mathf.Abs( leftAxis.y ) > .1;

			if (IsTouching)
			{
				if (isActive)
				{
					OnDrag( null );
				}
				else
				{
					OnPointerUp( null );
				}
			}
			else
			{
				if (isActive)
				{
					OnPointerDown( null );
					OnBeginDrag( null );
				}
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// A second pointer is ignored while one is already held.
			if (_touch != null)
			{
				return;
			}

			_touch     = eventData;
			IsTouching = true;

			Vector2 local;
			if (GetLocalNormalizedTouchPosition( GameCore.UsingController ? GetControllerTouchPosition() : eventData.position, out local ))
			{
				HapticFeedback.Trigger( HapticFeedbackPattern.ImpactHeavy );
				OnInteraction( local, Vector2.zero );
			}
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			// For touch input, a release with no tracked pointer is ignored. Controller mode skips
			// this check because _touch is null there even while the stick is held.
			if (!GameCore.UsingController && _touch == null)
			{
				return;
			}
			// Releases from pointers other than the tracked one are ignored.
			if(_touch != eventData)
			{
				return;
			}

			_touch     = null;
			IsTouching = false;
			
			HapticFeedback.Trigger( HapticFeedbackPattern.ImpactLight );

			Vector2 normalizedPosition;
			if (GetLocalNormalizedTouchPosition( GameCore.UsingController ? GetControllerTouchPosition() : eventData.position, out normalizedPosition ))
			{
				Vector2 delta = normalizedPosition - _lastTouchPosition;
				OnInteraction( normalizedPosition, delta );
			}

			IsDragging = false;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData != _touch)
			{
				return;
			}

			IsDragging = true;

			GetLocalNormalizedTouchPosition( GameCore.UsingController ? GetControllerTouchPosition() : eventData.position, out _lastTouchPosition );
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData != _touch)
			{
				return;
			}
			// For touch input, drag steps are skipped while the pointer is off this object.
			// _lastTouchPosition is then not advanced, so the first delta after re-entering spans
			// the whole gap.
			if (!GameCore.UsingController && !eventData.hovered.Contains( gameObject ))
			{
				return;
			}

			Vector2 normalizedPosition;
			if (GetLocalNormalizedTouchPosition( GameCore.UsingController ? GetControllerTouchPosition() : eventData.position, out normalizedPosition ))
			{
				Vector2 delta = normalizedPosition - _lastTouchPosition;

				OnInteraction( normalizedPosition, delta );

				if (OnInteractionEvent != null)
				{
					OnInteractionEvent( delta );
				}

				// Advancing here makes each delta frame-to-frame rather than measured from the
				// drag start.
				_lastTouchPosition = normalizedPosition;
			}
		}

        /// <summary>
        /// Converts a screen point to rect-local coordinates with the camera captured in Awake,
        /// returning RectTransformUtility's success flag.
        /// </summary>
        public bool GetLocalTouchPosition( Vector2 screenPosition, out Vector2 output)
        {
            return RectTransformUtility.ScreenPointToLocalPointInRectangle( _rectTransform,
                                                                         screenPosition,
                                                                         _camera, out output );
        }

		/// <summary>
		/// Maps each local coordinate against the rect's min and max with MathUtils.GetPercentage.
		/// On failure it outputs zero and returns false, so callers skip OnInteraction.
		/// </summary>
		private bool GetLocalNormalizedTouchPosition( Vector2 screenPosition, out Vector2 output )
		{
			Vector2 local;
			if (GetLocalTouchPosition( screenPosition, out local ))
			{
				Rect  rect       = _rectTransform.rect;
				Vector2 normalized = new Vector2( MathUtils.GetPercentage( rect.xMin, rect.xMax, local.x ), MathUtils.GetPercentage( rect.yMin, rect.yMax, local.y ) );
				output = normalized;
				return true;
			}

			output = Vector2.zero;
			return false;
		}

		/// <summary>
		/// Maps the stick's -1..1 range onto the rect. For a rect centred at 0 with size 200×100,
		/// stick (1, 0) gives a target of (100, 0), the right edge. Each call moves the stored
		/// position part of the way toward the target, so several calls in one frame, as LateUpdate
		/// causes, advance the smoothing several times.
		/// </summary>
		protected Vector2 GetControllerTouchPosition()
		{
			Vector2 leftAxis = ControllerUtils.LeftAxis;
			Rect    rect     = _rectTransform.rect;

			// convert to local pixel space
            Vector2 centerCalc = rect.center + new Vector2( rect.size.x / 2 * leftAxis.x,
                                                            rect.size.y / 2  * leftAxis.y );
            // At 60 fps the factor is about 0.17, so the point eases toward the target over
            // several frames rather than jumping.
            Vector2 localPos = Vector2.Lerp( _previousLocalPosition, 
                                             centerCalc, 
                                             Time.deltaTime * 10 );

            _previousLocalPosition = localPos;

            // Converts back to a screen point so the controller path reuses the same
            // screen-to-local conversion as touch input.
            return _camera.WorldToScreenPoint( transform.TransformPoint( localPos ) );
		}

		/// <summary>
		/// Pixel positions can be calculated using rectTransform
		/// </summary>
		/// <param name="normalizedPosition"></param>
		/// <param name="delta"></param>
		protected virtual void OnInteraction(Vector2 normalizedPosition, Vector2 delta)
		{
			// Accumulates movement as |dx| + |dy| in normalized units and never resets it. A
			// selection haptic fires each time the total has grown by more than 0.08 since the
			// last one. For example, two steps of 0.05 reach 0.1 and fire. Overrides must call
			// base to keep these haptics.
			_totalDelta += Mathf.Abs( delta.x ) + Mathf.Abs( delta.y );

			if ( _totalDelta - _previousHapticDelta > 0.08f )
			{
				HapticFeedback.Trigger( HapticFeedbackPattern.SelectionChange );
				_previousHapticDelta = _totalDelta;
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			CursorManager.Instance.MouseOver( gameObject );
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			CursorManager.Instance.MouseExit( gameObject );
		}
	}
}

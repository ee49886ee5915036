// Stand-in for Unity UI (UnityEngine.UI): ScrollRect moves its content by drag, normalized position and inertia, as Unity's does; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's ScrollRect, this one implements neither IScrollHandler nor
	/// IInitializePotentialDragHandler, so the mouse wheel does not scroll it, and it drives no
	/// scrollbars.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		[field: SerializeField] public RectTransform content { get; set; }
		[field: SerializeField] public RectTransform viewport { get; set; }
		[field: SerializeField] public bool horizontal { get; set; } = true;
		[field: SerializeField] public bool vertical { get; set; } = true;
		[field: SerializeField] public MovementType movementType { get; set; } = MovementType.Elastic;
		[field: SerializeField] public float elasticity { get; set; } = 0.1f;
		[field: SerializeField] public bool inertia { get; set; } = true;
		[field: SerializeField] public float decelerationRate { get; set; } = 0.135f;
		[SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
		[NonSerialized] private Vector2 _velocity, _pointerStart, _contentStart, _prevPosition;
		[NonSerialized] private bool _dragging;
		public Vector2 velocity { get => _velocity; set => _velocity = value; }

		private RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;
		private Bounds ViewBounds { get { Rect r = ViewRect.rect; return new Bounds(r.center, r.size); } }
		// The content's corners in the view's space, grown to at least the view's size about the content pivot.
		private Bounds ContentBounds
		{
			get
			{
				if (content == null) return new Bounds();
				Vector3[] c = new Vector3[4];
				content.GetWorldCorners(c);
				Bounds b = new Bounds(ViewRect.InverseTransformPoint(c[0]), Vector3.zero);
				for (int i = 1; i < 4; i++) b.Encapsulate(ViewRect.InverseTransformPoint(c[i]));
				Vector3 size = b.size, center = b.center, excess = ViewBounds.size - size;
				for (int axis = 0; axis < 2; axis++)
					if (excess[axis] > 0) { center[axis] -= excess[axis] * (content.pivot[axis] - 0.5f); size[axis] = ViewBounds.size[axis]; }
				return new Bounds(center, size);
			}
		}

		public Vector2 normalizedPosition { get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); } }
		public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }
		private float GetNormalizedPosition(int axis)
		{
			Bounds view = ViewBounds, cb = ContentBounds;
			if (cb.size[axis] <= view.size[axis] || Mathf.Approximately(cb.size[axis], view.size[axis])) return view.min[axis] > cb.min[axis] ? 1 : 0;
			return (view.min[axis] - cb.min[axis]) / (cb.size[axis] - view.size[axis]);
		}
		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (content == null) return;
			Bounds view = ViewBounds, cb = ContentBounds;
			float hidden = cb.size[axis] - view.size[axis];
			float target = content.anchoredPosition[axis] + view.min[axis] - value * hidden - cb.min[axis];
			Vector2 p = content.anchoredPosition;
			if (Mathf.Abs(p[axis] - target) <= 0.01f) return;
			p[axis] = target;
			content.anchoredPosition = p;
			_velocity[axis] = 0;
		}

		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (movementType == MovementType.Unrestricted) return offset;
			Bounds view = ViewBounds, cb = ContentBounds;
			Vector2 min = (Vector2)cb.min + delta, max = (Vector2)cb.max + delta;
			if (horizontal)
			{
				float maxOffset = view.max.x - max.x, minOffset = view.min.x - min.x;
				if (minOffset < -0.001f) offset.x = minOffset; else if (maxOffset > 0.001f) offset.x = maxOffset;
			}
			if (vertical)
			{
				float maxOffset = view.max.y - max.y, minOffset = view.min.y - min.y;
				if (maxOffset > 0.001f) offset.y = maxOffset; else if (minOffset < -0.001f) offset.y = minOffset;
			}
			return offset;
		}
		private void SetContentAnchoredPosition(Vector2 position)
		{
			if (!horizontal) position.x = content.anchoredPosition.x;
			if (!vertical) position.y = content.anchoredPosition.y;
			if (position != content.anchoredPosition) content.anchoredPosition = position;
		}
		private static float RubberDelta(float overStretching, float viewSize) => (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Mathf.Sign(overStretching);

		/// <summary>
		/// Unity's LateUpdate first forces any pending layout rebuild and refreshes its bounds and
		/// scrollbars. Here the bounds are read fresh from the content corners on each use, and no
		/// layout is rebuilt.
		/// </summary>
		protected virtual void LateUpdate()
		{
			if (content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero))
			{
				Vector2 position = content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					if (movementType == MovementType.Elastic && offset[axis] != 0)
					{
						float speed = _velocity[axis];
						position[axis] = Mathf.SmoothDamp(content.anchoredPosition[axis], content.anchoredPosition[axis] + offset[axis], ref speed, elasticity, Mathf.Infinity, dt);
						_velocity[axis] = Mathf.Abs(speed) < 1 ? 0 : speed;
					}
					else if (inertia)
					{
						_velocity[axis] *= Mathf.Pow(decelerationRate, dt);
						if (Mathf.Abs(_velocity[axis]) < 1) _velocity[axis] = 0;
						position[axis] += _velocity[axis] * dt;
					}
					else _velocity[axis] = 0;
				}
				if (movementType == MovementType.Clamped) position += CalculateOffset(position - content.anchoredPosition);
				SetContentAnchoredPosition(position);
			}
			if (_dragging && inertia && dt > 0) _velocity = Vector2.Lerp(_velocity, (content.anchoredPosition - _prevPosition) / dt, dt * 10);
			if (content.anchoredPosition != _prevPosition)
			{
				_prevPosition = content.anchoredPosition;
				onValueChanged.Invoke(normalizedPosition);
			}
		}

		/// <summary>
		/// The velocity is not zeroed when a drag may begin, as Unity's OnInitializePotentialDrag
		/// does. Motion left from before the drag is the starting point that the drag velocity is
		/// blended from.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out _pointerStart);
			_contentStart = content.anchoredPosition;
			_dragging = true;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out Vector2 local)) return;
			Vector2 position = _contentStart + local - _pointerStart;
			Vector2 offset = CalculateOffset(position - content.anchoredPosition);
			position += offset;
			if (movementType == MovementType.Elastic)
				for (int axis = 0; axis < 2; axis++) if (offset[axis] != 0) position[axis] -= RubberDelta(offset[axis], ViewBounds.size[axis]);
			SetContentAnchoredPosition(position);
		}
		public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) _dragging = false; }
		protected override void OnDisable() { _dragging = false; _velocity = Vector2.zero; base.OnDisable(); }
	}
}

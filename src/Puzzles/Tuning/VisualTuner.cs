/*
 * A dial-style tuner whose Value is dragged by touch along one axis, measured in world units on a
 * plane through the object, and wrapped into 0..1 with Mathf.Repeat. After release it keeps moving
 * by a velocity that decays with inertia. The negated value is written to the dial material every
 * frame. When no touch is active anywhere, LevelUpdate eases the value toward the solution.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	[RequireComponent(typeof(Touchable))]
	public class VisualTuner : AbstractTuner
	{
		[HeaderAttribute("Input")]
		public bool active;
		public Direction direction;

		[HeaderAttribute("Visuals")]
		public Renderer tunerRenderer;

		private const float VELOCITY_THRESHOLD = 0.001f;

		public enum Direction
		{
			Horizontal, Vertical
		}
		public float spinSensitivity = 100;
		public float spinThresholds = 0.01f;
		public float sensitivity = 1.25f;
		public float inertia = 3f;
		public string tunerMaterialValue = "_Value";

		private Touchable _touchable;
		private float     _velocity;
		private Material _material;
		private Plane    _plane;

		/// <summary>
		/// Solved only when the base check passes and the dial has nearly stopped. For example, a
		/// velocity of 0.0005 qualifies, but 0.002 does not.
		/// </summary>
		public override bool IsWithinSolution
		{ get { return base.IsWithinSolution && Mathf.Abs( _velocity ) < VELOCITY_THRESHOLD; } }

		private bool IsTouching { get { return _touchInfo != null; } }
		private TouchInfo _touchInfo;
		private float     _touchDownValue;

		protected override void Awake()
		{
			base.Awake();

			_touchable = GetComponent<Touchable>();
			_material  = tunerRenderer.material;

			_material.SetFloat( tunerMaterialValue, initialValue );

			_touchable.OnDragBeginEvent += OnDragBegin;
			_touchable.OnDragEvent      += OnDrag;
			_touchable.OnDragEndEvent   += OnDragEnd;

			// A plane facing along -z through the tuner. GetWorldPoint projects screen points onto
			// it so drags are measured in world units.
			_plane = new Plane( Vector3.back, transform.position );
		}

		protected override void Update()
		{
			base.Update();

			// While a finger is down, the velocity is only tracked, not applied. After release it
			// is added once per frame.
			if (!IsTouching)
			{
				ApplyDelta( _velocity );
			}

			// Mathf.Lerp clamps t, so with inertia 3 at 60 fps the velocity keeps about 95% of
			// itself each frame.
			_velocity = Mathf.Lerp(_velocity, 0f, Time.deltaTime * inertia);

			ApplyMaterial( _material, tunerMaterialValue, -Value );
		}

		private void ApplyMaterial(Material material, string id, float value)
		{
			material.SetFloat( id, value );
		}

		protected override void LevelReset(AbstractLevel level)
		{
			base.LevelReset( level );

			_velocity = 0;
		}

		void OnDragBegin(TouchInfo touch)
		{
			// Only the first finger controls the dial. Zeroing the velocity stops any remaining
			// spin as soon as it is touched.
			if ( _touchInfo != null )
			{
				return;
			}

			_touchInfo      = touch;
			_touchDownValue = Value;
			_velocity = 0;
		}
		protected void OnDrag(TouchInfo touch)
		{
			if ( !active )
			{
				return;
			}
            
			if (_touchInfo == null || _touchInfo.fingerId != touch.fingerId)
			{
				return;
			}

			// Measured from the drag start, not from the last step. For example, a touch-down
			// value of 0.9 plus a 0.2 world-unit drag × 1.25 gives 1.15, which wraps to 0.15.
			Vector3 delta = GetWorldPoint( touch.position ) - GetWorldPoint( touch.startPosition );
			float d = (direction == Direction.Horizontal ? delta.x : delta.y) * sensitivity;

			Value          = _touchDownValue + d;
			Value = Mathf.Repeat( Value, 1 );

			//compute velocity
			Vector3 moveDelta = GetWorldPoint( touch.position + touch.deltaPosition ) - GetWorldPoint( touch.position );
			float v = (direction == Direction.Horizontal ? moveDelta.x : moveDelta.y);

			// With spinSensitivity 100 the lerp factor exceeds 1 at normal frame rates and is
			// clamped, so the velocity effectively becomes the latest step's movement.
			_velocity = Mathf.Lerp( _velocity, v, Time.deltaTime * spinSensitivity );
		}
		void OnDragEnd(TouchInfo touch)
		{
			if ( _touchInfo == null || _touchInfo.fingerId != touch.fingerId )
			{
				return;
			}

			_touchInfo = null;

			// A release slower than spinThresholds stops the dial instead of letting it drift.
			if ( Mathf.Abs( _velocity ) < spinThresholds )
			{
				_velocity = 0;
			}
		}

		private Vector2 GetWorldPoint( Vector2 screenPoint )
		{
			//ray cast against a 2d plane with distance
			float distance = 0;
			Ray   ray      = Camera.main.ScreenPointToRay( screenPoint );

			// If the ray misses the plane, the point is taken at the plane's distance from the
			// level camera. The Vector2 return drops z.
			if (_plane.Raycast( ray, out distance ))
			{
				return ray.GetPoint( distance );
			}

			distance = _plane.GetDistanceToPoint( LevelCamera.Instance.Camera.transform.position );

			return LevelCamera.Instance.Camera.ScreenToWorldPoint( new Vector3( screenPoint.x, screenPoint.y, distance ) );
		}

		private void ApplyDelta(float delta)
		{
			Value += delta;
			Value = Mathf.Repeat( Value, 1 );
		}

		public override void LevelUpdate()
		{
			base.LevelUpdate();

			float? solution = GetSolution;

			// Checks the global touch state rather than this tuner's drag, and eases about 5 ×
			// deltaTime of the remaining gap per frame.
			if (!TouchInputManager.Instance.IsTouching && GetSolution != null)
			{
				Value = Mathf.Lerp( Value, solution.Value, Time.deltaTime * 5 );
			}
		}
	}
}

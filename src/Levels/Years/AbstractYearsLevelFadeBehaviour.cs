/*
 * Base for the panels on the years timeline. It derives a panel's travel length from the camera's
 * view width at the panel's depth. It provides three curves that map a panel's 0–1 progress to a
 * 0–1 position along that travel: one for middle panels and one each for the first and last panel.
 * Subclasses decide what Set does with the progress.
 */
using UnityEngine;



namespace Levels.Years
{
	public abstract class AbstractYearsLevelFadeBehaviour : AbstractMonoBehaviour
	{
		public abstract void Set(float value);


		[Tooltip("Number of rotations to complete duration")]
		[SerializeField] protected float _duration              = 1f;
		[SerializeField] [Range(0f, 1f)] protected float _curveLength        = 0.5f;
		[SerializeField] [Range(0f, 1f)] protected float _panDistance	      = 0.1f;
		[SerializeField] protected Easing.Type _curveEaseStart  = Easing.Type.QuadOut;
		[SerializeField] protected Easing.Type _curveEaseEnd    = Easing.Type.QuadIn;

		[Space(5)]
		[SerializeField] protected float _xOffset               = 0f;
		[Tooltip("How much extra room to the side this panel needs when spawning in and out. For when elements have depth.")]
		[SerializeField] protected float _bufferWidth           = 0f;

		private float? _length;
		/// <summary>
		/// Each eased end section covers _curveLength times half the travel.
		/// </summary>
		public float CurveLength                                { get { return _curveLength * Length * 0.5f; } }
		/// <summary>
		/// The start and end distances are cached on first read, so later camera or depth changes
		/// do not alter them; the buffer width is added on every read. By default their sum is one
		/// full view width at the panel's depth.
		/// </summary>
		public float Length                                     { get { if (_length == null) { _length = StartDistance + EndDistance; } return _length.Value + _bufferWidth; } }
		public float Duration                                   { get { return _duration; } }

		protected virtual float StartDistance                   { get { return FrustumWidth * 0.5f; } }
		protected virtual float EndDistance                     { get { return FrustumWidth * 0.5f; } }

		protected virtual Camera Camera                         { get { return YearsLevelCamera.Instance == null ? null : YearsLevelCamera.Instance.Camera; } }
		/// <summary>
		/// Measured at the panel's z distance from the camera.
		/// </summary>
		protected virtual float FrustumHeight                   { get { return Camera.GetFrustumHeight(Mathf.Abs(transform.position.z - Camera.transform.position.z)); } }
		protected virtual float FrustumWidth                    { get { return FrustumHeight * Camera.aspect; } }
		protected virtual Vector3 Position                      { get { return transform.position + new Vector3(_xOffset, 0f, 0f); } }


		/// <summary>
		/// Eases in from 0 to 0.5 - pan, moves linearly to 0.5 + pan, then eases out to 1. With
		/// curve 0.5 and pan 0.1, the breakpoints are t 0.25 and 0.75 at values 0.4 and 0.6, so t
		/// 0.5 gives 0.5.
		/// </summary>
		public float GetEasedValue(float t)
        {
			float t1           = _curveLength * 0.5f;
			float t2           = 1f - t1;

			float v1           = 0.5f - _panDistance;
			float v2		   = 0.5f + _panDistance;

			if (t < t1)
            {
				return Easing.Ease(_curveEaseStart, 0f, v1, Mathf.InverseLerp(0f, t1, t));
            }
			else if (t < t2)
            {
				return Mathf.Lerp(v1, v2, Mathf.InverseLerp(t1, t2, t));
            }

			return Easing.Ease(_curveEaseEnd, v2, 1f, Mathf.InverseLerp(t2, 1f, t));
        }

		/// <summary>
		/// Starts linear from 0 to _panDistance with no ease in, then uses the end ease to 1 over
		/// the last half-curve.
		/// </summary>
		public float GetEasedValueForFirstPanel(float t)
        {
			float t1                            = 0f;
			float t2                            = 1f - _curveLength * 0.5f;
			
			float v1                            = 0f;
			float v2                            = _panDistance;

			if (t < t2)
			{
				return Mathf.Lerp(v1, v2, Mathf.InverseLerp(t1, t2, t));
			}

			return Easing.Ease(_curveEaseEnd, v2, 1f, Mathf.InverseLerp(t2, 1f, t));
		}

		/// <summary>
		/// Eases from 0 to 1 - _panDistance over the first half-curve, then moves linearly to 1
		/// with no ease out.
		/// </summary>
		public float GetEasedValueForLastPanel(float t)
        {
			float t1                            = _curveLength * 0.5f;
			float t2                            = 1f;
			
			float v1                            = 1f - _panDistance;
			float v2                            = 1f;
			
			if (t < t1)
			{
				return Easing.Ease(_curveEaseStart, 0f, v1, Mathf.InverseLerp(0f, t1, t));
			}

			return Mathf.Lerp(v1, v2, Mathf.InverseLerp(t1, t2, t));
		}
    }
}

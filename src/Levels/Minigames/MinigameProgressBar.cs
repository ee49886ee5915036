/*
 * Shows progress by sliding an inner bar horizontally according to Value and animates the whole
 * bar's scale with coroutine tweens. Awake records the authored scale, then collapses the bar to
 * zero, so it stays invisible until Show runs. Show, Hide and Pump each stop the running tween
 * first, so only one scale coroutine is active at a time.
 */
using System.Collections;
using RektTransform;
using UnityEngine;

namespace Levels.Minigames
{
	public class MinigameProgressBar : AbstractMonoBehaviour
	{
		[SerializeField][Range(0, 1)] private float      _previewValue;
		[SerializeField] private RectTransform _innerBar;
		private                  Vector3       _startScale;
		private                  IEnumerator   _scaleCoroutine;
		public                   float         Value
		{
			get { return _value; }
			set
			{
				_value = value;
				UpdateInnerBar();
			}
		}

		private float _value;

		protected override void Awake()
		{
			base.Awake();

			_startScale  = transform.localScale;
			transform.localScale = Vector3.zero;
			Value        = 0;
		}

		private void UpdateInnerBar()
		{
			SetBarX( _value );
		}

		private void SetBarX(float value)
		{
			float width = _innerBar.GetWidth();
			value = Mathf.Clamp01( value );
			// The value is clamped to 0..1 and becomes an x offset of value × width. For example,
			// a width of 200 and a value of 0.25 give an x of 50.
			_innerBar.anchoredPosition = new Vector2( Mathf.Lerp( 0, width, value ), 0 );
		}

		private void StopScale()
		{
			if ( _scaleCoroutine != null )
			{
				StopCoroutine( _scaleCoroutine );
			}

			_scaleCoroutine = null;
		}

		public void Show()
		{
			StopScale();
			
			_scaleCoroutine = Easing.tweenScale_cr( transform, Vector3.zero, _startScale, 1, Easing.Type.ElasticOut );
			StartCoroutine( _scaleCoroutine );
		}

		public void Hide()
		{
			StopScale();
			
			_scaleCoroutine = Easing.tweenScale_cr( transform, _startScale, Vector3.zero, 0.3f, Easing.Type.CubicOut );
			StartCoroutine( _scaleCoroutine );
		}

		public void Pump()
		{
			StopScale();
			
			// Snaps to 85% of the authored scale and springs back over 1.1 s.
			_scaleCoroutine = Easing.tweenScale_cr( transform, _startScale * 0.85f, _startScale, 1.1f, Easing.Type.ElasticOut );
			StartCoroutine( _scaleCoroutine );
		}
	}
}

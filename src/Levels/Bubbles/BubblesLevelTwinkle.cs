/*
 * Pulses x and y scale around the starting scale with a sine wave, using a random phase for each
 * instance.
 */
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelTwinkle : AbstractMonoBehaviour
	{
		[SerializeField] private float _speed = 3f;
		[SerializeField] private float _size = 0.1f;

		private Vector3 _initialScale;
		private float _offset;

		protected override void Awake()
		{
			base.Awake();
			_initialScale = transform.localScale;
			// The phase falls between 0 and _speed radians, so instances pulse out of step.
			_offset = Random.value * _speed;
		}

		protected override void Update()
		{
			base.Update();
			// With initial scale 1 and _size 0.1, x and y swing between 0.9 and 1.1; z is
			// untouched.
			transform.localScale = _initialScale + new Vector3(Mathf.Sin(_offset + _speed * Time.time) * _size, Mathf.Sin(_offset + _speed * Time.time) * _size, 0f);
		}
	}
}

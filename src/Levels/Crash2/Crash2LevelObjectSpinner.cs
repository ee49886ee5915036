/*
 * Spins the object about Z from absolute time at _speed turns per second, so 0.1 completes one
 * turn every 10 s.
 */
using UnityEngine;

namespace Levels.Crash2
{
	public class Crash2LevelObjectSpinner : AbstractMonoBehaviour
	{
		[SerializeField] private float _speed = 0.1f;

		protected override void Update()
		{
			base.Update();
			transform.SetRotation(Quaternion.Euler(0f, 0f, Time.time * _speed * 360f));
		}
	}
}

/*
 * Once the parent frame group raises OnFrameScrolled, bobs the object down by _distance and back
 * up in an endless loop.
 */
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelHeadbob : AbstractMonoBehaviour
	{
		[SerializeField] private float _speed = 1f;
		[SerializeField] private float _distance = 0.01f;

		private const Easing.Type EASE_DOWN = Easing.Type.QuadOut;
		private const Easing.Type EASE_UP = Easing.Type.HalfSineOut;

		/// <summary>
		/// Durations are multiplied by _speed, so a larger value is slower: 2 gives 1.2 s down and
		/// 1.6 s up.
		/// </summary>
		private const float TIME_DOWN = 0.6f;
		private const float TIME_UP = 0.8f;

		private bool _running = false;

		private Vector3 _initialPosition;

		BubblesLevelFrameGroup _frameGroup;

		protected override void Start()
		{
			base.Start();
			_frameGroup = GetComponentInParent<BubblesLevelFrameGroup>();
			_frameGroup.OnFrameScrolled += Run;
			// Every cycle starts from and returns to this position.
			_initialPosition = transform.localPosition;
		}

		[Button]
		private void Run()
		{
			_running = true;
			StartCoroutine(Coroutine_Headbob());
		}

		private System.Collections.IEnumerator Coroutine_Headbob()
		{
			while (_running)
			{
				yield return Easing.TweenLocalPosition(transform, _initialPosition, _initialPosition + Vector3.down * _distance, TIME_DOWN * _speed, Easing.Type.QuadOut);
				yield return Easing.TweenLocalPosition(transform, _initialPosition + Vector3.down * _distance, _initialPosition, TIME_UP * _speed, Easing.Type.HalfSineOut);
			}
		}
	}
}

/*
 * When its JigsawPuzzle completes, optionally disables each piece's Touchable, sets each piece's
 * _Alpha to 1, and shakes the object.
 */
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelHideJigsawBehaviour : AbstractMonoBehaviour
	{
		[Header("Solve animation")]
		public float rotateTime = 0.5f;
		public float moveTime = 0.5f;

		[Header("Hide animation")]
		public float hideDelay = 1f;
		public float scaleTime = 1f;

		[SerializeField] private bool _disableTouchables = true;

		private const string ALPHA_PROPERTY_NAME = "_Alpha";

		private Vector3 _initialSize;

		private JigsawPuzzle _puzzle;

		protected override void Awake()
		{
			base.Awake();
			_puzzle = GetComponent<JigsawPuzzle>();
		}

		protected override void Start()
		{
			base.Start();
			_puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
			_initialSize = transform.localScale;
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			if (_disableTouchables)
			{
				foreach (var piece in _puzzle.Pieces)
				{
					piece.GetComponent<Touchable>().enabled = false;
				}
			}

			foreach (var piece in _puzzle.Pieces)
			{
				piece.GetComponent<Renderer>().material.SetFloat(ALPHA_PROPERTY_NAME, 1f);
			}

			StartCoroutine(coroutine_Shake(transform));
		}

		private System.Collections.IEnumerator coroutine_Shake(Transform transform)
		{
			// Shake length is random between 0.3 and 0.5 s. The ratio i runs from 0 to 1 through
			// ElasticOut.
			float time = Random.Range(0.3f, 0.5f);
			float t = 0f;
			// Starts 0.01 to the right of the local origin and settles exactly at the origin, so
			// the object is assumed to rest at local zero.
			Vector3 start = (Vector2)(Vector2.right * 0.01f);
			Vector3 end = Vector2.zero;

			while (t < time)
			{
				float i = t / time;
				transform.localPosition = Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, i);
				t += LocalDeltaTime;

				yield return null;
			}

			transform.localPosition = end;
		}
	}
}

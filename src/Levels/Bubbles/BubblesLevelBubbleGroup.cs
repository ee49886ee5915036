/*
 * Plays a two-sided conversation of speech bubbles in step with the puzzles of one frame group.
 * Setup subscribes it to the frame group's events: a scroll shows the _hisBubbles entry for the
 * current round, then the small bubble and outline, and raises OnNextPuzzleShow so the frame group
 * reveals the matching puzzle. A puzzle completion flashes and shrinks the puzzle, small bubble
 * and outline, raises the stack, shows the _herBubbles reply, advances _currentPuzzleIndex and
 * starts the next round. _currentPuzzleIndex indexes _puzzles, _hisBubbles and _herBubbles
 * together, and _isAnimating keeps a second completion from starting another round while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelBubbleGroup : AbstractMonoBehaviour
	{
		/// <summary>
		/// Height the stack is raised to make room for the small bubble. The later push uses
		/// _moveDistance minus this, so with the defaults the two moves total 0.05 + 0.15 = 0.2.
		/// </summary>
		private const float SMALL_BUBBLE_SIZE = 0.05f;
		/// <summary>
		/// Rounds kept active. HideUnseenBubbles deactivates entries of both arrays below
		/// _currentPuzzleIndex minus this.
		/// </summary>
		private const int VISIBLE_BUBBLE_COUNT = 3;

		[Header("Animation properties")]
		[SerializeField] private float _showDelay = 1.5f;
		[SerializeField] private float _showTime = 1f;
		[SerializeField] private float _responseDelay = 1f;
		/// <summary>
		/// Delays that replace _responseDelay after each reply. The index is incremented before it
		/// is read, so the second reply waits element 1, the third waits element 2, and once the
		/// array runs out the last value assigned stays in use.
		/// </summary>
		[SerializeField] private float[] _responseDelays = new float[] { };
		[SerializeField] private float _moveDistance = 0.2f;

		/// <summary>
		/// Raised at the end of each _hisBubbles sequence. The frame group subscribes
		/// ShowNextPuzzle to it.
		/// </summary>
		public System.Action OnNextPuzzleShow;

		[Header("Bubble references")]
		[SerializeField] private JigsawPuzzle[] _puzzles;
		[SerializeField] private Transform[] _hisBubbles;
		[SerializeField] private Transform[] _herBubbles;
		[SerializeField] private Transform _smallBubble;
		[SerializeField] private Transform _bubbleOutline;
		[SerializeField] private AnimationCurve _showCurve;
		[SerializeField] private bool startVisible;

		[Header("Other properties")]
		[SerializeField] private bool dontRespondWithFinalBubble;

		[Header("Sound effects")]
		[SerializeField] private FMODUnity.StudioEventEmitter _hisSound;
		[SerializeField] private FMODUnity.StudioEventEmitter _herSound;

		private int _currentPuzzleIndex = 0;

		private BubblesLevelFrameGroup _frameGroup;
		private bool _hasInit = false;
		private bool _isAnimating = false;
		private int _responseIndex = 0;

		protected override void Start()
		{
			base.Start();

			// _hasInit makes this run once, because FirstBubble calls Start directly. A later
			// engine call to Start must not hide bubbles that are already showing.
			if (!_hasInit)
			{
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(false);
				}
				_hasInit = true;
			}
		}

		/// <summary>
		/// Must run before the frame group raises events. BubblesLevelFrameGroup.Start calls it.
		/// </summary>
		public void Setup(BubblesLevelFrameGroup frameGroup)
		{
			_frameGroup = frameGroup;
			_frameGroup.OnFrameScrolled += FirstBubble;
			_frameGroup.OnFramePuzzleComplete += NextBubble;
		}

		public void NextBubble()
		{
			// A completion that arrives mid-round is dropped, not queued.
			if (_isAnimating) return;

			StartCoroutine(coroutine_NextBubble());
		}

		public void FirstBubble()
		{
			Debug.Log("First bubble showing - " + gameObject.name, this);
			// Start is called explicitly so the children are hidden before the first bubble, even
			// if the scroll comes before this component's own Start.
			Start();

			StartCoroutine(coroutine_FirstBubble());
		}

		private void HideUnseenBubbles()
		{
			// Take with a count of zero or less yields nothing. At index 5, entries 0 and 1 of
			// each array are deactivated.
			foreach (var bubble in _hisBubbles.Take(_currentPuzzleIndex - VISIBLE_BUBBLE_COUNT).Concat(_herBubbles.Take(_currentPuzzleIndex - VISIBLE_BUBBLE_COUNT)))
			{
				bubble.gameObject.SetActive(false);
			}
		}

		private IEnumerator coroutine_FirstBubble()
		{
			// Shows nothing unless a puzzle follows the current one. With a single puzzle, no
			// bubble appears.
			if (_currentPuzzleIndex + 1 >= _puzzles.Length)
				yield break;

			yield return StartCoroutine(coroutine_Response(_currentPuzzleIndex));
		}

		private IEnumerator coroutine_NextBubble()
		{
			// The flash and the three hides run in parallel and are not awaited.
			_isAnimating = true;
			StartCoroutine(coroutine_FlashPieces(_puzzles[_currentPuzzleIndex].transform));
			StartCoroutine(coroutine_HideBubbleWithoutAnticipation(_smallBubble.gameObject, _showTime));
			StartCoroutine(coroutine_HideBubble(_puzzles[_currentPuzzleIndex].gameObject, _showTime));
			StartCoroutine(coroutine_HideBubble(_bubbleOutline.gameObject, _showTime));			

			if (dontRespondWithFinalBubble && _currentPuzzleIndex + 1 >= _puzzles.Length)
				yield break;

			yield return new WaitForSeconds(.6f);

			// Raises every visible bubble: at index 2, _hisBubbles 0–2 and _herBubbles 0–1. The
			// SMALL_BUBBLE_SIZE share was already applied in coroutine_Response.
			foreach (var bubble in _hisBubbles.Take(_currentPuzzleIndex + 1).Concat(_herBubbles.Take(_currentPuzzleIndex)))
			{
				StartCoroutine(coroutine_MoveBubble(bubble, _moveDistance - SMALL_BUBBLE_SIZE));
			}
			var response = _herBubbles[_currentPuzzleIndex].gameObject;
			response.SetActive(true);
			StartCoroutine(coroutine_ShowBubble(response));
			_herSound.Play();

			yield return new WaitForSeconds(_responseDelay);

			_responseIndex++;
			if (_responseIndex < _responseDelays.Length)
			{
				_responseDelay = _responseDelays[_responseIndex];
			}

			// The index advances only after the reply, so _herBubbles[_currentPuzzleIndex] above
			// refers to the round just finished.
			_currentPuzzleIndex++;

			// After the last puzzle this returns with _isAnimating still true, so any later
			// NextBubble call is ignored.
			if (_currentPuzzleIndex >= _puzzles.Length)
				yield break;

			yield return StartCoroutine(coroutine_Response(_currentPuzzleIndex));

			HideUnseenBubbles();

			_isAnimating = false;
		}

		private IEnumerator coroutine_Response(int index)
		{
			Debug.Log("Responding " + index);

			// Raises all earlier bubbles by _moveDistance before the new one appears. At index 0
			// both sets are empty.
			foreach (var bubble in _hisBubbles.Take(index).Concat(_herBubbles.Take(index)))
			{
				StartCoroutine(coroutine_MoveBubble(bubble, _moveDistance));
			}

			var hisResponse = _hisBubbles[index].gameObject;
			hisResponse.SetActive(true);

			_hisSound.Play();
			yield return StartCoroutine(coroutine_ShowBubble(hisResponse));

			yield return new WaitForSeconds(_showDelay);

			_smallBubble.gameObject.SetActive(true);
			StartCoroutine(coroutine_ShowBubble(_smallBubble.gameObject));

			// Reads _currentPuzzleIndex, not index. Both callers pass _currentPuzzleIndex, so this
			// includes the _hisBubbles entry just shown.
			foreach (var bubble in _hisBubbles.Take(_currentPuzzleIndex+1).Concat(_herBubbles.Take(_currentPuzzleIndex)))
			{
				StartCoroutine(coroutine_MoveBubble(bubble, SMALL_BUBBLE_SIZE));
			}

			var outline = _bubbleOutline.gameObject;
			outline.SetActive(true);
			StartCoroutine(coroutine_ShowBubble(outline));

			if (OnNextPuzzleShow != null)
				OnNextPuzzleShow();
		}

		/// <summary>
		/// Treats the current localScale as the full size and grows from zero along _showCurve.
		/// LerpUnclamped lets curve values above 1 overshoot.
		/// </summary>
		private IEnumerator coroutine_ShowBubble(GameObject bubble)
		{
			Vector3 initialSize = bubble.transform.localScale;
			yield return Easing.TweenValue(0f, 1f, _showTime, Easing.Type.Linear,
				t =>
				{
					bubble.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, initialSize, _showCurve.Evaluate(t));
				});
		}

		/// <summary>
		/// Plays _showCurve in reverse, then deactivates the object and restores its scale so the
		/// next show has the right target size.
		/// </summary>
		private IEnumerator coroutine_HideBubble(GameObject bubble, float time)
		{
			Vector3 initialSize = bubble.transform.localScale;
			yield return Easing.TweenValue(1f, 0f, time, Easing.Type.Linear,
				t =>
				{
					bubble.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, initialSize, _showCurve.Evaluate(t));
				});

			bubble.SetActive(false);
			bubble.transform.localScale = initialSize;
		}

		/// <summary>
		/// Uses QuadOut directly, without the curve, so there is no overshoot before the shrink.
		/// </summary>
		private IEnumerator coroutine_HideBubbleWithoutAnticipation(GameObject bubble, float time)
		{
			Vector3 initialSize = bubble.transform.localScale;
			yield return Easing.TweenValue(1f, 0f, time, Easing.Type.QuadOut,
				t =>
				{
					bubble.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, initialSize, t);
				});

			bubble.SetActive(false);
			bubble.transform.localScale = initialSize;
		}

		/// <summary>
		/// The move is relative to the position captured when the coroutine starts.
		/// </summary>
		private IEnumerator coroutine_MoveBubble(Transform bubble, float distance)
		{
			Vector3 position = bubble.localPosition;
			yield return Easing.TweenValue(0f, 1f, _showTime, Easing.Type.Linear,
				t =>
				{
					bubble.transform.localPosition = Vector3.LerpUnclamped(position, position + Vector3.up * distance, _showCurve.Evaluate(t));
				});
		}

		private IEnumerator coroutine_Shake(Transform transform)
		{
			float t = 0f;
			// Offsets x and y by a random 0.01–0.02, then springs back with ElasticOut over 0.3 s.
			// Only x and y are written, so z is left unchanged.
			Vector3 start = transform.localPosition + new Vector3(Random.Range(0.01f, 0.02f), Random.Range(0.01f, 0.02f), 0f);
			Vector3 end = transform.localPosition;

			while (t < 0.3f)
			{
				float i = t / 0.3f;
				Vector3 lerp = (Vector2)Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, i);
				transform.SetLocalPosition(x: lerp.x, y: lerp.y);
				t += LocalDeltaTime;

				yield return null;
			}

			transform.SetLocalPosition(x: end.x, y: end.y);
		}

		/// <summary>
		/// Raises _FlashValue from 0 to 1 and back, with alpha forced to 1 in between. Accessing
		/// renderer.material gives each renderer its own instance.
		/// </summary>
		private IEnumerator coroutine_Flash(Renderer renderer, float fadeInTime, float fadeOutTIme)
		{
			yield return Easing.TweenValue(0f, 1f, fadeInTime, Easing.Type.Linear,
				t =>
				{
					renderer.material.SetFloat("_FlashValue", t);
				});

			renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1f);

			yield return Easing.TweenValue(1f, 0f, fadeOutTIme, Easing.Type.Linear,
				t =>
				{
					renderer.material.SetFloat("_FlashValue", t);
				});
		}

		private IEnumerator coroutine_FlashPieces(Transform transform)
		{
			// Flashes every child renderer of the puzzle: instant fade-in, 0.7 s fade-out.
			foreach (var renderer in transform.GetComponentsInChildren<Renderer>())
			{
				StartCoroutine(coroutine_Flash(renderer, 0f, 0.7f));
			}

			yield return new WaitForSeconds(0.7f);
		}
	}
}

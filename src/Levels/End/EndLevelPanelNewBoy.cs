/*
 * Plays a jigsaw scene. When the content node starts, it waits 1s, then slides the camera to the
 * slide region over 2.3s while Florence shows with the same duration and ease. It pauses 0.5s,
 * then brings up the outline and jigsaw rising 0.5 units, and moves the camera to the puzzle
 * region. It then starts the puzzle and grows the small bubble from zero. When the puzzle
 * completes, the pieces flash, the jigsaw, outline and small bubble shrink along _bubbleCurve, the
 * her bubble grows, and OnPanelComplete is raised.
 */
using System.Collections;

using UnityEngine;

using Puzzles.Jigsaw;

namespace Levels.End
{
	public class EndLevelPanelNewBoy : AbstractMonoBehaviour
	{
		[SerializeField] private CameraRegionComponent _cameraRegionSlide;
		[SerializeField] private CameraRegionComponent _cameraRegionPuzzle;

		[SerializeField] private Transform _smallBubble;
		[SerializeField] private Transform _herBubble;
		
		[SerializeField] private Transform _outline;
		
		[SerializeField] private JigsawPuzzle _jigsaw;

		[SerializeField] private MoveFromTo _florence;
		
		/// <summary>
		/// Maps linear progress to a scale factor; LerpUnclamped lets curve values above 1
		/// overshoot full size.
		/// </summary>
		[SerializeField] private AnimationCurve _bubbleCurve;
		
		private ContentNode _contentNode;

		public System.Action OnPanelComplete;
		
		protected override void Start()
		{
			base.Start();

			// Hooked in Start; the intro runs only when the node's start event fires.
			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnContentNodeStart;
			
			_jigsaw.OnPuzzleCompleteEvent += OnPuzzleComplete;
			
			// All four start inactive and are shown later by the two coroutines.
			_smallBubble.gameObject.SetActive(false);
			_jigsaw.gameObject.SetActive(false);
			_outline.gameObject.SetActive(false);
			_herBubble.gameObject.SetActive(false);
		}

		private void OnContentNodeStart()
		{
			StartCoroutine(coroutine_IntroAnimation());
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			StartCoroutine(coroutine_PuzzleComplete());
		}
		
		private IEnumerator coroutine_IntroAnimation()
		{
			// Captured before the 1s wait, so the camera must not move during it.
			var start = LevelCamera.Instance.CurrentRegion;
			var end   = _cameraRegionSlide.region;
			
			yield return new WaitForSeconds(1.0f);
			
			// Slide camera up, florence down
			StartCoroutine(_florence.coroutine_Show(2.3f, Easing.Type.ExpoInOut));
			
			// Matches Florence's 2.3s ExpoInOut so both move together.
			yield return Easing.TweenValue(0, 1, 2.3f, Easing.Type.ExpoInOut, (t) => LevelCamera.Instance.Lerp(start, end, t));
			
			yield return new WaitForSeconds(0.5f);

			// Recaptured because the camera now sits at the slide region.
			start = LevelCamera.Instance.CurrentRegion;
			end   = _cameraRegionPuzzle.region;
			
			_outline.gameObject.SetActive(true);
			_jigsaw.gameObject.SetActive(true);
			// Left off while the jigsaw rises and the camera moves, and turned back on just after
			// StartPuzzle.
			_jigsaw.limitPiecesToBounds = false;
			
			// Tweens from 0.5 units below the current local position back to it; not yielded, so
			// it runs during the camera move.
			Easing.TweenLocalPosition(_jigsaw.transform, _jigsaw.transform.localPosition + Vector3.down * 0.5f,
				_jigsaw.transform.localPosition, 1f, Easing.Type.QuadOut);
			Easing.TweenLocalPosition(_outline.transform, _outline.transform.localPosition + Vector3.down * 0.5f,
				_outline.transform.localPosition, 1f, Easing.Type.QuadOut);
			
			yield return new WaitForSeconds(0.2f);
			
			// Slide camera down, bounce jigsaw pieces up
			yield return Easing.TweenValue(0, 1, 1f, Easing.Type.QuadInOut, (t) => LevelCamera.Instance.Lerp(start, end, t));
			
			_jigsaw.StartPuzzle();
			_jigsaw.limitPiecesToBounds = true;
			
			_smallBubble.gameObject.SetActive(true);
			
			// Read before tweening from zero, so the bubble ends at its authored size.
			var smallBubbleSize = _smallBubble.localScale;
			yield return Easing.TweenScale(_smallBubble, Vector3.zero, smallBubbleSize, 1f, Easing.Type.QuadOut);
		}
		
		private IEnumerator coroutine_PuzzleComplete()
		{
			// Flash the pieces
			StartCoroutine(coroutine_FlashPieces(_jigsaw.transform));
			// Not yielded, so these run alongside the small bubble's 0.3s hide.
			StartCoroutine(coroutine_HideBubble(_jigsaw.transform, 0.6f));
			StartCoroutine(coroutine_HideBubble(_outline, 0.6f));
			
			// Small bubble
			yield return StartCoroutine(coroutine_HideBubble(_smallBubble, .3f));
			
			// Big bubble
			var heartBubbleSize = _herBubble.localScale;
			// Starts once the small bubble is gone, while the 0.6s jigsaw and outline shrinks are
			// still running.
			_herBubble.gameObject.SetActive(true);
			yield return Easing.TweenScale(_herBubble, Vector3.zero, heartBubbleSize, 0.6f, Easing.Type.QuadOut);
			
			if (OnPanelComplete != null) OnPanelComplete();
		}

		private IEnumerator coroutine_Flash(Renderer renderer, float fadeInTime, float fadeOutTIme)
		{
			// Accessing renderer.material gives each renderer its own material instance, so
			// flashes do not share state.
			yield return Easing.TweenValue(0, 1, fadeInTime, Easing.Type.Linear, (t) => renderer.material.SetFloat("_FlashValue", t));
			// Forces alpha to 1 between the two flash tweens, keeping the RGB values.
			renderer.material.color = new Color(renderer.material.color.r,
				renderer.material.color.g, renderer.material.color.b, 1);
			
			yield return Easing.TweenValue(1, 0, fadeOutTIme, Easing.Type.Linear, (t) => renderer.material.SetFloat("_FlashValue", t));
		}

		private IEnumerator coroutine_FlashPieces(Transform transform)
		{
			foreach (var piece in transform.GetComponentsInChildren<Renderer>())
			{
				StartCoroutine(coroutine_Flash(piece, 0, 0.7f));
			}

			// Waits out the 0.7s fade, though coroutine_PuzzleComplete does not yield on it.
			yield return new WaitForSeconds(0.7f);
		}

		private IEnumerator coroutine_ShowBubble(Transform bubble, float time)
		{
			Vector3 initialSize = bubble.localScale;
			
			// Grows the bubble from zero to its current scale along _bubbleCurve over the given
			// time.
			yield return Easing.TweenValue(0, 1, time, Easing.Type.Linear,
				delegate(float t)
				{
					bubble.localScale = Vector3.LerpUnclamped(Vector3.zero, initialSize, _bubbleCurve.Evaluate(t));
				});
		}
		
		private IEnumerator coroutine_HideBubble(Transform bubble, float time)
		{
			Vector3 initialSize = bubble.localScale;
			
			// Runs t from 1 to 0, so the curve is evaluated in reverse.
			yield return Easing.TweenValue(1, 0, time, Easing.Type.Linear,
				delegate(float t)
				{
					bubble.localScale = Vector3.LerpUnclamped(Vector3.zero, initialSize, _bubbleCurve.Evaluate(t));
				});
			
			// Deactivated and then restored to full scale, so a later show starts from the
			// authored size.
			bubble.gameObject.SetActive(false);
			bubble.transform.localScale = initialSize;
		}
	}
}

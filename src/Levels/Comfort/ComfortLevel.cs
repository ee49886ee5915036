/*
 * Runs the level as a content sequence: intro buttons and pages, then a jigsaw puzzle, then an
 * outro. Start hides every button and points each one at ContentSequence.Next. Intro buttons 1 to
 * 3 appear when their matching nodes start, and the title button appears after a delay. When the
 * puzzle completes, CompleteLevel runs at once and Coroutine_EndAnimation fades in the end sprite
 * and recolours the background. Only then is the end node completed and the puzzle's next button
 * shown; pressing that button reveals the outro button. The butterfly material is given the saved
 * collage image when one is available.
 */
using System.Collections;
using System.Collections.Generic;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Comfort
{
	public class ComfortLevel : AbstractLevel
	{
		private const string FADE_PROPERTY_NAME = "_Alpha";

		[SerializeField] private ContentSequence _contentSequence = null;

		[Header("Intro")]
		[SerializeField] private NavButton[] _introButtons = null;
		[SerializeField] private NavButton _titleButton = null;

		[Header("Puzzles")]
		[SerializeField] private JigsawPuzzle _puzzle = null;
		[SerializeField] private NavButton _puzzleNextButton = null;

		[Header("Outro")]
		[SerializeField] private ContentNode _endNode = null;
		[SerializeField] private ContentNode _outro = null;
		[SerializeField] private SpriteRenderer _endSprite = null;
		[SerializeField] private NavButton _outroButton = null;
		[SerializeField] private NavButton _nextLevelButton = null;

		[Header("Background fade")]
		[SerializeField] private Renderer _background = null;
		[SerializeField] private Color _incompleteColor;
		[SerializeField] private Color _completeColor;

		[Header("Misc")]
		[SerializeField] private CameraRegionComponent _initialCameraRegion;
		[SerializeField] private float _scrollThreshold = 0.1f;

		[SerializeField] private Material _butterflyMaterial = null;

		protected override void Awake()
		{
			base.Awake();

			// OnPuzzleComplete is the only place that starts the end animation and calls
			// CompleteLevel.
			_puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
			_puzzle.ContentNode.OnStartEvent += OnPuzzleStart;
		}

		protected override void Start()
		{
			base.Start();

			LevelCamera.Instance.SetDelayed(_initialCameraRegion.region);
			// The end sprite starts fully transparent, and Coroutine_EndAnimation later raises it
			// to 1.
			SetHerAlpha(0f);

			LoadSavedTexture();

			// Hide intro buttons and show them as their nodes start
			foreach(NavButton introButton in _introButtons)
			{
				introButton.OnClickEvent += OnIntroButtonPressed;
				introButton.SetStateImmediate(NavButtonState.Hidden);
			}

			// Indices 1 to 3 are fixed, so the sequence needs at least four nodes and
			// _introButtons at least four entries. Button i appears when node i starts, and none
			// of these handlers reveals button 0.
			_contentSequence.Nodes[1].node.OnStartEvent += () =>
			{
				_introButtons[1].SetState(NavButtonState.Visible);
			};

			_contentSequence.Nodes[2].node.OnStartEvent += () =>
			{
				_introButtons[2].SetState(NavButtonState.Visible);
			};

			_contentSequence.Nodes[3].node.OnStartEvent += () =>
			{
				_introButtons[3].SetState(NavButtonState.Visible);
			};

			// The title button appears after a delay of 1, not when a node starts.
			TimeDelayedCallback(1, () =>
			{
				_titleButton.SetState(NavButtonState.Visible);
			});

			// Puzzle
			_puzzleNextButton.SetStateImmediate(NavButtonState.Hidden);
			_puzzleNextButton.OnClickEvent += OnPuzzleNextButtonPressed;

			// Outro
			_outroButton.SetStateImmediate(NavButtonState.Hidden);
			_outroButton.OnClickEvent += OnOutroButtonPressed;

			_nextLevelButton.OnClickEvent += OnNextLevelButtonPressed;
		}

		private void OnIntroButtonPressed()
		{
			// Every intro button moves the sequence forward one node, whichever button was
			// pressed.
			_contentSequence.Next();
		}

		private void OnPuzzleNextButtonPressed()
		{
			_contentSequence.Next();

			// The outro button is timed from this press, not from puzzle completion.
			TimeDelayedCallback(1, () =>
			{
				_outroButton.SetState(NavButtonState.Visible);
			});
		}

		private void OnOutroButtonPressed()
		{
			_contentSequence.Next();
		}

		private void OnNextLevelButtonPressed()
		{

		}

		private void OnPuzzleStart()
		{

		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			// The coroutine spans several frames, while CompleteLevel runs right away in the same
			// call.
			StartCoroutine(Coroutine_EndAnimation());
			CompleteLevel();
		}

		private void SetHerAlpha(float alpha)
		{
			// Keeps the current RGB and replaces only alpha, so the tween changes transparency
			// alone.
			_endSprite.material.color = new Color(_endSprite.material.color.r, _endSprite.material.color.g, _endSprite.material.color.b, alpha);
		}

		private void LoadSavedTexture()
		{
			// The butterfly material is optional; without it no collage texture is loaded.
			if(_butterflyMaterial == null)
			{
				return;
			}

			if(CollageData.Data.CollageImageState == PlayerCollageImageData.State.Available)
			{
				// The texture goes onto the material asset itself, so every renderer that shares
				// this material shows the collage.
				_butterflyMaterial.mainTexture = CollageData.Data.CollageImage;
			}
			else
			{
				Debug.LogWarning("No render texture saved!");
			}
		}

		private IEnumerator Coroutine_EndAnimation()
		{
			// Timeline: 2 s wait, a 2 s sprite fade, then a 2 s background blend, so the end node
			// completes about 6 s after the puzzle is solved.
			yield return new WaitForSeconds(2);

			// Fade in end sprite
			yield return Easing.TweenValue(0, 1, 2, Easing.Type.Linear, SetHerAlpha);

			// Fade out background
			yield return Easing.TweenValue(0, 1, 2, Easing.Type.Linear, (float t) =>
			{
				// t runs 0 to 1, blending from _incompleteColor to _completeColor; at t = 0.5 the
				// colour is halfway between them.
				_background.material.color = Color.Lerp(_incompleteColor, _completeColor, t);
			});

			// Runs only after both fades finish, so the next button cannot appear during the
			// animation.
			_endNode.CompleteNode();
			_puzzleNextButton.SetState(NavButtonState.Visible);
		}
	}
}

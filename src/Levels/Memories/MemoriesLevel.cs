/*
 * Runs the level as a fixed chain of stages: intro scroller, kid caption, art puzzles, midtro,
 * math puzzles, math list, clock timeline and outro. Start subscribes to every button and
 * component event, and each handler starts a coroutine that fades or lerps the camera to the next
 * region, crossfades background music and then starts the next puzzle or enables the next button.
 * OnPuzzleComplete and OnMidtroComplete share _currentPuzzleIndex and _levelState to choose the
 * next puzzle from the art or math array. Music is faded through the FMOD volume parameter, and
 * the clock music is also driven through its progress parameter.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Levels.Memories
{
	public class MemoriesLevel : AbstractLevel
	{
		[Header("1. Intro Strip references")]
		[SerializeField]
		private CameraRegionComponent _introCameraRegion;

		[SerializeField]
		private ContentScroller _introScroller;

		[SerializeField]
		private NavButton _firstIntroButton;

		[Header("2. Kid Florence references")]
		[SerializeField]
		private CameraRegionComponent _kidCameraRegion;

		[SerializeField]
		private CanvasGroup _kidCaption;

		[SerializeField]
		private RectTransform _kidCaptionText;

		[SerializeField]
		private NavButton _secondIntroButton;

		[Header("3-4. Art references")]
		[SerializeField]
		private AbstractPuzzle[] _artPuzzles;

		[SerializeField]
		private MemoriesLevelRenderCamera _butterflyRenderCamera;

		[Header("5. Mum Midtro references")]
		[SerializeField]
		private MemoriesLevelMidtro _midtro;

		[SerializeField]
		private NavButton _midtroButton;

		[Header("6. Math references")]
		[SerializeField]
		private AbstractPuzzle[] _mathPuzzles;

		[SerializeField]
		private MemoriesLevelMathList _mathList;

		[Header("7. Window references")]
		[SerializeField]
		private CameraRegionComponent _windowCameraRegion;

		[SerializeField]
		private NavButton _windowButton;

		[Header("8. Clock references")]
		[SerializeField]
		private MemoriesLevelTimelineController _clockTimeline;

		[SerializeField]
		private Text _ageText;

		[Header("9. Outro references")]
		[SerializeField]
		private CameraRegionComponent _outroCameraRegion;

		[SerializeField]
		private ContentScroller _outroScroller;

		[SerializeField]
		private NavButton _endLevelButton;

		[SerializeField]
		private MeshRenderer _butterflyRenderer;

		[Header("Audio")]
		[SerializeField]
		private FMODUnity.StudioEventEmitter _bgmIntro;

		[SerializeField]
		private FMODUnity.StudioEventEmitter _bgmCollage;

		[SerializeField]
		private FMODUnity.StudioEventEmitter _bgmMath;

		[SerializeField]
		private FMODUnity.StudioEventEmitter _bgmClock;

		[SerializeField]
		private FMODUnity.StudioEventEmitter _bgmOutro;

		/// <summary>
		/// FMOD parameter set from clock timeline panel changes and tweened from 2 to 3 while the
		/// outro fades in.
		/// </summary>
		private const string BGM_PROGRESS = "progress";
		/// <summary>
		/// FMOD parameter tweened between 0 and 1 by FadeAudioIn and FadeAudioOut.
		/// </summary>
		private const string BGM_VOLUME = "volume";

		/// <summary>
		/// Fader tint used only for the cut into the first art puzzle; the other fades use white.
		/// </summary>
		private readonly Color FADE_COLOR = new Color32(195, 255, 255, 255);

		/// <summary>
		/// Index into _artPuzzles or _mathPuzzles depending on _levelState; it is incremented on
		/// every puzzle completion and reset to 0 when the midtro completes.
		/// </summary>
		private int _currentPuzzleIndex;
		/// <summary>
		/// Starts at Art because the intro stages do not read it; in Midtro, puzzle completions
		/// still bump the index but start nothing.
		/// </summary>
		private State _levelState = State.Art;

		public enum State
		{
			Art,
			Midtro,
			Math
		}


		protected override void Start()
		{
			base.Start();

			// One handler serves both arrays; it tells them apart by _levelState, not by the
			// puzzle passed in.
			foreach (AbstractPuzzle puzzle in _artPuzzles.Concat(_mathPuzzles))
				puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;

			// Both stay hidden until their coroutines reveal them: the second intro button after
			// the kid caption, the window button after the math list.
			_secondIntroButton.SetStateImmediate(NavButtonState.Hidden);
			_windowButton.SetStateImmediate(NavButtonState.Hidden);

			_kidCaption.alpha = 0f;

			_firstIntroButton.OnClickEvent += OnFirstIntroButtonClick;
			_secondIntroButton.OnClickEvent += OnSecondIntroButtonClick;
			_midtro.OnCompleteEvent += OnMidtroComplete;
			_mathList.OnCameraFadeOut += OnMathListComplete;
			_windowButton.OnClickEvent += OnWindowButtonClick;
			_clockTimeline.OnTimelineComplete += OnTimelineComplete;
			_endLevelButton.OnClickEvent += OnEndLevelButtonClick;
			_clockTimeline.OnTimelinePanelChanged += OnTimelinePanelChanged;

			// For a current language whose name contains "arabic" (case-insensitive), the caption
			// text's height delta is set to -10.
			if (LocalizationManager.CurrentLanguage.ToLower().Contains("arabic"))
			{
				_kidCaptionText.sizeDelta = new Vector2(_kidCaptionText.sizeDelta.x, -10);
			}

			//set font here
			string term = LocalizationManager.GetTermTranslation("fonts/normal");
			// The font comes from the localized term's asset if the localization system finds one,
			// otherwise from ResourceManager under the same term.
			Font asset = LocalizationManager.FindAsset(term) as Font;

			if (asset == null)
				asset = ResourceManager.pInstance.GetAsset<Font>(term);

			_ageText.font = asset;

			// Only the first intro button accepts input at start; later buttons get controller
			// input as their stage arrives.
			_firstIntroButton.EnableWhenVisible = _firstIntroButton.ControllerInputEnabled = true;
		}

		/// <summary>
		/// Awards the achievement only when every entry in _mathPuzzles is a MathPuzzle marked
		/// GotWrong; with 3 puzzles all wrong, wrongCount 3 equals Length. Any entry of another
		/// puzzle type counts as not wrong.
		/// </summary>
		private void OnWindowButtonClick()
		{
			int wrongCount = 0;

			foreach (AbstractPuzzle mathPuzzle in _mathPuzzles)
			{
				Puzzles.Math.MathPuzzle puzzle = mathPuzzle as Puzzles.Math.MathPuzzle;
				if (puzzle != null && puzzle.GotWrong)
				{
					wrongCount++;
				}
			}

			if (wrongCount == _mathPuzzles.Length)
			{
				PunkAchievements.AchievementManager.Instance.SetAchievement(PunkAchievements.Achievement.ID.Oops);
			}

			StartCoroutine(coroutine_TransitionToClock(0.5f, 2f, Easing.Type.SineInOut));
			// Controller input is switched off and the child-hand cursor override set in
			// coroutine_TransitionToKid is removed as the level moves to the clock.
			_windowButton.ControllerInputEnabled = false;
			CursorManager.Instance.RemoveMouseCursorOverride(CursorConfig.Cursors.Memories_ChildFlorenceHand);		
		}

		private void OnFirstIntroButtonClick()
		{
			StartCoroutine(coroutine_TransitionToKid(0.5f, 1f, 1f));
		}

		private void OnSecondIntroButtonClick()
		{
			// Controller input is turned off before the fade starts; the art stage always begins
			// at index 0.
			_secondIntroButton.ControllerInputEnabled = false;
			StartCoroutine(coroutine_TransitionToFirstPuzzle(_artPuzzles[0], 0.5f, 1f, 0.5f));
		}

		/// <summary>
		/// With 3 art puzzles, completions raise the index to 1 and 2, each moving on to the next
		/// puzzle; the third makes it 3, which is not below Length, so the midtro starts and the
		/// state changes.
		/// </summary>
		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			_currentPuzzleIndex++;

			if (_levelState == State.Art)
			{
				if (_currentPuzzleIndex < _artPuzzles.Length)
				{
					StartCoroutine(coroutine_TransitionToPuzzle(_artPuzzles[_currentPuzzleIndex], 1f, 2f, Easing.Type.SineInOut));
				}
				else
				{
					StartCoroutine(coroutine_TransitionToMidtro(1f, 2f, Easing.Type.SineInOut));
					_levelState = State.Midtro;

					// Ten frames later the butterfly renderer gets its own copy of its material,
					// whose main texture becomes the render camera's RenderTexture.
					FrameDelayedCallback(10, () =>
					{
						_butterflyRenderer.material = new Material(_butterflyRenderer.material);
						_butterflyRenderer.material.mainTexture = _butterflyRenderCamera.RenderTexture;
					});
				}
			}
			else if (_levelState == State.Math)
			{
				if (_currentPuzzleIndex < _mathPuzzles.Length)
				{
					StartCoroutine(coroutine_TransitionToPuzzle(_mathPuzzles[_currentPuzzleIndex], 1f, 1f, Easing.Type.SineInOut));
				}
				else
				{
					// After the last math puzzle the list plays its reveal; its OnCameraFadeOut
					// event leads to OnMathListComplete.
					_mathList.Show();
				}
			}
		}

		private void OnMidtroComplete()
		{
			_midtroButton.ControllerInputEnabled = false;
			// Reset so the math stage starts at its first puzzle; the index still holds the art
			// count at this point.
			_currentPuzzleIndex = 0;

			_levelState = State.Math;
			StartCoroutine(coroutine_TransitionToPuzzle(_mathPuzzles[_currentPuzzleIndex], 1f, 2f, Easing.Type.SineInOut));
		}

		private void OnMathListComplete()
		{
			StartCoroutine(coroutine_MathListComplete());
		}

		private void OnTimelineComplete()
		{
			StartCoroutine(coroutine_TransitionToOutro(1f, 2f, 1f));
		}

		private void OnEndLevelButtonClick()
		{
			// The butterfly texture is saved before CompleteLevel is called.
			CollageData.Data.SaveCollageImageTexture(_butterflyRenderCamera.ButterflyTexture);

			CompleteLevel();
		}

		/// <summary>
		/// The panel value is passed straight to the clock music's progress parameter.
		/// </summary>
		private void OnTimelinePanelChanged(float panel)
		{
			_bgmClock.SetParameter(BGM_PROGRESS, panel);
		}

		/// <summary>
		/// Starts playback, then tweens volume from 0 to 1 with QuadOut; the tween is not awaited,
		/// so callers carry on at once.
		/// </summary>
		private void FadeAudioIn(FMODUnity.StudioEventEmitter audio, float time)
		{
			audio.Play();

			Easing.TweenValue(0, 1f, time, Easing.Type.QuadOut, value => audio.SetParameter(BGM_VOLUME, value));
		}

		/// <summary>
		/// Tweens volume from 1 to 0 with QuadIn and stops the emitter when the tween ends.
		/// </summary>
		private void FadeAudioOut(FMODUnity.StudioEventEmitter audio, float time)
		{
			Easing.TweenValue(1f, 0, time, Easing.Type.QuadIn, value => audio.SetParameter(BGM_VOLUME, value), audio.Stop);
		}

		/// <summary>
		/// With the values used (0.5, 1, 1): after 0.5 s the screen fades to white over 1 s while
		/// the intro music fades over 2 s; the camera cuts to the kid region under full white;
		/// after a 1 s hold the collage music and the scene fade in over 1 s; the caption then
		/// fades in over 1 s and the second button appears, about 4.5 s in all.
		/// </summary>
		private IEnumerator coroutine_TransitionToKid(float delay, float time, float wait)
		{
			yield return new WaitForSeconds(delay);

			_firstIntroButton.ControllerInputEnabled = false;
			_introScroller.SetInput(false);

			LevelUI.Instance.SetFaderColor(Color.white);

			FadeAudioOut(_bgmIntro, time + wait);

			yield return Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			// The scroller is stopped while the fader covers the screen, so its motion never
			// shows.
			_introScroller.StopImmediate();

			LevelCamera.Instance.Set(_kidCameraRegion.region);
			CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Memories_ChildFlorenceHand);

			yield return new WaitForSeconds(wait);

			FadeAudioIn(_bgmCollage, time);

			yield return Easing.TweenValue(1f, 0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
			yield return Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, value => _kidCaption.alpha = value);

			_secondIntroButton.SetState(NavButtonState.Visible);
			_secondIntroButton.ControllerInputEnabled = true;
		}

		/// <summary>
		/// The first puzzle is reached by a hard camera cut hidden behind the tinted fader rather
		/// than a camera lerp; the puzzle starts only after the fader has cleared.
		/// </summary>
		private IEnumerator coroutine_TransitionToFirstPuzzle(AbstractPuzzle puzzle, float delay, float time, float wait)
		{
			LevelUI.Instance.SetFaderColor(FADE_COLOR);
			yield return new WaitForSeconds(delay);
			yield return Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			LevelCamera.Instance.Set(puzzle.CameraRegion);

			yield return new WaitForSeconds(wait);

			yield return Easing.TweenValue(1f, 0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			puzzle.StartPuzzle();
		}

		/// <summary>
		/// Moves the camera from its current region to the puzzle's region; t comes from elapsed
		/// time, so with time 2, one second in gives t 0.5 before easing. The last frame in the
		/// loop has t below 1, so Set snaps the camera exactly to the target before the puzzle
		/// starts.
		/// </summary>
		private IEnumerator coroutine_TransitionToPuzzle(AbstractPuzzle puzzle, float delay, float time, Easing.Type ease)
		{
			yield return new WaitForSeconds(delay);

			CameraRegion startRegion = LevelCamera.Instance.CurrentRegion;
			CameraRegion endRegion = puzzle.CameraRegion;

			float startTime = Time.time;
			float endTime = startTime + time;

			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);

				LevelCamera.Instance.Lerp(startRegion, endRegion, Easing.Ease(ease, 0, 1, t));

				yield return null;
			}

			LevelCamera.Instance.Set(endRegion);
			puzzle.StartPuzzle();
		}

		/// <summary>
		/// The same camera move as coroutine_TransitionToPuzzle, except that each lerp is applied
		/// at the end of the frame, using a t sampled earlier in that frame. Once the camera
		/// arrives, the midtro animation starts, its button takes controller input, and 2 s later
		/// the music crossfades from collage to math over time.
		/// </summary>
		private IEnumerator coroutine_TransitionToMidtro(float delay, float time, Easing.Type ease)
		{
			yield return new WaitForSeconds(delay);

			CameraRegion startRegion = LevelCamera.Instance.CurrentRegion;
			CameraRegion endRegion = _midtro.CameraRegion;

			float startTime = Time.time;
			float endTime = startTime + time;

			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);

				yield return new WaitForEndOfFrame();

				LevelCamera.Instance.Lerp(startRegion, endRegion, Easing.Ease(ease, 0, 1, t));

				yield return null;
			}

			LevelCamera.Instance.Set(endRegion);
			_midtro.StartAnimation();

			_midtroButton.ControllerInputEnabled = true;

			yield return new WaitForSeconds(2f);

			FadeAudioOut(_bgmCollage, time);
			FadeAudioIn(_bgmMath, time);
		}

		/// <summary>
		/// The math music fades out during the camera move; after the snap the clock is shown and
		/// its music fades in over 0.5 s.
		/// </summary>
		private IEnumerator coroutine_TransitionToClock(float delay, float time, Easing.Type ease)
		{
			yield return new WaitForSeconds(delay);

			CameraRegion startRegion = LevelCamera.Instance.CurrentRegion;
			CameraRegion endRegion = _clockTimeline.CameraRegion;

			float startTime = Time.time;
			float endTime = startTime + time;

			FadeAudioOut(_bgmMath, time);

			while (Time.time < endTime)
			{
				float t = Mathf.InverseLerp(startTime, endTime, Time.time);

				LevelCamera.Instance.Lerp(startRegion, endRegion, Easing.Ease(ease, 0, 1, t));

				yield return null;
			}

			LevelCamera.Instance.Set(endRegion);
			_clockTimeline.Show();

			FadeAudioIn(_bgmClock, 0.5f);
		}

		/// <summary>
		/// Reveals the window button 2 s after the math list raises its event.
		/// </summary>
		private IEnumerator coroutine_MathListComplete()
		{
			yield return new WaitForSeconds(2f);

			_windowButton.SetState(NavButtonState.Visible);
			_windowButton.ControllerInputEnabled = true;
		}

		/// <summary>
		/// After the delay, the clock music's progress is tweened from 2 to 3 over time and the
		/// emitter then stops, running alongside the fade to white; the camera cuts to the outro
		/// region under the fader, the outro music fades in, and after wait the fader clears before
		/// scroller input and the end button are enabled.
		/// </summary>
		private IEnumerator coroutine_TransitionToOutro(float delay, float time, float wait)
		{
			LevelUI.Instance.SetFaderColor(Color.white);

			yield return new WaitForSeconds(delay);

			Easing.TweenValue(2f, 3f, time, Easing.Type.QuadIn, value => _bgmClock.SetParameter(BGM_PROGRESS, value), _bgmClock.Stop);

			yield return Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			LevelCamera.Instance.Set(_outroCameraRegion.region);

			FadeAudioIn(_bgmOutro, time);

			yield return new WaitForSeconds(wait);
			yield return Easing.TweenValue(1f, 0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			_outroScroller.SetInput(true);

			_endLevelButton.EnableWhenVisible = true;
			_endLevelButton.ControllerInputEnabled = true;
		}
	}
}

/*
 * Drives the FMOD music parameters from the dial progress of Crash2Level's four puzzles. Each
 * frame, the level's current index selects a per-puzzle update. That update averages the dials'
 * ping-pong values and moves a parameter toward a target that narrows puzzle by puzzle: distortion
 * goes 1 to 0.6, then 0.6 to 0.3, then 0.3 to 0, and the last puzzle drives the cello. The music
 * starts when the first puzzle is scrolled to, and finishing puzzle 0 resets distortion after a
 * delay.
 */
using Puzzles.Dial;
using UnityEngine;

namespace Levels.Crash2
{
	[RequireComponent(typeof(Crash2Level))]
	public class Crash2LevelAudioManager : AbstractMonoBehaviour
	{
		/// <summary>
		/// Distortion targets step down across the puzzles: 1, then 0.6, then 0.3, then 0.
		/// </summary>
		private const float DISTORTION_POINT_ONE = 0.6f;
		private const float DISTORTION_POINT_TWO = 0.3f;

		[Header("Puzzles")]
		[SerializeField] private DialPuzzle[] _puzzles = null;

		[Header("Audio")]
		[SerializeField] private FMODUnity.StudioEventEmitter _bgm = null;
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxCrash = null;

		private Crash2Level _level = null;

		public DialPuzzle CurrentPuzzle { get { return _puzzles[_level.CurrentPuzzleIndex]; } }

		protected override void Awake()
		{
			base.Awake();

			_level = GetComponent<Crash2Level>();
			_level.OnPuzzleScrolledToEvent += OnPuzzleScrolledTo;

			// Exactly four puzzles are wired, so _puzzles needs at least four entries. Each lambda
			// captures its own index.
			_puzzles[0].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 0);
			_puzzles[1].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 1);
			_puzzles[2].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 2);
			_puzzles[3].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 3);

			SetBgmDistortion(1f);
		}

		protected override void Update()
		{
			base.Update();

			// An index outside 0 to 3 leaves every parameter untouched.
			switch(_level.CurrentPuzzleIndex)
			{
				case 0:
					UpdatePuzzle0();
					break;
				case 1:
					UpdatePuzzle1();
					break;
				case 2:
					UpdatePuzzle2();
					break;
				case 3:
					UpdatePuzzle3();
					break;
			}

		}

		private void SetBgmDistortion(float value)
		{
			_bgm.SetParameter("distortion", value);
		}
		private void SetBgmCello(float value)
		{
			_bgm.SetParameter("cello", value);
		}

		private void UpdatePuzzle0()
		{
			float progress = GetPingPongProgress(CurrentPuzzle);

			// Progress 0 targets a distortion of 1, and progress 1 targets 0.6.
			float distortion = Mathf.Lerp(1f, DISTORTION_POINT_ONE, progress);
			// Smoothing: at 60 fps the factor is about 0.05, so from 1 toward 0.6 the first frame
			// moves to about 0.98.
			float goal = Mathf.Lerp(_bgm.GetParameter("distortion"), distortion, LocalDeltaTime * 3f);
			SetBgmDistortion(goal);
		}

		private void UpdatePuzzle1()
		{
			float progress = GetPingPongProgress(CurrentPuzzle);

			float distortion = Mathf.Lerp(DISTORTION_POINT_ONE, DISTORTION_POINT_TWO, progress);
			float goal = Mathf.Lerp(_bgm.GetParameter("distortion"), distortion, LocalDeltaTime * 3f);
			SetBgmDistortion(goal);
		}

		private void UpdatePuzzle2()
		{
			float progress = GetPingPongProgress(CurrentPuzzle);
			SetBgmDistortion(Mathf.Lerp(_bgm.GetParameter("distortion"), Mathf.Lerp(DISTORTION_POINT_TWO, 0f, progress), LocalDeltaTime * 3f));
		}

		private void UpdatePuzzle3()
		{
			float progress = GetPingPongProgress(CurrentPuzzle);
			// The cello level follows the progress directly, smoothed the same way.
			SetBgmCello(Mathf.Lerp(_bgm.GetParameter("cello"), progress, LocalDeltaTime * 3f));
		}

		private void OnPuzzleScrolledTo(int index)
		{
			if(index == 0)
			{
				_bgm.Play();
				SetBgmDistortion(1f);
			}
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle, int index)
		{
			Debug.Log(index);
			switch(index)
			{
				case 0:
					OnPuzzleOneComplete();
					break;
				case 1:
					OnPuzzleTwoComplete();
					break;
				case 2:
					OnPuzzleThreeComplete();
					break;
				case 3:
					OnPuzzleFourComplete();
					break;
			}
		}

		private void OnPuzzleOneComplete()
		{
			// After 2.5, distortion jumps back to 1, and the per-frame smoothing then eases it
			// toward whichever puzzle is current.
			TimeDelayedCallback(2.5f, () =>
			{
				SetBgmDistortion(1f);
			});
		}

		private void OnPuzzleTwoComplete()
		{
		}
		private void OnPuzzleThreeComplete()
		{
		}

		private void OnPuzzleFourComplete()
		{
		}

		private float GetPingPongProgress(DialPuzzle puzzle)
		{
			// A missing puzzle or missing dial values count as zero progress.
			if(puzzle == null || puzzle.DialValues == null) return 0f;

			float progress = 0f;
			for(int i = 0; i < puzzle.DialCount; i++)
			{
				float pp = AbstractDialPuzzleRenderer.PingPong(puzzle.DialValues[i]);

				progress += pp;
			}

			// Returns 1 minus the mean ping-pong value: dials at 0.2 and 0.6 give a mean of 0.4
			// and a result of 0.6.
			return 1f - progress / puzzle.DialCount;
		}
	}
}

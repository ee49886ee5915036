/*
 * Drives the FMOD music and ambience from the puzzle most recently scrolled to, instead of the
 * level's current index. No parameter updates run until the first scroll event sets an index.
 * Reaching puzzle 0 starts the music, fades its volume in and fades the ambience out. For puzzles
 * 0 to 2, distortion eases toward the mean dial ping-pong value. The last puzzle also raises the
 * cello on a quad-in curve while distortion falls.
 */
using FMODUnity;
using Puzzles.Dial;
using UnityEngine;
using Rewired;

namespace Levels.Crash2
{
	[RequireComponent(typeof(Crash2Level))]
	public class Crash2LevelAudioManagerPerPuzzle : AbstractMonoBehaviour
	{
		[Header("Puzzles")]
		[SerializeField] private DialPuzzle[] _puzzles = null;

		[Header("Audio")]
		[SerializeField] private StudioEventEmitter _bgm = null;
		[SerializeField] private StudioEventEmitter _ambience = null;

		private Crash2Level _level = null;

		/// <summary>
		/// Valid only once OnPuzzleScrolledTo has stored an index in range, which is the only case
		/// in which Update reads it.
		/// </summary>
		public DialPuzzle ActivePuzzle { get { return _puzzles[_activePuzzleIndex]; } }

		/// <summary>
		/// -1 means no puzzle has been reached yet, so Update's switch matches no case.
		/// </summary>
		private int _activePuzzleIndex = -1;

		protected override void Awake()
		{
			base.Awake();

			_level = GetComponent<Crash2Level>();
			_level.OnPuzzleScrolledToEvent += OnPuzzleScrolledTo;

			_puzzles[0].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 0);
			_puzzles[1].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 1);
			_puzzles[2].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 2);
			_puzzles[3].OnPuzzleCompleteEvent += (AbstractPuzzle p) => OnPuzzleComplete(p, 3);

			SetBgmDistortion(1f);
		}

		protected override void Update()
		{
			base.Update();

			switch(_activePuzzleIndex)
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

		private void SetBgmVolume(float value)
		{
			_bgm.SetParameter("volume", value);
		}

		private void SetAmbienceVolume(float value)
		{
			_ambience.SetParameter("volume", value);
		}

		private void UpdatePuzzle0()
		{
			// GetPingPongProgress already returns 1 minus the mean, so this is the mean ping-pong
			// value: a mean of 0.25 targets a distortion of 0.25.
			float progress = 1f - GetPingPongProgress(ActivePuzzle);

			float goal = Mathf.Lerp(_bgm.GetParameter("distortion"), progress, LocalDeltaTime * 3f);
			SetBgmDistortion(goal);
		}

		private void UpdatePuzzle1()
		{
			float progress = 1f - GetPingPongProgress(ActivePuzzle);

			float goal = Mathf.Lerp(_bgm.GetParameter("distortion"), progress, LocalDeltaTime * 3f);
			SetBgmDistortion(goal);
		}

		private void UpdatePuzzle2()
		{
			float progress = 1f - GetPingPongProgress(ActivePuzzle);
			SetBgmDistortion(Mathf.Lerp(_bgm.GetParameter("distortion"), progress, LocalDeltaTime * 3f));
		}

		private void UpdatePuzzle3()
		{
			float progress = GetPingPongProgress(ActivePuzzle);
			float distortion = 1f - progress;
			// Progress passes through a quad-in curve, so the cello stays low at first and rises
			// faster near completion.
			float cello = Easing.Ease(Easing.Type.QuadIn, 0f, 1f, progress);
			SetBgmCello(Mathf.Lerp(_bgm.GetParameter("cello"), cello, LocalDeltaTime * 3f));
			SetBgmDistortion(Mathf.Lerp(_bgm.GetParameter("distortion"), distortion, LocalDeltaTime * 3f));
		}

		private void OnPuzzleScrolledTo(int index)
		{
			// Stored on every scroll event, so the updates follow the last puzzle reached.
			_activePuzzleIndex = index;

			if(index == 0)
			{
				_bgm.Play();
				// These tweens are not awaited, so the 0.5 s music fade-in and the 3 s ambience
				// fade-out overlap.
				Easing.TweenValue(0f, 1f, 0.5f, Easing.Type.Linear, SetBgmVolume);
				Easing.TweenValue(1f, 0f, 3f, Easing.Type.Linear, SetAmbienceVolume); ;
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
			// A missing puzzle or missing dial values give 0, so in these updates the distortion
			// target becomes 1.
			if(puzzle == null || puzzle.DialValues == null) return 0f;

			float progress = 0f;
			for(int i = 0; i < puzzle.DialCount; i++)
			{
				float pp = AbstractDialPuzzleRenderer.PingPong(puzzle.DialValues[i]);

				progress += pp;
			}

			return 1f - progress / puzzle.DialCount;
		}
	}
}

/*
 * Runs a puzzle built from child AbstractTuner controls. OnPuzzleStart collects the tuners and
 * starts them. UpdateTuners forwards a per-tick update to each while running; when no touch is
 * active, it marks the puzzle solved once every tuner lies within a solution. OnPuzzleComplete
 * stops the updates and notifies each tuner.
 */
using System;

using UnityEngine;

namespace Puzzles.Tuning
{
	public abstract class AbstractTuningPuzzle : AbstractPuzzle
	{
		[NonSerialized]
		public AbstractTuner[] tuners;
		private bool _isRunning;

        protected override void Reset()
		{
			base.Reset();
		    FetchTuners();
	    }

		private void CheckSolution()
		{
		    // With no tuners the puzzle can never be marked solved here.
		    if (tuners.Length == 0) return;
			
            foreach (var t in tuners)
			{
				if (!t.IsWithinSolution)
				{
					return;
				}
			}
		    if (!TouchInputManager.Instance.IsTouching)
		    {
		        _isSolved = true;
            }
		    
		}

		protected void FetchTuners()
		{
			tuners = this.GetComponentsInChildren<AbstractTuner>();
		}

		protected virtual void UpdateTuner(AbstractTuner tuner)
		{
			if (!_isRunning)
			{
				return;
			}
			tuner.LevelUpdate();
		}

		public virtual void UpdateTuners()
		{
			// The foreach casts every element to VisualTuner, so each child tuner must be one or
			// this throws InvalidCastException.
			foreach (VisualTuner tuner in this.tuners)
			{
				this.UpdateTuner(tuner);
			}
			// Solutions are checked only once the player lets go, so a value dragged through a
			// solution does not end the puzzle.
			if (!_isSolved && !TouchInputManager.Instance.IsTouching)
			{
				this.CheckSolution();
			}
		}

		public virtual void ValidateMaterials()
		{
		}

		protected override void OnPuzzleStart()
		{
			base.OnPuzzleStart();
			_isRunning = true;
		    // Collecting the tuners again at start picks up children added after Reset.
		    FetchTuners();
			foreach (var t in tuners)
			{
				t.OnPuzzleStart();
			}
		}

		protected override void OnPuzzleComplete()
		{
			base.OnPuzzleComplete();
			_isRunning = false;
			foreach (var t in tuners)
			{
				t.OnPuzzleComplete();
			}
		}
	}
}

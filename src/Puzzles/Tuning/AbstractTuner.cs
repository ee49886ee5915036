/*
 * Holds a 0 to 1 value for one tuning control and reports whether it lies near any accepted
 * solution. Awake caches the AbstractTunerBehaviour components on the same object. LevelUpdate
 * pushes the current value to each of them, OnPuzzleStart gives them initialValue, and
 * OnPuzzleComplete tells them to end. Start subscribes to the level reset, which restores
 * initialValue and re-enables the component, and sets the starting value.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class AbstractTuner : AbstractMonoBehaviour
	{
        /// <summary>
        /// Every tuner left at the default refers to this one array instance, so changing its
        /// elements in code affects all of them.
        /// </summary>
        private static readonly float[] defaultSolution = new[] { 0f, 1f };

        [Range(0, 0.5f)]
        public float solutionThreshold = 0.1f;

        public float[] solutionValues = defaultSolution;

        [Header("Abstract Slider value")]
	    [Range(0, 1)]
		public float initialValue;

		public float Value
		{
			get
			{
				return _value;
			}
			protected set
			{
				_value = value;
			}
		}

		public virtual bool IsWithinSolution
		{
			get
		    {
		        return GetSolution != null;
		    }
		}

        /// <summary>
        /// Returns the first solution whose open window contains the value. With threshold 0.1 and
        /// solutions {0, 1}, a value of 0.95 returns 1 and a value of 0.5 returns null. A value of
        /// exactly 0.9 also returns null, because the bounds are excluded. An empty array always
        /// returns null.
        /// </summary>
        public float? GetSolution
        {
            get
            {
                foreach (var solution in solutionValues)
                {
                    if (_value > solution - solutionThreshold && _value < solution + solutionThreshold) return solution;
                }
                return null;
            }
        }

		private AbstractTunerBehaviour[] _behaviours;

		private float _value;
        
        protected override void Awake()
        {
            base.Awake();
            _behaviours = GetComponents<AbstractTunerBehaviour>();
        }

        protected override void Start()
	    {
	        base.Start();
            // Requires LevelManager.CurrentLevel to be set by the time Start runs.
            LevelManager.CurrentLevel.OnLevelResetEvent += LevelReset;
            Debug.LogError("This is not broken, after the removal of OnLevelComplete");

	        Value = initialValue;

	        // Only warns; the tuner still starts in that state.
	        if (IsWithinSolution)
	            Debug.LogWarning("Slider begins in solution state!", this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The level may already be gone during destruction, so the handler is removed only if
            // it still exists.
            if (LevelManager.CurrentLevel != null)
	        {
                LevelManager.CurrentLevel.OnLevelResetEvent -= LevelReset;
                Debug.LogError("This is not broken, after the removal of OnLevelComplete");
	        }
		}

	    protected virtual void LevelComplete(AbstractLevel level)
	    {
	        Debug.Log("Completing level.");
	        enabled = false;
	    }

        protected virtual void LevelReset(AbstractLevel level)
		{
			Value = initialValue;
			enabled = true;
		}

		/// <summary>
		/// Does nothing before Awake fills the array and skips entries that were destroyed.
		/// </summary>
		public virtual void LevelUpdate()
		{
		    if (_behaviours != null)
		    {
		        foreach (var t in _behaviours)
		        {
		            if (t != null)
		            {
		                t.OnUpdate(_value);
		            }
		        }
		    }
		}

		public void Solve()
		{
			// Moves to the first listed solution; an empty solutionValues array throws
			// IndexOutOfRangeException here.
			Value = solutionValues[0];
		}

		public void OnPuzzleStart()
		{
		    if (_behaviours != null)
		    {
		        foreach (var t in _behaviours)
		        {
		            if (t != null)
		            {
		                t.OnPuzzleStart(initialValue);
		            }
		        }
		    }
		}

		public void OnPuzzleComplete()
		{
		    if (_behaviours != null)
		    {
		        foreach (var t in _behaviours)
		        {
		            if (t != null)
		            {
		                t.OnPuzzleEnd();
		            }
		        }
		    }
		}
	}
}

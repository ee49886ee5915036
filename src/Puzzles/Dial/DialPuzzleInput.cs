/*
 * Records each dial row's input as a fraction of that row's range and reports solved only when
 * every row says so, while a controller moves the highlight between rows. Setup subscribes to the
 * puzzle's show and complete events and to each row's input, then deactivates the panel. Show
 * slides the rows in one after another and enables controller navigation once they settle. Hide
 * stops taking input, waits, slides all rows out together and deactivates the panel. _domains must
 * have at least as many entries as _dials, indexed alike.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;
using static TimeManager;

namespace Puzzles.Dial
{
    public class DialPuzzleInput : ControllerInputMonoBehaviour
    {
        [SerializeField]
        private DialPuzzleInputRow[] _dials;
        [SerializeField]
        private float[] _domains;

        private const float HIDE_DELAY      = 1.5f;
        /// <summary>
        /// Horizontal offset from each row's resting local x where it starts when sliding in and
        /// ends when sliding out.
        /// </summary>
        private const float SHOW_DISTANCE   = -626f;
        private const float SHOW_TIME       = 1.5f;
        
        [Header("Audio")]
        [SerializeField] private StudioEventEmitter _sfxHover;
        float[]                                     _values;
        bool[]                                      _solvedStates;
        CanvasGroup                                 _canvasGroup;

        int  _selectedDial;

        public int Count   => _dials.Length;
        public bool Active { get; set; }

        public float[] Values => _values;

        /// <summary>
        /// With no dials the loop never runs, so this returns true.
        /// </summary>
        public bool IsSolved {
            get
            {
                foreach (var c in _solvedStates) {
                    if (!c)
                        return false;
                }
                return true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _values = new float[_dials.Length];
            _solvedStates = new bool[_dials.Length];
            _canvasGroup = GetComponent<CanvasGroup>();

            Active = true;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!ControllerInputEnabled)
                return;
            // Up wins if both are reported, and the clamp absorbs moves past either end, so
            // pressing Up on row 0 leaves the index unchanged and plays no sound.
            int newIndex = _selectedDial;
            if (ControllerUtils.Up)
                newIndex--;
            else if (ControllerUtils.Down)
                newIndex++;
            newIndex = Mathf.Clamp(newIndex, 0, _dials.Length - 1);

            if (newIndex != _selectedDial)
            {
                // The old row is unhovered before the new one is hovered, so only one row is
                // highlighted.
                _dials[_selectedDial].Hovered = false;
                _dials[newIndex].Hovered = true;
                _selectedDial = newIndex;
                if (_sfxHover != null) _sfxHover.Play();
            }
        }

        internal void Setup(DialPuzzle puzzle)
        {
            puzzle.OnPuzzleCompleteEvent += Hide;
            puzzle.OnPuzzleShowEvent += Show;
            for (var i = 0; i < _dials.Length;i++)
            {
                _dials[i].OnInput += HandleInput;
                // Row i is given id i, which HandleInput uses as the array index.
                _dials[i].Setup(i, _domains[i]);
                
            }
            // The panel stays inactive until the show event.
            Disable();
        }

        private void HandleInput(float value, int id, bool isSolved)
        {
            // After Hide clears Active, late row input is ignored, so the recorded values stay as
            // they were at completion.
            if (!Active)
                return;
            // For example, a value of 45 on a dial with domain 90 is stored as 0.5.
            _values[id] = value/_domains[id];
            _solvedStates[id] = isSolved;
        }

        private void Disable()
        {
            gameObject.SetActive(false);
        }

        private void Hide(AbstractPuzzle puzzle)
        {
            Active = false;
            foreach (var dial in _dials)
            {
                dial.InputEnabled = false;
            }
            ControllerInputEnabled = false;
            StartCoroutine(coroutine_Hide());
        }

        private void Show(AbstractPuzzle puzzle)
        {
            gameObject.SetActive(true);
            foreach (var dial in _dials)
            {
                // Rows start inactive so the coroutine can reveal them one at a time.
                dial.gameObject.SetActive(false);
            }
            StartCoroutine(coroutine_Show());
        }

        IEnumerator coroutine_Show()
        {
            if (GameCore.UsingController)
            {
                _dials[_selectedDial].Hovered = true;
            }
            
            foreach (var dial in _dials)
            {
                var d = SHOW_DISTANCE;
                
                dial.gameObject.SetActive(true);
                // Each row tweens from its resting x plus the offset back to its resting x, and
                // the next row starts 0.1 seconds later.
                Easing.TweenLocalPosition(dial.transform, new Nullable3(dial.transform.localPosition.x + d, null, null), new Nullable3(dial.transform.localPosition.x, null, null), SHOW_TIME, Easing.Type.QuadOut, null, null, TimeManager.Layer.Default, false, null);
                yield return new WaitForSeconds(0.1f);
            }
            // Waiting a full SHOW_TIME after the last row starts lets its tween finish before
            // navigation is enabled.
            yield return new WaitForSeconds(SHOW_TIME);
            ControllerInputEnabled = true;
        }

        IEnumerator coroutine_Hide()
        {
            yield return new WaitForSeconds(SHOW_TIME);
            foreach (var dial in _dials)
            {
                var d = SHOW_DISTANCE;
                Easing.TweenLocalPosition(dial.transform, new Nullable3(dial.transform.localPosition.x, null, null), new Nullable3(dial.transform.localPosition.x + d, null, null), SHOW_TIME, Easing.Type.QuadOut, null, null, TimeManager.Layer.Default, false, null);
            }
            yield return new WaitForSeconds(SHOW_TIME);
            // Deactivation waits until the slide-out tweens have had their full duration.
            Disable();
        }
    }
}

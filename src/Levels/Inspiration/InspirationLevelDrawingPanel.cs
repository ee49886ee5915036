/*
 * Runs one content node that holds a notepad puzzle. Starting the node starts the puzzle, and
 * solving the puzzle reveals a navigation button one second later. Clicking that button turns off
 * its controller input and raises OnCompleteEvent for the owning level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Puzzles.Dream;

namespace Levels.Inspiration 
{
    /// <summary>
    /// ContentNode is fetched with GetComponent in Awake, and this attribute makes Unity add one,
    /// so the lookup finds it.
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class InspirationLevelDrawingPanel : AbstractMonoBehaviour
    {
        public event System.Action OnCompleteEvent;

        [SerializeField]
        private NavButton _navButton;

        [Header("Notepad")]
        [SerializeField]
        private DreamPuzzle _notepadPuzzle;

        private Vector3 _notepadLocalPosition;

        private ContentNode _contentNode;

        protected override void Awake()
        {
            base.Awake();

            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += OnNodeStart;
            _notepadPuzzle.OnPuzzleCompleteEvent += OnNotepadPuzzleComplete;

            // Hidden straight away so the button stays out of sight until the notepad puzzle is
            // solved.
            _navButton.SetStateImmediate(NavButtonState.Hidden);
        }

        private void OnNotepadPuzzleComplete(AbstractPuzzle puzzle)
        {
            StartCoroutine(coroutine_PuzzleComplete());
        }

        
        private void OnNavButtonClick()
        {
            // Turned back off when the panel finishes; it was enabled only when the button was
            // revealed.
            _navButton.ControllerInputEnabled = false;
            if(OnCompleteEvent != null)
            {
                OnCompleteEvent();
            }
        }

        private void OnNodeStart()
        {
            _notepadPuzzle.StartPuzzle();
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            StartCoroutine(coroutine_PuzzleComplete());
        }

        private IEnumerator coroutine_PuzzleComplete()
        {
            // Holds the reveal for one second after the puzzle completes.
            yield return WaitForSeconds(1);
            _navButton.SetState(NavButtonState.Visible);
            _navButton.ControllerInputEnabled = true;
            // The click handler is attached only here, so a click before the puzzle is solved
            // raises nothing.
            _navButton.OnClickEvent += OnNavButtonClick;
        }      
    }     
}

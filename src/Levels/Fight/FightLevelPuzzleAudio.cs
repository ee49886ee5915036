/*
 * Plays FMOD sound emitters for jigsaw pick-up, put-down, merge and completion. Puzzles listed in
 * the inspector are hooked up in Awake. Puzzles cloned at runtime are hooked up through
 * SubscribePuzzle and SubscribeAIPuzzle, which FightLevelPanelPhaseTwo calls after each
 * Instantiate. Every handler null-checks its emitter, so an unassigned emitter leaves that event
 * silent.
 */
using UnityEngine;
using Puzzles.Jigsaw;
using Puzzles.AIJigsaw;

namespace Levels.Fight
{
    public class FightLevelPuzzleAudio : AbstractMonoBehaviour
    {
        [SerializeField]
        private FMODUnity.StudioEventEmitter _pickUp;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _putDown;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _merge;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _complete;
        [SerializeField]
        private JigsawPuzzle[] _puzzles;
        [SerializeField]
        private AIJigsawPuzzle[] _aiPuzzles;
        /// <summary>
        /// Final puzzles only get merge, pick-up and put-down sounds; their solve and completion
        /// events are not hooked.
        /// </summary>
        [SerializeField]
        private JigsawPuzzle[] _finalPuzzles;

        protected override void Awake()
        {
            base.Awake();

            // Pieces are subscribed one by one, so only pieces present in Pieces at Awake get
            // sounds.
            for (int i = 0; i < _puzzles.Length; i++)
            {
                _puzzles[i].OnPuzzleCompleteEvent += OnPuzzleComplete;
                foreach (JigsawPuzzlePiece piece in _puzzles[i].Pieces)
                {
                    piece.OnPieceSolve += OnSolve;
                    piece.OnPiecePickUp += OnPickUp;
                    piece.OnPiecePutDown += OnPutDown;
                    piece.OnPieceMerge += OnMerge;
                }
            }
            for (int i = 0; i < _aiPuzzles.Length; i++)
            {
                _aiPuzzles[i].OnPuzzleCompleteEvent += OnAIPuzzleComplete;
                foreach (AIJigsawPuzzlePiece piece in _aiPuzzles[i].Pieces)
                {
                    piece.OnPieceSolve += OnAISolve;
                    piece.OnPiecePickUp += OnAIPickUp;
                    piece.OnPiecePutDown += OnAIPutDown;
                }
            }
            for (int i = 0; i < _finalPuzzles.Length; i++)
            {
                foreach (JigsawPuzzlePiece piece in _finalPuzzles[i].Pieces)
                {
                    piece.OnPieceMerge += OnMerge;
                    piece.OnPiecePickUp += OnPickUp;
                    piece.OnPiecePutDown += OnPutDown;
                }
            }
        }

        /// <summary>
        /// Runtime counterpart of the _puzzles loop in Awake; it hooks completion and the same four
        /// piece events.
        /// </summary>
        public void SubscribePuzzle(JigsawPuzzle puzzle)
        {
            puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                piece.OnPieceSolve += OnSolve;
                piece.OnPiecePickUp += OnPickUp;
                piece.OnPiecePutDown += OnPutDown;
                piece.OnPieceMerge += OnMerge;
            }
        }

        /// <summary>
        /// Same as SubscribePuzzle for AI puzzles, except that no merge event is hooked on AI
        /// pieces.
        /// </summary>
        public void SubscribeAIPuzzle(AIJigsawPuzzle puzzle)
        {
            puzzle.OnPuzzleCompleteEvent += OnAIPuzzleComplete;
            foreach (AIJigsawPuzzlePiece piece in puzzle.Pieces)
            {
                piece.OnPieceSolve += OnAISolve;
                piece.OnPiecePickUp += OnAIPickUp;
                piece.OnPiecePutDown += OnAIPutDown;
            }
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            if (_complete != null)
                _complete.Play();
        }

        /// <summary>
        /// Takes AIJigsawPuzzle to match the AI puzzle's completion event, but plays the same
        /// completion sound.
        /// </summary>
        private void OnAIPuzzleComplete(AIJigsawPuzzle puzzle)
        {
            if (_complete != null)
                _complete.Play();
        }

        private void OnPickUp(JigsawPuzzlePiece piece)
        {
            if (_pickUp != null)
                _pickUp.Play();
        }

        private void OnPutDown(JigsawPuzzlePiece piece)
        {
            if (_putDown != null)
                _putDown.Play();
        }

        private void OnMerge(JigsawPuzzlePiece parent, JigsawPuzzlePiece child)
        {
            if (_merge != null)
                _merge.Play();
        }

        /// <summary>
        /// A solved piece reuses the merge sound, and the AI solve handler does the same.
        /// </summary>
        private void OnSolve(JigsawPuzzlePiece piece)
        {
            if (_merge != null)
                _merge.Play();
        }

        private void OnAIPickUp(AIJigsawPuzzlePiece piece)
        {
            if (_pickUp != null)
                _pickUp.Play();
        }

        private void OnAIPutDown(AIJigsawPuzzlePiece piece)
        {
            if (_putDown != null)
                _putDown.Play();
        }

        private void OnAISolve(AIJigsawPuzzlePiece piece)
        {
            if (_merge != null)
                _merge.Play();
        }
    }
}

/*
 * Plays FMOD sound effects for jigsaw play: piece pick-up, put-down, merge or solve, and
 * whole-puzzle completion, for both the player's JigsawPuzzle and the automatic AIJigsawPuzzle.
 * Awake wires up the puzzles assigned in the inspector. SubscribePuzzle and SubscribeAIPuzzle wire
 * up puzzles created at runtime, such as the clones made by ArgumentLevelPanelPhaseTwo. Every
 * handler ignores its arguments and plays its emitter only when that emitter is assigned, so an
 * unassigned emitter stays silent.
 */
using Puzzles.AIJigsaw;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelPuzzleAudio : AbstractMonoBehaviour
    {
        [SerializeField]    private FMODUnity.StudioEventEmitter    _pickUp;
        [SerializeField]    private FMODUnity.StudioEventEmitter    _putDown;
        [SerializeField]    private FMODUnity.StudioEventEmitter    _merge;
        [SerializeField]    private FMODUnity.StudioEventEmitter    _complete;
        [SerializeField]    private JigsawPuzzle[]                  _puzzles;
        [SerializeField]    private AIJigsawPuzzle[]                _aiPuzzles;
        protected override void Awake()
        {
            base.Awake();
            // Hooks both the puzzle's completion event and every piece's events. AI pieces get no
            // merge handler, so only player pieces reach OnMerge.
            foreach(JigsawPuzzle puzzle in _puzzles)
            {
                puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
                foreach(JigsawPuzzlePiece piece in puzzle.Pieces)
                {
                    piece.OnPieceSolve      += OnSolve;
                    piece.OnPiecePickUp     += OnPickUp;
                    piece.OnPiecePutDown    += OnPutDown;
                    piece.OnPieceMerge      += OnMerge;
                }
            }

            foreach(AIJigsawPuzzle puzzle in _aiPuzzles)
            {
                puzzle.OnPuzzleCompleteEvent += OnAIPuzzleComplete;
                foreach(AIJigsawPuzzlePiece piece in puzzle.Pieces)
                {
                    piece.OnPieceSolve      += OnAISolve;
                    piece.OnPiecePickUp     += OnAIPickUp;
                    piece.OnPiecePutDown    += OnAIPutDown;
                }
            }
        }

        /// <summary>
        /// Each call adds the handlers again. A puzzle that is already subscribed, for instance one
        /// also listed in _puzzles, plays each of its sounds once per subscription.
        /// </summary>
        public void SubscribePuzzle(JigsawPuzzle puzzle)
        {
            puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            foreach(JigsawPuzzlePiece piece in puzzle.Pieces)
            {
                piece.OnPieceSolve      += OnSolve;
                piece.OnPiecePickUp     += OnPickUp;
                piece.OnPiecePutDown    += OnPutDown;
                piece.OnPieceMerge      += OnMerge;
            }
        }

        public void SubscribeAIPuzzle(AIJigsawPuzzle puzzle)
        {
            puzzle.OnPuzzleCompleteEvent += OnAIPuzzleComplete;
            foreach(AIJigsawPuzzlePiece piece in puzzle.Pieces)
            {
                piece.OnPieceSolve      += OnAISolve;
                piece.OnPiecePickUp     += OnAIPickUp;
                piece.OnPiecePutDown    += OnAIPutDown;
            }
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            if(_complete != null)
            {
                _complete.Play();
            }
        }

        /// <summary>
        /// Player and AI completion share the _complete emitter.
        /// </summary>
        private void OnAIPuzzleComplete(AIJigsawPuzzle puzzle)
        {
            if(_complete != null)
            {
                _complete.Play();
            }
        }

        private void OnPickUp(JigsawPuzzlePiece piece)
        {
            if(_pickUp != null)
            {
                _pickUp.Play();
            }
        }

        private void OnPutDown(JigsawPuzzlePiece piece)
        {
            if(_putDown != null)
            {
                _putDown.Play();
            }
        }

        private void OnMerge(JigsawPuzzlePiece parent, JigsawPuzzlePiece child)
        {
            if(_merge != null)
            {
                _merge.Play();
            }
        }
        
        /// <summary>
        /// A solved piece reuses the merge emitter; there is no separate solve sound.
        /// </summary>
        private void OnSolve(JigsawPuzzlePiece piece)
        {
            if(_merge != null)
            {
                _merge.Play();
            }
        }

        /// <summary>
        /// AI pick-up, put-down and solve share the player's emitters, so both puzzles sound alike.
        /// </summary>
        private void OnAIPickUp(AIJigsawPuzzlePiece piece)
        {
            if(_pickUp != null)
            {
                _pickUp.Play();
            }
        }

        private void OnAIPutDown(AIJigsawPuzzlePiece piece)
        {
            if(_putDown != null)
            {
                _putDown.Play();
            }
        }
        
        private void OnAISolve(AIJigsawPuzzlePiece piece)
        {
            if(_merge != null)
            {
                _merge.Play();
            }
        }
    }
}

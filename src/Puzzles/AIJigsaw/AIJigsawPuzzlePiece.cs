/*
 * Animates one piece of the automatic jigsaw. coroutine_Solve records the piece's current local
 * position, raises pick-up, then tweens a parameter from 0 to 1 over the given time. SetPosition
 * uses that parameter both to fade the material in and to move the piece along the curve from
 * Setup toward the negated local position of _solutionPosition. Put-down and solve callbacks fire
 * from a timed callback 0.2 s before the tween ends, while IsSolved becomes true only after the
 * tween returns.
 */
using System.Collections;

using UnityEngine;

namespace Puzzles.AIJigsaw
{
    public class AIJigsawPuzzlePiece : AbstractMonoBehaviour
    {


        private const bool FADE_PIECES = true;

        public bool IsSolved { get { return _solved; } }

        [SerializeField]
        private Transform _solutionPosition;
        private AnimationCurve _curve;
        private Vector3 _startPosition;
        private Renderer _renderer;

        private float _targetAlpha;

        private bool _solved;

        public delegate void PieceAction(AIJigsawPuzzlePiece piece);

        public PieceAction OnPieceSolve;
        public PieceAction OnPiecePickUp;
        public PieceAction OnPiecePutDown;


        protected override void Start()
        {
            base.Start();
            _renderer = GetComponent<Renderer>();
            // Keeps the authored alpha so fading scales it rather than replacing it; SetAlpha(0)
            // keeps the piece invisible until its solve starts.
            _targetAlpha = _renderer.material.color.a;
            SetAlpha(0);
        }

        public void Setup(AnimationCurve curve)
        {
            // SetPosition evaluates this curve on every tween step, so Setup must run before
            // coroutine_Solve.
            _curve = curve;
        }


        public void Interrupt()
        {
            // Pieces that already finished stay in place; the rest are detached with their world
            // position kept and shrink to zero over 1 s.
            if (_solved) return;

            transform.SetParent(null, true);
            Easing.TweenScale(transform, transform.localScale, Vector3.zero, 1, Easing.Type.QuadOut);

        }

        public IEnumerator coroutine_Solve(AnimationCurve easing, float time)
        {
            _startPosition = transform.localPosition;

            if (OnPiecePickUp != null) OnPiecePickUp(this);
            // With a time of 0.5 the callbacks fire 0.3 s in, slightly before the piece lands.
            TimeDelayedCallback(time - 0.2f, () => { if (OnPiecePutDown != null) OnPiecePutDown(this); if (OnPieceSolve != null) OnPieceSolve(this); });

            yield return Easing.TweenValue(0, 1, time, Easing.Type.Linear, SetPosition);
            _solved = true;


            yield break;
        }

        private void SetPosition(float t)
        {
            SetAlpha(t);
            // LerpUnclamped lets a curve that overshoots 0 to 1 carry the piece past its target
            // and back.
            transform.localPosition = Vector3.LerpUnclamped(_startPosition, -_solutionPosition.localPosition, _curve.Evaluate(t));

        }

        private void SetAlpha(float alpha)
        {
            // Scales the captured alpha: an original alpha of 0.8 at t = 0.5 gives 0.4.
            _renderer.material.color = _renderer.material.color.ToAlpha(alpha * _targetAlpha);
        }
    }
}

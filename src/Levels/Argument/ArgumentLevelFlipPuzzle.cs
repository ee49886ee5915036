namespace Levels.Argument {
    using System;
    using System.Collections;
    using Puzzles.Flip;
    using UnityEngine;

    /// <summary>
    /// Controls a flip puzzle with two sets of pieces that fill opposite screens. It reacts to pieces in one side,
    /// pulling flipping the opposite side and watching for it to be solved.
    /// </summary>
    public class ArgumentLevelFlipPuzzle : AbstractMonoBehaviour
    {
        /// <summary>
        /// Florence's bubble speed.
        /// </summary>
        private const float FLORENCE_BUBBLE_GROWTH_SPEED = 0.5f;

        /// <summary>
        /// The <see cref="FlipPuzzle"/>.
        /// </summary>
        [SerializeField]
        private FlipPuzzle _puzzle;

        /// <summary>
        /// This is called when the puzzle should flip, but instead fades to the hug character.
        /// </summary>
        public event Action OnFadeToHugEvent;

        /// <summary>
        /// This is called when the puzzle is complete.
        /// </summary>
        public Action OnPuzzleCompleteEvent;

        /// <summary>
        /// The hug character.
        /// </summary>
        [SerializeField]
        private SpriteRenderer _hug;

        /// <summary>
        /// Florence's bubble when she clicks on the bubble to flip the puzzle.
        /// </summary>
        [SerializeField]
        private Transform _herBubble;

        /// <summary>
        /// Him's bubble when she clicks on the bubble to flip the puzzle.
        /// </summary>
        [SerializeField]
        private Transform _hisBubble;

        /// <summary>
        /// Renderers for the two characters.
        /// </summary>
        [SerializeField]
        private SpriteRenderer[] _renderers;

        /// <summary>
        /// Whether or not Florence's bubble has been inflated by the player.
        /// </summary>
        private bool _florenceBubbleLarge;

        /// <summary>
        /// Whether or not Florence has flipped the pieces.
        /// </summary>
        public bool FlorenceFlipped
        {
            get; private set;
        }

        /// <summary>
        /// Whether or not Hims's bubble has been expanded.
        /// </summary>
        public bool HisBubbleDone
        {
            get; private set;
        }

        /// <summary>
        /// The hint for flipping the pieces.
        /// </summary>
        [SerializeField]
        private TouchHint _hintFlip;

        #region Sound

        /// <summary>
        /// Florence's sting.
        /// </summary>
        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingFlorence;

        /// <summary>
        /// Krish's sting.
        /// </summary>
        [SerializeField]
        private FMODUnity.StudioEventEmitter _stingKrish;

        #endregion

        #region MonoBehaviour Methods

        /// <summary>
        /// This is called before the first frame update.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            this._puzzle.OnPuzzleCompleteEvent += this.OnPuzzleComplete;
            this._puzzle.OnAutomaticFlipped += this.OnHimFlipped;
            this._puzzle.OnManualFlipped += this.OnHerFlipped;
            this._puzzle.SetIsCompleteValidation(() => this._florenceBubbleLarge);
            this.SetHugAlpha(0);
            this._herBubble.localScale = Vector3.zero;
            this._hisBubble.localScale = Vector3.zero;
        }

        #endregion

        /// <summary>
        /// Called when the _puzzle is complete.
        /// </summary>
        /// <param name="puzzle">Puzzle.</param>
        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            this.StartCoroutine(this.coroutine_EndPuzzleAnimation());
        }

        /// <summary>
        /// Called when his side of the puzzle is flipped.
        /// </summary>
        private void OnHimFlipped()
        {
            this.TimeDelayedCallback(
                0,
                () =>
                {
                    this._stingKrish.Play();
                    Easing.TweenScale(
                        this._hisBubble,
                        Vector3.zero,
                        Vector3.one,
                        3,
                        Easing.Type.ExpoOut,
                        updateCallback: null,
                        doneCallback: () => { this.HisBubbleDone = true; });
                });
        }

        /// <summary>
        /// Called when her side of the puzzle is flipped.
        /// </summary>
        private void OnHerFlipped()
        {
            this._hintFlip.Stop();
            this.FlorenceFlipped = true;
            this.StartCoroutine(this.GrowFlorenceBubble());
        }

        /// <summary>
        /// Animation for when Florence sees him identifying with others.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator GrowFlorenceBubble()
        {
            yield return new WaitForSeconds(0.2f);
            bool interacted = false;
            while (!interacted)
            {
                if ((GameCore.UsingController && ControllerUtils.Interact) ||
                    (!GameCore.UsingController && TouchInputManager.Instance.IsTouching))
                {
                    interacted = true;
                } else
                {
                    yield return null;
                }
            }

            this.TimeDelayedCallback(
                0,
                () =>
                {
                    this._stingFlorence.Play();
                    Easing.TweenScale(
                        this._herBubble,
                        Vector3.zero,
                        Vector3.one,
                        3,
                        Easing.Type.ExpoOut,
                        updateCallback: null,
                        doneCallback: () =>
                        {
                            this._herBubble.transform.localScale = Vector3.one;
                            this._florenceBubbleLarge = true;
                        });
                });
        }

        /// <summary>
        /// Sets the alpha of the hug image.
        /// </summary>
        /// <param name="alpha">Alpha.</param>
        private void SetHugAlpha(float alpha)
        {
            this._hug.color = this._hug.color.ToAlpha(alpha);
            foreach (var renderer in this._renderers)
            {
                renderer.color = renderer.color.ToAlpha(1 - alpha);
            }
        }

        /// <summary>
        /// Handles animation when completing the flip puzzle, going either into the hug or to the next beat.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator coroutine_EndPuzzleAnimation()
        {
            if (this._puzzle.FirstSide == FlipPuzzle.Pieces.Him)
            {
                while (!this.HisBubbleDone)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(1.5f);
            if (this.OnFadeToHugEvent != null)
            {
                this.OnFadeToHugEvent();
            }

            yield return Easing.TweenValue(0, 1, 2, Easing.Type.QuadOut, this.SetHugAlpha);
            yield return new WaitForSeconds(0.5f);
            if (this.OnPuzzleCompleteEvent != null)
            {
                this.OnPuzzleCompleteEvent();
            }
        }

    }

}

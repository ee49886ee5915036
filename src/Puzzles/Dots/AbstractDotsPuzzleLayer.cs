/*
 * Base for dots puzzle layers: holds the owning DotsPuzzle and forwards its start and completion
 * events to hooks that subclasses override.
 */
using UnityEngine;

namespace Puzzles.Dots
{
    public class AbstractDotsPuzzleLayer : AbstractMonoBehaviour
    {
        /// <summary>
        /// Must be set in the inspector or through Validate before Awake, since Awake subscribes to
        /// it.
        /// </summary>
        [SerializeField] protected DotsPuzzle _parent;

        public Plane Plane
        {
            // The plane comes from this transform's local Z axis.
            get { return this.transform.GetAxisPlane(Axis.Z); }
        }

        internal virtual void Validate (DotsPuzzle parent)
        {
            this._parent = parent;
        }

        protected override void Awake()
        {
            base.Awake();

            _parent.OnPuzzleStartEvent += OnPuzzleStart;
            _parent.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }

        protected virtual void OnPuzzleComplete(AbstractPuzzle puzzle) { }

        protected virtual void OnPuzzleStart(AbstractPuzzle puzzle) { }
    }
}

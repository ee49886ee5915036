/*
 * One dot of the connect-the-dots interaction layer. It asks the layer for its own, previous and
 * next index, turns its collider on only when it is the current dot or the one just after it, and
 * passes drag begin, move and end to the layer. When a drag passes over the layer's dot at the
 * next index, this dot marks itself solved, ends its own drag and hands the touch on to that dot,
 * so one stroke can chain through the dots in order.
 */

using UnityEngine;

namespace Puzzles.Dots
{
    [RequireComponent(typeof(Touchable))]
    [RequireComponent(typeof(SphereCollider))]
    public class DotsPuzzleDot : AbstractMonoBehaviour
    {
        [SerializeField] private DotsPuzzleInteractionLayer _parent;
        [SerializeField] private float _touchRadius = .3f;

        private Touchable _touchable;
        private SphereCollider _sphereCollider;

        internal static DotsPuzzleDot CreateNew(DotsPuzzleInteractionLayer parent)
        {
            // The placeholder name is replaced in OnValidate once a parent is set, so index 3
            // becomes "Dot:03".
            DotsPuzzleDot instance = new GameObject("Dot:XX").AddComponent<DotsPuzzleDot>();
            instance.Setup(parent);
            return instance;
        }

        private void Setup(DotsPuzzleInteractionLayer parent)
        {
            this.Validate(parent);
            // Validate has already parented the dot under the layer, so this reset puts it at the
            // layer's origin.
            this.transform.ResetLocalTransforms();
        }

        public bool IsSolved { get; private set; }

        public int Index
        {
            get { return this._parent.GetDotIndex(this); }
        }

        public int PreviousIndex
        {
            get { return this._parent.GetPreviousDotIndex(this); }
        }

        public int NextIndex
        {
            get { return this._parent.GetNextDotIndex(this); }
        }

        public Vector2 ScreenPosition
        {
            // The conversion to Vector2 drops the depth.
            get { return Camera.main.WorldToScreenPoint(this.transform.position); }
        }

        protected override void Awake()
        {
            base.Awake();

            this._touchable = this.GetComponent<Touchable>();
            this._sphereCollider = this.GetComponent<SphereCollider>();

            this._touchable.OnDragBeginEvent += this.OnDragBegin;
            this._touchable.OnDragEvent += this.OnDrag;
            this._touchable.OnDragEndEvent += this.OnDragEnd;
        }


        protected override void Update()
        {
            base.Update();

            // With CurrentIndex 4, dot 4 and dot 5, whose previous index is 4, keep colliders, so
            // the next dot can be hit while dragging from the current one.
            bool shouldEnableTouch = this._parent.CurrentIndex == this.Index || this._parent.CurrentIndex == this.PreviousIndex;
            this._sphereCollider.enabled = shouldEnableTouch;
        }

        protected virtual void OnValidate()
        {
            if (this._parent != null)
            {
                this.gameObject.name = "Dot:" + this._parent.GetDotIndex(this).ToString("00");
                this.transform.SetParent(this._parent.transform); 
                // Flattening z keeps every dot on the layer's plane.
                this.transform.SetLocalPosition(z: 0);
            }

            // Runs in the editor too, so the collider radius always follows _touchRadius.
            this.GetComponent<SphereCollider>().radius = this._touchRadius;
        }

        internal void Validate(DotsPuzzleInteractionLayer parent)
        {
            this._parent = parent;
            // Calling OnValidate directly gives dots made at runtime the same name and parent.
            this.OnValidate();
        }

        protected virtual void OnDrawGizmos()
        {
            Gizmos.color = Color.black;
            Gizmos.DrawSphere(this.transform.position, .1f);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(this.transform.position, .08f);
        }

        private void OnDragBegin(TouchInfo touch)
        {
            // A negative next index starts no drag from this dot.
            if (this.NextIndex < 0)
                return;

            this._parent.StartDrag(touch, this);
        }

        private void OnDrag(TouchInfo touch)
        {
            if (touch.pointerData.pointerEnter != null)
            {
                DotsPuzzleDot dot = touch.pointerData.pointerEnter.GetComponent<DotsPuzzleDot>();

                // Only a dot of the same layer at exactly the next index counts; skipping ahead or
                // going back does nothing.
                if (dot != null && dot._parent == this._parent && dot.Index == this.NextIndex)
                {
                    this.IsSolved = true;
                    // The order matters: this dot ends its drag, the touch is re-issued, then the
                    // next dot begins a drag with it.
                    this.OnDragEnd(touch);
                    touch.ReTouch();
                    dot.OnDragBegin(touch);
                    return;
                }
            }

            // Otherwise the drag carries on from this dot.
            this._parent.Drag(touch, this);
        }

        private void OnDragEnd(TouchInfo touch)
        {
            this._parent.EndDrag(touch, this);
        }
    }
}

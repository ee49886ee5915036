/*
 * One tile of the matching board. A click reaches the board on pointer up, but only when the press
 * began while the board was Interactive. Each frame the background alpha eases toward whether the
 * board has this cell selected. The row Y places the cell at 256 units per row, either instantly
 * or with a one-second bounce, and UpdatePositionFromSiblingIndex turns the sibling index within
 * the column back into a row. Pop plays the icon's pop animation, moves the cell to the end of its
 * column and resets it, so the cell is reused rather than destroyed. Visuals are delegated to the
 * icon component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Adulthood3
{
    public class Adulthood3LevelGameMatchingCell : AbstractMonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Icon
        {
            Circle,
            Square,
            Triangle,
            Hexagon,
        }

        public delegate void OnClickHandler(Adulthood3LevelGameMatchingCell cell);

        private static readonly Color COLOR_INACTIVE = new Color32(255, 255, 255, 0);
        private static readonly Color COLOR_SELECTED = new Color32(109, 208, 247, 255);
        private static readonly Color COLOR_CORRECT = new Color32(188, 247, 109, 255);

        private const float COLOR_LERP_SPEED = 10f;

        [SerializeField] private CanvasGroup _background;

        [Header("Icons")]
        [SerializeField] private Adulthood3LevelGameMatchingCellIcon _icon;

        private Adulthood3LevelGameMatching _controller;
        private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;
        private Icon _currentIcon;
        private bool _pressed;
        private Coroutine _moveCoroutine;


        /// <summary>
        /// Converts a row to an anchored y, so row 3 gives 768.
        /// </summary>
        public static float GetConvertedY(int y)
        {
            return (y * 256f);
        }

        public event OnClickHandler OnClickEvent;

        public int X { get; private set; }
        public int Y { get; private set; }

        public bool Selected
        {
            get
            {
                return _controller.IsCellSelected(this);
            }
        }

        /// <summary>
        /// The setter pushes the value to the icon animator, so the icon must already hold this
        /// cell through the Setup call in Awake.
        /// </summary>
        public Icon CurrentIcon
        {
            get
            {
                return _currentIcon;
            }
            set
            {
                _currentIcon = value;
                _icon.UpdateIcon();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
            _background.alpha = 0f;
            _icon.Setup(this);
        }

        protected override void Update()
        {
            base.Update();

            // Frame-rate dependent smoothing: at a LocalDeltaTime of 0.016, each frame closes 16%
            // of the remaining gap.
            _background.alpha = Mathf.Lerp(_background.alpha, Selected ? 1f : 0f, LocalDeltaTime * COLOR_LERP_SPEED);
        }

        public void UpdatePosition(int x, int y, bool instant)
        {
            X = x;
            Y = y;

            // Any running move is stopped first so two moves never drive the same y.
            if (_moveCoroutine != null)
            {
                StopCoroutine(_moveCoroutine);
                _moveCoroutine = null;
            }

            if (instant)
            {
                SetY(GetConvertedY(y));
            }
            else
            {
                _moveCoroutine = StartCoroutine(coroutine_MoveToPosition());
            }
        }

        private void SetY(float y)
        {
            // x stays 0 because the parent column container supplies the horizontal placement.
            _rectTransform.anchoredPosition = new Vector2(0f, y);
        }

        public void Setup(Adulthood3LevelGameMatching controller, int index, Icon icon)
        {
            name = "[Cell] " + index;
            _controller = controller;
            CurrentIcon = icon;
        }

        public void Shake()
        {
            _icon.Shake();
        }

        public void Pop()
        {
            StartCoroutine(coroutine_Pop());
        }

        public void ResetCell()
        {
            _icon.ResetIcon();
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;
            _pressed = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses only start in the Interactive state, and OnPointerUp acts only on a started
            // press.
            if (_controller == null || _controller.CurrentState != Adulthood3LevelGameMatching.State.Interactive)
            {
                return;
            }

            _icon.Press();
            _pressed = true;
        }

        public void UpdatePositionFromSiblingIndex(bool instant)
        {
            UpdatePosition(X, transform.GetSiblingIndex(), instant);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_pressed)
            {
                return;
            }

            // The click fires on release wherever the pointer is, before Release starts the scale
            // animation.
            if (OnClickEvent != null)
            {
                OnClickEvent.Invoke(this);
            }

            _icon.Release();
            _pressed = false;
        }


        private IEnumerator coroutine_Pop()
        {
            // Blocking raycasts stops the popping cell from being pressed again until ResetCell
            // restores input.
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
            _icon.Pop();
            transform.SetAsLastSibling();
            // Once the animator enters the popped state, the cell snaps to the row for its last
            // sibling index and then resets for reuse.
            yield return _icon.Animator.WaitForAnimationToStart(this, "popped");
            UpdatePositionFromSiblingIndex(true);
            ResetCell();
        }

        private IEnumerator coroutine_MoveToPosition()
        {
            float start = _rectTransform.anchoredPosition.y;
            float end = GetConvertedY(Y);
            float t = 0f;
            while (t < 1f)
            {
                // A one-second BounceOut from the current y to the row's y. The final SetY lands
                // exactly on the target, since the loop ends before influence reaches 1.
                float influence = t / 1f;
                SetY(Easing.Ease(Easing.Type.BounceOut, start, end, influence));

                t += LocalDeltaTime;
                yield return null;
            }

            SetY(end);
        }
    }
}

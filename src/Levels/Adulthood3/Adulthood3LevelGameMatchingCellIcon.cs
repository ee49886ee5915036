/*
 * Visual part of a matching cell. It drives an Animator for the icon shape, pop and reset, and
 * runs coroutines for scale and position. Scale animations (press, release) and the position
 * animation (shake) keep separate coroutine handles. A new press cancels a running release, and a
 * new shake restarts the shake, without either touching the other. ResetIcon stops everything and
 * restores the recorded start scale and centred position.
 */
using System.Collections;
using UnityEngine;

namespace Levels.Adulthood3
{
    public class Adulthood3LevelGameMatchingCellIcon : AbstractMonoBehaviour
    {
        private const float PRESSED_SCALE = 0.6f;

        [SerializeField] private Animator _animator;

        private RectTransform _rectTransform;
        private Vector3 _startScale;
        /// <summary>
        /// Stored as IEnumerator because StopCoroutine needs the same enumerator instance that
        /// StartCoroutine received.
        /// </summary>
        private IEnumerator _scaleCoroutine;
        private IEnumerator _positionCoroutine;
        private Adulthood3LevelGameMatchingCell _cell;

        public Animator Animator
        {
            get
            {
                return _animator;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _rectTransform = GetComponent<RectTransform>();
            // The start scale recorded here is the base for the press and release targets and for
            // ResetIcon.
            _startScale = transform.localScale;
        }

        public void Setup(Adulthood3LevelGameMatchingCell cell)
        {
            _cell = cell;
            UpdateIcon();
        }

        public void UpdateIcon()
        {
            // The animator receives the enum's ordinal: Circle 0, Square 1, Triangle 2, Hexagon 3.
            _animator.SetInteger("icon", (int)_cell.CurrentIcon);
        }

        public void Pop()
        {
            _animator.SetTrigger("pop");
        }

        public void ResetIcon()
        {
            _animator.SetTrigger("reset");
            // Stops press, release and shake alike before restoring scale and position.
            StopAllCoroutines();
            transform.localScale = _startScale;
            _rectTransform.anchoredPosition = Vector2.zero;
        }

        private void StopPositionCoroutine()
        {
            if (_positionCoroutine != null)
            {
                StopCoroutine(_positionCoroutine);
            }
            _positionCoroutine = null;
        }

        public void Shake()
        {
            StopPositionCoroutine();
            _positionCoroutine = coroutine_Shake();
            StartCoroutine(_positionCoroutine);
        }

        private void StopScaleCoroutine()
        {
            if (_scaleCoroutine != null)
            {
                StopCoroutine(_scaleCoroutine);
            }
            _scaleCoroutine = null;
        }

        public void Press()
        {
            StopScaleCoroutine();
            _scaleCoroutine = coroutine_Press();
            StartCoroutine(_scaleCoroutine);
        }

        public void Release()
        {
            StopScaleCoroutine();
            _scaleCoroutine = coroutine_Release();
            StartCoroutine(_scaleCoroutine);
        }

        private IEnumerator coroutine_Shake()
        {
            // Each shake lasts a random 0.5 to 0.9 s and springs from x = 60 back to 0 with
            // ElasticOut.
            float time = UnityEngine.Random.Range(0.5f, 0.9f);
            float t = 0f;
            Vector3 start = new Vector2(60f, 0f);
            Vector3 end = Vector2.zero;
            while (t < time)
            {
                float influence = t / time;
                _rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, influence);

                t += LocalDeltaTime;
                yield return null;
            }

            _rectTransform.anchoredPosition = end;
        }

        private IEnumerator coroutine_Press()
        {
            float t = 0f;
            Vector3 start = _startScale;
            // Press reaches 0.6 of the start scale in 0.1 s, so a start scale of 1 ends at 0.6.
            Vector3 end = _startScale * PRESSED_SCALE;
            while (t < 0.1f)
            {
                float influence = t / 0.1f;
                transform.localScale = Easing.Vector3Ease(Easing.Type.SineOut, start, end, influence);

                t += LocalDeltaTime;
                yield return null;
            }

            transform.localScale = end;
        }

        private IEnumerator coroutine_Release()
        {
            float t = 0f;
            // Release always begins from the fully pressed scale, even if the press was cut short,
            // and springs back over 1 s with ElasticOut.
            Vector3 start = _startScale * PRESSED_SCALE;
            Vector3 end = _startScale;
            while (t < 1f)
            {
                float influence = t / 1f;
                transform.localScale = Easing.Vector3Ease(Easing.Type.ElasticOut, start, end, influence);

                t += LocalDeltaTime;
                yield return null;
            }

            transform.localScale = end;
        }
    }
}

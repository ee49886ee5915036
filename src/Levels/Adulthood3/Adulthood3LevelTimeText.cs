/*
 * Zooms a time label from the centre into its laid-out place. Awake records the layout scale and
 * anchored position, Start moves the label to the anchor origin at 2.5 times its size, and Play
 * eases it back over two units of local time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelTimeText : AbstractMonoBehaviour {
        private const float ZOOM_SCALE = 2.5f;

        private Text _text;
        private RectTransform _rectTransform;
        private Vector3 _startScale;
        private Vector2 _startPosition;

        protected override void Awake() {
            base.Awake();

            _text = GetComponent<Text>();
            _rectTransform = GetComponent<RectTransform>();

            // Captured in Awake before Start overrides them, so Play returns to the authored
            // layout.
            _startScale = _rectTransform.localScale;
            _startPosition = _rectTransform.anchoredPosition;
        }

        protected override void Start() {
            base.Start();

            _rectTransform.anchoredPosition = Vector2.zero;
            _rectTransform.localScale = Vector3.one * ZOOM_SCALE;
        }

        public void Play() {
            StartCoroutine(coroutine_Play());
        }

        private IEnumerator coroutine_Play() {
            float t = 0;

            Vector3 scaleStart = _rectTransform.localScale;
            Vector3 scaleEnd = _startScale;

            Vector2 positionStart = _rectTransform.anchoredPosition;
            Vector2 positionEnd = _startPosition;

            // value runs from 0 to 1 as t goes to 2; for example, t = 1 feeds 0.5 to the ExpoOut
            // ease.
            while (t < 2f) {
                float value = t / 2f;

                _rectTransform.localScale = Easing.Vector3Ease(Easing.Type.ExpoOut, scaleStart, scaleEnd, value);
                _rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.ExpoOut, positionStart, positionEnd, value);

                t += LocalDeltaTime;
                yield return null;
            }

            // The last frame can leave t short of 2, so the final scale and position are set
            // exactly.
            _rectTransform.localScale = scaleEnd;
            _rectTransform.anchoredPosition = positionEnd;
        }
    }
}

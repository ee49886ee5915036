/*
 * Builds a column of generated math items in Start, all transparent, and reveals them when Show is
 * called. The reveal waits until no dialogue box is active, then starts a 7-second camera move
 * from the current region to the end region while the items fade in one after another. After the
 * last item has started, it raises OnCameraFadeOut.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Levels.Memories
{
    public class MemoriesLevelMathList : AbstractMonoBehaviour
    {
        [SerializeField]
        private int _itemCount = 10;

        [SerializeField]
        private float _spacing = 211f;

        [SerializeField]
        private MemoriesLevelMathListItem _itemTemplate;

        [SerializeField]
        private CameraRegionComponent _cameraRegionEnd;

        private MemoriesLevelMathListItem[] _items;

        private CameraRegion _startRegion;

        public Action OnCameraFadeOut;

        protected override void Start()
        {
            base.Start();

            _items = new MemoriesLevelMathListItem[_itemCount];

            for (int i = 0; i < _itemCount; i++)
            {
                _items[i] = Instantiate<MemoriesLevelMathListItem>(_itemTemplate, transform);
                _items[i].name = "[MATH ITEM]";

                // Copy i sits _spacing times i below the template; with 211 spacing, item 2 is 422
                // units lower.
                _items[i].transform.SetLocalPosition(y: _itemTemplate.transform.localPosition.y - _spacing * i);

                _items[i].Setup();
                _items[i].CanvasGroup.alpha = 0f;
            }

            // The template is hidden, so only the copies appear.
            _itemTemplate.gameObject.SetActive(false);
        }

        public void Show()
        {
            StartCoroutine(coroutine_AnimateIn());
        }

        private void SetCamera(float t)
        {
            LevelCamera.Instance.Lerp(_startRegion, _cameraRegionEnd.region, t);
        }

        private void FadeCamera()
        {
            Easing.TweenValue(0f, 1f, 1f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha, TriggerCameraFadeOutEvent);
        }

        private void TriggerCameraFadeOutEvent()
        {
            if (OnCameraFadeOut != null)
            {
                OnCameraFadeOut();
            }
        }


        private IEnumerator coroutine_AnimateIn()
        {
            while (Systems.DialogueBox.DialogueBoxUI.IsActive)
            {
                yield return null;
            }

            // The start region is captured only after any dialogue closes, so the camera lerp
            // begins from wherever the camera is at that moment.
            _startRegion = LevelCamera.Instance.CurrentRegion;

            // This tween is not awaited, so the camera keeps moving while the items fade in.
            Easing.TweenValue(0f, 1f, 7f, Easing.Type.QuartInOut, SetCamera);

            yield return new WaitForSeconds(1f);

            for (int i = 0; i < _itemCount; i++)
            {
                // With 10 items, item i starts at 1 + 0.33 times i seconds, so the last one starts
                // at about 3.97 s; the event fires at about 4.3 s, while the 7-second camera tween
                // is still running.
                StartCoroutine(_items[i].coroutine_FadeIn(256, 0.52f));
                yield return new WaitForSeconds(0.33f);
            }

            // The event is raised directly here, without a fader tween.
            TriggerCameraFadeOutEvent();
        }
    }
}

/*
 * Drives the final panel of a level. At the transition midpoint the camera is set to the start
 * region with a 60° field of view; when the panel starts, a coroutine lerps the camera toward the
 * end region while a fader sprite's alpha rises, then shows the end button. Clicking that button
 * fades out the music, removes the home button and dialogue, and plays a stinger whose timeline
 * position moves the camera to the sting region. The sting fader is then shown, and 4 s later
 * OnPanelCompleteEvent is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelWindow : AbstractMoveOnLevelPanel
    {
        [Header("Animation properties")]
        [SerializeField] private CameraRegionComponent _startCamera;
        [SerializeField] private CameraRegionComponent _endCamera;
        [SerializeField] private CameraRegionComponent _stingRegion;
        [SerializeField] private Image _stingFader;
        [SerializeField] private RangedFloat _animationTime;

        [Header("Object references")]
        [SerializeField] private NavButton _endLevelButton;
        [SerializeField] private SpriteRenderer _fader;

        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _bgm;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxStinger;

        /// <summary>
        /// The sprite's alpha as placed in the scene, captured before it is zeroed; SetFaderAlpha
        /// scales 0 to 1 by it, so a placed alpha of 0.8 with input 0.5 gives 0.4.
        /// </summary>
        private float _initialFaderAlpha;

        public System.Action OnPanelCompleteEvent;

        protected override void Start()
        {
            base.Start();

            _initialFaderAlpha = _fader.color.a;
            SetFaderAlpha(0f);

            _stingFader.gameObject.SetActive(false);

            ContentNode content = GetComponent<ContentNode>();
            if (content != null)
            {
                // The cursor override is set when the content node raises OnPreStart, if the
                // object has a ContentNode.
                content.OnPreStart += () => 
                {
                        CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.MovingOn_FlorenceHandFinal);                                        
                };
            }
        }

        internal override void OnTransitionMidpoint()
        {
            base.OnTransitionMidpoint();

            LevelCamera.Instance.Camera.fieldOfView = 60f;

            LevelCamera.Instance.Set(_startCamera.region);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            StartCoroutine(coroutine_Animation());
        }

        private void SetFaderAlpha(float alpha)
        {
            _fader.color = _fader.color.ToAlpha(alpha * _initialFaderAlpha);
        }

        private IEnumerator coroutine_Animation()
        {
            // Both bounds are offsets from now taken from the range, so with a range of 1 to 3, t
            // stays 0 for the first second and reaches 0.5 at two seconds. The camera position
            // comes from the range's Evaluate of t, remapped into 0 to 1 by InverseLerp over the
            // same bounds.
            float startTime = Time.time + _animationTime.start;
            float endTime = Time.time + _animationTime.end;

            while (Time.time < endTime)
            {
                float t = Mathf.InverseLerp(startTime, endTime, Time.time);

                LevelCamera.Instance.Lerp(_startCamera.region, _endCamera.region, Mathf.InverseLerp(_animationTime.start, _animationTime.end, _animationTime.Evaluate(t)));
                SetFaderAlpha(t);
                yield return null;
            }

            // Snaps to the exact end region, since the last loop frame has t below 1.
            LevelCamera.Instance.Set(_endCamera.region);

            _endLevelButton.SetState(NavButtonState.Visible);
            _endLevelButton.ControllerInputEnabled = true;
            // The click handler is attached only once the animation has finished.
            _endLevelButton.OnClickEvent += OnEndButtonClicked;
        }

        private void OnEndButtonClicked()
        {
            _endLevelButton.SetState(NavButtonState.Hidden);
            _endLevelButton.ControllerInputEnabled = false;

            float time = 1f;

            // The inherited TweenValue fades the music's volume from 1 to 0 over one second and
            // then stops it.
            TweenValue(1f, 0f, time, value => _bgm.SetParameter("volume", value), () => _bgm.Stop());
            DisableUI();

            StartCoroutine(coroutine_End());
        }

        private IEnumerator coroutine_End()
        {
            _sfxStinger.Play();

            while (true)
            {
                // The stinger's timeline position in milliseconds drives the camera move, with
                // 2072 ms as its full length; at 1036 ms beat is 0.5. The frame that reaches 1
                // still applies its lerp before the loop exits.
                _sfxStinger.EventInstance.getTimelinePosition(out int ms);
                float beat = ms / 2072f;

                LevelCamera.Instance.Lerp(_endCamera.region, _stingRegion.region, Easing.Ease(Easing.Type.SineOut, 0f, 1f, beat));

                if (beat >= 1f)
                {
                    break;
                }

                yield return null;
            }

            _stingFader.gameObject.SetActive(true);

            // The inherited WaitForSeconds helper holds for 4 s with the sting fader visible
            // before the completion event fires.
            yield return WaitForSeconds(4f);

            if (OnPanelCompleteEvent != null)
            {
                OnPanelCompleteEvent();
            }
        }

        private void DisableUI()
        {
            LevelUI.Instance.HideAndDestroyHomeButton();
            DialogueBoxManager.DismissAll();
        }
    }
}

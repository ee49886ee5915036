using System;
using System.Collections;

using FMODUnity;

using Puzzles;
using Puzzles.Timeline;

using RektTransform;

using UnityEngine;
using UnityEngine.UI;

namespace Levels.Discovery2
{
    public class Discovery2LevelTimelineController : AbstractTimelinePuzzleController
    {
        internal enum LevelState
        {
            Intro,
            SocialMedia,
            Battery,
            Notes,
            Complete,
        }
        
        [Header("Timeline locations (normalized)"), SerializeField, Range(0f, 1f)]
        private float _deadBatteryLocation = 0.4f;
        
        [SerializeField, Range(0f, 1f)]
        private float _hoveringLocation = 0.6f;
        
        [SerializeField, Range(0f, 1f)]
        private float _flyingLocation = 0.8f;
        
        [Header("Character positions"), SerializeField]
        private Transform _characterStart;
        
        [SerializeField]
        private Transform _characterEnd;
        
        [Header("Camera positions"), SerializeField]
        private Transform _cameraStart;
        
        [SerializeField]
        private Transform _cameraEnd;
        
        [SerializeField]
        private Transform _cameraZoom;
        
        [SerializeField]
        private float _zoomOutTime = 10f;
        
        [SerializeField]
        private float _zoomInTime = 10f;
        
        [Header("Camera properties"), SerializeField]
        private float _cameraDistanceStart;
        
        [SerializeField]
        private float _cameraDistanceEnd;
        
        [SerializeField]
        private float _cameraDistanceZoom;
        
        [SerializeField]
        private ArrivalBehaviour _cameraSmoothing;
        
        [SerializeField, Range(0f, 1f)]
        private float _cameraZoomEndPosition = 0.5f;
        
        [SerializeField]
        private Easing.Type _zoomXEase;
        
        [SerializeField]
        private Easing.Type _zoomYZEase;
        
        [Header("Music references"), SerializeField]
        private StudioEventEmitter _music;
        
        [SerializeField]
        private StudioEventEmitter _phoneMusic;
        
        [SerializeField]
        private StudioEventEmitter _popSound;
        
        [SerializeField]
        private StudioEventEmitter _deadBatterySound;
        
        [SerializeField]
        private StudioEventEmitter _headphonesPutAway;
        
        [Header("Object references"), SerializeField]
        private Discovery2LevelCharacterController _character;
        
        [SerializeField]
        private Discovery2LevelDeadBattery _deadBattery;
        
        [SerializeField]
        private Minigames.Social.SocialMinigame _phoneGame;
        
        [SerializeField]
        private Discovery2LevelMusicStreamMesh _musicStream;
        
        [SerializeField]
        private Shared.Discovery.MusicSpawner _musicSpawner;
        
        [SerializeField]
        private Transform _musicSpawnerStartPosition;
        
        [SerializeField]
        private Transform _musicSpawnerEndPosition;
        
        [Header("Camera properties"), SerializeField]
        private float _distancePerInteraction = 0.1f;
        
        [Header("Note properties"), SerializeField]
        private float _distancePerNote = 0.1f;
        
        internal Vector3[] Points { get; private set; }
        internal LevelState CurrentState { get; private set; }
        
        internal float DeadBatteryLocation => _deadBatteryLocation;
        
        internal float HoveringLocation => _hoveringLocation;
        
        internal float FlyingLocation => _flyingLocation;
        
        internal Vector3 CharacterStartPosition => _characterStart.position;
        
        internal Vector3 CharacterEndPosition => _characterEnd.position;
        
        private Vector3 CameraStartPosition => _cameraStart.position;
        
        private Vector3 CameraEndPosition => _cameraEnd.position;
        
        private Vector3 CameraZoomPosition => _cameraZoom.position;

        internal Action OnZoomComplete;
        internal Action OnPuzzleComplete;

        private float _currentPosition;
        private Vector3 _phoneStartPosition;
        private Vector3 _phoneEndPosition;
        private float _initialCameraDistanceZoom;
        
        protected override void Awake()
        {
            base.Awake();
            
            // The character controls its auto-movement along the timeline.
            if (_character != null)
            {
                _character.Setup(this);
            }
            
            // The dead battery allows the social-media minigame to release music notes.
            if (_deadBattery != null)
            {
                _deadBattery.OnComplete += StartMusicNotes;
            }
            
            // The social-media game allows collection of voice mails, which in turn moves the camera in the direction of
            // its next point
            if (_phoneGame != null)
            {
                _phoneGame.OnInteractionEvent += OnPhoneGameInteractionEvent;
            }
            
            if (_musicStream != null)
            {
                _musicStream.Setup(this);
            }
            
            if (_musicSpawner != null)
            {
                _musicSpawner.Setup(this, DeadBatteryLocation, transform);
                _musicSpawner.OnNoteCollected += OnNoteCollected;
            }
            
            _timelinePuzzle.Progress = 0f;
            _timelinePuzzle.ContentNode.OnStartEvent += OnPuzzleStart;
        }
        
        protected override void Start()
        {
            base.Start();
            
            // We hide the phone before starting the puzzle
            if (_phoneGame != null)
            {
                _phoneStartPosition = _phoneGame.transform.parent.localPosition;
                _phoneEndPosition = _phoneGame.transform.parent.localPosition + Vector3.down * 1294f;
                _phoneGame.transform.parent.localPosition = _phoneEndPosition;
            }
            
            if (_musicSpawner != null)
            {
                _musicSpawner.enabled = false;
            }
        }

        protected override void Update()
        {
            base.Update();
            
            // Update the faux reverb effect, which reduces its level as the timeline progresses.
            _music.SetParameter("progress", Easing.Ease(Easing.Type.QuadOut, 0, 1, MathUtils.GetPercentage(_deadBatteryLocation, 1, _currentPosition)));
            
            // Get the updated position from smoothing.
            if (CurrentState == LevelState.Notes)
            {
                // We don't use the progress during the music note collection section as the timeline does not grow and the
                // character moves backwards.
                float position = (_character.MovementPosition.x - CharacterStartPosition.x) / (CharacterEndPosition.x - CharacterStartPosition.x);
                _currentPosition = _cameraSmoothing.UpdatePosition(position);
            }
            else
            {
                _currentPosition = _cameraSmoothing.UpdatePosition(Progress);
            }

            // While the level is in progress apply position updates to the camera.
            if (CurrentState != LevelState.Complete && CurrentState != LevelState.Intro)
            {
                LevelCamera.Instance.transform.position = Vector3.Lerp(
                    CameraStartPosition + Vector3.up * _character.MovementHeight,
                    CameraEndPosition + Vector3.up * _character.MovementHeight,
                    _currentPosition);
            }
            
            // When the smoothed progress passes the social-media segment, show the dead battery.
            if (CurrentState == LevelState.SocialMedia && _deadBattery != null && _currentPosition > _deadBatteryLocation)
            {
                StartDeadBattery();
            }
            
            if (CurrentState == LevelState.Notes)
            {
                // Keep updating the camera zoom until it reaches the end as a way to hide the black background and create a
                // smooth gradient.
                float t = Mathf.InverseLerp(_deadBatteryLocation, _cameraZoomEndPosition, _currentPosition);
                LevelCamera.Instance.DistanceZoom = Mathf.Lerp(LevelCamera.Instance.DistanceZoom,  Mathf.Lerp(_initialCameraDistanceZoom, _cameraDistanceEnd, t), Time.deltaTime * 5);

                _musicSpawner.transform.localPosition = Vector3.Lerp(_musicSpawnerStartPosition.localPosition,  _musicSpawnerEndPosition.localPosition, t);
            }
            
            // This is the end
            if (CurrentState == LevelState.Notes && _currentPosition >= 0.99f)
            {
                Progress = 1f;
                CompletePuzzle();
            }
        }

        private void StartDeadBattery()
        {
            CurrentState = LevelState.Battery;
            
            _deadBattery.Show();
            
            HapticFeedback.Trigger(HapticFeedbackPattern.NotificationFailure);

            // Keep a reference to the initial camera distance zoom, as the camera has already been zoomed in by the story
            // teller, and it will interfere with the gradient effect we expect in the end sequence.
            _initialCameraDistanceZoom = LevelCamera.Instance.DistanceZoom;

            // Disable the social media raycaster or otherwise the mouse and touch rays will be intercepted.
            GraphicRaycaster gr = _phoneGame.GetComponent<GraphicRaycaster>();
            if (gr != null)
            {
                gr.enabled = false;
            }

            StartCoroutine(coroutine_EndPhoneMusic());
        }

        private void StartMusicNotes()
        {
            CurrentState = LevelState.Notes;

            // Start hearing the music as the battery dies.
            _music.Play();
            
            // Start spawning music notes.
            _musicSpawner.enabled = true;
         
            // Move the phone out of the way slowly.
            Easing.TweenValue(0f, 1f, 0.5f, Easing.Type.BackIn, t =>
            {
                _phoneGame.transform.parent.localPosition = Vector3.LerpUnclamped(_phoneStartPosition, _phoneEndPosition, t);
            }, () =>
            {
                _phoneGame.gameObject.SetActive(false);
            });

            _headphonesPutAway.Play();
            
            CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Music_CollectingNotes);
        }
        
        private void CompletePuzzle()
        {
            // The level has reached its normal end.
            OnPuzzleComplete?.Invoke();
            
            CurrentState = LevelState.Complete;
            
            CursorManager.Instance.RemoveMouseCursorOverride(CursorConfig.Cursors.Music_CollectingNotes);
            
            // Stop showing notes after the player hits the last one.
            _musicSpawner.HideAllNotes();
            _musicSpawner.enabled = false;
            
            // Zoom in to the final camera position, in order to concentrate the attention.
            Vector3 startPosition = LevelCamera.Instance.transform.localPosition;
            Easing.TweenValue(0, 1, _zoomInTime, Easing.Type.QuadOut, t =>
            {
                float a = Easing.Ease(_zoomXEase, 0, 1, t);
                float b = Easing.Ease(_zoomYZEase, 0, 1, t);
                LevelCamera.Instance.transform.SetPosition(Mathf.Lerp(startPosition.x, CameraZoomPosition.x, a), Mathf.Lerp(startPosition.y, CameraZoomPosition.y, b), Mathf.Lerp(startPosition.z, CameraZoomPosition.z, b));
                LevelCamera.Instance.DistanceZoom = Mathf.Lerp(_cameraDistanceEnd, _cameraDistanceZoom, b);
            }, OnZoomComplete);
        }

        private void OnPuzzleStart()
        {
            CurrentState = LevelState.SocialMedia;
            
            // The puzzle starts when the intro finishes, so we show the phone.
            if (_phoneGame != null)
            {
                _phoneGame.gameObject.SetActive(true);
                _phoneGame.StartGame();
            
                // Slide it in.
                Easing.TweenValue(0f, 1f, 1f, Easing.Type.QuadOut, t =>
                {
                    _phoneGame.transform.parent.localPosition = Vector3.LerpUnclamped(_phoneEndPosition, _phoneStartPosition, t);
                });
            }
        }
        
        private void OnPhoneGameInteractionEvent()
        {
            // Move the camera and character in the direction of the next voice mail. Move less than the difference to
            // give it the feel that they are actually chasing the calls.
            float lag = 0.01f;
            Progress = Mathf.Min(_currentPosition + _distancePerInteraction, _deadBatteryLocation + lag);
        }
        
        private void OnNoteCollected()
        {
            // Move the camera as the player collects the notes.
            Progress = _currentPosition + _distancePerNote;
            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
        }

        private void SetPhoneMusicFade(float t)
        {
            // Fade the sound as the battery dies.
            _phoneMusic.SetParameter("fade", t);
        }

        private IEnumerator coroutine_EndPhoneMusic()
        {
            // Make the battery die.
            _deadBatterySound.Play();
            
            // Remove the phone music after a slower fade duration
            yield return Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, SetPhoneMusicFade, _phoneMusic.Stop);
        }
    }
}

/*
 * Runs a level where a shared timeline value from 0 to 1 drives Krish sliding right and fading
 * out, the cello volume and the title. Meanwhile Flo walks over a scrolling background. After the
 * start button is pressed, the walk coroutine raises the timeline over twenty seconds. Each touch,
 * controller button or fresh stick push stops the walk, pauses Flo and runs a wait coroutine that
 * brings the timeline back toward 0 before walking resumes. A walk that runs to its end moves Flo
 * to the origin, fades the background, zooms the camera and shows the end button. Pressing it
 * completes the level.
 */
using Rewired;
using FMODUnity;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Levels.LettingGo {
public class LettingGoLevel : AbstractLevel
{
    private const float BACKGROUND_COLOR_SPEED = 2f;
    private const float BACKGROUND_MOVE_SPEED = 0.02f;

    private const float TITLE_COLOR_SPEED = 2f;

    /// <summary>
    /// Local x distance Krish covers as the timeline goes from 0 to 1. It is also the maxDistance
    /// divisor in coroutine_Wait.
    /// </summary>
    private const float KRISH_FADE_DISTANCE = 1f;

    /// <summary>
    /// Once the timeline passes this value, Update clears _showTitle, so the title fades out early
    /// in each walk.
    /// </summary>
    private const float TITLE_FADE_TIMELINE_TIME = 0.15f;

    /// <summary>
    /// Longest rewind, in seconds, used when Krish has travelled the whole distance; shorter
    /// distances scale it down.
    /// </summary>
    private float _fadeInTime = 6f;
    /// <summary>
    /// Seconds an uninterrupted walk takes to raise the timeline from 0 to 1 and reach EndLevel.
    /// </summary>
    private float _fadeOutTime = 20f;

    [Header("Characters")]
    [SerializeField]
    private GameObject _flo;
    [SerializeField]
    private GameObject _krish;

    [Header("Footprints")]
    [SerializeField]
    private LettingGoFootprintSpawner _footprints;

    [Header("End Camera")]
    [SerializeField]
    private CameraRegionComponent _endCameraRegion;

    [Header("UI")]
    [SerializeField]
    private CanvasGroup _title;
    [SerializeField]
    private NavButton _startButton;
    [SerializeField]
    private NavButton _endButton;

    [Header("Background")]
    [SerializeField]
    private SpriteRenderer _background;

    [Header("Outro")]
    [SerializeField]
    private LettingGoOutroPanel _outroPanel;
    [SerializeField]
    private ContentNode _puzzleNode;


    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter _bgmKrishAmbience;
    [SerializeField]
    private StudioEventEmitter _bgmKrishCello;
    [SerializeField]
    private StudioEventEmitter _bgmOutro; 

    /// <summary>
    /// Target for the title alpha; Update eases the real alpha toward it each frame.
    /// </summary>
    private bool _showTitle;

    /// <summary>
    /// Written by the walk and wait coroutines and read by Update every frame.
    /// </summary>
    private float _timelineValue;
    
    private bool _started;
    /// <summary>
    /// Set by coroutine_End. After that, Update skips input and Flo's animation, and touches are
    /// ignored.
    /// </summary>
    private bool _ending;

    private Vector3 _titleStartPosition;

    private float _backgroundWidth;
    private float _backgroundPosition;
    private float _backgroundStart;

    /// <summary>
    /// Counts accepted touches and controller presses. The count is sent to analytics and checked
    /// for the achievement.
    /// </summary>
    private int _touches;    

    #region Flo Variables
    private bool _floWalking;
    private SpriteRenderer _floRenderer;
    private Animator _floAnimator;
    private Vector3 _floStartPosition;
    private Vector3 _floEndPosition;
    #endregion

    #region Krish Variables
    private bool _krishWalking;
    private SpriteRenderer _krishRenderer;
    private Animator _krishAnimator;
    private Color _krishStartColor;
    private Vector3 _krishStartPosition;
    private Vector3 _krishEndPosition;
    #endregion

    /// <summary>
    /// Kept so StartWalk and StartWait can stop the running coroutine before starting a new one.
    /// </summary>
    private IEnumerator _walkCoroutine;
    private IEnumerator _waitCoroutine;

    /// <summary>
    /// Last frame's stick state, so only the frame a stick push begins counts as a touch.
    /// </summary>
    private bool _stickHeld;

    protected override void Awake()
    {
        base.Awake();

        _showTitle = false;
        _started = false;
        _ending = false;

        _title.alpha = 0;
        _titleStartPosition = _title.transform.localPosition;        

        #region Flo
        _floWalking = true;
        _floRenderer = _flo.GetComponent<SpriteRenderer>();
        _floAnimator = _flo.GetComponent<Animator>();
        _floStartPosition = _flo.transform.localPosition;
        // Flo's target is the local origin; coroutine_End eases her there.
        _floEndPosition = Vector3.zero;
        #endregion

        #region Krish
        _krishWalking = true;
        _krishRenderer = _krish.GetComponent<SpriteRenderer>();
        _krishAnimator = _krish.GetComponent<Animator>();
        _krishStartColor = _krishRenderer.color;
        _krishStartPosition = _krish.transform.localPosition;
        // Krish ends KRISH_FADE_DISTANCE to the right of where he starts. For example, a start x
        // of 2 gives an end x of 3.
        _krishEndPosition = _krishStartPosition + new Vector3(KRISH_FADE_DISTANCE, 0, 0);
        #endregion

        _outroPanel.OnNodeStartEvent += OnOutroStart;

        // Half the sprite's width is the wrap length for the background scroll offset.
        _backgroundWidth = _background.size.x / 2f;
        _backgroundStart = _background.transform.localPosition.x;
    }

    protected override void Start()
    {
        base.Start();

        _startButton.OnClickEvent += OnStartClicked;
        _endButton.OnClickEvent += OnEndClicked;

        _startButton.SetStateImmediate(NavButtonState.Hidden);

        // These subscriptions on the shared manager are removed in OnDestroy.
        TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;
        TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

        StartCoroutine(coroutine_Start());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (TouchInputManager.Instance != null)
        {
            TouchInputManager.Instance.OnTouchBeginEvent -= OnTouchBegin;
            TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
        }
    }

    private void OnStartClicked()
    {
        // coroutine_Start polls this flag every frame.
        _started = true;
        
    }

    private void OnNextClicked()
    {
        _puzzleNode.CompleteNode();

        #region Audio
        _bgmOutro.Play();
        // Cross-fades over two seconds: the outro volume goes from 0 to 1 while the ambience goes
        // from 1 to 0.
        TweenValue(0f, 1f, 2f, Easing.Type.Linear, delegate(float value) {
            _bgmOutro.SetParameter("volume", value);
            _bgmKrishAmbience.SetParameter("volume", 1 - value);
        }, null);
        #endregion
    }

    private void OnEndClicked()
    {
        _endButton.ControllerInputEnabled = false;
        // The achievement is granted only if no touch or press was ever accepted.
        if(_touches == 0)
        {
            PunkAchievements.AchievementManager.Instance.SetAchievement(PunkAchievements.Achievement.ID.Acceptance);
        }
        CompleteLevel();        
    }

    protected override void Update()
    {
        base.Update();

        // The cello is at full volume at timeline 0 and silent at 1, so it swells back as a wait
        // rewinds the timeline.
        _bgmKrishCello.SetParameter("volume", 1 - _timelineValue);

        if(_timelineValue > TITLE_FADE_TIMELINE_TIME)
        {
            _showTitle = false;
        }

        // Each frame moves the alpha a fraction of the remaining gap, so the fade slows as it
        // nears its target rather than taking a fixed time.
        _title.alpha = Mathf.Lerp(_title.alpha, _showTitle ? 1 : 0, LocalDeltaTime * TITLE_COLOR_SPEED);

        // Krish's x and alpha follow the timeline linearly. At 0.5 he is halfway to his end x with
        // half his starting alpha.
        _krish.transform.SetLocalPosition(Easing.Ease(Easing.Type.Linear, _krishStartPosition.x, _krishEndPosition.x, _timelineValue), null, null);
        _krishRenderer.color = _krishStartColor * new Color(1, 1, 1, Mathf.Lerp(1, 0, _timelineValue));

        if(_floWalking)
        {
            // The background scrolls only while Flo walks. With a half width of 4, the offset
            // wraps to 0 after 4 units, which takes 200 seconds at 0.02 per second.
            _backgroundPosition += Time.deltaTime * BACKGROUND_MOVE_SPEED;
            _backgroundPosition = Mathf.Repeat(_backgroundPosition, _backgroundWidth);
        }

        _background.transform.SetLocalPosition(_backgroundStart + _backgroundPosition, null, null);

        // Once the level is ending, Krish, the title and the background still update, but Flo's
        // animation and input stop.
        if(_ending)
        {
            return;
        }

        _floAnimator.SetBool("walking", _floWalking);
        _footprints.IsMoving = _floWalking;

        // The stick counts as held when either raw axis is above 0.1 in magnitude.
        var stickHeld = Mathf.Abs(ControllerUtils.RawLeftAxis.x) > 0.1f ||
            Mathf.Abs(ControllerUtils.RawLeftAxis.y) > 0.1f;
        // Menu buttons are excluded. A stick push counts only on the frame it begins, and the null
        // touch is accepted because neither handler reads its argument.
        if((ControllerUtils.AnyButtonDown && !ControllerUtils.MenuDown) ||
            (stickHeld && !_stickHeld))
        {
            OnTouchBegin(null);
        }
        else if(ControllerUtils.AnyButtonUp && !ControllerUtils.MenuUp)
        {
            OnTouchEnd(null);
        }
        _stickHeld = stickHeld;
    }

    private void OnTouchBegin(TouchInfo touch)
    {
        // Input before the start button or during the ending is ignored and not counted.
        if(!_started || _ending)
        {
            return;
        }

        HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
        
        // Stops Flo's walk animation and footprint scrolling at once, before the wait coroutine
        // starts.
        _floWalking = false;
        StartWait();
        _touches++;
        CursorManager.Instance.ForceGrabCursor();
    }

    private void OnTouchEnd(TouchInfo touch)
    {
        // Restores the open cursor after the grab forced in OnTouchBegin. Unlike OnTouchBegin,
        // this runs whatever the level state.
        CursorManager.Instance.RemoveForcedControllerState();
        CursorManager.Instance.ShowOpenCursor();
    }

    private void StartWait()
    {
        // The walk is stopped first so it does not keep raising the timeline while the wait lowers
        // it.
        StopWalk();
        // A new touch during a rewind restarts the wait from the current timeline and Krish
        // position.
        if(_waitCoroutine != null)
        {
            StopCoroutine(_waitCoroutine);
        }
        _waitCoroutine = coroutine_Wait();
        StartCoroutine(_waitCoroutine);
    }

    private void StopWalk()
    {
        if(_walkCoroutine != null)
        {
            StopCoroutine(_walkCoroutine);
        }

        // Cleared so that later StopWalk calls skip StopCoroutine.
        _walkCoroutine = null;
    }

    private void StartWalk()
    {
        StopWalk();
        _walkCoroutine = coroutine_Walk();
        StartCoroutine(_walkCoroutine);
    }

    private void EndLevel()
    {
        StopWalk();
        StartCoroutine(coroutine_End());
        StartCoroutine(coroutine_ZoomCameraEnd());

        // Reports how many touches the player made before the walk finished.
        AnalyticsManager.OnLettingGoLevelComplete(_touches);
    }

    private void OnOutroStart()
    {
    }

    private IEnumerator coroutine_Start()
    {
        // A short pause before the title fades in and the start button appears.
        yield return WaitForSeconds(0.4f);
        _showTitle = true;

        _startButton.SetState(NavButtonState.Visible);
        _startButton.ControllerInputEnabled = true;

        // Waits frame by frame until OnStartClicked sets _started.
        while(!_started)
        {
            yield return null;
        }

        _startButton.ControllerInputEnabled = false;
        _startButton.SetState(NavButtonState.Hidden);

        // Gives the button a second to hide before the first walk begins.
        yield return WaitForSeconds(1f);
        StartWalk();
    }

    private IEnumerator coroutine_Wait()
    {
        _floWalking = false;
        _krishWalking = true;

        var maxDistance = Vector2.Distance(_krishStartPosition, _krishEndPosition);        
        var distanceLeft = Vector2.Distance(_krish.transform.localPosition, _krishEndPosition);

        // The rewind time grows with how far Krish has moved. With _fadeInTime 6 and a quarter of
        // the distance left, it is 6 × 0.75 = 4.5 seconds; with Krish still at his start, it is 0
        // and the loop is skipped.
        var waitTime = _fadeInTime * (1 - distanceLeft / maxDistance);

        var currentTime = 0f;
        
        var timelineFrom = _timelineValue;

        while(currentTime < waitTime)
        {
            var progress = currentTime / waitTime;
            // Keeps the title target on throughout the rewind; Update clears it again once the
            // timeline passes TITLE_FADE_TIMELINE_TIME.
            _showTitle = true;

            // Moves the timeline linearly from its value at the touch toward 0. The next walk then
            // restarts it at 0.
            _timelineValue = Mathf.Lerp(timelineFrom, 0f, progress);
            

            currentTime += LocalDeltaTime;
            yield return null;
        }

        _floWalking = false;
        _krishWalking = false;

        yield return WaitForSeconds(0.1f);

        // Walking resumes on its own after the rewind and a short pause.
        StartWalk();

    }

    private IEnumerator coroutine_Walk()
    {   
        var currentTime = 0f;
        _krishWalking = true;
        _floWalking = true;

        // Every walk starts the timeline at 0, wherever the wait left it.
        while(currentTime < _fadeOutTime)
        {
            var progress = currentTime / _fadeOutTime;
            _timelineValue = Mathf.Lerp(0f, 1f, progress);

            currentTime += LocalDeltaTime;
            yield return null;
        }

        // Reached only if no touch interrupts the walk for the full _fadeOutTime.
        EndLevel();
    }

    private IEnumerator coroutine_End()
    {
        _ending = true;
        _showTitle = false;

        var currentTime = 0f;
        var walkTime = 2f;
        while(currentTime < walkTime)
        {
            var progress = currentTime / walkTime;

            // Over two seconds, Flo eases with a sine curve from her start x to the origin while
            // the background alpha falls linearly.
            _flo.transform.SetLocalPosition(Easing.Ease(Easing.Type.SineInOut, _floStartPosition.x, _floEndPosition.x, progress), null, null);
            _background.color = _background.color.ToAlpha(1f - progress);

            currentTime += LocalDeltaTime;
            yield return null;
        }
    }

    private IEnumerator coroutine_ZoomCameraEnd()
    {
        // Timed with Time.time over five seconds, unlike the other coroutines, which add up
        // LocalDeltaTime.
        var startTime = Time.time;
        var endTime = startTime + 5;
        var startRegion = LevelCamera.Instance.CurrentRegion;
        var endRegion = _endCameraRegion.region;
        while(Time.time < endTime)
        {
            var t = Mathf.InverseLerp(startTime, endTime, Time.time);
            // The eased t shapes the camera's path from the region it had when the ending began to
            // the end region.
            LevelCamera.Instance.Lerp(startRegion, endRegion, Easing.Ease(Easing.Type.HalfSineInOut, 0, 1, t));
            yield return null;
        }

        // Snaps to the end region exactly, since the last Lerp used a t below 1, and only then
        // shows the end button.
        LevelCamera.Instance.Set(endRegion);
        _endButton.SetState(NavButtonState.Visible);
        _endButton.ControllerInputEnabled = true;
    }
}
}

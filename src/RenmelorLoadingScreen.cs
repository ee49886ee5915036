/*
 * Covers a scene change by fading a coloured screen in while lowering the master FMOD bus, holding
 * while the next scene loads, then fading out and restoring the volume. Transition times and
 * colours live in static fields: OnSetup fills them from the previous level's end fade and the
 * next level's start fade unless an override flag is set. ResetValues restores the defaults after
 * each transition. The base class callbacks drive three coroutines in turn: start_cr sets
 * CurrentState to Loading, wait_cr sets it to Ready and end_cr sets it to Complete.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FMOD.Studio;

public class RenmelorLoadingScreen : LoadingScreen
{
    private static readonly string LOG_TAG = "[RenmelorLoadingScreen]".Colored(MoreColors.Orange);
    
    public const string SCENE_LOADER_KEY = "loading_screen_RENMELOR_a";
    public const string SCENE_LOADER_PATH = "UI/LoadingScreen_Renmelor";

    public static readonly Color DEFAULT_COLOR_FADE = Color.black;
    
    /// <summary>
    /// Set by callers before a transition to keep their own time or colour instead of the level's;
    /// ResetValues clears them after one transition.
    /// </summary>
    public static bool OverrideLoaderFadeInTime = false;
    public static bool OverrideLoaderFadeOutTime = false;
    public static bool OverrideLoaderFadeInColor = false;
    public static bool OverrideLoaderFadeOutColor = false;

    public static float LoaderFadeInTime = 0.3f;
    public static float ScreenWaitTime = 0.5f;
    public static float LoaderFadeOutTime = 0.3f;
    public static Color LoaderFadeInColor = DEFAULT_COLOR_FADE;
    public static Color LoaderFadeOutColor = DEFAULT_COLOR_FADE;
    /// <summary>
    /// Write-only shorthand that sets both fade colours.
    /// </summary>
    public static Color LoaderFadeInAndOutColor { set { LoaderFadeInColor = value; LoaderFadeOutColor = value; } }

    private const float DEFAULT_TIME_SHOW = 0.3f;
    private const float DEFAULT_TIME_WAIT = 0.5f;
    private const float DEFAULT_TIME_HIDE = 0.3f;

    [SerializeField]
    private Image _background;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    private FMOD.Studio.System _fmod;
    private FMOD.Studio.Bus _allBus;

    protected override void Start()
    {
        base.Start();

        _fmod = FMODUnity.RuntimeManager.StudioSystem;

        // This bus carries the master volume that SetValue fades.
        _fmod.getBus("bus:/All", out _allBus);

        StartCoroutine(start_cr());
    }

    public override void OnSetup()
    {
        base.OnSetup();

        // A level being left supplies the fade-in, and a level being entered supplies the
        // fade-out; scenes that are not levels keep the current static values.
        if (LevelManager.Instance.IsSceneALevel(PreviousScene))
        {
            LevelManagerLevel level = LevelManager.Instance.GetLevelInfoByScene(PreviousScene);

            if (!OverrideLoaderFadeInTime)
                LoaderFadeInTime = level.FadeTimeEnd;

            if (!OverrideLoaderFadeInColor)
                LoaderFadeInColor = level.FadeColorEnd.Value;
        }

        if (LevelManager.Instance.IsSceneALevel(NextScene))
        {
            LevelManagerLevel level = LevelManager.Instance.GetLevelInfoByScene(NextScene);

            if (!OverrideLoaderFadeOutTime)
                LoaderFadeOutTime = level.FadeTimeStart;

            if (!OverrideLoaderFadeOutColor)
                LoaderFadeOutColor = level.FadeColorStart.Value;
        }

        _background.color = LoaderFadeInColor;

        Debug.Log("[RenmelorLoadingScreen] FROM: " + PreviousScene + " TO: " + NextScene + "\r\nShow Fade Time: " + LoaderFadeInTime + " ---------- Hide Fade Time: " + LoaderFadeOutTime);
    }

    public override void OnLoadingComplete()
    {
        base.OnLoadingComplete();

        StartCoroutine(wait_cr());
    }

    public override void OnActivationComplete()
    {
        base.OnActivationComplete();

        StartCoroutine(end_cr());
    }

    private void ResetValues()
    {
        LoaderFadeInTime = DEFAULT_TIME_SHOW;
        ScreenWaitTime = DEFAULT_TIME_WAIT;
        LoaderFadeOutTime = DEFAULT_TIME_HIDE;

        LoaderFadeInColor = DEFAULT_COLOR_FADE;
        LoaderFadeOutColor = DEFAULT_COLOR_FADE;

        OverrideLoaderFadeInTime = false;
        OverrideLoaderFadeOutTime = false;

        OverrideLoaderFadeInColor = false;
        OverrideLoaderFadeOutColor = false;
    }

    protected virtual void SetValue(float value)
    {
        // One value drives both sound and picture: 0 means full sound and a transparent screen,
        // and 1 means silence and an opaque screen. At 0.4, the volume is 0.6 and the alpha 0.4.
        _allBus.setVolume(1f - value);

        _canvasGroup.alpha = value;
    }

    protected virtual void SetRaycastBlocking(bool isBlockingRaycasts)
    {
        _canvasGroup.interactable = isBlockingRaycasts;
        _canvasGroup.blocksRaycasts = isBlockingRaycasts;
    }

    private IEnumerator start_cr()
    {
        SetRaycastBlocking(true);

        // Raycasts are blocked before the fade, so input cannot reach the old scene; the tween
        // runs on the UI time layer.
        yield return this.TweenValue(0f, 1f, LoaderFadeInTime, Easing.Type.Linear, SetValue, TimeManager.Layer.UI, false, null);

        CurrentState = State.Loading;

        // A null lookup means the next scene is not a level, and such scenes always get portrait.
        // A level's orientation is applied only when it differs from the current one.
        var currentLevel = LevelManager.Instance.GetLevelInfoByScene(NextScene);
        if (currentLevel == null)
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Debug.Log(LOG_TAG + " Changing screen orientation to '" + Screen.orientation + "' for Non-Level");
        }
        else
        {
            ScreenOrientation orientation = (ScreenOrientation)currentLevel.Orientation;
            if (orientation != Screen.orientation)
            {
                Screen.orientation = orientation;
                Debug.Log(LOG_TAG + " Changing screen orientation to '" + Screen.orientation + "' for Level '" + currentLevel.DisplayName + "'");
            }
        }
    }

    private IEnumerator wait_cr()
    {
        _background.color = LoaderFadeInColor;

        float t = 0f;
        // The background blends from the fade-in colour to the fade-out colour over
        // ScreenWaitTime, stepped by Time.deltaTime. With a wait of 0 the loop is skipped and the
        // fade-out colour is set directly.
        float TIME = ScreenWaitTime;

        while(t < TIME)
        {
            _background.color = Color.Lerp(LoaderFadeInColor, LoaderFadeOutColor, t /TIME);

            t += Time.deltaTime;
            yield return null;
        }

        _background.color = LoaderFadeOutColor;

        CurrentState = State.Ready;
    }

    private IEnumerator end_cr()
    {
        SetRaycastBlocking(false);

        yield return this.TweenValue(1f, 0f, LoaderFadeOutTime, Easing.Type.Linear, SetValue, TimeManager.Layer.UI, false, null);

        CurrentState = State.Complete;

        // Clearing the statics here makes overrides last for one transition only.
        ResetValues();
    }

}

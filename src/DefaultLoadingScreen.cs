/*
 * Drives the loader's state handshake with timed fades of the canvas group's alpha. Start fades in
 * and then reports Loading, OnLoadingComplete holds for WAIT_TIME before reporting Ready, and
 * OnActivationComplete fades out before reporting Complete. SceneLoader polls CurrentState between
 * these steps, so each coroutine must end by setting the next state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/// <summary>
/// The default loading screen for the game
/// This is the scene that comes up whenever loading a new scene through the SceneTransitionManager
/// </summary>
public class DefaultLoadingScreen : LoadingScreen
{
    /// <summary>
    /// Static, so it can be set before the screen is instantiated. Start copies it to the
    /// background only once.
    /// </summary>
    public static Color FadeColor = Color.black;

    [SerializeField] Image _background = null;
    [SerializeField] CanvasGroup _canvasGroup = null;

    private const float IN_TIME = 0.3f;
    private const float WAIT_TIME = 0.5f;
    private const float OUT_TIME = 0.3f;

    protected override void Start()
    {
        base.Start();
                
        _background.color = FadeColor;

        StartCoroutine(start_cr());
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

    protected virtual void SetAlpha(float a)
    {
        _canvasGroup.alpha = a;
    }

    private IEnumerator start_cr()
    {
        yield return this.TweenValue(0, 1f, IN_TIME, Easing.Type.Linear, SetAlpha);
        CurrentState = State.Loading;
    }

    private IEnumerator wait_cr()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        CurrentState = State.Ready;
    }

    private IEnumerator end_cr()
    {
        yield return this.TweenValue(1f, 0f, OUT_TIME, Easing.Type.Linear, SetAlpha);
        CurrentState = State.Complete;
    }
}

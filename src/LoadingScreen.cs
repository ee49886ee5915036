/*
 * Base for loading screens that SceneLoader instantiates from Resources; it holds the scenes being
 * left and entered and a CurrentState that the loader polls. The expected order is Setup, then
 * UpdateProgress every frame while loading, then OnLoadingComplete, then OnActivationComplete.
 * Subclasses must move CurrentState from Starting through Loading and Ready to Complete. The base
 * hooks are empty, and the loader waits at each of these states.
 */
using UnityEngine;

/// <summary>
/// A <see cref="UnityEngine.MonoBehaviour"/> that specifies a loading screen for <see cref="SceneLoader"/>.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class LoadingScreen : AbstractMonoBehaviour
{
    /// <summary>
    /// The state that a <see cref="LoadingScreen"/> is in
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Starting
        /// </summary>
        Starting,
        /// <summary>
        /// Loading
        /// </summary>
        Loading,
        /// <summary>
        /// Completed
        /// </summary>
        Ready,
        /// <summary>
        /// Transition Complete
        /// </summary>
        Complete
    }

    /// <summary>
    /// Resources paths that SceneLoader loads, registered under its default and debug keys.
    /// </summary>
    public const string DEFAULT_PATH = "SceneLoader/LoadingScreen_Default";
    public const string DEBUG_PATH = "SceneLoader/LoadingScreen_Debug";

    /// <summary>
    /// The scene we're leaving.
    /// </summary>
    /// <value>The scene we're leaving.</value>
    public Scenes PreviousScene { get; private set; }

    /// <summary>
    /// The scene we're transitioning to.
    /// </summary>
    /// <value>The scene we're transitioning to.</value>
    public Scenes NextScene { get; private set; }

    /// <summary>
    /// The current state we're in.
    /// </summary>
    /// <value>The current state.</value>
    public State CurrentState { get; protected set; }

    // Cached references.
    private Canvas _canvas;
    protected override void Awake()
    {
        base.Awake();
        // Setup depends on this reference. Instantiate runs Awake before returning, so the
        // reference is set by the time the loader calls Setup.
        _canvas = GetComponent<Canvas>();

        _ignoreGlobalTime = false;
        _timeLayer = TimeManager.Layer.UI;
    }

    /// <summary>
    /// Sets the loading screen up with the backgrounds it will need
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="previousScene"></param>
    /// <param name="nextScene"></param>
    public void Setup(Transform parent, Scenes previousScene, Scenes nextScene)
    {
        // Passing false keeps the prefab's local layout under the new parent. The loader passes
        // its own transform, which DontDestroyOnLoad keeps alive across the scene change.
        transform.SetParent(parent, false);
        // Camera.main is read once here, before the next scene starts loading.
        _canvas.worldCamera = Camera.main;
        this.PreviousScene = previousScene;
        this.NextScene = nextScene;
        OnSetup();
    }

    /// <summary>
    /// Updates the progress.
    /// </summary>
    /// <param name="progress">The progress.</param>
    public virtual void UpdateProgress(float progress) { }

    /// <summary>
    /// Called during the <see cref="Setup(Transform, Scenes, Scenes)"/> function.
    /// </summary>
    public virtual void OnSetup() { }

    /// <summary>
    /// Called when the loading completes.
    /// </summary>
    public virtual void OnLoadingComplete() { }

    /// <summary>
    /// Called when the scene is activated and completed setup.
    /// </summary>
    public virtual void OnActivationComplete() { }
}

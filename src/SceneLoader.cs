/*
 * Static entry point for scene changes, backed by one lazily created SceneLoader object that is
 * kept alive across scenes. LoadScene records the previous and new scene and starts loop_cr.
 * loop_cr waits for saves, instantiates the screen chosen by CurrentLoadingScreenKey from the
 * registry, and steps it through its states while the scene loads in the background with
 * activation held back. LoadingInProgress spans the whole loop, and LoadSceneImmediate bypasses
 * all of it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Systems.DialogueBox;
using PunkAchievements;

/// <summary>
/// A <see cref="MonoBehaviour"/> that manages our loading scenes and transitions.
/// </summary>
public class SceneLoader : AbstractMonoBehaviour
{
    public const string LOADING_SCREEN_DEFAULT_KEY = "SCENE_LOADER_DEFAULT_LOADING_SCREEN";
    public const string LOADING_SCREEN_DEBUG_KEY = "SCENE_LOADER_DEBUG_LOADING_SCREEN";

    // Our fade in and out rates.
    private const float FADE_IN_TIME = 0.4f;
    private const float FADE_OUT_TIME = 0.4f;

    // The current loading screen.
    public static string CurrentLoadingScreenKey;
    // The current paths of the loading screens.
    private static readonly Dictionary<string, LoadingScreenProperties> loadingScreenProperties;

    /// <summary>
    /// Properties set on the load.
    /// </summary>
    public class Properties
    {
        public string loadingScreenKey = "";
    }

    /// <summary>
    /// Properties concering the loading of <see cref="LoadingScreen"/>.
    /// </summary>
    public class LoadingScreenProperties
    {
        public readonly string key;
        public readonly string prefabPath;

        public LoadingScreenProperties(string key, string prefabPath)
        {
            this.key = key;
            this.prefabPath = prefabPath;
        }
    }

    // A delegate that is called when we well load a scene.
    public delegate void SceneLoaderHandler(Scenes scene);
    /// <summary>
    /// Raised before any scene state changes, with the scene about to load; LoadSceneImmediate does
    /// not raise it.
    /// </summary>
    public static event SceneLoaderHandler OnWillLoadSceneEvent;

    /// <summary>
    /// The current scene we're in.
    /// </summary>
    /// <value>The current scene.</value>
    public static Scenes CurrentScene { get; private set; } = Scenes.None;

    /// <summary>
    /// The last scene we were in.
    /// </summary>
    /// <value>The last scene.</value>
    public static Scenes LastScene { get; private set; } = Scenes.None;

    /// <summary>
    /// Whether or not the loading process is currently in progress.
    /// </summary>
    /// <value><c>true</c> if loading is in progress; otherwise, <c>false</c>.</value>
    public static bool LoadingInProgress { get; private set; }

    // An access to our instance of the loader.
    // The loader will be created whenever this is called the first time.
    private static SceneLoader instance
    {
        get
        {
            // AddComponent runs Awake at once, which assigns _instance and applies
            // DontDestroyOnLoad. A SceneLoader already present in a scene sets _instance the same
            // way, so one is created here only when none has woken.
            if (_instance == null)
            {
                // Create our loader.
                _instance = new GameObject("[Scene Loader]").AddComponent<SceneLoader>();
            }

            return _instance;
        }
    }

    // Our reference to the instance.
    private static SceneLoader _instance;

    /// <summary>
    /// Initializes the <see cref="SceneLoader"/> class.
    /// </summary>
    static SceneLoader()
    {
        loadingScreenProperties = new Dictionary<string, LoadingScreenProperties>();

        // Registers the built-in screens before any static member is used, then selects the
        // default.
        AddLoadingScreen(new LoadingScreenProperties(LOADING_SCREEN_DEFAULT_KEY, LoadingScreen.DEFAULT_PATH));
        AddLoadingScreen(new LoadingScreenProperties(LOADING_SCREEN_DEBUG_KEY, LoadingScreen.DEBUG_PATH));

        CurrentLoadingScreenKey = LOADING_SCREEN_DEFAULT_KEY;
    }

    /// <summary>
    /// Adds a properties to our collection of loading screens.
    /// </summary>
    /// <param name="properties">the properties of the loading screen to add.</param>
    public static void AddLoadingScreen(LoadingScreenProperties properties)
    {
        // A duplicate key keeps the first registration and only logs a warning.
        if (!loadingScreenProperties.ContainsKey(properties.key))
            loadingScreenProperties.Add(properties.key, properties);
        else
            Debug.LogWarning("[SceneLoader] SceneLoader already contains properties for '" + properties.key + "'");
    }

    /// <summary>
    /// Removes a loading screen from our collection of loading screens.
    /// </summary>
    /// <param name="key">The key.</param>
    public static void RemoveLoadingScreen(string key)
    {
        if (loadingScreenProperties.ContainsKey(key))
            loadingScreenProperties.Remove(key);
        else
            Debug.LogWarning("[SceneLoader] SceneLoader does not contain key '" + key + "'");
    }

    private static LoadingScreenProperties GetLoadingScreenProperties(string key)
    {
        if (!loadingScreenProperties.ContainsKey(key))
        {
            Debug.LogWarning("[SceneLoader]LoadingScreen '" + key + "' not found! Using Default!");
            // An unknown key falls back to the default screen. If the default key was removed
            // through RemoveLoadingScreen, this lookup throws KeyNotFoundException.
            return loadingScreenProperties[LOADING_SCREEN_DEFAULT_KEY];
        }
        return loadingScreenProperties[key];
    }

    /// <summary>
    /// Load a scene.
    /// </summary>
    /// <param name="scene">The scene to load.</param>
    /// <param name="onComplete">The callback for when we're completed.</param>
    public static void LoadScene(Scenes scene, Action onComplete = null)
    {
        if (OnWillLoadSceneEvent != null)
            OnWillLoadSceneEvent(scene);

        Debug.Log("[SceneLoader] Loading Scene: " + scene);
        // Both scenes change before the loop starts, so the screen's Setup receives them as its
        // previous and next scene.
        LastScene = CurrentScene;
        CurrentScene = scene;
        // The session viewer's stream: the scene left ends (a level completed or not, any other
        // scene misc) and the new one starts.
        if (!LevelManager.Instance.ContainsLevel(LastScene))
            SceneSessionData.Data.SceneEnd(LastScene);
        else if (LevelManager.CompletedLevel != null)
            SceneSessionData.Data.LevelComplete(LastScene);
        else
            SceneSessionData.Data.LevelAbort(LastScene);
        SceneSessionData.Data.SceneStart(scene);
        SceneSessionData.Data.Save();
        instance.StartLoadingLoop(onComplete); // this is to get us into our loops for showing the progress.
    }

    public static void LoadScene(string sceneName)
    {
        Scenes parsedScene = Scenes.None;
        // An unknown name logs a warning and loads nothing. This overload passes no completion
        // callback.
        bool success = EnumUtils.TryParse(sceneName, out parsedScene);

        if(!success)
        {
            Debug.LogWarning($"[SceneLoader] Scene \"{sceneName}\" is not valid!");
            return;
        }

        LoadScene(parsedScene);
    }

    /// <summary>
    /// Loads a scene immediately.
    /// </summary>
    /// <param name="scene">The scene.</param>
    public static void LoadSceneImmediate(Scenes scene)
    {
        LastScene = CurrentScene;
        CurrentScene = scene;
        // Loads synchronously by the enum's name, with no loading screen, no event and no change
        // to LoadingInProgress.
        SceneManager.LoadScene(scene.ToString());
    }

    protected override void Awake()
    {
        base.Awake();

        // Store this as our instance.
        _instance = this;

        // Always stay alive.
        DontDestroyOnLoad(gameObject);
    }

    // Starts our loading loop.
    private void StartLoadingLoop(Action onComplete = null)
    {
        StartCoroutine(loop_cr(onComplete));
    }

    // Our main loading loop.
    private IEnumerator loop_cr(Action onComplete = null)
    {
        LoadingInProgress = true;

        // Wait for any save tasks to complete before continuing
        yield return DialogueBox.coroutine_DetermineIfSaveSuccessful(null);

        // Call in our loading canvas.
        LoadingScreen screen = Instantiate(Resources.Load<LoadingScreen>(GetLoadingScreenProperties(CurrentLoadingScreenKey).prefabPath));
        // Parenting the screen to the persistent loader lets it outlive the old scene's unload.
        screen.Setup(transform, LastScene, CurrentScene);

        // Wait until it starts loading.
        while (screen.CurrentState != LoadingScreen.State.Loading)
        {
            // The scene load does not begin until the screen reports Loading, which for the
            // default screen comes after its fade-in.
            yield return null;
        }


        float progress = 0f;

        // The progress to our scene loading
        AsyncOperation async;

        // Start actually loading our scene.
        if(BundleManager.AssetBundlesDisabled)
            async = SceneManager.LoadSceneAsync(SceneUtility.GetIndex(CurrentScene));
        else
            async = SceneManager.LoadSceneAsync(SceneUtility.GetStringName(CurrentScene));

        // Holding activation stops the new scene from replacing the old one until the screen is
        // Ready. While activation is held, Unity's async progress stops at 0.9.
        async.allowSceneActivation = false;

        while (progress < 1f)
        {
            // Dividing by 0.9 rescales progress to 0-1, so 0.45 becomes 0.5. The loop ends once
            // the 0.9 plateau is reached.
            progress = Mathf.Clamp(async.progress / 0.9f, 0f, 1f);
            screen.UpdateProgress(progress);
            yield return null;
        }

        screen.OnLoadingComplete();
        // onComplete runs after loading finishes but before the new scene is activated.
        onComplete?.Invoke();

        // Wait for any user input or whatever on the loading screen.
        while (screen.CurrentState != LoadingScreen.State.Ready)
        {
            yield return null;
        }


        // Load for next scene.
        async.allowSceneActivation = true;

        // Wait until our next scene has been activated.
        while (!async.isDone)
            yield return null;


        // With activation allowed, isDone turns true only once the new scene is active, so the
        // screen can start its end transition.
        screen.OnActivationComplete();

        // Achievements are saved after the new scene is active, while the screen's end transition
        // is running.
        PunkAchievements.AchievementManager.Instance.SaveAchievementsOnPlatform();

        // Wait until our end transition is done.
        while (screen.CurrentState != LoadingScreen.State.Complete)
        {
            yield return null;
        }

        // Destroy our loading canvas.
        Destroy(screen.gameObject);

        // Cleared only after the screen reports Complete and is destroyed, so LoadingInProgress
        // covers the whole transition including both fades.
        LoadingInProgress = false;
    }
}

/*
 * Loads four core asset bundles from the streaming assets folder at startup, keeps a lookup from
 * shader names to shaders, and models per-scene bundle dependencies. Awake sets up the singleton
 * and starts the asynchronous loads, and the Start coroutine polls them until all four are ready,
 * then sets Initialised. Bundle wraps one AssetBundle and hides whether it was loaded
 * synchronously or asynchronously. AssetBundleMemoryOperation compares a scene's dependency list
 * with the bundles in memory to decide what to load and what to release. When AssetBundleData
 * disables bundles, none of the loading runs and Initialised is set at once.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class BundleManager : MonoBehaviour
{
    #region Core descriptors

    private class ByteBundle
    {
        public byte[] DataBytes;
        public string BundleName = "";
        public ByteBundle(string bundleName)
        {
            BundleName = bundleName;
            string path = (BundlePath + BundleName).Replace("/rom:/", "rom:/");
        }
    }

    /// <summary>
    /// Wraps one AssetBundle loaded from disk or memory. Every load method first calls
    /// IsDoneLoadingAsync, so while an asynchronous load is still running callers get null or
    /// default instead of an error.
    /// </summary>
    private class Bundle
    {
        public string BundleName;
        /// <summary>
        /// Only changes the log message written when an in-memory asynchronous load finishes.
        /// </summary>
        bool _rawLoad = false;
        bool _loaded;
        AssetBundle _assetBundle;
        AssetBundleCreateRequest _asyncLoadRequest;

        public Bundle(string name, bool async = false, byte[] fromMemory = null)
        {
            BundleName = name;
            if (async == true)
            {
                if (fromMemory == null)
                {
                    string path = Path.Combine(BundlePath, BundleName);
                    _asyncLoadRequest = AssetBundle.LoadFromFileAsync(path);
                    _asyncLoadRequest.allowSceneActivation = true;
                }
                else
                {
                    _rawLoad = true;
                    _asyncLoadRequest = AssetBundle.LoadFromMemoryAsync(fromMemory);
                    _asyncLoadRequest.allowSceneActivation = true;
                }
            }
            else
            {
                // Any exception from the synchronous load is rethrown as InvalidOperationException
                // naming the bundle, so construction fails and no Bundle is returned.
                try
                {
                    if (fromMemory == null)
                    {
                        string path = Path.Combine(BundlePath, BundleName);
                        _assetBundle = AssetBundle.LoadFromFile(path);
                    }
                    else
                    {
                        _assetBundle = AssetBundle.LoadFromMemory(fromMemory);
                    }
                }
                catch
                {
                    throw new InvalidOperationException("Failed to load AssetBundle " + BundleName + "!");
                }
                _loaded = true;
            }
        }

        /// <summary>
        /// Polled by the coroutine and by every accessor. The first call that finds the request
        /// done copies its assetBundle into _assetBundle and sets _loaded, so later calls return
        /// true without reading the request; synchronous loads set _loaded in the constructor.
        /// </summary>
        public bool IsDoneLoadingAsync()
        {
            if (_loaded == false)
            {
                if (_asyncLoadRequest.isDone == true)
                {
                    Debug.Log("BundleManager: loaded bundle " + BundleName + (_rawLoad == true ? " from memory" : ""));
                    _assetBundle = _asyncLoadRequest.assetBundle;
                    _loaded = true;
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unload(false) frees the bundle's own data but keeps objects already loaded from it
        /// alive. Call it only after loading has finished, because _assetBundle is assigned only
        /// then.
        /// </summary>
        public void UnloadCompressedData()
        {
            _assetBundle.Unload(false);
        }

        public Object LoadAsset(string name)
        {
            if (IsDoneLoadingAsync() == true)
            {
                return _assetBundle.LoadAsset(name);
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : UnityEngine.Object
        {
            if (IsDoneLoadingAsync() == true)
            {
                return _assetBundle.LoadAsset<T>(name);
            }
            return default(T);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            if (IsDoneLoadingAsync() == true)
            {
                return _assetBundle.LoadAssetAsync(name);
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            if (IsDoneLoadingAsync() == true)
            {
                return _assetBundle.LoadAllAssets();
            }
            return null;
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            if (IsDoneLoadingAsync() == true)
            {
                return _assetBundle.LoadAllAssetsAsync();
            }
            return null;
        }

        /// <summary>
        /// Unload(true) also destroys every object loaded from this bundle. It does nothing while
        /// an asynchronous load is still running.
        /// </summary>
        public void Delete()
        {
            if (IsDoneLoadingAsync() == true)
            {
                _assetBundle.Unload(true);
            }
        }
    }

    /// <summary>
    /// The constructor fills BundlesToLoad with dependency names not yet in memory and
    /// BundlesToRelease with loaded bundles the scene does not list. Example: with {A,
    /// sharedbundle0, B} loaded and a scene needing {B, C}, A is released and C is loaded.
    /// </summary>
    private class AssetBundleMemoryOperation
    {
        public List<string> BundlesToLoad = new List<string>();
        public List<Bundle> BundlesToRelease = new List<Bundle>();

        public AssetBundleMemoryOperation(string sceneToLoad, List<SceneBundleDependencies> dependencyList, List<Bundle> bundlesInMemory)
        {
            SceneBundleDependencies sceneDependencyList = null;
            // There is no break, so if a scene appears more than once the last matching entry
            // wins.
            foreach (SceneBundleDependencies dependency in dependencyList)
            {
                if (dependency.SceneName == sceneToLoad)
                {
                    sceneDependencyList = dependency;
                }
            }

            if (sceneDependencyList != null)
            {
                string loadedBundles = "";
                foreach (string bundle in sceneDependencyList.DependencyList)
                {
                    loadedBundles += bundle + ", ";
                }

                Debug.Log("BundleManager: About to load the following asset bundles for scene " + sceneToLoad + ": " + loadedBundles);

                foreach (Bundle bundle in bundlesInMemory)
                {
                    bool alreadyLoaded = false;
                    foreach (string requiredBundle in sceneDependencyList.DependencyList)
                    {
                        if (bundle.BundleName == requiredBundle)
                        {
                            alreadyLoaded = true;
                            break;
                        }
                    }
                    // sharedbundle0 is kept whenever the scene has a dependency entry, even when
                    // that entry does not list it.
                    if (alreadyLoaded == false && bundle.BundleName != "sharedbundle0")
                    {
                        BundlesToRelease.Add(bundle);
                    }
                }

                foreach (string requiredBundle in sceneDependencyList.DependencyList)  // For each dependency for the current scene
                {
                    bool alreadyLoaded = false;
                    foreach (Bundle bundle in bundlesInMemory)  // For each loaded asset bundle
                    {
                        if (bundle.BundleName == requiredBundle)  // If the loaded asset bundle name matches the dependency
                        {
                            alreadyLoaded = true;
                            break; //  Stop searching; we already have this bundle loaded
                        }
                    }
                    if (alreadyLoaded == false)  // If the dependency isn't already loaded, add it to the list.
                    {
                        BundlesToLoad.Add(requiredBundle);
                    }
                }
            }
            else
            {
                // A scene with no entry releases every loaded bundle, sharedbundle0 included.
                Debug.Log("BundleManager: There are no dependencies required for scene " + sceneToLoad);

                // Release all bundles
                foreach (Bundle bundle in bundlesInMemory)
                {
                    BundlesToRelease.Add(bundle);
                }
            }
        }
    }

    private class SceneBundleDependencies
    {
        public string SceneName;
        public List<string> DependencyList = new List<string>();
    }

    #endregion

    #region Main definitions
    public static BundleManager Instance { get; private set; }
    public static bool Initialised { get; private set; }

    /// <summary>
    /// Set in Awake to the Windows folder under streaming assets; every file-based Bundle path is
    /// built from it.
    /// </summary>
    protected static string BundlePath;

    static Bundle _prefabBundle = null;
    static Bundle _sceneBundle = null;
    static Bundle _shaderBundle = null;
    static Bundle _otherBundle = null;

    static List<Bundle> _loadedDependencyBundles = new List<Bundle>();
    static List<Bundle> _loadingBundles = null;

    static TextAsset _rawDependencyList = null;
    static List<SceneBundleDependencies> _dependencyList = new List<SceneBundleDependencies>();
    static List<string> _bundleList = new List<string>();

    static int _totalLoadProgress = 0;
    static int _currentLoadProgress = 0;
    static AssetBundleRequest _rawDepLoad = null;

    static Dictionary<String, ByteBundle> _byteBundlesInMemory = new Dictionary<String, ByteBundle>();

    /// <summary>
    /// Filled from AssetBundleData.ShaderList in Awake. It is static, so its entries persist across
    /// scene loads.
    /// </summary>
    static Dictionary<string, Shader> _shaderLookup = new Dictionary<string, Shader>();
    #endregion

    public AssetBundleData BundleData;

    #region Core functions
    /// <summary>
    /// Prefers the shader registered in AssetBundleData and falls back to Shader.Find for names not
    /// in the lookup. When bundles are disabled the lookup is never filled, so every name goes to
    /// Shader.Find.
    /// </summary>
    public static Shader FindShader(string shaderName)
    {
        Shader newShader = null;
        if (_shaderLookup.TryGetValue(shaderName, out newShader) == false)
        {
            return Shader.Find(shaderName);
        }
        return newShader;
    }

    /// <summary>
    /// False when no instance exists yet, so code running before Awake treats bundles as enabled.
    /// </summary>
    public static bool AssetBundlesDisabled { get { return (Instance != null && Instance.BundleData.AssetBundlesDisabled == true); } }

    void Awake()
    {
        // A second BundleManager destroys only this component, not its GameObject, and skips all
        // setup.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(this.gameObject);

        Debug.Log("BundleManager: Initialising BundleManager. Bundle manager is " + (AssetBundlesDisabled == true ? "disabled" : "enabled"));

        // Returning here leaves BundlePath and the four core bundles unset, so the core-bundle
        // members must not be used while bundles are disabled.
        if (AssetBundlesDisabled == true)
        {
            return;
        }

        BundlePath = UnityEngine.Application.streamingAssetsPath + "/Windows/";

        _prefabBundle = new Bundle("prefabbundle", true);
        _sceneBundle = new Bundle("scenebundle", true);
        _shaderBundle = new Bundle("shaderbundle", true);
        _otherBundle = new Bundle("otherbundle", true);

        foreach (var bundle in BundleData.ShaderList)
        {
            // Dictionary.Add throws on a duplicate ShaderName, which would stop Awake before the
            // remaining entries are added.
            _shaderLookup.Add(bundle.ShaderName, bundle.ShaderRef);
        }
    }

    void Start()
    {
        // Reset here so callers see false until the coroutine finishes.
        Initialised = false;
        StartCoroutine(InitialiseBundles());
    }

    private IEnumerator InitialiseBundles()
    {
        if (AssetBundlesDisabled == true)
        {
            Initialised = true;
            yield break;
        }

        // High background priority speeds up the four loads while waiting; it is set back to low
        // once they finish.
        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;

        while (_prefabBundle.IsDoneLoadingAsync() == false ||
            _sceneBundle.IsDoneLoadingAsync() == false ||
            _shaderBundle.IsDoneLoadingAsync() == false ||
            _otherBundle.IsDoneLoadingAsync() == false)
        {
            // Because it polls once per second, Initialised can lag the actual completion of the
            // loads by up to a second.
            yield return new WaitForSeconds(1f);
        }

        Debug.Log("BundleManager: Core, scene and shader bundles loaded");
        Debug.Log("BundleManager: Loading the bundle dependency lists");

        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
        Debug.Log("BundleManager: Initialisation done!");
        Initialised = true;
    }

    /// <summary>
    /// Expects each child of the root to hold a Scenes/scene element with the scene name and an
    /// Assets element whose children are bundle names. If Scenes, scene or Assets is missing,
    /// Element returns null and the parse throws. Entries are appended to _dependencyList, so
    /// parsing twice duplicates them.
    /// </summary>
    private void LoadBundleDependencyList()
    {
        XElement xml;
        xml = XElement.Parse(_rawDependencyList.text);

        // Iterate over each scene
        foreach (XElement sceneNode in xml.Elements())
        {
            SceneBundleDependencies dependencies = new SceneBundleDependencies();
            dependencies.SceneName = sceneNode.Element("Scenes").Element("scene").Value;

            foreach (XElement bundleNode in sceneNode.Element("Assets").Elements())
            {
                dependencies.DependencyList.Add(bundleNode.Value);
            }
            _dependencyList.Add(dependencies);
        }
    }

    /// <summary>
    /// Returns 1 when bundles are disabled or the total counter is negative, and 0 when the total
    /// is 0.
    /// </summary>
    public static float ProgressForLoadSceneBundlesAsync
    {
        get
        {
            if (AssetBundlesDisabled == true)
            {
                return 1f;
            }

            if (_totalLoadProgress > 0)
            {
                return (float)_currentLoadProgress / _totalLoadProgress;
            }
            else if (_totalLoadProgress >= 0)
            {
                return 0f;
            }
            return 1f;
        }
    }

    // Release unloadable asset bundle memory.
    public static void UnloadCompressedData()
    {
        // Requires all four core bundles to exist and be loaded, so call it only after Initialised
        // is true with bundles enabled.
        _prefabBundle.UnloadCompressedData();
        _sceneBundle.UnloadCompressedData();
        _shaderBundle.UnloadCompressedData();
        _otherBundle.UnloadCompressedData();
    }
    #endregion
}

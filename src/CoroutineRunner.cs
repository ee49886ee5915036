using UnityEngine;

// Runs the coroutines of tweens and helpers that are started without a behaviour of their own, on a
// hidden object that outlives scene loads.
public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner _instance;

    public static CoroutineRunner Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject runner = new GameObject("[CoroutineRunner]");
                runner.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(runner);
                _instance = runner.AddComponent<CoroutineRunner>();
            }
            return _instance;
        }
    }
}

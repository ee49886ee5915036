// Stand-in for the Unity engine's player loop: the example and the tests drive it (load a scene, run one frame, run N frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		private static int _suspended;
		private static int _nextScene = 1;
		internal static bool CreatingAsset;
		internal static Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad", -1);
		internal static Scene ActiveScene = new Scene(_nextScene++, "", -1);

		/// <summary>Scene name to what the scene holds: an action that builds its objects.</summary>
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		/// <summary>Scene names in build-index order.</summary>
		public static readonly List<string> BuildScenes = new List<string>();
		/// <summary>
		/// Every Frame advances time by exactly this step, 1/60 of a second by default, whereas
		/// Unity measures each frame's real duration.
		/// </summary>
		public static float FrameStep = 1f / 60f;
		internal static Scene ActiveSceneForNew { get { return ActiveScene; } }

		internal static void Register(GameObject go) { _objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects(bool includeInactive) { return _objects.Where(g => g && !g._isAsset && (includeInactive || g.activeInHierarchy)).ToList(); }
		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			if (typeof(GameObject).IsAssignableFrom(type)) return AllObjects(includeInactive).Cast<Object>();
			return AllObjects(includeInactive).SelectMany(g => g._components).Where(c => c && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled));
		}

		#region Life cycle
		internal static MethodInfo Method(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			return _methods[(type, name)] = m;
		}

		internal static object Call(Component c, string name, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type.IsAbstract) { Debug.LogError("Cannot add abstract component " + type.Name); return null; }
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			if (c is Transform t2)
			{
				Transform old = go._transform;
				go._transform = t2;
				if (old != null)
				{
					t2._parent = old._parent;
					t2._children.AddRange(old._children);
					foreach (Transform ch in old._children) ch._parent = t2;
					if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t2;
					t2._localPosition = old._localPosition;
					t2.localRotation = old.localRotation;
					t2.localScale = old.localScale;
					go._components.Remove(old);
					old._destroyed = true;
				}
				go._components.Insert(0, c);
				return c;
			}
			go._components.Add(c);
			SerializedFields.ApplyDefaults(c);
			if (c is MonoBehaviour mb) _behaviours.Add(mb);
			if (_suspended == 0 && go.activeInHierarchy) Awaken(c);
			return c;
		}

		private static void Awaken(Component c)
		{
			if (c._awoken || c._destroyed) return;
			c._awoken = true;
			Call(c, "Awake");
			if (!c._destroyed && Enabled(c) && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || _suspended > 0) return;
			foreach (GameObject g in Subtree(go))
			{
				if (now && !g.activeInHierarchy) continue;
				foreach (Component c in g._components.ToArray())
				{
					if (!c) continue;
					if (now)
					{
						if (!c._awoken) Awaken(c);
						else if (Enabled(c)) Call(c, "OnEnable");
					}
					else
					{
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
						if (c._awoken && Enabled(c)) Call(c, "OnDisable");
					}
				}
			}
		}

		private static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

		private static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++) foreach (Transform c in list[i].transform._children) list.Add(c.gameObject);
			return list;
		}

		/// <summary>Builds objects as a scene or prefab would: no Awake until the build is done, then the empty serialized references of the new roots get placeholders and every active object wakes.</summary>
		public static void Build(Action build)
		{
			int before = _objects.Count;
			_suspended++;
			try { build(); }
			finally { _suspended--; }
			List<GameObject> made = _objects.Skip(before).Where(g => g).ToList();
			int built = _objects.Count;
			_suspended++;
			try { foreach (GameObject g in made) foreach (Component c in g._components.ToArray()) SerializedFields.FillPlaceholders(c, 0); }
			finally { _suspended--; }
			made = _objects.Skip(built).Where(g => g).Concat(made).ToList();
			if (_suspended == 0) foreach (GameObject g in made) if (g.activeInHierarchy) foreach (Component c in g._components.ToArray()) Awaken(c);
		}

		internal static void QueueDestroy(Object obj, float t) { _destroyQueue.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform c in go.transform._children.ToArray()) DestroyNow(c.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go._components.ToArray()) DestroyComponent(c, active);
				go.transform._parent?._children.Remove(go.transform);
				go._destroyed = true;
				_objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) DestroyNow(c.gameObject);
				else { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject._components.Remove(c); }
			}
			else obj._destroyed = true;
		}

		private static void DestroyComponent(Component c, bool active)
		{
			if (c._destroyed) return;
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			if (active && c._awoken && Enabled(c)) Call(c, "OnDisable");
			if (c._awoken) Call(c, "OnDestroy");
			c._destroyed = true;
			if (c is MonoBehaviour m) _behaviours.Remove(m);
		}
		#endregion

		#region Instantiate
		internal static Object Clone(Object original, Transform parent, bool worldStays, bool deferWake = false)
		{
			if (original is GameObject || original is Component)
			{
				GameObject src = original as GameObject ?? ((Component)original).gameObject;
				Dictionary<object, object> map = new Dictionary<object, object>();
				_suspended++;
				GameObject copy;
				try { copy = CloneTree(src, map); }
				finally { _suspended--; }
				copy.name = src.name + "(Clone)";
				copy._activeSelf = src._activeSelf;
				foreach (var pair in map.ToList()) if (pair.Key is Component sc) SerializedFields.CopyFields(sc, (Component)pair.Value, map);
				if (parent == null || worldStays) { copy.transform.position = src.transform.position; copy.transform.rotation = src.transform.rotation; copy.transform.localScale = src.transform.lossyScale; }
				if (parent != null) copy.transform.SetParent(parent, worldStays);
				Object result = original is GameObject ? copy : (Object)map[original];
				if (!deferWake) FinishClone(result);
				return result;
			}
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			SerializedFields.CopyFields(original, o, new Dictionary<object, object>());
			o.name = original.name + "(Clone)";
			return o;
		}

		internal static void FinishClone(Object result)
		{
			GameObject go = result as GameObject ?? (result as Component)?.gameObject;
			if (go == null || _suspended > 0 || !go.activeInHierarchy) return;
			foreach (GameObject g in Subtree(go)) if (g.activeInHierarchy) foreach (Component c in g._components.ToArray()) Awaken(c);
		}

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go._activeSelf = src._activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			foreach (Component c in src._components)
			{
				Component nc = c is Transform ? (c.GetType() == go.transform.GetType() ? go.transform : go.AddComponent(c.GetType())) : go.AddComponent(c.GetType());
				map[c] = nc;
			}
			Transform st = src.transform, nt = go.transform;
			nt.localRotation = st.localRotation;
			nt.localScale = st.localScale;
			if (st is RectTransform sr && nt is RectTransform nr)
			{
				nr.anchorMin = sr.anchorMin; nr.anchorMax = sr.anchorMax; nr.pivot = sr.pivot; nr.sizeDelta = sr.sizeDelta; nr.anchoredPosition3D = sr.anchoredPosition3D;
			}
			else nt.localPosition = st.localPosition;
			foreach (Transform child in st._children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform._parent = nt;
				nt._children.Add(cc.transform);
				cc._scene = default(Scene);
			}
			return go;
		}
		#endregion

		#region Scenes
		/// <summary>Loads a scene at once: every object not kept by DontDestroyOnLoad goes, the scene's builder makes its objects, and sceneLoaded is raised.</summary>
		public static void LoadScene(string name)
		{
			// The whole load happens within this call: old roots are destroyed, the new scene is
			// built and sceneLoaded is raised before it returns. Unity's synchronous LoadScene
			// only completes in the next frame.
			Scene old = ActiveScene;
			foreach (GameObject g in _objects.Where(g => g && !g._isAsset && g.transform.parent == null && g._scene.handle != DontDestroyScene.handle).ToList()) DestroyNow(g);
			ActiveScene = new Scene(_nextScene++, name, BuildScenes.IndexOf(name));
			ActiveScene.isLoaded = true;
			Time.timeSinceLevelLoad = 0;
			if (SceneBuilders.TryGetValue(name, out Action build)) Build(build);
			SceneManager.RaiseLoaded(old, ActiveScene);
		}

		internal static void RequestLoad(string name, AsyncOperation op) { _loads.Add((name, op)); }
		private static readonly List<(string name, AsyncOperation op)> _loads = new List<(string, AsyncOperation)>();

		private static void ProgressLoads()
		{
			foreach (var load in _loads.ToList())
			{
				// Progress rises by a fixed 0.3 per frame, not with real work. The first three
				// passes give 0.3, 0.6 and 0.9 (capped by Min), and the fourth loads the scene and
				// completes the operation. Without allowSceneActivation it holds at 0.9, as in
				// Unity.
				if (load.op.progress < 0.9f) { load.op.progress = Mathf.Min(0.9f, load.op.progress + 0.3f); continue; }
				if (!load.op.allowSceneActivation) continue;
				_loads.Remove(load);
				LoadScene(load.name);
				load.op.Complete();
			}
		}
		#endregion

		#region Player loop
		/// <summary>Runs one frame: FixedUpdate, Start, Update, coroutines, scene loads, LateUpdate, OnPostRender of camera objects, OnGUI, end-of-frame coroutines, then destruction.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.NextFrame();
			// FixedUpdate runs exactly once per frame here, where Unity runs it zero or more times
			// to keep pace with its fixed timestep. Because it needs _started, a new behaviour's
			// first FixedUpdate comes a frame after its Start, not in the same frame.
			ForEach(b => Call(b, "FixedUpdate"));
			StepCoroutines(Coroutine.Phase.Fixed);
			ForEach(b => { if (!b._started) { b._started = true; object r = Call(b, "Start"); if (r is IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e); } }, true);
			ForEach(b => Call(b, "Update"));
			StepCoroutines(Coroutine.Phase.Update);
			ProgressLoads();
			ForEach(b => Call(b, "LateUpdate"));
			ForEach(b => { if (Method(b.GetType(), "OnPostRender") != null && b.GetComponent<Camera>() is Camera cam && cam.enabled) Call(b, "OnPostRender"); });
			GUILayout.Drawn.Clear();
			// OnGUI is called once per frame here, whereas Unity calls it for each GUI event, at
			// least a layout and a repaint pass.
			ForEach(b => Call(b, "OnGUI"));
			StepCoroutines(Coroutine.Phase.EndOfFrame);
			// Queued destructions run only here, after OnGUI and end-of-frame coroutines, once
			// Time.time reaches their due time. Unity destroys after the Update loop but before
			// rendering.
			foreach (var d in _destroyQueue.ToList()) if (d.time <= Time.time) { _destroyQueue.Remove(d); DestroyNow(d.obj); }
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>Runs frames until the condition holds or the limit is reached; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		private static void ForEach(Action<MonoBehaviour> action, bool startPhase = false)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray())
				if (b && b._awoken && b.isActiveAndEnabled && (startPhase || b._started)) action(b);
		}

		/// <summary>Resumes the coroutines that are ready in this phase, in the order they began waiting, as the engine does.</summary>
		private static void StepCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine c in _behaviours.Where(b => b).SelectMany(b => b._coroutines).OrderBy(c => c.WaitOrder).ToArray()) c.Step(phase);
		}

		/// <summary>Destroys every object and clears the loop's state, for a fresh start.</summary>
		public static void Reset()
		{
			for (int i = 0; i < 10 && _objects.Any(g => g && !g._isAsset); i++) foreach (GameObject g in _objects.Where(g => g && g.transform.parent == null).ToList()) DestroyNow(g);
			foreach (GameObject g in _objects) { g._destroyed = true; foreach (Component c in g._components) c._destroyed = true; }
			_objects.Clear();
			_behaviours.Clear();
			_destroyQueue.Clear();
			_loads.Clear();
			SceneBuilders.Clear();
			Resources.Clear();
			ActiveScene = new Scene(_nextScene++, "", -1);
		}
		#endregion
	}
}

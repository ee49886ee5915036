// Stand-in for the Unity engine (UnityEngine.GameObject): components, active flags, tags and layers as stored values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal Scene _scene;
		[NonSerialized] internal bool _isAsset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_scene = Engine.CreatingAsset ? default(Scene) : Engine.ActiveSceneForNew;
			_isAsset = Engine.CreatingAsset;
			Engine.Register(this);
			bool rect = components.Any(c => typeof(RectTransform).IsAssignableFrom(c));
			AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
			foreach (Type c in components) if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored, whereas Unity accepts only layers 0 through 31 and reports an error
		/// for others.
		/// </summary>
		public int layer { get; set; }
		public Scene scene { get { return transform.root.gameObject._scene; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return !_isAsset && !_destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return _components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return _components.Where(c => c && c is T).Cast<T>().ToArray(); }

		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			yield return this;
			foreach (Transform c in _transform._children.ToArray())
				if (includeInactive || c.gameObject.activeInHierarchy)
					foreach (GameObject g in c.gameObject.Descendants(includeInactive)) yield return g;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

		private IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for (Transform t = _transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
		}
		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			Mesh.AddPrimitive(go, type);
			return go;
		}
	}
}

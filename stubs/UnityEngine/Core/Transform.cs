// Stand-in for the Unity engine (Transform, RectTransform): the hierarchy with local and world position, rotation and scale, and RectTransform's layout rectangle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		[NonSerialized] internal Vector3 _localPosition;
		[NonSerialized] private Quaternion _localRotation = Quaternion.identity;
		[NonSerialized] private Vector3 _localScale = Vector3.one;

		public bool hasChanged { get; set; }
		public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Matrix4x4 localToWorldMatrix { get { Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale); return _parent == null ? m : _parent.localToWorldMatrix * m; } }
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}
		private static Vector3 Divide(Vector3 v, Vector3 s) { return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		/// <summary>
		/// A root object always reports 0 here, where Unity gives its place among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, where Unity moves it among the scene's root
			// objects.
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t._children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			if (p == null && gameObject._scene.handle == 0 && !gameObject._isAsset) gameObject._scene = Engine.ActiveSceneForNew;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = Divide(scale, ps);
			}
			Engine.ActivationChanged(gameObject, was);
		}
	}

	public class RectTransform : Transform
	{
		[NonSerialized] private Vector2 _anchoredPosition;
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		private Rect ParentRect { get { return _parent is RectTransform r ? r.rect : new Rect(0, 0, 0, 0); } }
		private Vector2 AnchorReference
		{
			get
			{
				Rect p = ParentRect;
				float ax = Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), ay = Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y);
				return new Vector2(p.xMin + p.width * ax, p.yMin + p.height * ay);
			}
		}
		public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; hasChanged = true; } }
		public Vector3 anchoredPosition3D { get { return new Vector3(_anchoredPosition.x, _anchoredPosition.y, _localPosition.z); } set { _anchoredPosition = value; _localPosition.z = value.z; } }
		public override Vector3 localPosition
		{
			get { Vector2 v = AnchorReference + _anchoredPosition; return new Vector3(v.x, v.y, _localPosition.z); }
			set { _anchoredPosition = (Vector2)value - AnchorReference; _localPosition.z = value.z; hasChanged = true; }
		}
		public Rect rect
		{
			get
			{
				Rect p = ParentRect;
				Vector2 size = new Vector2(p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += Vector2.Scale(d, pivot);
			}
		}
		/// <summary>
		/// Unity logs an error and returns when the array is null or holds fewer than four entries;
		/// here such an array throws, and GetWorldCorners inherits this.
		/// </summary>
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin);
			corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax);
			corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): Camera with real screen/viewport/world conversions, and RectTransformUtility; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> _all = new List<Camera>();
		float? _aspect;
		public Camera() { _all.Add(this); }

		public static Camera main
		{
			get
			{
				_all.RemoveAll(c => c == null);
				foreach (var c in _all) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5;
		[field: SerializeField] public float fieldOfView { get; set; } = 60;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000;
		[field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public float depth { get; set; }
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float aspect { get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1); set => _aspect = value; }
		int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
		int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public Rect pixelRect => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight);
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which renders the view into targetTexture or
		/// the screen.
		/// </summary>
		public void Render() { }

		Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
		Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;
		float HalfHeightAt(float z) => orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToLocal(position);
			float hh = HalfHeightAt(l.z);
			if (hh == 0) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / (hh * aspect) * 0.5f + 0.5f, l.y / hh * 0.5f + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeightAt(position.z);
			return ToWorld(new Vector3((position.x * 2 - 1) * hh * aspect, (position.y * 2 - 1) * hh, position.z));
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0 ? 0 : (position.x - r.x) / r.width, r.height == 0 ? 0 : (position.y - r.y) / r.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
	}

	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera cam)
		{
			float n = cam.nearClipPlane, f = cam.farClipPlane;
			Vector3 P(float x, float y, float z) => cam.ViewportToWorldPoint(new Vector3(x, y, z));
			Vector3 inside = P(0.5f, 0.5f, (n + f) * 0.5f);
			Plane Make(Vector3 a, Vector3 b, Vector3 c)
			{
				var p = new Plane(a, b, c);
				return p.GetDistanceToPoint(inside) < 0 ? new Plane(-p.normal, -p.distance) : p;
			}
			return new[]
			{
				Make(P(0, 0, n), P(0, 1, n), P(0, 0, f)), Make(P(1, 0, n), P(1, 1, n), P(1, 0, f)),
				Make(P(0, 0, n), P(1, 0, n), P(0, 0, f)), Make(P(0, 1, n), P(1, 1, n), P(0, 1, f)),
				Make(P(0, 0, n), P(1, 0, n), P(0, 1, n)), Make(P(0, 0, f), P(1, 0, f), P(0, 1, f)),
			};
		}
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (var p in planes)
			{
				Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
				if (Vector3.Dot(n, c) + p.distance + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z < 0) return false;
			}
			return true;
		}
	}

	public static class RectTransformUtility
	{
		static bool LocalPoint(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 world)
		{
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			world = Vector3.zero;
			float d = Vector3.Dot(plane.normal, ray.direction);
			if (Mathf.Abs(d) < 1e-6f) return false;
			float enter = -(Vector3.Dot(plane.normal, ray.origin) + plane.distance) / d;
			world = ray.GetPoint(enter);
			return true;
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!LocalPoint(rect, screenPoint, cam, out Vector3 w)) return false;
			localPoint = rect.InverseTransformPoint(w);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
			=> ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);
	}
}

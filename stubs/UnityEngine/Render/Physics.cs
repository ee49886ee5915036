// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and physics queries that really hit-test the enabled colliders; nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	#region 3D
	public class Collider : Component
	{
		internal static readonly List<Collider> All = new List<Collider>();
		public Collider() { All.Add(this); }
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
		internal Bounds LocalToWorld(Bounds local)
		{
			Vector3 mn = local.min, mx = local.max;
			Bounds b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
			for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
			return b;
		}
		internal virtual bool Intersect(Ray ray, out float distance) { distance = 0; return false; }
		internal void LocalRay(Ray ray, out Vector3 o, out Vector3 d)
		{
			o = transform.InverseTransformPoint(ray.origin);
			d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
		}
		internal bool IntersectBox(Ray ray, Bounds local, out float distance)
		{
			LocalRay(ray, out Vector3 o, out Vector3 d);
			float tmin = 0, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = local.min[i], hi = local.max[i];
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) { distance = 0; return false; } continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			// When the ray starts inside the box, tmin stays 0 and this reports a hit at distance
			// 0, while Unity raycasts do not detect a collider that contains the ray's origin.
			distance = tmin;
			return tmin <= tmax;
		}
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => LocalToWorld(new Bounds(center, size));
		internal override bool Intersect(Ray ray, out float distance) => IntersectBox(ray, new Bounds(center, size), out distance);
	}

	public class SphereCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * WorldRadius));
		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
			distance = 0;
			if (disc < 0) return false;
			float s = MathF.Sqrt(disc), t = -b - s;
			if (t < 0) t = -b + s;
			if (t < 0) return false;
			// An origin inside the sphere (c <= 0) counts as a hit at distance 0, unlike Unity,
			// where a raycast does not detect a collider that contains its origin.
			distance = c <= 0 ? 0 : t;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh _mesh;
		public Mesh sharedMesh
		{
			get { if (_mesh == null) { var f = GetComponent<MeshFilter>(); if (f != null) _mesh = f.sharedMesh; } return _mesh; }
			set => _mesh = value;
		}
		public override Bounds bounds => sharedMesh == null ? base.bounds : LocalToWorld(sharedMesh.bounds);
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = float.PositiveInfinity;
			Mesh m = sharedMesh;
			if (m == null) return false;
			LocalRay(ray, out Vector3 o, out Vector3 d);
			Vector3[] v = m.vertices; int[] t = m.triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 e1 = v[t[i + 1]] - v[t[i]], e2 = v[t[i + 2]] - v[t[i]], p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				// Only near-zero determinants are skipped, so triangles are hit from both sides;
				// Unity mesh collider raycasts skip back faces unless Physics.queriesHitBackfaces
				// is set.
				if (Mathf.Abs(det) < 1e-9f) continue;
				Vector3 s = o - v[t[i]];
				float u = Vector3.Dot(s, p) / det;
				if (u < 0 || u > 1) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, q) / det, k = Vector3.Dot(e2, q) / det;
				if (w < 0 || u + w > 1 || k < 0) continue;
				distance = Math.Min(distance, k);
			}
			return !float.IsPositiveInfinity(distance);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	/// <summary>
	/// Empty here, unlike Unity's Collision, which carries the other collider, the contacts and the
	/// relative velocity.
	/// </summary>
	public class Collision
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static bool queriesHitTriggers { get; set; } = true;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			Collider.All.RemoveAll(c => c == null);
			foreach (var c in Collider.All.ToArray())
			{
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
				// The normal is always the reversed ray direction, not the surface normal Unity
				// reports, and point lies at distance d along the ray.
				if (c.Intersect(ray, out float d) && d <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
			}
			// Hits are sorted nearest first here, whereas Unity does not guarantee any order for
			// RaycastAll results.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
	#endregion

	#region 2D
	public class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> All = new List<Collider2D>();
		public Collider2D() { All.Add(this); }
		[field: SerializeField] public Vector2 offset { get; set; }
		[field: SerializeField] public bool isTrigger { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal bool Live => this != null && isActiveAndEnabled;
		internal virtual Vector2[] LocalShape => null;
		internal virtual bool Closed => true;
		public virtual Bounds bounds
		{
			get
			{
				Vector2[] s = LocalShape;
				if (s == null || s.Length == 0) return new Bounds(transform.TransformPoint(offset), Vector3.zero);
				Bounds b = new Bounds(transform.TransformPoint(s[0] + offset), Vector3.zero);
				foreach (var p in s) b.Encapsulate(transform.TransformPoint(p + offset));
				return b;
			}
		}
		public virtual bool OverlapPoint(Vector2 point) => ContainsWorld(new Vector3(point.x, point.y, transform.position.z));
		internal virtual bool ContainsWorld(Vector3 world)
		{
			Vector2[] s = LocalShape;
			if (s == null || !Closed) return false;
			Vector2 p = (Vector2)transform.InverseTransformPoint(world) - offset;
			bool inside = false;
			for (int i = 0, j = s.Length - 1; i < s.Length; j = i++)
				if ((s[i].y > p.y) != (s[j].y > p.y) && p.x < (s[j].x - s[i].x) * (p.y - s[i].y) / (s[j].y - s[i].y) + s[i].x) inside = !inside;
			return inside || OnEdge(s, p);
		}
		static bool OnEdge(Vector2[] s, Vector2 p)
		{
			for (int i = 0, j = s.Length - 1; i < s.Length; j = i++)
			{
				Vector2 a = s[j], e = s[i] - a;
				float t = e.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude);
				if ((a + e * t - p).sqrMagnitude < 1e-10f) return true;
			}
			return false;
		}
		internal virtual float Distance(Vector2 point)
		{
			Vector2[] s = LocalShape;
			if (s == null || OverlapPoint(point)) return s == null ? float.PositiveInfinity : 0;
			float best = float.PositiveInfinity;
			for (int i = 0; i < (Closed ? s.Length : s.Length - 1); i++)
			{
				Vector2 a = transform.TransformPoint(s[i] + offset), e = (Vector2)transform.TransformPoint(s[(i + 1) % s.Length] + offset) - a;
				float t = e.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(point - a, e) / e.sqrMagnitude);
				best = Math.Min(best, (a + e * t - point).magnitude);
			}
			return best;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2[] LocalShape { get { Vector2 h = size * 0.5f; return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }; } }
	}

	public class CircleCollider2D : Collider2D
	{
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		Vector3 WorldCenter => transform.TransformPoint(offset);
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		public override Bounds bounds => new Bounds(WorldCenter, new Vector3(2 * WorldRadius, 2 * WorldRadius, 0));
		internal override bool ContainsWorld(Vector3 world) => ((Vector2)(world - WorldCenter)).sqrMagnitude <= WorldRadius * WorldRadius;
		internal override float Distance(Vector2 point) => Math.Max(0, (point - (Vector2)WorldCenter).magnitude - WorldRadius);
	}

	public class Rigidbody2D : Component
	{
		[field: SerializeField] public RigidbodyType2D bodyType { get; set; }
		public int attachedColliderCount => Attached().Count;
		public int GetAttachedColliders(Collider2D[] results)
		{
			var a = Attached(); int n = Math.Min(a.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = a[i];
			return n;
		}
		List<Collider2D> Attached()
		{
			var l = new List<Collider2D>();
			foreach (var c in GetComponentsInChildren<Collider2D>(true)) if (c.attachedRigidbody == this) l.Add(c);
			return l;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Vector2 centroid { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
	}

	public class Collision2D
	{
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public static bool queriesHitTriggers { get; set; } = true;

		static List<Collider2D> Candidates(int mask, float minDepth, float maxDepth)
		{
			Collider2D.All.RemoveAll(c => c == null);
			var l = new List<Collider2D>();
			foreach (var c in Collider2D.All)
			{
				if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
				float z = c.transform.position.z;
				if (z >= minDepth && z <= maxDepth) l.Add(c);
			}
			l.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
			return l;
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			Vector2 mn = Vector2.Min(pointA, pointB), mx = Vector2.Max(pointA, pointB);
			return Candidates(layerMask, minDepth, maxDepth).FindAll(c =>
			{
				Bounds b = c.bounds;
				if (b.max.x < mn.x || b.min.x > mx.x || b.max.y < mn.y || b.min.y > mx.y) return false;
				// Only circles are checked against their true shape; any other collider is
				// accepted as soon as its world bounds overlap the area, so a rotated box whose
				// axis-aligned bounds reach into the area counts even where its outline does not,
				// unlike Unity, which tests the actual shape.
				return c is not CircleCollider2D || c.Distance(Vector2.Min(Vector2.Max(b.center, mn), mx)) <= 0;
			}).ToArray();
		}
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var a = OverlapAreaAll(pointA, pointB, layerMask, minDepth, maxDepth);
			return a.Length > 0 ? a[0] : null;
		}

		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Collider2D.All.RemoveAll(c => c == null);
			foreach (var c in Collider2D.All.ToArray())
			{
				if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
				Vector3 n = c.transform.rotation * Vector3.forward;
				float den = Vector3.Dot(n, ray.direction);
				if (Mathf.Abs(den) < 1e-9f) continue;
				float t = Vector3.Dot(n, c.transform.position - ray.origin) / den;
				if (t < 0 || t > distance) continue;
				Vector3 p = ray.GetPoint(t);
				// The normal is the reversed ray direction in 2D, not the edge normal Unity
				// reports, and the hit point is where the ray crosses the collider's own plane.
				if (c.ContainsWorld(p)) hits.Add(new RaycastHit2D { collider = c, distance = t, point = p, centroid = p, normal = -(Vector2)ray.direction, fraction = float.IsPositiveInfinity(distance) ? 0 : t / distance });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
	#endregion
}

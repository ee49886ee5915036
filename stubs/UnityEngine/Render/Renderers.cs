// Stand-in for the Unity engine (UnityEngine): renderers, meshes and text meshes that hold what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteDrawMode { Simple, Sliced, Tiled }
	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	public class Renderer : Component
	{
		Material[] _shared = new Material[1];
		[NonSerialized] bool _instanced;
		[field: SerializeField] public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public string sortingLayerName { get; set; } = "Default";
		[field: SerializeField] public int sortingLayerID { get; set; }
		public Material sharedMaterial { get => _shared.Length > 0 ? _shared[0] : null; set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instanced = false; } }
		public Material[] sharedMaterials { get => (Material[])_shared.Clone(); set { _shared = (Material[])value.Clone(); _instanced = false; } }
		public Material material { get { Instance(); return _shared[0]; } set => sharedMaterial = value; }
		public Material[] materials { get { Instance(); return (Material[])_shared.Clone(); } set => sharedMaterials = value; }
		void Instance()
		{
			if (_shared.Length == 0) _shared = new Material[1];
			if (_instanced) return;
			for (int i = 0; i < _shared.Length; i++) _shared[i] = _shared[i] == null ? new Material() : new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
			_instanced = true;
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal Bounds WorldBounds(Bounds local)
		{
			Vector3 mn = local.min, mx = local.max;
			Bounds b = new Bounds(transform.TransformPoint(mn), Vector3.zero);
			for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
			return b;
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite _sprite;
		Vector2 _size;
		public Sprite sprite { get => _sprite; set { _sprite = value; if (value != null && drawMode == SpriteDrawMode.Simple) _size = value.rect.size / value.pixelsPerUnit; } }
		[field: SerializeField] public Color color { get; set; } = Color.white;
		public Vector2 size { get => _size; set => _size = value; }
		[field: SerializeField] public SpriteDrawMode drawMode { get; set; }
		[field: SerializeField] public SpriteMaskInteraction maskInteraction { get; set; }
		[field: SerializeField] public bool flipX { get; set; }
		[field: SerializeField] public bool flipY { get; set; }
		public override Bounds bounds
		{
			get
			{
				if (_sprite == null) return base.bounds;
				Bounds local = _sprite.bounds;
				if (drawMode != SpriteDrawMode.Simple)
				{
					Vector2 p = _sprite.pivot / _sprite.rect.size;
					local = new Bounds(new Vector3((0.5f - p.x) * _size.x, (0.5f - p.y) * _size.y, 0), _size);
				}
				return WorldBounds(local);
			}
		}
	}

	public class SpriteMask : Renderer
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public float alphaCutoff { get; set; } = 0.2f;
		public override Bounds bounds => sprite == null ? base.bounds : WorldBounds(sprite.bounds);
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];
		public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, Math.Max(0, value)); }
		[field: SerializeField] public float widthMultiplier { get; set; } = 1;
		[field: SerializeField] public float startWidth { get; set; } = 1;
		[field: SerializeField] public float endWidth { get; set; } = 1;
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public Color endColor { get; set; } = Color.white;
		[field: SerializeField] public bool useWorldSpace { get; set; } = true;
		[field: SerializeField] public bool loop { get; set; }
		public void SetPosition(int index, Vector3 position) => _positions[index] = position;
		public Vector3 GetPosition(int index) => _positions[index];
		public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, _positions.Length); Array.Copy(_positions, positions, n); return n; }
		public override Bounds bounds
		{
			get
			{
				if (_positions.Length == 0) return base.bounds;
				Vector3 P(int i) => useWorldSpace ? _positions[i] : transform.TransformPoint(_positions[i]);
				Bounds b = new Bounds(P(0), Vector3.zero);
				for (int i = 1; i < _positions.Length; i++) b.Encapsulate(P(i));
				return b;
			}
		}
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = Array.Empty<Vector3>();
		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
		public int vertexCount => _vertices.Length;
		[field: SerializeField] public int[] triangles { get; set; } = Array.Empty<int>();
		[field: SerializeField] public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
		[field: SerializeField] public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
		[field: SerializeField] public Color[] colors { get; set; } = Array.Empty<Color>();
		[field: SerializeField] public Bounds bounds { get; set; }
		public void Clear() { _vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); uv = Array.Empty<Vector2>(); normals = Array.Empty<Vector3>(); colors = Array.Empty<Color>(); }
		public void SetVertices(List<Vector3> v) => _vertices = v.ToArray();
		public void SetTriangles(int[] t, int submesh) => triangles = (int[])t.Clone();
		public void SetUVs(int channel, List<Vector2> u) => uv = u.ToArray();
		public void SetColors(List<Color> c) => colors = c.ToArray();
		public void RecalculateNormals() { normals = new Vector3[_vertices.Length]; Array.Fill(normals, Vector3.back); }
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default; return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (var v in _vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void MarkDynamic() { }
		internal static void AddPrimitive(GameObject go, PrimitiveType type)
		{
			var m = type == PrimitiveType.Quad ? CreateQuad() : new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, type == PrimitiveType.Plane ? new Vector3(10, 0, 10) : Vector3.one) };
			(go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>()).sharedMesh = m;
			if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			else if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<MeshCollider>();
		}
		internal static Mesh CreateQuad()
		{
			var m = new Mesh { name = "Quad" };
			m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
			m.triangles = new[] { 0, 3, 1, 3, 0, 2 };
			m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			m.RecalculateNormals();
			m.RecalculateBounds();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
		public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f == null || f.sharedMesh == null ? base.bounds : WorldBounds(f.sharedMesh.bounds);
			}
		}
	}

	public class TextMesh : Component
	{
		[field: SerializeField] public string text { get; set; } = "";
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public int fontSize { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		[field: SerializeField] public string sortingLayerName { get; set; } = "Default";
		[field: SerializeField] public int sortingLayerID { get; set; }
		[field: SerializeField] public int sortingOrder { get; set; }
	}
}

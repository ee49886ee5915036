// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials and shaders that hold their data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, BGRA32 = 14, RGBAFloat = 20 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, R8 = 16 }

	public class Texture : Object
	{
		protected int _width, _height;
		internal Color[] _pixels;
		public virtual int width => _width;
		public virtual int height => _height;
		internal Color[] Pixels => _pixels ??= new Color[Math.Max(0, _width * _height)];
		internal Color Sample(int x, int y) => _width <= 0 || _height <= 0 ? default : Pixels[Math.Clamp(y, 0, _height - 1) * _width + Math.Clamp(x, 0, _width - 1)];
		internal void CopyFrom(Texture src)
		{
			if (src == null) return;
			var p = Pixels;
			for (int y = 0; y < _height; y++)
				for (int x = 0; x < _width; x++)
					p[y * _width + x] = src.Sample(x * src._width / Math.Max(1, _width), y * src._height / Math.Max(1, _height));
		}
	}

	public class Texture2D : Texture
	{
		[field: SerializeField] public TextureFormat format { get; private set; }
		public Texture2D() : this(4, 4) { Array.Fill(Pixels, Color.white); }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) { _width = width; _height = height; format = textureFormat; }
		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
		/// repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => Sample(x, y);
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < _width && y < _height) Pixels[y * _width + x] = c; }
		public Color32[] GetPixels32() => Array.ConvertAll(Pixels, c => (Color32)c);
		public void Apply() { }
		/// <summary>
		/// With no active render texture this stub writes black, unlike Unity, which reads from the
		/// screen.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture src = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, src == null ? Color.black : src.Sample((int)source.x + x, (int)source.y + y));
		}
		public byte[] EncodeToPNG() => Png.Encode(_width, _height, Pixels);
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		/// <summary>
		/// markNonReadable is ignored, so the pixels stay readable, unlike Unity, which drops the
		/// CPU copy when it is true.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (!Png.Decode(data, out int w, out int h, out Color[] p)) return false;
			_width = w; _height = h; _pixels = p;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		[field: SerializeField] public int depth { get; set; }
		[field: SerializeField] public RenderTextureFormat format { get; set; }
		[field: SerializeField] public bool autoGenerateMips { get; set; } = true;
		[field: SerializeField] public bool useMipMap { get; set; }
		bool _created;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { _width = width; _height = height; this.depth = depth; this.format = format; }
		public bool Create() => _created = true;
		public void Release() { _created = false; _pixels = null; }
	}

	public class Sprite : Object
	{
		[field: SerializeField] public Texture2D texture { get; private set; }
		[field: SerializeField] public Rect rect { get; private set; }
		[field: SerializeField] public Vector2 pivot { get; private set; }
		[field: SerializeField] public float pixelsPerUnit { get; private set; } = 100;
		public Sprite() : this(new Texture2D(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4) { }
		Sprite(Texture2D t, Rect r, Vector2 pivot, float ppu) { texture = t; rect = r; this.pivot = Vector2.Scale(pivot, r.size); pixelsPerUnit = ppu; }
		public Bounds bounds => new Bounds((rect.size * 0.5f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite(texture, rect, pivot, pixelsPerUnit);
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Color> _globals = new Dictionary<string, Color>();
		/// <summary>
		/// An unknown name yields a new, empty shader here, unlike Unity's Shader.Find, which
		/// returns null.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out var s) || s == null) _shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static void SetGlobalColor(string name, Color value) => _globals[name] = value;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		[field: SerializeField] public Shader shader { get; set; }
		[field: SerializeField] public int renderQueue { get; set; } = -1;
		public Material() { name = "Default-Material"; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { if (source == null) return; shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (var kv in source._props) _props[kv.Key] = kv.Value; }
		T Get<T>(string n, T def) => _props.TryGetValue(n, out var v) && v is T t ? t : def;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public void SetColor(string n, Color v) => _props[n] = v;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetFloat(string n, float v) => _props[n] = v;
		public void SetTexture(string n, Texture v) => _props[n] = v;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 v) => _props[n + "_ST.offset"] = v;
		public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
		public void SetTextureScale(string n, Vector2 v) => _props[n + "_ST.scale"] = v;
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { if (dest != null && source != null) dest.CopyFrom(source); }
		/// <summary>
		/// When a material is given, nothing is copied, unlike Unity, which renders the source
		/// through the material's shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { if (mat == null) Blit(source, dest); }
		public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			if (clearColor && RenderTexture.active != null) Array.Fill(RenderTexture.active.Pixels, backgroundColor);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class ScreenCapture
	{
		/// <summary>
		/// No file is written, unlike Unity, which saves a PNG screenshot.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize = 1) { }
	}
}

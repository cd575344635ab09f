// Stand-in for Unity's asset types (Unity engine): Texture, Texture2D, RenderTexture, Material,
// Shader, Mesh, AudioClip, Font, TextAsset. No renderer: they keep their settings and pixels only.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Texture pixels, material properties and text bytes live in memory with no GPU behind them.
	/// Apply, RenderTexture.Create and Release do nothing, and OnCloned gives each copy its own
	/// pixel array or property map.
	/// </summary>
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12,
		RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34, ETC2_RGBA8 = 47
	}

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }

	public class Texture : Object
	{
		internal int m_width, m_height;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		/// <summary>
		/// The pointer holds the instance id and is not a graphics-API texture handle as in Unity.
		/// </summary>
		public IntPtr GetNativeTexturePtr() { return new IntPtr(m_instanceId); }
	}

	public class Texture2D : Texture
	{
		Color32[] m_pixels;
		public TextureFormat format { get; private set; }

		internal override void OnCloned() { m_pixels = (Color32[])m_pixels.Clone(); }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width; m_height = height;
			this.format = format;
			m_pixels = new Color32[Math.Max(0, width * height)];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		internal Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		/// <summary>Bilinear sample at normalized (u, v), clamped at the edges.</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(a, b, fy);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			m_width = width; m_height = height;
			m_pixels = new Color32[width * height];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		/// <summary>Reads the size (PNG or JPEG header) and, for a PNG, the pixels.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			Color32[] px;
			if (!ImageCodec.Decode(data, out w, out h, out px)) return false;
			m_width = w; m_height = h; m_pixels = px;
			return true;
		}

		public bool LoadImage(byte[] data, bool markNonReadable) { return LoadImage(data); }

		public byte[] EncodeToPNG() { return ImageCodec.EncodePng(m_width, m_height, m_pixels); }
		/// <summary>
		/// Both JPG overloads return PNG bytes and ignore quality, where Unity encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

		/// <summary>No renderer: the screen reads as black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		/// <summary>
		/// nativeTex is ignored, so the result is a plain empty texture of the given size.
		/// </summary>
		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
		{
			return new Texture2D(width, height, format, mipmap);
		}

	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width; m_height = height; this.depth = depth; this.format = format;
		}

		public bool Create() { return true; }
		public void Release() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any non-empty name yields a shader, which is made once and kept per name. Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
			return s;
		}

	}

	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader { get; set; }

		internal override void OnCloned()
		{
			m_props = new Dictionary<string, object>(m_props);
		}
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (KeyValuePair<string, object> kv in source.m_props) m_props[kv.Key] = kv.Value;
		}

		/// <summary>
		/// contents is ignored, so this material has no shader and an empty name.
		/// </summary>
		public Material(string contents) { name = ""; }

		T Get<T>(string prop, T def)
		{
			object v;
			return m_props.TryGetValue(prop, out v) && v is T ? (T)v : def;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { m_props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { m_props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { m_props[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetVector(string name, Vector4 value) { m_props[name] = value; }
		public void SetTexture(string name, Texture value) { m_props[name] = value; }
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes;

		public TextAsset() { m_bytes = new byte[0]; }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }

		public string text
		{
			get
			{
				byte[] b = m_bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}

		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return text; }
	}
}

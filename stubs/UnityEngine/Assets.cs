// Stand-in for Unity's asset types (Unity engine): Texture, Texture2D, RenderTexture, Material,
// Shader, Mesh, AudioClip, Font, TextAsset. No renderer: they keep their settings and pixels only.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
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
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public IntPtr GetNativeTexturePtr() { return new IntPtr(m_instanceId); }
	}

	public class Texture2D : Texture
	{
		Color32[] m_pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width; m_height = height;
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
			m_pixels = new Color32[Math.Max(0, width * height)];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		public static Texture2D whiteTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = new Color32(255, 255, 255, 255);
				return t;
			}
		}

		public static Texture2D blackTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = new Color32(0, 0, 0, 255);
				return t;
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}

		public Color[] GetPixels()
		{
			Color[] c = new Color[m_pixels.Length];
			for (int i = 0; i < c.Length; i++) c[i] = m_pixels[i];
			return c;
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < m_pixels.Length && i < colors.Length; i++) m_pixels[i] = colors[i];
		}

		public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < m_pixels.Length && i < colors.Length; i++) m_pixels[i] = colors[i];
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

		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex)
		{
			return new Texture2D(width, height, format, mipmap);
		}

		public void UpdateExternalTexture(IntPtr nativeTex) { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool isCreated { get; private set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width; m_height = height; this.depth = depth; this.format = format;
		}

		public bool Create() { isCreated = true; return true; }
		public void Release() { isCreated = false; }
		public bool IsCreated() { return isCreated; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) { if ((object)temp != null) temp.Release(); }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id)) { id = s_ids.Count + 1; s_ids[name] = id; }
			return id;
		}

		public bool isSupported { get { return true; } }
		public int maximumLOD { get; set; } = -1;
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (KeyValuePair<string, object> kv in source.m_props) m_props[kv.Key] = kv.Value;
		}

		public Material(string contents) { name = ""; }

		T Get<T>(string prop, T def)
		{
			object v;
			return m_props.TryGetValue(prop, out v) && v is T ? (T)v : def;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string name) { return shader != null; }
		public void SetColor(string name, Color value) { m_props[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { m_props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { m_props[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetVector(string name, Vector4 value) { m_props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { m_props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_props[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_props[name + "_ST_scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
		public void SetMatrix(string name, Matrix4x4 value) { m_props[name] = value; }
		public void EnableKeyword(string keyword)
		{
			List<string> k = new List<string>(shaderKeywords);
			if (!k.Contains(keyword)) k.Add(keyword);
			shaderKeywords = k.ToArray();
		}
		public void DisableKeyword(string keyword)
		{
			List<string> k = new List<string>(shaderKeywords);
			k.Remove(keyword);
			shaderKeywords = k.ToArray();
		}
		public bool IsKeywordEnabled(string keyword) { return Array.IndexOf(shaderKeywords, keyword) >= 0; }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> kv in mat.m_props) m_props[kv.Key] = kv.Value;
		}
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

// Stand-in for UnityEngine.Resources (Unity engine): loads from <AssetsRoot>/Resources/. A path
// with a .view file is a prefab whose children and components the file lists; a text file is a
// TextAsset; a missing prefab, texture, material, clip, font or sound is a blank placeholder; a
// missing TextAsset is null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return AssetStore.Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return AssetStore.Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) { return AssetStore.Load(path, systemTypeInstance ?? typeof(Object)); }

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		/// <summary>
		/// The asset is loaded and the request completed before this returns, unlike Unity, which
		/// loads in the background over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.m_asset = AssetStore.Load(path, type ?? typeof(Object));
			r.Complete();
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This frees nothing. The returned operation is already complete and the cache keeps
			// every loaded asset, unlike Unity, which unloads assets that are no longer
			// referenced.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload) { AssetStore.Unload(assetToUnload); }
	}

	/// <summary>Reads assets under EngineLoop.AssetsRoot (used by Resources and AssetBundle).</summary>
	internal static class AssetStore
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_textExt = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt", ".lua" };
		static readonly string[] s_imageExt = { ".png", ".jpg", ".jpeg" };

		static string ResourcesDir { get { return Path.Combine(EngineLoop.AssetsRoot, "Resources"); } }

		internal static string Normalize(string path)
		{
			if (path == null) return "";
			path = path.Replace('\\', '/').Trim().TrimStart('/');
			return path;
		}

		internal static void Unload(Object asset)
		{
			// This only drops the asset from the load cache, so a later Load of the same path
			// builds a new object. The object itself is left as it is, unlike Unity, which frees
			// the asset's data.
			if ((object)asset == null || asset is GameObject || asset is Component) return;
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_cache) if ((object)kv.Value == (object)asset) keys.Add(kv.Key);
			foreach (string k in keys) s_cache.Remove(k);
		}

		internal static Object Load(string path, Type type)
		{
			path = Normalize(path);
			if (path.Length == 0) return null;
			string full = Path.Combine(ResourcesDir, path);
			string view = full + ".view";
			bool wantsGo = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);

			if (wantsGo && File.Exists(view))
			{
				GameObject template = (GameObject)Cached("view:" + path, () => ViewLoader.Load(view, LastName(path)));
				if (typeof(Component).IsAssignableFrom(type)) return template.GetComponent(type);
				return template;
			}

			if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
			{
				string file = FindFile(full, s_textExt, true);
				if (file != null)
					return Cached("text:" + path, () => new TextAsset(File.ReadAllBytes(file), LastName(path)));
				if (typeof(TextAsset).IsAssignableFrom(type)) return null;
			}

			Type kind = type;
			if (type == typeof(Object)) kind = GuessType(path);
			if (typeof(Component).IsAssignableFrom(kind))
			{
				GameObject go = (GameObject)Cached("placeholder:GameObject:" + path, () => Placeholder(typeof(GameObject), path, full));
				return go.GetComponent(kind) ?? go.AddComponent(kind);
			}
			return Cached("placeholder:" + kind.Name + ":" + path, () => Placeholder(kind, path, full));
		}

		static Object Cached(string key, Func<Object> make)
		{
			Object o;
			if (s_cache.TryGetValue(key, out o) && o) return o;
			o = make();
			if ((object)o != null) s_cache[key] = o;
			return o;
		}

		static string LastName(string path)
		{
			int slash = path.LastIndexOf('/');
			string n = slash < 0 ? path : path.Substring(slash + 1);
			return n;
		}

		internal static string FindFile(string fullNoExt, string[] exts, bool allowAsIs)
		{
			foreach (string e in exts)
				if (File.Exists(fullNoExt + e)) return fullNoExt + e;
			if (allowAsIs && File.Exists(fullNoExt) && !fullNoExt.EndsWith(".view")) return fullNoExt;
			return null;
		}

		// an untyped load of a missing asset: a "<path>.asset" file may name the type; else the
		// path's words decide (material, font, texture, sound, animation), else a prefab
		static Type GuessType(string path)
		{
			string marker = Path.Combine(ResourcesDir, path) + ".asset";
			if (File.Exists(marker))
			{
				string name = File.ReadAllText(marker).Trim().Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0];
				Type t = Type.GetType("UnityEngine." + name) ?? EngineLoop.FindComponentType(name);
				if (t != null && typeof(Object).IsAssignableFrom(t)) return t;
			}
			if (FindFile(Path.Combine(ResourcesDir, path), s_imageExt, false) != null) return typeof(Texture2D);
			string p = path.ToLowerInvariant();
			string last = LastName(p);
			if (p.Contains("atlas/")) return typeof(GameObject); // an NGUI atlas is a prefab holding a UIAtlas
			if (p.Contains("material") || last.StartsWith("mat_") || last.EndsWith("_mat") || last.EndsWith("mat")) return typeof(Material);
			if (p.Contains("font")) return typeof(Font);
			if (p.Contains("texture") || p.Contains("/tex") || last.StartsWith("tex") || p.Contains("icon") || p.Contains("lightmap")) return typeof(Texture2D);
			if (p.Contains("sound") || p.Contains("audio") || p.Contains("music") || p.Contains("bgm") || p.Contains("sfx")) return typeof(AudioClip);
			if (p.StartsWith("action/") || p.Contains("/anim") || p.Contains("animation")) return typeof(AnimationClip);
			return typeof(GameObject);
		}

		internal static Object Placeholder(Type type, string path, string fullNoExt)
		{
			string name = LastName(path);
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				EngineLoop.s_loadingAsset++;
				// A blank model: no mesh, but an Animation and a CharacterController as every
				// character prefab has, so that the code that animates or places it finds them.
				try { GameObject go = new GameObject(name); go.AddComponent<Animation>(); go.AddComponent<CharacterController>(); return go; }
				finally { EngineLoop.s_loadingAsset--; }
			}
			if (typeof(Texture).IsAssignableFrom(type) && !typeof(RenderTexture).IsAssignableFrom(type))
			{
				Texture2D t = new Texture2D(2, 2);
				string img = FindFile(fullNoExt, s_imageExt, false);
				if (img != null) t.LoadImage(File.ReadAllBytes(img));
				t.name = name;
				return t;
			}
			if (type == typeof(Material)) { Material m = new Material(Shader.Find("Unlit/Texture")); m.name = name; return m; }
			if (type == typeof(Shader)) return Shader.Find(name);
			if (type == typeof(RenderTexture)) { RenderTexture r = new RenderTexture(256, 256, 0); r.name = name; return r; }
			if (type.IsAbstract) return null;
			try
			{
				Object o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			catch (Exception) { return null; }
		}
	}
}

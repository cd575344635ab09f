// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle file on disk stands for a set of
// assets of <AssetsRoot>; LoadFromFile of a missing file is null, as in Unity. A bundle's
// LoadAsset("Assets/Resources/X.prefab") loads like Resources.Load("X"). A bundle file may list
// its asset paths, one a line (LoadAllAssets, GetAllAssetNames).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// A bundle is a plain-text list of asset paths, and each asset is fetched from AssetStore by
	/// its path. All loading is synchronous. s_loaded tracks open bundles by file path, so opening
	/// the same path again fails until Unload.
	/// </summary>
	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
		string[] m_names = new string[0];
		string m_path;

		static AssetBundle Make(byte[] data, string path)
		{
			AssetBundle b = new AssetBundle();
			b.m_path = path;
			b.name = path == null ? "" : Path.GetFileName(path);
			List<string> names = new List<string>();
			if (data != null && data.Length > 0 && Array.IndexOf(data, (byte)0) < 0)
			{
				foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
				{
					string l = line.Trim();
					if (l.Length > 0 && !l.StartsWith("#")) names.Add(l);
				}
			}
			b.m_names = names.ToArray();
			s_loaded.Add(b);
			return b;
		}

		public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }

		/// <summary>
		/// crc and offset are ignored here, while Unity checks the CRC and reads the bundle
		/// starting at the offset.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			foreach (AssetBundle b in s_loaded)
				if (b && b.m_path == path)
				{
					Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
			return Make(File.ReadAllBytes(path), path);
		}

		// a bundle downloaded by WWW
		internal static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : Make(binary, null); }

		/// <summary>"Assets/Resources/UI/X.prefab" → ("UI/X", GameObject).</summary>
		static string ResourcePath(string name, out Type type)
		{
			string n = AssetStore.Normalize(name);
			string ext = Path.GetExtension(n).ToLowerInvariant();
			type = TypeOf(ext);
			if (ext.Length > 0) n = n.Substring(0, n.Length - ext.Length);
			const string prefix = "Assets/Resources/";
			if (n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) n = n.Substring(prefix.Length);
			else if (n.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) n = "../" + n.Substring(7);
			return n;
		}

		static Type TypeOf(string ext)
		{
			switch (ext)
			{
				case ".prefab": return typeof(GameObject);
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".exr": return typeof(Texture2D);
				case ".mat": return typeof(Material);
				case ".ttf": case ".otf": case ".fontsettings": return typeof(Font);
				case ".txt": case ".bytes": case ".xml": case ".json": case ".csv": return typeof(TextAsset);
				case ".anim": return typeof(AnimationClip);
				case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
				case ".shader": return typeof(Shader);
				case ".mesh": case ".fbx": return typeof(Mesh);
				default: return typeof(Object);
			}
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		/// <summary>
		/// Any path that AssetStore can load is returned, whether the bundle lists it or not, where
		/// Unity finds only the bundle's own assets.
		/// </summary>
		public Object LoadAsset(string name, Type type)
		{
			if (m_destroyed) return null;
			Type byExt;
			string path = ResourcePath(name, out byExt);
			if (type == null || type == typeof(Object)) type = byExt;
			Object o = AssetStore.Load(path, type);
			return (object)o != null && type.IsInstanceOfType(o) ? o : null;
		}

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (string n in m_names)
			{
				Object o = LoadAsset(n, typeof(Object));
				if ((object)o != null && type.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			Object[] all = LoadAllAssets(typeof(T));
			T[] r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}

		/// <summary>Loads at once; the request's asset is the bundle's first asset.</summary>
		public AssetBundleRequest LoadAllAssetsAsync()
		{
			AssetBundleRequest r = new AssetBundleRequest();
			Object[] all = LoadAllAssets();
			r.m_asset = all.Length > 0 ? all[0] : null;
			r.Complete();
			return r;
		}

		public bool Contains(string name)
		{
			foreach (string n in m_names) if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		/// <summary>
		/// unloadAllLoadedObjects is ignored here, so assets already loaded stay alive, whereas
		/// Unity destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			s_loaded.Remove(this);
			m_destroyed = true;
		}

	}
}

// Part of the Unity engine stand-in (not a Unity API): builds a prefab template from a .view file
// (COMMON contract): one line per object, "<child path or .> [Component ...]", '#' comments.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		internal static GameObject Load(string file, string rootName)
		{
			EngineLoop.s_loadingAsset++;
			try
			{
				GameObject root = new GameObject(rootName);
				int lineNo = 0;
				foreach (string raw in File.ReadAllLines(file))
				{
					lineNo++;
					string line = raw;
					int hash = line.IndexOf('#');
					if (hash >= 0) line = line.Substring(0, hash);
					line = line.Trim();
					if (line.Length == 0) continue;
					string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					GameObject go = parts[0] == "." ? root : Ensure(root, parts[0]);
					for (int i = 1; i < parts.Length; i++)
					{
						Type t = EngineLoop.FindComponentType(parts[i]);
						if (t == null)
						{
							Debug.LogWarning(file + "(" + lineNo + "): no component type " + parts[i]);
							continue;
						}
						if (go.GetComponent(t) == null || t == typeof(Transform)) go.AddComponent(t);
					}
				}
				return root;
			}
			finally { EngineLoop.s_loadingAsset--; }
		}

		static GameObject Ensure(GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0 || part == ".") continue;
				Transform c = t.Find(part);
				if ((object)c == null)
				{
					GameObject go = new GameObject(part);
					go.transform.SetParent(t, false);
					c = go.transform;
				}
				t = c;
			}
			return t.gameObject;
		}
	}
}

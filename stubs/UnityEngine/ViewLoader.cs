// Part of the Unity engine stand-in (not a Unity API): builds a prefab template from a .view file
// (COMMON contract): one line per object, "<child path or .> [Component ...]", '#' comments, a path or value with spaces in double quotes.
// "name=value" after a component sets that component's field (or property) as a prefab does:
// an int, float, string, bool or enum, a plain record with a name (an atlas's sprite) by that
// name, or a reference to another object of the view by its path ("." the root; a comma list for
// a list or array); before any component, "active=false" saves the object inactive. A '#' inside
// double quotes is part of the value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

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
				List<(object target, string setting, string where)> sets = new List<(object, string, string)>();
				int lineNo = 0;
				foreach (string raw in File.ReadAllLines(file))
				{
					lineNo++;
					string line = raw;
					line = Regex.Match(line, "^(?:[^#\"]|\"[^\"]*\")*").Value;
					line = line.Trim();
					if (line.Length == 0) continue;
					// A path or a value whose words hold spaces is written in double quotes.
					MatchCollection words = Regex.Matches(line, "(?:[^\\s\"]|\"[^\"]*\")+");
					string[] parts = new string[words.Count];
					for (int w = 0; w < parts.Length; w++) parts[w] = words[w].Value.Replace("\"", "");
					GameObject go = parts[0] == "." ? root : Ensure(root, parts[0]);
					object target = go;
					for (int i = 1; i < parts.Length; i++)
					{
						if (parts[i].IndexOf('=') > 0)
						{
							sets.Add((target, parts[i], file + "(" + lineNo + ")"));
							continue;
						}
						Type t = EngineLoop.FindComponentType(parts[i]);
						if (t == null)
						{
							Debug.LogWarning(file + "(" + lineNo + "): no component type " + parts[i]);
							continue;
						}
						Component c = t == typeof(Transform) ? null : go.GetComponent(t);
						target = c ?? go.AddComponent(t);
					}
				}
				// fields are set once every object exists, so a reference may point further down
				foreach (var s in sets) Set(root, s.target, s.setting, s.where);
				return root;
			}
			finally { EngineLoop.s_loadingAsset--; }
		}

		static void Set(GameObject root, object target, string setting, string where)
		{
			int eq = setting.IndexOf('=');
			string name = setting.Substring(0, eq), text = setting.Substring(eq + 1);
			GameObject go = target as GameObject;
			if (go != null)
			{
				if (name == "active") go.m_activeSelf = bool.Parse(text);
				else Debug.LogWarning(where + ": an object sets only active, not " + name);
				return;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Value(root, f.FieldType, text, where)); return; }
				PropertyInfo p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(target, Value(root, p.PropertyType, text, where)); return; }
			}
			Debug.LogWarning(where + ": no field " + name + " on " + target.GetType().Name);
		}

		static object Value(GameObject root, Type type, string text, string where)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type.IsPrimitive) return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			FieldInfo named = typeof(Object).IsAssignableFrom(type) ? null : type.GetField("name");
			if (named != null && named.FieldType == typeof(string)) { object o = Activator.CreateInstance(type); named.SetValue(o, text); return o; }
			Type item = type.IsArray ? type.GetElementType()
				: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (item == null) return Reference(root, type, text, where);
			string[] paths = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			IList list = type.IsArray ? (IList)Array.CreateInstance(item, paths.Length) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < paths.Length; i++)
			{
				object v = Value(root, item, paths[i], where);
				if (type.IsArray) list[i] = v; else list.Add(v);
			}
			return list;
		}

		static object Reference(GameObject root, Type type, string path, string where)
		{
			Transform t = path == "." ? root.transform : root.transform.Find(path);
			if ((object)t == null) { Debug.LogWarning(where + ": no object " + path + " in the view"); return null; }
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			Component c = t.gameObject.GetComponent(type);
			if ((object)c == null) Debug.LogWarning(where + ": " + path + " has no " + type.Name);
			return c;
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

// Part of the Unity engine stand-in (not a Unity API): Object.Instantiate's deep copy of a
// GameObject tree; serialized fields (public or [SerializeField]) are copied member-wise as Unity
// does, with references into the copied tree remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if ((object)srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.OnCloned();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
			List<KeyValuePair<Component, Component>> comps = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			EngineLoop.s_loadingAsset++;
			try
			{
				root = CloneTree(srcGo, null, map, comps);
				foreach (KeyValuePair<Component, Component> p in comps) CopyFields(p.Key, p.Value, map);
			}
			finally { EngineLoop.s_loadingAsset--; }
			root.name = srcGo.name + "(Clone)";

			Transform rt = root.m_transform;
			Transform st = srcGo.m_transform;
			if ((object)parent != null)
			{
				if (worldSpace && !pos.HasValue)
				{
					rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale;
				}
				rt.SetParent(parent, worldSpace);
			}
			else if (!srcGo.m_isAsset && (object)st.m_parent != null)
			{
				rt.localPosition = st.position; rt.localRotation = st.rotation;
			}
			if (pos.HasValue) rt.position = pos.Value;
			if (rot.HasValue) rt.rotation = rot.Value;

			// the copy joins the scene: Awake/OnEnable through its active part
			foreach (object o in map.Values)
			{
				GameObject g = o as GameObject;
				if ((object)g != null) g.m_isAsset = false;
			}
			if (root.activeInHierarchy) EngineLoop.ActivateTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> comps)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_isAsset = true;
			map[src] = dst;
			dst.m_activeSelf = src.m_activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.isStatic = src.isStatic;
			dst.hideFlags = src.hideFlags;
			Transform st = src.m_transform, dt = dst.m_transform;
			map[st] = dt;
			if ((object)parent != null) { dt.m_parent = parent; parent.m_children.Add(dt); }
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component d = EngineLoop.CreateComponent(c.GetType(), dst);
				dst.m_components.Add(d);
				Behaviour sb = c as Behaviour;
				if ((object)sb != null) ((Behaviour)d).m_enabled = sb.m_enabled;
				d.hideFlags = c.hideFlags;
				map[c] = d;
				comps.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in st.m_children)
				if (!child.m_destroyed) CloneTree(child.m_gameObject, dt, map, comps);
			return dst;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// the fields Unity would serialize for this type (engine types: all their own fields)
		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] found;
			if (s_fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					if (t.Assembly == s_engine) { list.Add(f); continue; }
					if (f.IsInitOnly) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_fields[type] = found;
			return found;
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (depth > 7) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSerializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				return !IsCollection(e) && IsSerializable(e, depth + 1);
			}
			if (t.Assembly == s_engine) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsCollection(Type t)
		{
			return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), map, 0));
		}

		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			// Null stays null in the copy, while Unity's serializer cannot keep null in a field of
			// a plain [Serializable] class type and puts a new instance there instead.
			if (value == null) return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
			if (t.IsValueType && t.Assembly == s_engine) return value;
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object o in src) copy.Add(Copy(o, map, depth + 1));
				return copy;
			}
			IDictionary dict = value as IDictionary;
			if (dict != null && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
				return copy;
			}
			if (typeof(Delegate).IsAssignableFrom(t)) return null;
			if (!IsSerializable(t, depth)) return value;
			object obj;
			try { obj = Activator.CreateInstance(t, true); }
			catch (Exception) { obj = RuntimeHelpers.GetUninitializedObject(t); }
			foreach (FieldInfo f in SerializedFields(t)) f.SetValue(obj, Copy(f.GetValue(value), map, depth + 1));
			return obj;
		}
	}
}

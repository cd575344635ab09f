// Part of the Unity engine stand-in (not a Unity API): calls MonoBehaviour messages (Awake, Update,
// SendMessage targets, Invoke targets, ...) by reflection, private methods included, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class MessageCalls
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Assembly s_engine = typeof(Object).Assembly;

		// every method of that name, most derived first, declared outside the engine's base classes
		static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_cache.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); s_cache[type] = byName; }
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t.Assembly != s_engine; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
					// an override is reached through the most derived one already found
					bool hidden = false;
					foreach (MethodInfo seen in list)
						if (seen.GetBaseDefinition() == m.GetBaseDefinition() && m.IsVirtual) { hidden = true; break; }
					if (!hidden) list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
			catch (Exception e) { Debug.LogException(e, c); }
			return null;
		}

		/// <summary>Calls a message with no parameter; returns its result (a Start coroutine).</summary>
		internal static object Call(Component c, string name)
		{
			foreach (MethodInfo m in Find(c.GetType(), name))
				if (m.GetParameters().Length == 0) return Invoke(c, m, null);
			return null;
		}

		internal static bool Has(Component c, string name)
		{
			return Find(c.GetType(), name).Length > 0;
		}

		/// <summary>Calls name(value) or name(); returns the method's result.</summary>
		internal static object CallWithArg(Component c, string name, object value)
		{
			MethodInfo m = Pick(c.GetType(), name, value);
			return m == null ? null : Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		static MethodInfo Pick(Type type, string name, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Find(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
						return m;
				}
				else if (ps.Length == 0 && none == null) none = m;
			}
			return none;
		}

		/// <summary>SendMessage to one component: true when it has a receiver.</summary>
		internal static bool Send(Component c, string name, object value, bool startCoroutines)
		{
			MethodInfo m = Pick(c.GetType(), name, value);
			if (m == null) return false;
			object r = Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			MonoBehaviour mb = c as MonoBehaviour;
			IEnumerator e = r as IEnumerator;
			if (startCoroutines && e != null && (object)mb != null && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
				EngineLoop.StartCoroutine(mb, e, name);
			return true;
		}

		/// <summary>Calls a no-parameter message on every component of t's active subtree.</summary>
		internal static void Broadcast(Transform t, string name)
		{
			if (t.gameObject.m_isAsset) return;
			foreach (Transform d in t.DepthFirst(false))
				foreach (Component c in d.gameObject.m_components.ToArray())
					if (!c.m_destroyed && c is MonoBehaviour) Call(c, name);
		}
	}
}

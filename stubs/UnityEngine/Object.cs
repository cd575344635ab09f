// Stand-in for UnityEngine.Object (Unity engine): base of every engine object; "== null" is true
// for a destroyed object, Destroy/Instantiate/Find work on the stand-in's scene graph.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each engine object gets an id from a shared counter, which also serves as its hash code;
	/// ShallowCopy gives the copy a new id and clears its destroyed flag. A set destroyed flag
	/// makes ==, Equals and the bool conversion treat the object as null. Destroy queues through
	/// EngineLoop, DestroyImmediate removes at once, Instantiate hands off to Cloner, and the Find
	/// methods read EngineLoop's scene objects. DestroyImmediate ignores allowDestroyingAssets,
	/// unlike Unity, which refuses to destroy an asset unless it is true.
	/// </summary>
	public class Object
	{
		static int s_nextId = 1;
		internal int m_instanceId = s_nextId++;
		internal bool m_destroyed;
		string m_objectName = "";

		public virtual string name
		{
			get { return m_objectName; }
			set { m_objectName = value ?? ""; }
		}

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_instanceId = s_nextId++;
			o.m_destroyed = false;
			return o;
		}

		// Instantiate of a non-GameObject asset: the copy takes its own copies of mutable state
		internal virtual void OnCloned() { }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_instanceId; }

		public override int GetHashCode() { return m_instanceId; }

		public override bool Equals(object other)
		{
			if (ReferenceEquals(this, other)) return true;
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return CompareBaseObjects(this, o);
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_destroyed;
			bool bNull = (object)b == null || b.m_destroyed;
			if (aNull && bNull) return true;
			if (aNull || bNull) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_destroyed; }

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_destroyed) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if ((object)obj == null || obj.m_destroyed) return;
			EngineLoop.DestroyNow(obj);
		}


		public static void DontDestroyOnLoad(Object target)
		{
			if ((object)target == null) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go == null) return;
			go.transform.root.gameObject.m_dontDestroy = true;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		// ---- find ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.SceneObjectsOfType(type, false)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>As in Unity, the array's element type is the type asked for.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>(EngineLoop.SceneObjectsOfType(type, false));
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.SceneObjectsOfType(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
	}
}

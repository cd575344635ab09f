// Stand-in for UnityEngine.Transform (Unity engine): parent/children, local and world position,
// rotation and scale, Find by path, sibling order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		// ---- local ----
		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value.Normalized(); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world ----
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return (object)m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = m_localScale;
				for (Transform p = m_parent; (object)p != null; p = p.m_parent) s = Vector3.Scale(s, p.m_localScale);
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		/// <summary>
		/// This is internal here, while Unity makes TransformDirection public.
		/// </summary>
		internal Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation) { position += TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 eulerAngles) { localRotation = m_localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis); }

		public void LookAt(Transform target) { if ((object)target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { if ((object)target != null) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>True when this is `parent` or below it.</summary>
		public bool IsChildOf(Transform parent)
		{
			for (Transform p = this; (object)p != null; p = p.m_parent)
				if ((object)p == (object)parent) return true;
			return false;
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent == (object)m_parent) return;
			for (Transform p = newParent; (object)p != null; p = p.m_parent)
				if ((object)p == this) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = newParent;
			if ((object)newParent != null)
			{
				newParent.m_children.Add(this);
				if (!m_gameObject.m_isAsset) m_gameObject.m_dontDestroy = false;
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
			}
			bool nowActive = m_gameObject.activeInHierarchy;
			if (wasActive != nowActive)
			{
				// the active state of the subtree changed with the parent
				if (nowActive) EngineLoop.ActivateTree(m_gameObject);
				else
				{
					// deactivate as if the old parent chain were still there
					Transform np = m_parent; m_parent = null;
					EngineLoop.DeactivateTree(m_gameObject);
					m_parent = np;
				}
			}
			MessageCalls.Broadcast(this, "OnTransformParentChanged");
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public Transform Find(string name)
		{
			if (name == null) return null;
			if (name.Length == 0) return this;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.m_parent; if ((object)t == null) return null; continue; }
				Transform found = null;
				foreach (Transform c in t.m_children)
					if (!c.m_destroyed && c.name == part) { found = c; break; }
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}

		[Obsolete("use Find")]
		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// A transform with no parent gives 0 here, unlike Unity, where a root's index is its place
		/// among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex()
		{
			if ((object)m_parent != null) return m_parent.m_children.IndexOf(this);
			return 0;
		}

		public void SetSiblingIndex(int index)
		{
			// Roots are left where they are here, while Unity reorders them among the scene's root
			// objects.
			if ((object)m_parent == null) return;
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		/// <summary>
		/// This iterates a copy of the child list, so children added or removed during the loop do
		/// not change it. Unity's enumerator reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// this transform then every descendant, depth first; inactive subtrees skipped unless asked
		internal IEnumerable<Transform> DepthFirst(bool includeInactive)
		{
			if (m_destroyed) yield break;
			if (!includeInactive && !m_gameObject.activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in m_children.ToArray())
				foreach (Transform d in c.DepthFirst(includeInactive)) yield return d;
		}
	}
}

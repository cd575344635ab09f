// Stand-in for Unity's physics (Unity engine): colliders keep their shape, rigid bodies their
// settings; there is no physics world: RaycastAll hits the live colliders' bounds of the masked
// layers, the other casts hit nothing. Each fixed step a character
// controller inside a trigger collider sends OnTriggerEnter/Stay/Exit to both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		static Dictionary<int, string> s_project;

		internal static string LayerToName(int layer)
		{
			if (layer >= 0 && layer < s_names.Length) return s_names[layer];
			return EngineLoop.Setting("layer" + layer, ProjectLayer(layer));
		}

		/// <summary>The project's own layer names, as Unity's tag manager keeps them: assets/layers.txt,
		/// "number name" a line.</summary>
		static string ProjectLayer(int layer)
		{
			if (s_project == null)
			{
				s_project = new Dictionary<int, string>();
				string file = System.IO.Path.Combine(EngineLoop.AssetsRoot, "layers.txt");
				if (System.IO.File.Exists(file))
					foreach (string line in System.IO.File.ReadAllLines(file))
					{
						string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						int n;
						if (parts.Length == 2 && int.TryParse(parts[0], out n)) s_project[n] = parts[1];
					}
			}
			string name;
			return s_project.TryGetValue(layer, out name) ? name : "";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
				if (LayerToName(i) == layerName && layerName.Length > 0) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
	}


	public class Collider : Component
	{
		internal static readonly List<Collider> s_all = new List<Collider>();
		public Collider() { s_all.Add(this); }
		bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!m_enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			hitInfo.m_Point = ray.GetPoint(d);
			hitInfo.m_Distance = d;
			hitInfo.m_Collider = this;
			// The normal is the reversed ray direction, not the surface normal that Unity reports.
			hitInfo.m_Normal = -ray.direction;
			return true;
		}

	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				// The box is scaled but kept axis-aligned, ignoring rotation, whereas Unity's
				// bounds enclose the rotated box.
				Vector3 c = transform.TransformPoint(center);
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(c, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Moves without collisions: Move adds the motion to the position.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		bool m_grounded = true;

		public CollisionFlags Move(Vector3 motion)
		{
			// No collider stops the motion and the result is always None, whereas Unity's Move
			// stops at colliders and reports which sides were touched.
			transform.position += motion;
			return CollisionFlags.None;
		}

		public bool SimpleMove(Vector3 speed)
		{
			// No gravity is added, unlike Unity's SimpleMove, and the result is always true
			// because m_grounded never changes.
			speed.y = 0f;
			Move(speed * Time.deltaTime);
			return m_grounded;
		}
	}


	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public static class Physics
	{
		static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static bool Live(Collider c)
		{
			return c && c.enabled && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy;
		}

		/// <summary>The trigger messages of one fixed step: a character controller whose position is
		/// inside a trigger collider's bounds touches it.</summary>
		internal static void SimulateTriggers()
		{
			Collider.s_all.RemoveAll(c => !c);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in Collider.s_all)
			{
				if (!trigger.isTrigger || !Live(trigger)) continue;
				// Only the controller's transform position is tested, not its capsule, and no
				// rigidbody is needed to get trigger messages.
				foreach (Collider c in Collider.s_all)
					if (c is CharacterController && Live(c) && c.gameObject != trigger.gameObject && trigger.bounds.Contains(c.transform.position))
						now.Add(new KeyValuePair<Collider, Collider>(trigger, c));
			}
			foreach (KeyValuePair<Collider, Collider> p in now)
			{
				string message = s_touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
				if (Live(p.Key) && Live(p.Value)) p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
				if (Live(p.Key) && Live(p.Value)) p.Value.gameObject.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
			}
			foreach (KeyValuePair<Collider, Collider> p in s_touching)
			{
				if (now.Contains(p)) continue;
				if (p.Key) p.Key.gameObject.SendMessage("OnTriggerExit", p.Value, SendMessageOptions.DontRequireReceiver);
				if (p.Value) p.Value.gameObject.SendMessage("OnTriggerExit", p.Key, SendMessageOptions.DontRequireReceiver);
			}
			s_touching = now;
		}

		/// <summary>
		/// Every Raycast overload returns false with an empty hit, whereas Unity casts against the
		/// scene's colliders.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		/// <summary>
		/// Mask -1 keeps the Ignore Raycast layer, which Unity's default mask leaves out, and
		/// triggers are always skipped, whereas Unity hits them by default.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, -1); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, -1); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }

		/// <summary>Every live, non-trigger collider of the mask's layers whose bounds the ray meets
		/// within maxDistance (in no set order, as Unity's).</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Collider.s_all.RemoveAll(c => !c);
			foreach (Collider c in Collider.s_all.ToArray())
			{
				RaycastHit hit;
				if (Live(c) && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance))
					hits.Add(hit);
			}
			return hits.ToArray();
		}
		/// <summary>
		/// Every Linecast overload returns false, whereas Unity tests the segment against
		/// colliders.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Network.Messages;
using UniScene;

namespace MapElement
{
    /// <summary>
    /// An object placed in a map by the map editor (trigger, spawn point, npc or monster stub,
    /// waypoint, blocker). It belongs to the active scene (m_scene) while it is enabled. Its
    /// record in the map file is written by Serialize: position, rotation, name (32 bytes), id;
    /// subclasses append their own fields. SaveData/LoadData keep the runtime state.
    /// </summary>
    public class SceneObject : MonoBehaviour
    {
        public int m_id = -1;
        public string m_name = string.Empty;
        /// <summary>Draw the editor gizmos.</summary>
        public bool m_debugDraw;
        protected PelnoTra.Scene m_scene;
        protected Transform m_prefabInstance;
        bool m_initialized;

        public PelnoTra.Scene scene { get { return m_scene; } }

        protected virtual void Awake()
        {
            Initialize(global::WorldState.activeScene);
        }

        protected virtual void OnDestroy()
        {
            Uninitialize();
        }

        /// <summary>Attaches the object to `scene`.</summary>
        public void Initialize(PelnoTra.Scene scene)
        {
            if (m_initialized) return;
            m_scene = scene;
            m_initialized = true;
            OnInitilaize();
        }

        public void Uninitialize()
        {
            if (!m_initialized) return;
            OnUninitialize();
            m_initialized = false;
            m_scene = null;
        }

        protected virtual void OnInitilaize() { }
        protected virtual void OnUninitialize() { }

        /// <summary>Shows the model at `prefabPath` under this object (a preview in the editor); false when it does not load.</summary>
        protected bool LoadPrefab(string prefabPath)
        {
            if (m_prefabInstance != null)
            {
                Destroy(m_prefabInstance.gameObject);
                m_prefabInstance = null;
            }
            UnityEngine.Object prefab = Resources.Load(prefabPath);
            if (prefab == null)
                return false;
            GameObject go = Instantiate(prefab) as GameObject;
            if (go == null)
                return false;
            m_prefabInstance = go.transform;
            m_prefabInstance.parent = transform;
            m_prefabInstance.localPosition = Vector3.zero;
            m_prefabInstance.localRotation = Quaternion.identity;
            return true;
        }

        public virtual void Serialize(BinaryWriter w)
        {
            MessageSerializer.Write_Vector3(w, transform.position);
            MessageSerializer.Write_Quaternion(w, transform.rotation);
            MessageSerializer.Write_StringFixSize(w, string.IsNullOrEmpty(m_name) ? name : m_name, 32);
            MessageSerializer.Write_Int32(w, m_id);
        }

        public virtual void Deserialize(BinaryReader r)
        {
            transform.position = MessageSerializer.Read_Vector3(r);
            transform.rotation = MessageSerializer.Read_Quaternion(r);
            m_name = MessageSerializer.Read_StringFixSize(r, 32);
            m_id = MessageSerializer.Read_Int32(r);
            if (!string.IsNullOrEmpty(m_name))
                name = m_name;
        }

        /// <summary>Runtime state: whether the object is active.</summary>
        public virtual void SaveData(BinaryWriter w)
        {
            MessageSerializer.Write_Int32(w, gameObject.activeSelf ? 1 : 0);
        }

        public virtual void LoadData(BinaryReader r)
        {
            gameObject.SetActive(MessageSerializer.Read_Int32(r) != 0);
        }
    }

    /// <summary>An object that reacts to triggers (a blocker that opens or closes).</summary>
    public interface ITriggerBehavior
    {
    }

    /// <summary>A collection (gatherable object) placed in the map; the server spawns the real one.</summary>
    public class CollectionStub : SceneObject
    {
        public bool LoadModel()
        {
            return LoadPrefab(PelnoTra.RoleLoader.EntityInfo.GetResourcePath(Database.Cfgobject.Get(m_id)));
        }
    }

    /// <summary>A named point of the map (arrival points of portals, spawn places); `forward` is its facing.</summary>
    public class WayPointNode
    {
        public string name = string.Empty;
        public int id = -1;
        public Vector3 pos;
        public Vector3 forward;
        public List<int> edges = new List<int>();
    }

    /// <summary>A waypoint placed in the map; its record adds the (empty) edge and path lists.</summary>
    public class WayPoint : SceneObject
    {
        readonly WayPointNode m_node = new WayPointNode();

        /// <summary>The waypoint as a node: name, position and facing.</summary>
        public WayPointNode node
        {
            get
            {
                m_node.name = string.IsNullOrEmpty(m_name) ? name : m_name;
                m_node.id = m_id;
                m_node.pos = transform.position;
                m_node.forward = transform.forward;
                return m_node;
            }
        }

        public override void Serialize(BinaryWriter w)
        {
            base.Serialize(w);
            MessageSerializer.Write_Int32(w, m_node.edges.Count);
            for (int i = 0; i < m_node.edges.Count; ++i)
                MessageSerializer.Write_Int32(w, m_node.edges[i]);
            MessageSerializer.Write_Int32(w, 0);
        }

        public override void Deserialize(BinaryReader r)
        {
            base.Deserialize(r);
            int n = MessageSerializer.Read_Int32(r);
            m_node.edges.Clear();
            for (int i = 0; i < n; ++i)
                m_node.edges.Add(MessageSerializer.Read_Int32(r));
            MessageSerializer.Read_Int32(r);
        }
    }

    /// <summary>Reads a map's waypoint file and places its waypoints under the given root.</summary>
    public static class WayPointPlanData
    {
        public static void LoadWayPointDate(GameObject root, string fileName)
        {
            if (root == null || string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return;
            using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
            {
                int count = MessageSerializer.Read_Int32(r);
                for (int i = 0; i < count && r.BaseStream.Position < r.BaseStream.Length; ++i)
                {
                    GameObject go = new GameObject("WayPoint");
                    go.transform.parent = root.transform;
                    WayPoint wp = go.AddComponent<WayPoint>();
                    wp.Deserialize(r);
                }
            }
        }
    }
}

/*
 * Holds map objects placed in the editor: two plain record types filled from a binary stream, and
 * monster and NPC stub components. The stubs look up their config entry by the inherited m_id,
 * both to pick a prefab path in LoadModel and to refresh m_name just before the base class writes
 * itself. In edit mode, Start first makes sure an ObjectSerializer is attached, because
 * ObjectSerializer.SerializeGameObject writes only objects that carry one, and then loads the
 * model.
 */
using UnityEngine;
using System.IO;
using Network.Messages;

namespace MapElement
{
    public class CollectionData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;
        public float m_direction = 0f;

        /// <summary>
        /// Reads one record in a fixed order: a Vector3 position, a Quaternion of which only the y
        /// component is kept in m_direction, a 32-byte name field, then an Int32 id. When
        /// needReadName is false, the name bytes are skipped with a Seek so the id is still read at
        /// the right offset. The result then reports whatever m_name already held, which is false
        /// on a fresh instance.
        /// </summary>
        public bool FillData(BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);

            Quaternion q = MessageSerializer.Read_Quaternion(r);
            m_direction = q.y;

            if (needReadName)
                m_name = MessageSerializer.Read_StringFixSize(r, 32);
            else
                r.BaseStream.Seek(32L, SeekOrigin.Current);
            m_id = MessageSerializer.Read_Int32(r);
            return !string.IsNullOrEmpty(m_name);

        }
    }
    public class UseableObjData
    {
        public string m_name = string.Empty;
        public int m_id = -1;
        public Vector3 m_pos = Vector3.zero;
        public string m_appendMsg = string.Empty;
        public float m_direction = 0f;

        /// <summary>
        /// Same stream layout and same result rule as CollectionData.FillData.
        /// </summary>
        public bool FillData(BinaryReader r, bool needReadName)
        {
            m_pos = MessageSerializer.Read_Vector3(r);
            Quaternion q = MessageSerializer.Read_Quaternion(r);
            m_direction = q.y;
            if (needReadName)
                m_name = MessageSerializer.Read_StringFixSize(r, 32);
            else
                r.BaseStream.Seek(32L, SeekOrigin.Current);
            m_id = MessageSerializer.Read_Int32(r);
            return !string.IsNullOrEmpty(m_name);

        }
    }

    [ExecuteInEditMode]
    [AddComponentMenu("GameMapEditer/MapObject/MonsterStub")]
    public class MonsterStub : SceneObject
    {
        private Transform m_instance = null;

        private void Start()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer serializer = this.gameObject.GetComponent<ObjectSerializer>();
                if (serializer == null)
                {
                    serializer = this.gameObject.AddComponent<ObjectSerializer>();
                }

                LoadModel();
            }
        }

        /// <summary>
        /// Returns false when m_id has no monster config entry or when its Animation list is empty.
        /// Otherwise the prefab path is built from the first entry: Animation[0] "x" gives
        /// "Prefab/role/monster/m_x", and the result of LoadPrefab is returned.
        /// </summary>
        public bool LoadModel()
        {
            Database.Cfgmonster info = Database.Cfgmonster.GetFromDict(m_id);
            if (info != null)
            {
                if (info.Animation.Length > 0)
                {
                    string prefabPath = "Prefab/role/monster/m_" + info.Animation[0];
                    return LoadPrefab(prefabPath);
                }
            }
            return false;
        }

        public void BindInstance(Transform instance)
        {
            m_instance = instance;
        }

        /// <summary>
        /// Copies the config's ShowName into m_name before the base write, so the saved name
        /// follows the config. When there is no entry, the current name is kept.
        /// </summary>
        public override void Serialize(BinaryWriter w)
        {
            Database.Cfgmonster info = Database.Cfgmonster.GetFromDict(m_id);
            if (info != null)
            {
                m_name = info.ShowName;
            }
            base.Serialize(w);
        }

        void OnDrawGizmos()
        {
            if (!m_debugDraw)
                return;
            if (Application.isPlaying)
                return;
            // Draws a green marker of radius 0.5 in the editor only, when debug drawing is on and
            // the stub has no child objects, so an empty stub stays visible in the scene.
            if (this.transform.childCount == 0)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(this.transform.position, 0.5f);
            }
        }
    }

    [ExecuteInEditMode]
    [AddComponentMenu("GameMapEditer/MapObject/NpcStub")]
    public class NpcStub : SceneObject
    {

        /// <summary>
        /// Works like MonsterStub.LoadModel but uses the NPC config's model field: model "y" gives
        /// "Prefab/role/npc/n_y". A missing entry or an empty model returns false.
        /// </summary>
        public bool LoadModel()
        {
            Database.Cfgnpc info = Database.Cfgnpc.Get(m_id);
            if (info != null)
            {
                if (!string.IsNullOrEmpty(info.model))
                {
                    string prefabPath = "Prefab/role/npc/n_" + info.model;
                    return LoadPrefab(prefabPath);
                }
            }
            return false;
        }

        private void Start()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer serializer = this.gameObject.GetComponent<ObjectSerializer>();
                if (serializer == null)
                {
                    serializer = this.gameObject.AddComponent<ObjectSerializer>();
                }

                LoadModel();
            }
        }

        void OnDrawGizmos()
        {
            if (!m_debugDraw)
                return;
            if (Application.isPlaying)
                return;
            if (this.transform.childCount == 0)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(this.transform.position, 0.5f);
            }
        }

        /// <summary>
        /// Saves the NPC config's refname as m_name when an entry exists, then lets the base class
        /// write.
        /// </summary>
        public override void Serialize(BinaryWriter w)
        {
            Database.Cfgnpc info = Database.Cfgnpc.Get(m_id);
            if (info != null)
            {
                m_name = info.refname;
            }
            base.Serialize(w);
        }
    }
}

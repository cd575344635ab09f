/*
 * Editor placeholder for a usable map object. In edit mode it adds an ObjectSerializer if missing
 * and loads a preview model chosen by the object's m_id through the Cfgobject config. A green
 * sphere marks it while it has no child objects.
 */
using UniScene;
using UnityEngine;

namespace MapElement
{
    [ExecuteInEditMode]
    [AddComponentMenu("GameMapEditer/MapObject/UseableObjStub")]
    public class UseableObjStub : SceneObject {
        /// <summary>
        /// Returns false when no config row exists for m_id. Otherwise it returns LoadPrefab's
        /// result for "Prefab/object/" followed by the row's animation value.
        /// </summary>
        public bool LoadModel() {
            Database.Cfgobject objectCfg = Database.Cfgobject.Get(m_id);
            if (objectCfg == null)
                return false;
            return LoadPrefab("Prefab/object/" + objectCfg.animation);
        }

        void Start()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer serializer = gameObject.GetComponent<ObjectSerializer>();
                if (serializer == null)
                {
                    serializer = gameObject.AddComponent<ObjectSerializer>();
                }
                LoadModel();
            }
        }

        void OnDrawGizmos()
        {
            if (!m_debugDraw || Application.isPlaying)
                return;
            // Having no children means no model is shown, so the sphere keeps the stub visible and
            // selectable.
            if (transform.childCount == 0)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(transform.position, 0.5f);
            }
        }
    }
}

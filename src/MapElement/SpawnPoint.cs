/*
 * Marks a spawn location on a map. In the editor it makes sure the object has an ObjectSerializer
 * when enabled. With debug drawing on, it draws a small magenta sphere at its position.
 */
using UniScene;
using UnityEngine;

namespace MapElement
{
    [ExecuteInEditMode]
    [AddComponentMenu("GameMapEditer/MapObject/SpawnPoint")]
    public class SpawnPoint : SceneObject {
        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                ObjectSerializer serializer = gameObject.GetComponent<ObjectSerializer>();
                if (serializer == null)
                {
                    serializer = gameObject.AddComponent<ObjectSerializer>();
                }
            }
        }

        void OnDrawGizmos()
        {
            if (!m_debugDraw)
                return;
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(transform.position, 0.2f);
        }
    }
}

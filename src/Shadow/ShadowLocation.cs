/*
 * Requests a ground shadow from the shared ShadowManager every frame, passing radius times 3.5; a
 * radius of 2 gives 7, which the manager caps at 4.
 */
using UnityEngine;

namespace Shadow {
    public class ShadowLocation : MonoBehaviour {
        public float radius = 1f;
        Transform _thisTransform;
        public bool isLocalPlayer;
        void Start() {
            _thisTransform = transform;
        }
        void Update() {
            ShadowManager.Instance().RequestNode(_thisTransform.position, radius * 3.5f, isLocalPlayer);
        }
    }
}

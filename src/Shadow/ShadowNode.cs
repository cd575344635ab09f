using UnityEngine;

namespace Shadow {
    /// <summary>
    /// Per-slot state. arrPoint holds the centre at index 0 and the rim points at +x, -z, -x, +z.
    /// </summary>
    class ShadowNode {
        /// <summary>
        /// 是否被请求
        /// </summary>
        public bool requested;
        /// <summary>
        /// 半径
        /// </summary>
        public float radius = 1;
        /// <summary>
        /// 脏的，需要重算点位置
        /// </summary>
        public bool dirty = true;
        /// <summary>
        /// 点的位置份五个
        /// </summary>
        public Vector3[] arrPoint = new Vector3[5];
        /// <summary>
        /// 世界坐标
        /// </summary>
        public Vector3 pos;

        /// <summary>
        /// Matching key for non-player slots, computed as x * 100000 + z; slot 0 ignores it.
        /// </summary>
        public float posCode;
    }
}

using UnityEngine;

namespace Common
{
    /// <summary>
    /// Component that keeps any object attached to a UI object (a list row, an icon), so a click
    /// handler can read back what the row shows.
    /// </summary>
    public class UICustomDataHolder : MonoBehaviour
    {
        public object data;

        /// <summary>
        /// The holder on go, added when missing.
        /// </summary>
        public static UICustomDataHolder Get(GameObject go)
        {
            if (go == null)
            {
                return null;
            }
            UICustomDataHolder holder = go.GetComponent<UICustomDataHolder>();
            if (holder == null)
            {
                holder = go.AddComponent<UICustomDataHolder>();
            }
            return holder;
        }
    }
}

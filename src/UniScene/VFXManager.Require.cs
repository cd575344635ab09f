using UnityEngine;

namespace UniScene
{
    public partial class VFXManager
    {
        /// <summary>The effect component of type T on `go`, added when missing.</summary>
        static T Require<T>(GameObject go) where T : VFXBase
        {
            if (go == null)
                return null;
            T vfx = go.GetComponent<T>();
            if (vfx == null)
                vfx = go.AddComponent<T>();
            return vfx;
        }
    }
}

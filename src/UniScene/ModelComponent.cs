using System;

namespace UniScene
{
    /// <summary>Components a loaded model gets (GameAssetsLoader.InitCommonWithLayer); combine as flags.</summary>
    [Flags]
    public enum ModelComponent
    {
        None = 0,
        Collider = 1,
        AnimEventDispatcher = 2,
        Shadow = 4,
        VFXPlayer = 8,
        HitGrass = 16,
        All = Collider | AnimEventDispatcher | Shadow | VFXPlayer | HitGrass,
    }
}

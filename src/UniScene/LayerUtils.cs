/*
 * Gives the Unity layer numbers used by the game's objects as constants and converts a layer to
 * its ray-cast bit mask, one bit per layer.
 */
namespace UniScene
{
    /// <summary>The rendering layers of the game's objects.</summary>
    public static class LayerUtils
    {
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int IgnoreRaycast = 2;
        public const int UI = 5;
        public const int UITop = 8;
        public const int UIRole = 9;
        public const int Role = 10;
        public const int LocalPlayer = 11;
        public const int RemotePlayer = 12;
        public const int SceneObject = 13;
        public const int MissionObjection = 14;
        public const int UnselectableObj = 15;
        public const int Trigger = 16;
        public const int TerrainMesh = 17;
        public const int TerrainPath = 18;
        /// <summary>
        /// Highest layer Unity allows, 31.
        /// </summary>
        public const int Destroyed = 31;

        /// <summary>Mask of the walkable terrain (for ground ray casts).</summary>
        public const int TerrainPath_Mask = 1 << TerrainMesh | 1 << TerrainPath;

        /// <summary>
        /// Layer n owns bit n, so SceneObject 13 gives 1 &lt;&lt; 13 = 8192; combine masks with |.
        /// </summary>
        public static int LayerToMask(int layer)
        {
            return 1 << layer;
        }
    }
}

using AresResources;

namespace Common
{
    /// <summary>
    /// Process-wide switches: where resources load from, offline mode (no game server), and the
    /// selection and item-check settings the entities read.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Resources load through Resources.Load from the assets folder, not from bundles.
        /// </summary>
        public static GAMELOADMODE LoadMode = GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE;

        /// <summary>
        /// True while the client plays without a game server; entering a map through the server
        /// clears it.
        /// </summary>
        public static bool OffLineMode = false;

        /// <summary>
        /// A target is selected only by a second click on it.
        /// </summary>
        public static bool DoubleSelect = false;

        /// <summary>
        /// Facts about the local player that item checks compare against.
        /// </summary>
        public static class ItemCheck
        {
            /// <summary>
            /// The local player's career, 0 outside the world.
            /// </summary>
            public static int GetCareer
            {
                get
                {
                    PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
                    return lp != null ? (int)lp.GetProp_Career() : 0;
                }
            }
        }
    }
}

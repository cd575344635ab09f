namespace Common
{
    /// <summary>
    /// Server switches that guard features which must not run in some situations.
    /// </summary>
    public static class Robust
    {
        /// <summary>
        /// Numbers of the server bits of these switches.
        /// </summary>
        public static class SettingCMD
        {
            /// <summary>
            /// Set while the cross-server features are available.
            /// </summary>
            public const uint CROSSVALID = 1673660;
        }
    }
}

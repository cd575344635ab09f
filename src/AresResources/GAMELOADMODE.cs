using UnityEngine;

namespace AresResources
{
    /// <summary>
    /// Where the game loads its resources from. GAMELOADMODE_NOT_BUNDLE loads everything through
    /// Resources (the editor's way, and this build's); the others read asset bundles, from the
    /// package (BYPACKAGE, RELEASE) or from local files (LOCAL, GAMELOADMODE_LOCALFILE).
    /// </summary>
    public enum GAMELOADMODE
    {
        GAMELOADMODE_NOT_BUNDLE = 0,
        GAMELOADMODE_LOCALFILE = 1,
        LOCAL = 2,
        BYPACKAGE = 3,
        RELEASE = 4,
    }

    /// <summary>
    /// The platforms the resources are built for.
    /// </summary>
    public enum PlatformType
    {
        Editor = 0,
        Android = 1,
        IOS = 2,
        Windows = 3,
        Linux = 4,
        OSX = 5,
    }

    public static class PlatformTypeCompare
    {
        /// <summary>
        /// The platform the program runs on.
        /// </summary>
        public static PlatformType CurrentPlatformType
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return PlatformType.Android;
                    case RuntimePlatform.IPhonePlayer:
                        return PlatformType.IOS;
                    case RuntimePlatform.WindowsPlayer:
                        return PlatformType.Windows;
                    case RuntimePlatform.OSXPlayer:
                        return PlatformType.OSX;
                    case RuntimePlatform.LinuxPlayer:
                        return PlatformType.Linux;
                    default:
                        return PlatformType.Editor;
                }
            }
        }

        /// <summary>
        /// True when the program runs on the given platform.
        /// </summary>
        public static bool PlatformTypeIsSame(PlatformType type)
        {
            return CurrentPlatformType == type;
        }
    }
}

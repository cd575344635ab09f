using System.IO;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Folders of the game's files. Resources and the config database are read from the asset
    /// root: the data folder (the assets folder) when loading without bundles, otherwise the
    /// writable folder that updates download into.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Folder of config.bt under the asset root.
        /// </summary>
        public const string DataBaseFolder = "";

        private static string s_assetRoot;

        /// <summary>
        /// Writable folder that downloaded resources go to.
        /// </summary>
        public static string WritableAssetsPath
        {
            get { return Application.persistentDataPath + "/Assets"; }
        }

        /// <summary>
        /// The folder resources are read from (no trailing slash); computed on first call.
        /// </summary>
        public static string GetAssetRoot()
        {
            if (s_assetRoot == null)
            {
                s_assetRoot = Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE
                    ? Application.dataPath
                    : WritableAssetsPath;
                s_assetRoot = s_assetRoot.Replace('\\', '/').TrimEnd('/');
            }
            return s_assetRoot;
        }

        /// <summary>
        /// The file that maps obfuscated asset path segments to their names.
        /// </summary>
        public static string AssetsPathMappingConfigPath
        {
            get { return GetAssetRoot() + "/AssetsPathMapping.txt"; }
        }

        /// <summary>
        /// Creates the folder of a file path if missing.
        /// </summary>
        public static void EnsureFolder(string filePath)
        {
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}

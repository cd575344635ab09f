using System;
using System.Collections.Generic;
using UnityEngine;

namespace Res
{
    /// <summary>
    /// Stages of a resource load in ResManager.
    /// </summary>
    public enum ResUnitStatus
    {
        None = 0,
        UpdateSystemLoading = 1,
        BundleLoaded = 2,
        AssetLoading = 3,
        AssetLoaded = 4,
        Failed = 5,
    }

    /// <summary>
    /// One resource ResManager is loading: its path, the stage wanted (bundle or asset) and
    /// reached, the loaded bundle and asset, and the callbacks waiting for it.
    /// </summary>
    public class ResUnit
    {
        public string path;
        public string lowerPath;
        public ResUnitStatus status = ResUnitStatus.None;
        public ResUnitStatus targetStatus = ResUnitStatus.AssetLoaded;
        public byte priority;
        public AssetBundle bundle;
        public UnityEngine.Object asset;
        public AssetBundleRequest abRequest;
        public readonly List<Action<UnityEngine.Object, string, object[]>> listCallback = new List<Action<UnityEngine.Object, string, object[]>>();
        public readonly List<object[]> listCallbackParams = new List<object[]>();

        /// <summary>
        /// True once the wanted stage is reached or the load failed.
        /// </summary>
        public bool isLoadOk
        {
            get { return status == targetStatus || status == ResUnitStatus.Failed; }
        }

        public void Init(string path, ResUnitStatus target, byte priority)
        {
            this.path = path;
            this.lowerPath = path != null ? path.ToLower() : string.Empty;
            this.targetStatus = target;
            this.priority = priority;
            this.status = ResUnitStatus.None;
        }

        /// <summary>
        /// Forgets everything so the unit can be reused.
        /// </summary>
        public void Clear()
        {
            path = null;
            lowerPath = null;
            status = ResUnitStatus.None;
            targetStatus = ResUnitStatus.AssetLoaded;
            priority = 0;
            bundle = null;
            asset = null;
            abRequest = null;
            listCallback.Clear();
            listCallbackParams.Clear();
        }
    }

    /// <summary>
    /// The bundles shipped inside the package (the "ab" file list of the streaming assets).
    /// </summary>
    public static class ABFolderTree
    {
        public const string FolderName = "ab";

        /// <summary>
        /// Index of the packaged file at path (relative to the asset root, e.g.
        /// "/ab/resources/ui/x.upg"), or -1 when the package lacks it.
        /// </summary>
        public static int GetFileIndex(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return -1;
            }
            Game.FileTree tree = Game.ResFileTree.CacheTree(Application.streamingAssetsPath + "/" + FolderName);
            return tree != null ? tree.GetFileIndex(path.TrimStart('/')) : -1;
        }
    }
}

using System;
using System.Collections;
using System.IO;
using Common;
using UnityEngine;

namespace Selrifen.Code.Logic
{
    /// <summary>
    /// Fetches resource bundles that are not installed yet. This build has no update server:
    /// a bundle is available exactly when its file exists (or, when resources load from the
    /// assets folder, always), and a download request reports whether the file is there, one
    /// frame later.
    /// </summary>
    public class UpdateSystem : global::Singleton<UpdateSystem>
    {
        public delegate void DownloadCallback(string path, bool result, object arg);

        private bool m_backDownloadStarted;

        public bool backDownloadStarted
        {
            get { return m_backDownloadStarted; }
        }

        /// <summary>
        /// Asks for the bundle at path; callback gets the path, whether it is available, and arg.
        /// </summary>
        public void DownloadRes(string path, DownloadCallback callback, object arg)
        {
            bool ok = !string.IsNullOrEmpty(path) && File.Exists(path);
            if (!ok)
            {
                ULogFile.sharedInstance.LogWarningEx("UpdateLog", "Resource not installed and no update server: {0}", path);
            }
            if (callback != null)
            {
                Root.coro.StartCoroutine(Answer(callback, path, ok, arg));
            }
        }

        private static IEnumerator Answer(DownloadCallback callback, string path, bool ok, object arg)
        {
            yield return null;
            callback(path, ok, arg);
        }

        /// <summary>
        /// True when the map's scene can be loaded: its bundle file exists, or scenes load from
        /// the assets folder.
        /// </summary>
        public bool CheckSceneResExist(int mapId, string scenePath)
        {
            return Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE
                || (!string.IsNullOrEmpty(scenePath) && File.Exists(scenePath));
        }

        /// <summary>
        /// Calls onExist when the map's scene can be loaded; otherwise the missing bundle is only
        /// logged, since there is no update server to fetch it from.
        /// </summary>
        public void CheckSceneResExist(int mapId, string scenePath, Action onExist)
        {
            if (CheckSceneResExist(mapId, scenePath))
            {
                if (onExist != null)
                {
                    onExist();
                }
                return;
            }
            ULogFile.sharedInstance.LogWarningEx("UpdateLog", "Scene of map {0} not installed and no update server: {1}", mapId, scenePath);
        }

        /// <summary>
        /// Prepares the next map's resources; nothing is missing that could be fetched.
        /// </summary>
        public void DownloadNextSceneRes(int mapId)
        {
            ULogFile.sharedInstance.LogEx("UpdateLog", "Next scene {0}: resources are installed", mapId);
        }

        /// <summary>
        /// Starts the background download of the remaining resources (none to fetch here).
        /// </summary>
        public void InitialBackDownload()
        {
            m_backDownloadStarted = true;
        }
    }
}

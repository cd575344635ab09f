/*
 * A Unity component singleton that loads assets from Resources, from asset bundle files on disk,
 * or asynchronously after the update system has downloaded them. Each asynchronous request becomes
 * a ResUnit in listResUnit, keyed by its lower-cased path and kept in descending priority order.
 * Callers asking for the same path share one unit, and each caller's callback is queued on it.
 * LoadFromUpdateSystem asks for the ".upg" bundle; its callback opens the bundle and marks the
 * unit BundleLoaded. Update then starts asset loading for one unit at a time, fires the callbacks
 * of finished units and returns them to listResUnitUnused for reuse. The synchronous loaders skip
 * the queue apart from reading a queued unit's current asset.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using Selrifen.Update.Manager;
using UniScene;

namespace Res
{
    public class ResManager : MonoBehaviour
    {
        /// <summary>
        /// Requests still in progress, sorted by descending priority through GetInsertIndex; Update
        /// scans from the front, so higher priorities are served first.
        /// </summary>
        private List<ResUnit> listResUnit = new List<ResUnit>();
        /// <summary>
        /// Pool of cleared ResUnit objects; GetNewResUnit takes from it before allocating a new
        /// one.
        /// </summary>
        private List<ResUnit> listResUnitUnused = new List<ResUnit>();

        /// <summary>
        /// Scratch buffer shared by the path builders. Each builder resets it and returns a string
        /// copy, so a result stays valid after the buffer is reused.
        /// </summary>
        private StringBuilder sbPath = new StringBuilder(150);

        private int _assetRootPathLen;
        /// <summary>
        /// Length of the asset root prefix, measured on first use. It is used to cut that prefix
        /// off download paths in GetPath and the load-path helpers.
        /// </summary>
        private int assetRootPathLen
        {
            get
            {
                if (_assetRootPathLen == 0)
                {
                    _assetRootPathLen = Common.FileUtils.GetAssetRoot().Length;
                }
                return _assetRootPathLen;
            }
        }

        private static ResManager _inst;
        /// <summary>
        /// Created on first access on a new "[ResManager]" GameObject. That object is kept across
        /// scene loads only while the application is playing, so edit-mode use does not call
        /// DontDestroyOnLoad.
        /// </summary>
        public static ResManager Instance
        {
            get
            {
                if (_inst == null)
                {
                    GameObject go = new GameObject("[ResManager]");
                    _inst = go.AddComponent<ResManager>();
                    if (Application.isPlaying)
                    {
                        DontDestroyOnLoad(go);
                    }
                }
                return _inst;
            }
        }

        /// <summary>
        /// Linear search that compares against lowerPath, so callers must pass an already
        /// lower-cased path.
        /// </summary>
        private ResUnit GetResUnit(string path)
        {
            for (int i = 0; i < listResUnit.Count; ++i)
            {
                if (listResUnit[i].lowerPath == path)
                {
                    return listResUnit[i];
                }
            }
            return null;
        }

        private ResUnit GetNewResUnit()
        {
            if (listResUnitUnused.Count > 0)
            {
                ResUnit o = listResUnitUnused[0];
                listResUnitUnused.RemoveAt(0);
                return o;
            }
            return new ResUnit();
        }

        /// <summary>
        /// Three passes per frame. While any unit is loading its assets, the first pass checks only
        /// that unit and returns, which skips the other two passes for that frame. Only one
        /// asynchronous asset load runs at a time.
        /// </summary>
        void Update()
        {
            ResUnit resUnit;
            for (int i = 0; i < listResUnit.Count; ++i)
            {
                resUnit = listResUnit[i];
                if (!resUnit.isLoadOk && resUnit.status == ResUnitStatus.AssetLoading)
                {
                    if (resUnit.abRequest.isDone)
                    {
                        resUnit.status = ResUnitStatus.AssetLoaded;
                        resUnit.asset = resUnit.abRequest.asset;
                        resUnit.abRequest = null;
                        // Unload(false) closes the bundle but keeps the assets just loaded from
                        // it, which stay referenced through resUnit.asset.
                        resUnit.bundle.Unload(false);
                    }
                    return;
                }
            }

            // Starts LoadAllAssetsAsync on the first unit, in priority order, that has its bundle
            // open but is not yet done. The break limits this to one new load per frame.
            for (int i = 0; i < listResUnit.Count; ++i)
            {
                resUnit = listResUnit[i];
                if (!resUnit.isLoadOk && resUnit.status == ResUnitStatus.BundleLoaded)
                {
                    resUnit.status = ResUnitStatus.AssetLoading;
                    resUnit.abRequest = resUnit.bundle.LoadAllAssetsAsync();
                    break;
                }
            }

            // Finished units are removed before their callbacks run. A callback that asks for the
            // same path again therefore gets a fresh unit instead of this one, which is cleared
            // and pooled right after.
            for (int i = 0; i < listResUnit.Count; ++i)
            {
                resUnit = listResUnit[i];
                if (resUnit.isLoadOk)
                {
                    listResUnit.RemoveAt(i);
                    i--;
                    DoCallback(resUnit);
                    resUnit.Clear();
                    listResUnitUnused.Add(resUnit);
                }
            }            
        }
        /// <summary>
        /// Callbacks run in the order they were added, each with its own saved params. They get the
        /// bundle when the unit's targetStatus is BundleLoaded and the loaded asset otherwise.
        /// </summary>
        void DoCallback(ResUnit resUnit)
        {
            for (int i = 0; i < resUnit.listCallback.Count; ++i)
            {
                resUnit.listCallback[i](resUnit.targetStatus == ResUnitStatus.BundleLoaded ? resUnit.bundle : resUnit.asset, resUnit.path, resUnit.listCallbackParams[i]);
            }
        }

        /// <summary>
        /// Scene and lightmap paths never come from Resources. Other paths come from Resources only
        /// in non-bundle mode or when they start with "Default/", and every other case returns null
        /// so the caller falls back to bundles.
        /// </summary>
        UnityEngine.Object LoadFromResources(string path)
        {
            if (path.StartsWith("Scenes/output/") || path.StartsWith("LightMaps/"))
            {
                return null;
            }
            if (Common.Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE     // 不使用AssetBundle资源（在编辑器里可以这么做）
                || path.StartsWith("Default/") // 主要样式(字体等)相关资源必须从Resources加载             
                )
            {
                return UnityEngine.Resources.Load(path);
            }
            return null;
        }

        /// <summary>
        /// The download callback identifies its unit only by the path it gets back, which GetPath
        /// turns back into the lower-cased key. If the unit is no longer in listResUnit, the result
        /// is ignored.
        /// </summary>
        void LoadFromUpdateSystem(ResUnit resUnit)
        {
            resUnit.status = ResUnitStatus.UpdateSystemLoading;
            string downloadPath = GetBundleDownloadPath(resUnit.lowerPath);
            Selrifen.Code.Logic.UpdateSystem.Instance.DownloadRes(downloadPath, delegate (string _path, bool _result, object _obj) {
                string path = GetPath(_path);
                ResUnit _resUnit = GetResUnit(path);
                if (_resUnit == null)
                {
                    return;
                }
                if (_result)
                {
                    // The bundle is opened from the location GetBundleLoadPathByDownloadPath
                    // picks, which on mobile may be the packaged copy instead of the download
                    // folder. A null bundle marks the unit Failed.
                    _resUnit.bundle = AssetBundle.LoadFromFile(GetBundleLoadPathByDownloadPath(_path));
                    if (_resUnit.bundle != null)
                    {
                        _resUnit.status = ResUnitStatus.BundleLoaded;
                    }
                    else
                    {
                        _resUnit.status = ResUnitStatus.Failed;
                    }                    
                }
                else
                {
                    _resUnit.status = ResUnitStatus.Failed;
                }
            }, null);
        }

        /// <summary>
        /// Returns the asset at once only when Resources has it, and then also calls callback
        /// synchronously. Otherwise it returns null and the callback fires later from Update.
        /// Repeat requests for a queued path only add their callback, and only the first request
        /// starts a download. Its priority also fixes the unit's position in the queue.
        /// </summary>
        public UnityEngine.Object LoadAsset(string path, Action<UnityEngine.Object, string, object[]> callback = null, byte priority = 0, params object[] arr)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            UnityEngine.Object o = LoadFromResources(path);
            if (o != null)
            {
                if (callback != null)
                {
                    callback(o, path, arr);
                }
                return o;
            }

            ResUnit resUnit = GetResUnit(path.ToLower());
            bool isNewResUnit = (resUnit == null);
            if (isNewResUnit)
            {
                resUnit = GetNewResUnit();
                // Passes AssetLoaded to Init, unlike LoadBundle, which passes BundleLoaded. That
                // difference is what later makes DoCallback hand the loaded asset rather than the
                // bundle.
                resUnit.Init(path, ResUnitStatus.AssetLoaded, priority);
                int index = GetInsertIndex(priority);
                listResUnit.Insert(index, resUnit);
            }

            if (callback != null)
            {
                resUnit.listCallback.Add(callback);
                resUnit.listCallbackParams.Add(arr);
            }
            // The download starts only after the callback is registered. A download that completes
            // immediately still finds the unit and its callbacks in place.
            if (isNewResUnit)
            {
                LoadFromUpdateSystem(resUnit);
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the first unit with a strictly lower priority, so equal priorities
        /// keep arrival order. With priorities [5, 3, 0], a new 3 goes to index 2, after the
        /// existing 3.
        /// </summary>
        int GetInsertIndex(byte priority)
        {
            int i = 0;
            for (i = 0; i < listResUnit.Count; ++i)
            {
                if (listResUnit[i].priority < priority)
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Blocking load with a fixed fallback order: Resources first, then a queued unit's current
        /// asset, then the bundle file on disk. A queued unit's asset is returned as it stands,
        /// without waiting for the unit to finish.
        /// </summary>
        public UnityEngine.Object SyncLoadAsset(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            UnityEngine.Object o = LoadFromResources(path);
            if (o != null)
            {
                return o;
            }
            ResUnit resUnit = GetResUnit(path.ToLower());
            if (resUnit != null)
            {
                return resUnit.asset;
            }
            string downloadPath = GetBundleDownloadPath(path.ToLower());
            // Only the first asset in the bundle is returned; bundles here are treated as holding
            // one main asset.
            AssetBundle bundle = AssetBundle.LoadFromFile(GetBundleLoadPathByDownloadPath(downloadPath));
            if (bundle == null)
            {
                // The file is not present, so a download is started with no callback and null is
                // returned at once. Calling again after the download has finished can then
                // succeed.
                Selrifen.Code.Logic.UpdateSystem.Instance.DownloadRes(downloadPath, null, null);
                return null;
            }
            UnityEngine.Object[] arr = bundle.LoadAllAssets();
            bundle.Unload(false);

            if (arr.Length > 0)
            {
                return arr[0];
            }
            return null;
        }

        /// <summary>
        /// Same queueing as LoadAsset, but it never tries Resources and never returns anything.
        /// Callbacks receive the opened AssetBundle instead of an asset.
        /// </summary>
        public void LoadBundle(string path, Action<UnityEngine.Object, string, object[]> callback = null, byte priority = 0, params object[] arr)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            ResUnit resUnit = GetResUnit(path.ToLower());
            bool isNewResUnit = resUnit == null;
            if (isNewResUnit)
            {
                resUnit = GetNewResUnit();
                resUnit.Init(path, ResUnitStatus.BundleLoaded, priority);
                int index = GetInsertIndex(priority);
                listResUnit.Insert(index, resUnit);
            }

            if (callback != null)
            {
                resUnit.listCallback.Add(callback);
                resUnit.listCallbackParams.Add(arr);
            }
            if (isNewResUnit)
            {
                LoadFromUpdateSystem(resUnit);
            }            
        }

        /// <summary>
        /// Tries three sources in order: a prefab already registered in the pool, which is spawned;
        /// a Resources prefab for "/PlaceHolder/" paths; and otherwise an asynchronous LoadAsset.
        /// The return value is non-null only when one of the first two succeeds or LoadAsset's
        /// callback runs before it returns.
        /// </summary>
        public Transform LoadAssetsFromPool(string path, SpawnPool pool, Action<Transform, string, object[]> callback = null, byte priority = 0, params object[] arr)
        {
            if (pool == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            Transform trans = null;

            if (pool.prefabs.TryGetValue(path, out trans))
            {
                PrefabPool prefabPool = null;
                trans = pool.Spawn(trans, out prefabPool);
            }
            if (trans == null)
            {
                if (path.Contains("/PlaceHolder/"))
                {
                    UnityEngine.Object o = UnityEngine.Resources.Load(path);
                    if (o != null)
                    {
                        trans = AssetsLoader.PoolInstantiate(path, (o as GameObject).transform, pool);
                    }
                }
            }
            if (trans != null)
            {
                if (callback != null)
                {
                    callback(trans, path, arr);
                }
                return trans;
            }
            // When the load completes, a prefab that was registered in the pool meanwhile is
            // spawned from the pool, and a fresh asset is instantiated into the pool. The callback
            // gets null when the result is not a GameObject.
            this.LoadAsset(path, delegate (UnityEngine.Object obj, string retPath, object[] _arr)
            {
                if (pool.prefabs.TryGetValue(retPath, out trans))
                {
                    if (callback != null)
                    {
                        PrefabPool prefabPool = null;
                        trans = pool.Spawn(trans, out prefabPool);
                        callback(trans, retPath, _arr);
                    }
                }
                else
                {
                    GameObject go = obj != null ? obj as GameObject : null;
                    if (go != null)
                    {
                        trans = AssetsLoader.PoolInstantiate(retPath, go.transform, pool);
                        if (callback != null)
                        {
                            callback(trans, retPath, _arr);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(null, retPath, _arr);
                        }
                    }
                }
            }, priority, arr);
            // trans is captured by the delegate, so this is still null unless the callback already
            // ran synchronously.
            return trans;
        }

        /// <summary>
        /// Returns T directly, or the T component of a loaded GameObject. In non-bundle mode only
        /// Resources is used, and a miss returns null.
        /// </summary>
        public T SyncLoadUIAsset<T>(string path, string extension = null) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (string.IsNullOrEmpty(extension))
            {
                extension = AssetsUtils.m_extPrefab;
            }
            
            T t = null;
            UnityEngine.Object o = this.LoadFromResources(path);
            if (o != null || Common.Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE)
            {
                if (o == null)
                {
                    return null;
                }
                t = o as T;
                if (t == null)
                {
                    if (o != null)
                    {
                        t = (o as GameObject).GetComponent<T>();
                    }
                }
                return t;
            }
            else
            {
                // Atlas and skin paths skip the standalone bundle and are looked up only in the
                // shared UI bundles below. Other paths use their own bundle file when it opens.
                if (path.IndexOf("/Atlas/") == -1 && path.IndexOf("/Skin/") == -1)
                {
                    string bundlePath = GetBundleLoadPath(path.ToLower());
                    AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
                    if (bundle != null)
                    {
                        UnityEngine.Object[] arr = bundle.LoadAllAssets();
                        bundle.Unload(false);
                        if (arr.Length > 0)
                        {
                            t = arr[0] as T;
                            if (t == null && arr[0] is GameObject)
                            {
                                t = (arr[0] as GameObject).GetComponent<T>();
                            }
                            return t;
                        }
                        return null;
                    }
                }
                // For example, "UI/Panel" with extension ".prefab" becomes
                // "Assets/Resources/UI/Panel.prefab", the name under which the asset is looked up
                // inside the shared bundles.
                string assetPath = ResourcesUtils.GetAssetFullPath(path, extension);
                if (UIScene.atlasAndFontBundle != null)
                {
                    o = UIScene.atlasAndFontBundle.LoadAsset(assetPath);
                    t = o as T;
                    if (t == null)
                    {
                        if (o != null)
                        {
                            t = (o as GameObject).GetComponent<T>();
                        }
                    }
                }
                // The skin bundle is consulted only when the atlas-and-font bundle is missing or
                // did not yield a T.
                if (t == null)
                {
                    if (UIScene.uiSkin != null)
                    {
                        o = UIScene.uiSkin.LoadAsset(assetPath);
                        t = o as T;
                        if (t == null)
                        {
                            if (o != null)
                            {
                                t = (o as GameObject).GetComponent<T>();
                            }
                        }
                    }
                }
                return t;
            }
        }

        /// <summary>
        /// Lower-cased keys map to "&lt;root&gt;/ab/resources/&lt;path&gt;.upg", except scene
        /// output and lightmap paths, which sit directly under "&lt;root&gt;/ab/". For example,
        /// "ui/panel" becomes "&lt;root&gt;/ab/resources/ui/panel.upg". GetPath reverses this.
        /// </summary>
        private string GetBundleDownloadPath(string path)
        {
            sbPath.Length = 0;
            sbPath.Append(path);
            sbPath.Append(".upg");
            if (path.StartsWith("scenes/output/") || path.StartsWith("lightmaps/"))
            {
                sbPath.Insert(0, "/ab/");
            }
            else
            {
                sbPath.Insert(0, "/ab/resources/");
            }
            sbPath.Insert(0, Common.FileUtils.GetAssetRoot());
            return sbPath.ToString();
        }

        /// <summary>
        /// Desktop platforms read bundles straight from the download location. Android and iPhone
        /// use the downloaded copy when it exists, or when ABFolderTree does not list the file.
        /// Otherwise they use the packaged copy: the part after the asset root is re-rooted at
        /// Application.dataPath + "!assets" on Android, or at streamingAssetsPath on iPhone.
        /// </summary>
        private string GetBundleLoadPath(string path)
        {
            if (Application.platform != RuntimePlatform.Android
                && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return GetBundleDownloadPath(path);
            }
            //下载路径 指向原始文件
            string downloadPath = GetBundleDownloadPath(path);
            if (File.Exists(downloadPath) || ABFolderTree.GetFileIndex(downloadPath.Remove(0, assetRootPathLen)) < 0)
            {
                return downloadPath;
            }

            sbPath.Length = 0;
            sbPath.Append(downloadPath);
            sbPath.Remove(0, assetRootPathLen);
            if (Application.platform == RuntimePlatform.Android)
            {
                sbPath.Insert(0, "!assets");
                sbPath.Insert(0, Application.dataPath);
            }
            else
            {
                sbPath.Insert(0, Application.streamingAssetsPath);
            }

            return sbPath.ToString();
        }

        /// <summary>
        /// Same platform rule as GetBundleLoadPath, starting from a download path that is already
        /// built.
        /// </summary>
        private string GetBundleLoadPathByDownloadPath(string downloadPath)
        {            
            if (Application.platform != RuntimePlatform.Android
                && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return downloadPath;
            }
            if (File.Exists(downloadPath) || ABFolderTree.GetFileIndex(downloadPath.Remove(0, assetRootPathLen)) < 0)
            {
                return downloadPath;
            }

            sbPath.Length = 0;
            sbPath.Append(downloadPath);
            sbPath.Remove(0, assetRootPathLen);
            if (Application.platform == RuntimePlatform.Android)
            {
                sbPath.Insert(0, "!assets");
                sbPath.Insert(0, Application.dataPath);
            }
            else
            {
                sbPath.Insert(0, Application.streamingAssetsPath);
            }

            return sbPath.ToString();
        }

        /// <summary>
        /// Inverse of GetBundleDownloadPath. It removes ".upg", the asset root, and then either
        /// "/ab/" (4 characters) or "/ab/resources/" (14 characters).
        /// "&lt;root&gt;/ab/resources/ui/panel.upg" comes back as "ui/panel", the key GetResUnit
        /// expects.
        /// </summary>
        private string GetPath(string downloadPath)
        {
            sbPath.Length = 0;
            sbPath.Append(downloadPath);
            int index = downloadPath.IndexOf(".upg");
            if (index > 0)
            {
                sbPath.Remove(index, 4);
            }
            sbPath.Remove(0, assetRootPathLen);
            if (downloadPath.Contains("/ab/scenes/output/") || downloadPath.Contains("/ab/lightmaps/"))
            {
                sbPath.Remove(0, 4);
            }
            else
            {
                sbPath.Remove(0, 14);
            }

            return sbPath.ToString();
        }
    }
}

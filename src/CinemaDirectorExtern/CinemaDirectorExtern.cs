using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The bridge between the cutscene player (Cinema Director) and the game: the game registers the
// services a cutscene needs (roles, resources, cameras, effects) with ExMethodRegForCinema, and
// the cutscene's resource container prepares and releases what a cutscene uses.
namespace CinemaDirectorExtern
{
    /// <summary>A role a cutscene moves (the local player's look, or a custom role).</summary>
    public interface ICinemaLocalPlayer
    {
    }

    /// <summary>The screen shown over a running cutscene (its skip button).</summary>
    public interface ICinemaPanel
    {
    }

    /// <summary>Called when cutscene id starts (true) or ends (false).</summary>
    public delegate void CinemaPlay(int id, bool startOrOver);

    /// <summary>The game services a cutscene calls, set once by ExMethodForCinema.Initialize.</summary>
    public static class ExMethodRegForCinema
    {
        public delegate ICinemaLocalPlayer dlgtCreateRole();
        public delegate UnityEngine.Object dlgtSyncLoadAsset(string path);
        public delegate Transform dlgtLoadAssetsFromPool(string path, Action<Transform, string, object[]> callback = null, params object[] arr);
        public delegate int dlgtGetInt();
        public delegate void dlgtAddClipName(string name);
        public delegate ICinemaPanel dlgtOpenCinemaPanel();
        public delegate bool dlgtGetBool();
        public delegate Camera dlgtGetCamera();
        public delegate float dlgtGetFloat();
        public delegate void dlgtAction();
        public delegate void dlgtSetCamera(Camera c);
        public delegate void dlgtLoadVFX(string effectName, bool needAddRootPath, Action<VFXffect, object[]> action, params object[] arrObj);
        public delegate void dlgtUnloadVFX(VFXffect effect);
        public delegate string dlgtGetPlizNames(int id);
        public delegate void dlgtSetNormalShader(Transform tran);

        public static dlgtCreateRole CreateCinemaLocalPlayer;
        public static dlgtSyncLoadAsset SyncLoadAsset;
        public static dlgtLoadAssetsFromPool LoadAssetsFromPool;
        public static dlgtGetInt GetLocalPlayerCareer;
        public static dlgtAddClipName AddPublicClipName;
        public static dlgtAddClipName AddWeaponClipName;
        public static dlgtOpenCinemaPanel OpenCinemaPanel;
        public static dlgtGetBool HasWorldStateActiveScene;
        public static dlgtGetCamera GetCameraUICinema;
        public static dlgtGetCamera GetCinemaCurCamera;
        public static dlgtGetFloat GetUIRootPixelSizeAdjustment;
        public static dlgtCreateRole AddCinemaCustomRole;
        public static dlgtGetCamera GetUIManagerCamera;
        public static dlgtAction ReadyPlayCutsceneCore;
        public static dlgtAction DealStopCutscene;
        public static dlgtCreateRole AddCinemaLocalPlayer;
        public static dlgtSetCamera SetCinemaCurCamera;
        public static dlgtLoadVFX LoadVFX;
        public static dlgtUnloadVFX UnloadVFX;
        public static dlgtGetPlizNames GetPlizNames;
        public static dlgtSetNormalShader SetNormalShader;

        public static void InitMethod(dlgtCreateRole createCinemaLocalPlayer, dlgtSyncLoadAsset syncLoadAsset,
            dlgtLoadAssetsFromPool loadAssetsFromPool, dlgtGetInt getLocalPlayerCareer, dlgtAddClipName addPublicClipName,
            dlgtAddClipName addWeaponClipName, dlgtOpenCinemaPanel openCinemaPanel, dlgtGetBool hasWorldStateActiveScene,
            dlgtGetCamera getCameraUICinema, dlgtGetCamera getCinemaCurCamera, dlgtGetFloat getUIRootPixelSizeAdjustment,
            dlgtCreateRole addCinemaCustomRole, dlgtGetCamera getUIManagerCamera, dlgtAction readyPlayCutsceneCore,
            dlgtAction dealStopCutscene, dlgtCreateRole addCinemaLocalPlayer, dlgtSetCamera setCinemaCurCamera,
            dlgtLoadVFX loadVFX, dlgtUnloadVFX unloadVFX, dlgtGetPlizNames getPlizNames, dlgtSetNormalShader setNormalShader)
        {
            CreateCinemaLocalPlayer = createCinemaLocalPlayer;
            SyncLoadAsset = syncLoadAsset;
            LoadAssetsFromPool = loadAssetsFromPool;
            GetLocalPlayerCareer = getLocalPlayerCareer;
            AddPublicClipName = addPublicClipName;
            AddWeaponClipName = addWeaponClipName;
            OpenCinemaPanel = openCinemaPanel;
            HasWorldStateActiveScene = hasWorldStateActiveScene;
            GetCameraUICinema = getCameraUICinema;
            GetCinemaCurCamera = getCinemaCurCamera;
            GetUIRootPixelSizeAdjustment = getUIRootPixelSizeAdjustment;
            AddCinemaCustomRole = addCinemaCustomRole;
            GetUIManagerCamera = getUIManagerCamera;
            ReadyPlayCutsceneCore = readyPlayCutsceneCore;
            DealStopCutscene = dealStopCutscene;
            AddCinemaLocalPlayer = addCinemaLocalPlayer;
            SetCinemaCurCamera = setCinemaCurCamera;
            LoadVFX = loadVFX;
            UnloadVFX = unloadVFX;
            GetPlizNames = getPlizNames;
            SetNormalShader = setNormalShader;
        }
    }

    /// <summary>
    /// The resources of one cutscene prefab: PrepareResource loads what it lists (reporting
    /// progress), LoadCutscene makes the roles, and Release destroys what was made for it
    /// (including objects added with AddSpecialResNeedDestory).
    /// </summary>
    public class CinemaResContainer : MonoBehaviour
    {
        /// <summary>Resource paths the cutscene needs loaded before it plays.</summary>
        public List<string> resourcePaths = new List<string>();

        private readonly List<GameObject> m_toDestroy = new List<GameObject>();
        private readonly List<UnityEngine.Object> m_loaded = new List<UnityEngine.Object>();

        public IEnumerator PrepareResource(Action onBegin, Action<float> onProgress, Action onDone)
        {
            if (onBegin != null) onBegin();
            int total = resourcePaths.Count;
            for (int i = 0; i < total; ++i)
            {
                UnityEngine.Object asset = ExMethodRegForCinema.SyncLoadAsset != null ? ExMethodRegForCinema.SyncLoadAsset(resourcePaths[i]) : Resources.Load(resourcePaths[i]);
                if (asset != null) m_loaded.Add(asset);
                if (onProgress != null) onProgress((float)(i + 1) / total);
                yield return null;
            }
            if (onProgress != null) onProgress(1f);
            if (onDone != null) onDone();
        }

        /// <summary>Makes the local player's role for the cutscene, under this container, and
        /// readies the screen for it: the cutscene camera and its panel (skip button).</summary>
        public void LoadCutscene()
        {
            if (ExMethodRegForCinema.CreateCinemaLocalPlayer != null)
            {
                ExMethodRegForCinema.CreateCinemaLocalPlayer();
            }
            if (ExMethodRegForCinema.ReadyPlayCutsceneCore != null)
            {
                ExMethodRegForCinema.ReadyPlayCutsceneCore();
            }
            if (ExMethodRegForCinema.OpenCinemaPanel != null)
            {
                ExMethodRegForCinema.OpenCinemaPanel();
            }
        }

        public void AddSpecialResNeedDestory(GameObject go)
        {
            if (go != null && !m_toDestroy.Contains(go))
            {
                m_toDestroy.Add(go);
            }
        }

        /// <summary>Ends the cutscene's screen (the game's cameras come back) and frees what it used.</summary>
        public void Release()
        {
            if (ExMethodRegForCinema.DealStopCutscene != null)
            {
                ExMethodRegForCinema.DealStopCutscene();
            }
            foreach (GameObject go in m_toDestroy)
            {
                if (go != null) Destroy(go);
            }
            m_toDestroy.Clear();
            m_loaded.Clear();
        }
    }
}

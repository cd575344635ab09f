using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Opens, finds, hides and closes UI screens (UIScene) and owns the UI root and cameras.
    /// A screen opens by loading its view (prefab) through ExMethodRegForUI.LoadUIPrefab
    /// (Resources.Load when no hook is set), putting it under the UI root and adding the screen's
    /// component to the view's root object. Opening a
    /// screen that is not an overlay closes the open screens the exclusion table marks exclusive.
    /// Full-screen (Maximize) screens form a list of which only the top one is shown.
    /// </summary>
    public class UIManager : global::Singleton<UIManager>
    {
        /// <summary>
        /// Raised with the screen's type name and true when a screen opens, false when it closes.
        /// </summary>
        public static event Action<string, bool> OpenOrCloseUIEvent;

        private GameObject m_root;
        private Camera m_camera;
        private Camera m_cameraUITop;
        private Camera m_cameraUICinema;
        private Camera m_camera3D;
        private bool m_initialized;

        private readonly List<UIScene> m_scenes = new List<UIScene>();
        private readonly List<UIScene> m_maximizeList = new List<UIScene>();
        private readonly Dictionary<CameraType, Camera> m_cameras = new Dictionary<CameraType, Camera>();

        /// <summary>
        /// Builds the UI root and its cameras once; later calls do nothing.
        /// </summary>
        public override void Initialize()
        {
            if (m_initialized)
            {
                return;
            }
            m_initialized = true;
            m_root = new GameObject("UI Root");
            UnityEngine.Object.DontDestroyOnLoad(m_root);
            m_root.AddComponent<UIRoot>();
            m_camera = CreateCamera("Camera", m_root.transform, true);
            m_camera.gameObject.AddComponent<UICamera>();
            m_cameraUITop = CreateCamera("CameraUITop", m_root.transform, true);
            m_cameraUICinema = CreateCamera("CameraUICinema", m_root.transform, false);
            m_camera3D = CreateCamera("Camera3D", m_root.transform, true);
            m_cameras[CameraType.CameraUI] = m_camera;
            m_cameras[CameraType.CameraUITop] = m_cameraUITop;
            m_cameras[CameraType.Camera3D] = m_camera3D;
            m_cameras[CameraType.CT_3D] = m_camera3D;
        }

        private static Camera CreateCamera(string name, Transform parent, bool active)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            Camera cam = go.AddComponent<Camera>();
            go.SetActive(active);
            return cam;
        }

        public GameObject root
        {
            get
            {
                Initialize();
                return m_root;
            }
        }

        /// <summary>
        /// The NGUI camera that draws the screens.
        /// </summary>
        public Camera camera
        {
            get
            {
                Initialize();
                return m_camera;
            }
        }

        public Camera CameraUITop
        {
            get
            {
                Initialize();
                return m_cameraUITop;
            }
        }

        public Camera CameraUICinema
        {
            get
            {
                Initialize();
                return m_cameraUICinema;
            }
        }

        public Camera Camera3D
        {
            get
            {
                Initialize();
                return m_camera3D;
            }
        }

        /// <summary>
        /// Open screens, oldest first.
        /// </summary>
        public List<UIScene> scenes
        {
            get { return m_scenes; }
        }

        #region open and close
        /// <summary>
        /// Opens a new screen of type T with its view at path (a resource path such as
        /// "UI/Panel/Rank/RankPanel"). A monopolizing screen shows the UI mask behind itself; an
        /// overlay opens over the others without closing the ones the exclusion table marks.
        /// </summary>
        public T OpenScene<T>(string path, bool isMonopolize = false, bool isOverlay = false) where T : UIScene
        {
            Initialize();
            string typeName = typeof(T).Name;
            if (!isOverlay)
            {
                CloseExclusiveScenes(typeName);
            }

            Transform view = LoadView(path);
            view.gameObject.name = typeName;
            view.SetParent(m_root.transform, false);
            T scene = view.GetComponent<T>();
            if (scene == null)
            {
                scene = view.gameObject.AddComponent<T>();
            }
            scene.SetOpenFlags(path, isMonopolize, isOverlay);
            m_scenes.Add(scene);

            scene.AttachView(view);
            if (scene == null || scene.hasClosed)
            {
                return scene;
            }

            // A full screen joins the list once its view is attached (OnInsertToList reads it).
            if (scene.sceneType == UISceneType.Maximize)
            {
                PushMaximize(scene);
            }

            if (ExMethodRegForUI.EventShowHelpBtn != null && scene.rootTransform != null)
            {
                Transform help = FindDeep(scene.rootTransform, "Help");
                if (help != null)
                {
                    ExMethodRegForUI.EventShowHelpBtn(typeName, help.gameObject);
                }
            }

            if (ExMethodRegForUI.OnOpenScene != null)
            {
                ExMethodRegForUI.OnOpenScene(scene, isMonopolize);
            }
            else if (isMonopolize)
            {
                UIMask.Show(true, scene);
            }
            else
            {
                UIMask.UpdateShow();
            }

            if (OpenOrCloseUIEvent != null)
            {
                OpenOrCloseUIEvent(typeName, true);
            }
            return scene;
        }

        private static Transform FindDeep(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
                Transform found = FindDeep(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads and instantiates the view at path synchronously, through the game's loader hook
        /// when set, else Resources.Load. A missing view gives an empty object.
        /// </summary>
        private static Transform LoadView(string path)
        {
            Transform view = null;
            if (ExMethodRegForUI.LoadUIPrefab != null)
            {
                ExMethodRegForUI.LoadUIPrefab(path, null, true, delegate (Transform t, string p, object[] arr)
                {
                    view = t;
                });
            }
            else
            {
                UnityEngine.Object prefab = Resources.Load(path);
                GameObject go = prefab != null ? UnityEngine.Object.Instantiate(prefab) as GameObject : null;
                if (go != null)
                {
                    view = go.transform;
                }
            }
            if (view == null)
            {
                view = new GameObject(System.IO.Path.GetFileName(path)).transform;
            }
            return view;
        }

        /// <summary>
        /// Closes every open screen that the exclusion table says the opening screen closes.
        /// </summary>
        private void CloseExclusiveScenes(string openTypeName)
        {
            if (ExMethodRegForUI.GetPanelTypeID == null || ExMethodRegForUI.IsPanelExclusionary == null)
            {
                return;
            }
            int openId = ExMethodRegForUI.GetPanelTypeID(openTypeName);
            if (openId < 0)
            {
                return;
            }
            List<UIScene> toClose = new List<UIScene>();
            for (int i = 0; i < m_scenes.Count; i++)
            {
                UIScene s = m_scenes[i];
                if (s == null)
                {
                    continue;
                }
                int existId = ExMethodRegForUI.GetPanelTypeID(s.GetType().Name);
                if (ExMethodRegForUI.IsPanelExclusionary(openId, existId))
                {
                    toClose.Add(s);
                }
            }
            for (int i = 0; i < toClose.Count; i++)
            {
                CloseScene(toClose[i], false);
            }
        }

        private void PushMaximize(UIScene scene)
        {
            if (m_maximizeList.Count > 0)
            {
                UIScene top = m_maximizeList[m_maximizeList.Count - 1];
                if (top != null)
                {
                    top.OnRemoveFormList();
                    top.coveredByMaximize = true;
                    top.gameObject.SetActive(false);
                }
            }
            m_maximizeList.Add(scene);
            scene.OnInsertToList();
        }

        private void RemoveMaximize(UIScene scene)
        {
            int index = m_maximizeList.IndexOf(scene);
            if (index < 0)
            {
                return;
            }
            bool wasTop = index == m_maximizeList.Count - 1;
            m_maximizeList.RemoveAt(index);
            if (wasTop)
            {
                scene.OnRemoveFormList();
                if (m_maximizeList.Count > 0)
                {
                    UIScene top = m_maximizeList[m_maximizeList.Count - 1];
                    if (top != null)
                    {
                        top.coveredByMaximize = false;
                        top.gameObject.SetActive(true);
                        top.OnInsertToList();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the screen: OnPreDestroy runs, its run-time textures are unloaded and its object
        /// goes on the Destroyed layer (which frees its slot in a UIGroup at once) and is destroyed.
        /// A null or already closed screen is ignored.
        /// </summary>
        public void CloseScene(UIScene scene, bool playAnime = false)
        {
            DestroyScene(scene, playAnime);
        }

        public void DestroyScene(UIScene scene, bool playAnime = false)
        {
            if (scene == null || scene.hasClosed)
            {
                return;
            }
            string typeName = scene.GetType().Name;
            m_scenes.Remove(scene);
            RemoveMaximize(scene);
            scene.DoClose();
            scene.gameObject.layer = UniScene.LayerUtils.Destroyed;
            UnityEngine.Object.Destroy(scene.gameObject);

            if (ExMethodRegForUI.EmitClosePanel != null)
            {
                ExMethodRegForUI.EmitClosePanel(typeName);
            }
            UIMask.UpdateShow();
            if (OpenOrCloseUIEvent != null)
            {
                OpenOrCloseUIEvent(typeName, false);
            }
        }

        /// <summary>
        /// Closes every open screen.
        /// </summary>
        public void CloseAllScene(bool playAnime = false)
        {
            List<UIScene> all = new List<UIScene>(m_scenes);
            for (int i = all.Count - 1; i >= 0; i--)
            {
                CloseScene(all[i], playAnime);
            }
        }

        /// <summary>
        /// Closes every open screen whose type name is not in keepTypeNames.
        /// </summary>
        public void CloseAllSceneButTypeOf(List<string> keepTypeNames)
        {
            List<UIScene> all = new List<UIScene>(m_scenes);
            for (int i = all.Count - 1; i >= 0; i--)
            {
                UIScene s = all[i];
                if (s == null)
                {
                    continue;
                }
                if (keepTypeNames != null && keepTypeNames.Contains(s.GetType().Name))
                {
                    continue;
                }
                CloseScene(s, false);
            }
        }

        /// <summary>
        /// Hides every open screen but the ones named; ShowAll shows them again.
        /// </summary>
        public void HideAllExclude(params string[] keepTypeNames)
        {
            for (int i = 0; i < m_scenes.Count; i++)
            {
                UIScene s = m_scenes[i];
                if (s == null || Array.IndexOf(keepTypeNames, s.GetType().Name) >= 0)
                {
                    continue;
                }
                if (s.gameObject.activeSelf)
                {
                    s.SetHide(true);
                    s.gameObject.SetActive(false);
                }
            }
            UIMask.UpdateShow();
        }

        /// <summary>
        /// Shows again the screens HideAllExclude hid.
        /// </summary>
        public void ShowAll()
        {
            for (int i = 0; i < m_scenes.Count; i++)
            {
                UIScene s = m_scenes[i];
                if (s != null && s.hasHide)
                {
                    s.SetHide(false);
                    s.gameObject.SetActive(true);
                }
            }
            UIMask.UpdateShow();
        }
        #endregion

        #region find
        /// <summary>
        /// The first open screen of type T, or null. Screens UIManager itself keeps hidden (under
        /// a full-screen screen, or by HideAllExclude) count as open; a screen its own code
        /// deactivated is found unless includeInactive is false (the callers without an argument
        /// show such a screen again, as the furniture build mode does with the HUD).
        /// </summary>
        public T FindUISceneByType<T>(bool includeInactive = true) where T : UIScene
        {
            for (int i = 0; i < m_scenes.Count; i++)
            {
                T s = m_scenes[i] as T;
                if (s != null && !s.hasClosed && (includeInactive || s.gameObject.activeSelf || s.hasHide || s.coveredByMaximize))
                {
                    return s;
                }
            }
            return null;
        }

        /// <summary>
        /// The first open screen whose type name is typeName, or null.
        /// </summary>
        public UIScene FindUISceneByTypeName(string typeName)
        {
            for (int i = 0; i < m_scenes.Count; i++)
            {
                UIScene s = m_scenes[i];
                if (s != null && !s.hasClosed && s.GetType().Name == typeName)
                {
                    return s;
                }
            }
            return null;
        }

        public UIScene FindScene(string typeName)
        {
            return FindUISceneByTypeName(typeName);
        }
        #endregion

        #region cameras
        /// <summary>
        /// The camera of the given kind, created (inactive) on first request under the UI root.
        /// </summary>
        public Camera GetCamera(CameraType type)
        {
            Initialize();
            Camera cam;
            if (!m_cameras.TryGetValue(type, out cam) || cam == null)
            {
                cam = CreateCamera(type.ToString(), m_root.transform, false);
                m_cameras[type] = cam;
            }
            return cam;
        }

        public void OpenCamera(CameraType type)
        {
            ActiveCamera(type, true);
        }

        public void CloseCamera(CameraType type)
        {
            ActiveCamera(type, false);
        }

        public void ActiveCamera(CameraType type, bool active)
        {
            GetCamera(type).gameObject.SetActive(active);
        }

        /// <summary>
        /// Sets the camera's local position, rotation (Euler angles) and scale.
        /// </summary>
        public void SetCameraPRS(CameraType type, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            Transform t = GetCamera(type).transform;
            t.localPosition = position;
            t.localEulerAngles = rotation;
            t.localScale = scale;
        }
        #endregion
    }
}

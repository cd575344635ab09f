/*
 * Hosts the HUD as a single UI scene. It opens or reuses that scene, loads the HUD support modules
 * when its resources arrive and unloads them before it is destroyed. Each frame it ticks the
 * dialogue manager in OnUpdate and refreshes the HUD managers in LateUpdate. Through IHUDUIModule
 * it exposes four named child nodes, which are looked up lazily and cached, along with the HUD
 * width and height. Those sizes are derived from the UIRoot's manual height and the panel's view
 * aspect ratio.
 */
using UnityEngine;
using Common;
using HUDSys.NGUIExtern;

namespace HUDSys
{
    class HUDPanel : UIScene, IHUDUIModule
    {
        /// <summary>
        /// Set by both Instance and GetIns each time they are called, and read by ShutDownPanel; it
        /// holds the last panel returned.
        /// </summary>
        static HUDPanel mInstance;
        [SerializeField]
        public AnimationCurve mAC;
        float mFixedUpdateCountVar;
        float mWidth;
        float mHeight;
        Transform mUINodeCache;
        Transform mUINodeRemovableShow;
        Transform mUINodeImmovableShow;
        Transform mUINodeTemplateLib;
        float mFixedUpdateCount = 1f; //脚本运行最大计数

        /// <summary>
        /// HUD的初始化
        /// </summary>
        /// <returns></returns>
        public static IHUDUIModule Instance()
        {
            //HUD是否已打开
            HUDPanel panel = Common.UIManager.Instance.FindUISceneByType<HUDPanel>(false);
            // When no HUDPanel scene is found, a new one is opened from this resource path; an
            // existing one is reactivated so that a previously hidden panel becomes visible again.
            if (panel == null)
            {
                panel = Common.UIManager.Instance.OpenScene<HUDPanel>("UI/Panel/HUD/HUDPanel", false, true);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            mInstance = panel;
            return panel;
        }
        /// <summary>
        /// Does the same lookup-or-open work as Instance, but returns the concrete HUDPanel type
        /// instead of the interface.
        /// </summary>
        public static HUDPanel GetIns()
        {
            HUDPanel panel = Common.UIManager.Instance.FindUISceneByType<HUDPanel>(false);
            if (panel == null)
            {
                panel = Common.UIManager.Instance.OpenScene<HUDPanel>("UI/Panel/HUD/HUDPanel", false, true);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            mInstance = panel;
            return panel;
        }
        public static void ShutDownPanel()
        {
            // Does nothing if neither Instance nor GetIns has run yet.
            if(mInstance != null)
            {
               UIManager.Instance.CloseScene(mInstance as UIScene, true);
            }
        }
        protected override void OnUIResLoaded()
        {
            // Modules are loaded before the size is computed, so mWidth and mHeight stay zero
            // until the lines below run.
            ModuleLoad();
            UIPanel _panelView = rootTransform.GetComponentInParent<UIPanel>();
            Vector2 _sizeView = _panelView.GetViewSize();

            UIRoot uiRoot = UIManager.Instance.root.GetComponent<UIRoot>();
            mHeight = uiRoot.manualHeight;
            // Width follows the view's aspect ratio at the root's fixed height and is truncated by
            // the int cast, e.g. manualHeight 720 with a 1600x900 view gives 720 * 1.777... =
            // 1280.
            mWidth = (int)(mHeight * (_sizeView.x / _sizeView.y));
        }
        protected override void OnStart()
        {
            
        }
        protected override void OnPreDestroy()
        {
            ModuleUnLoad();
           
        }
        public override void OnUpdate()
        {
            if(DialogueManager.Instance != null)
            {
                DialogueManager.Instance.Update();
            }
        }
        /// <summary>
        /// Runs after every Update, so HUD positions and bars are refreshed after the scene's
        /// objects have moved that frame; HUDManager goes first, then HUDWarehouse, then
        /// HUDCombatUIMgr.
        /// </summary>
        void LateUpdate()
        {
            //更新HUD
            HUDManager.Instance.Refrash();
            //血条更新
            HUDWarehouse.Instance.Refrash();

            HUDCombatUIMgr.Instance.Refrash();
        }
        void ModuleLoad()
        {
            // The Instance values are read and discarded, while the other two modules are created
            // explicitly; ModuleUnLoad calls Destroy on the same four.
            _ = HUDWarehouse.Instance;
            _ = HUDBase.Instance;
            HUDSchemeManager.Create();
            HUDCombatUIMgr.Create();
        }
        void ModuleUnLoad()
        {
            HUDWarehouse.Destroy();
            HUDBase.Destroy();
            HUDSchemeManager.Destroy();
            HUDCombatUIMgr.Destroy();
        }

        Transform IHUDUIModule.UINodeCache
        {
            get
            {
                // The lookup result is cached; if the child is missing, null is cached and the
                // search repeats on the next access. The three properties below follow the same
                // pattern.
                if (mUINodeCache == null)
                {
                    mUINodeCache = _rootTransform.FindChild("Cache");
                }
                return mUINodeCache;
            }
        }
        Transform IHUDUIModule.UINodeRemovableShow
        {
            get
            {
                if (mUINodeRemovableShow == null)
                {
                    mUINodeRemovableShow = _rootTransform.FindChild("RemovableShow");
                }
                return mUINodeRemovableShow;
            }
        }
        Transform IHUDUIModule.UINodeImmovableShow
        {
            get
            {
                if (mUINodeImmovableShow == null)
                {
                    mUINodeImmovableShow = _rootTransform.FindChild("ImmovableShow");
                }
                return mUINodeImmovableShow;
            }
        }
        Transform IHUDUIModule.UINodeTemplateLib
        {
            get
            {
                if (mUINodeTemplateLib == null)
                {
                    mUINodeTemplateLib = _rootTransform.FindChild("TemplateLib");
                }
                return mUINodeTemplateLib;
            }
        }
        /// <summary>
        /// Returns zero until OnUIResLoaded has computed the size.
        /// </summary>
        float IHUDUIModule.Width
        {
            get { return mWidth; }
        }
        float IHUDUIModule.Height
        {
            get { return mHeight; }
        }


        /// <summary>
        /// Passing true deactivates both show nodes and false reactivates them; the Cache and
        /// TemplateLib nodes are left untouched.
        /// </summary>
        void IHUDUIModule.ShutDown(bool value)
        {
            if (((IHUDUIModule)this).UINodeImmovableShow != null)
            {
                ((IHUDUIModule)this).UINodeImmovableShow.gameObject.SetActive(!value);
            }
            if (((IHUDUIModule)this).UINodeRemovableShow != null)
            {
                ((IHUDUIModule)this).UINodeRemovableShow.gameObject.SetActive(!value);
            }
        }
    }
}

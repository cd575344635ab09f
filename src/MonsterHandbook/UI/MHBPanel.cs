/*
 * Hosts the monster handbook panel and builds its UI areas once the prefab has loaded. Open
 * collapses the main panel's bottom-left functions and reuses an existing handbook panel; it opens
 * a new one from the resource path only if none exists. Close closes the panel if one is found.
 * OnUIResLoaded creates each area from a named child of the root and also passes the root to each
 * area. Destruction closes every area through MHBUIBase, and insertion into or removal from the
 * list hides or shows the 3D model.
 */
using Common;
using UniScene;
using PelnoTra;
using Database;
using Binding;
using AssetPipeline;
using Network.Messages;
using COM_BINGDING;

namespace MonsterHandbook.UI
{
    public class MHBPanel : UIScene
    {
        private MHBLeftUpward mMHBLeftUpward;
        private MHBLeftBotton mMHBLeftBotton;
        private MHBRight mMHBRight;
        private MHBAtt mMHBAt;
        private MHBRewardProcess mMHBRp;
        private MHBUnlockTips mMHBUtips;
        private MHBProcess mMHBProcess;
        /// <summary>
        /// Only asks the manager for handbook data; nothing here opens the panel.
        /// </summary>
        public static void OpenByNet()
        {
            Model.IMonsterHandbookMgr mgr = Model.MonsterHandbookMgr.Instance;
            mgr.RequestMHBData();
        }
        /// <summary>
        /// 打开怪物图鉴界面
        /// </summary>
        public static MHBPanel Open()
        {
            MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mainPanel != null)
            {
                mainPanel.CloseBottomLeftFunc(false);
            }
            MHBPanel panel = UIManager.Instance.FindUISceneByType<MHBPanel>(true);
            if (panel == null)
            {
                // No existing panel was found, so the prefab is loaded; the areas are created
                // later, in OnUIResLoaded.
                panel = UIManager.Instance.OpenScene<MHBPanel>("UI/Panel/MonsterHandbook/MHBPanel");
            }

            return panel;
        }
        /// <summary>
        /// 关闭怪物图鉴界面
        /// </summary>
        public static void Close()
        {
            MHBPanel panel = UIManager.Instance.FindUISceneByType<MHBPanel>();
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel);
            }
        }
       
        public override UISceneType sceneType
        {
            get { return UISceneType.Panel; }
        }
        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            mMHBLeftUpward = new MHBLeftUpward(rootTransform.FindChild("LeftUpward"), rootTransform);
            mMHBLeftBotton = new MHBLeftBotton(rootTransform.FindChild("LeftBotton"), rootTransform);
            mMHBRight = new MHBRight(rootTransform.FindChild("Right"), rootTransform);
            mMHBAt = new MHBAtt(rootTransform.FindChild("AttNode"), rootTransform);
            mMHBRp = new MHBRewardProcess(rootTransform.FindChild("RewordProcess"), rootTransform);
            mMHBUtips = new MHBUnlockTips(rootTransform.FindChild("UnlockTips"), rootTransform);
            mMHBProcess = new MHBProcess(rootTransform.FindChild("Process"), rootTransform);
            // The back button goes through the static Close, which looks the panel up again rather
            // than using this instance.
            UIEventListener.Get(rootTransform.FindChild("Back/Close").gameObject).onClick = delegate(UnityEngine.GameObject go){
                Close();
            };
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
            // Areas are closed through the static MHBUIBase method after the base teardown has
            // run.
            MHBUIBase.CloseAllUIArea();
        }
        public override void OnUpdate()
        {
            base.OnUpdate();
        }
        public void OpneMHBProcess(Cfgmapsetting cfg)
        {
            // mMHBProcess stays null until OnUIResLoaded has run, so calls made before then are
            // ignored.
            if (mMHBProcess != null)
            {
                mMHBProcess.Open(cfg);
            }
            
        }

        public override void OnInsertToList()
        {
            base.OnInsertToList();
            // The upper-left area is null before resources load. SetMonster(false) scales the
            // model to zero on insertion, and SetMonster(true) restores it on removal.
            if (mMHBLeftUpward != null)
            {
                mMHBLeftUpward.SetMonster(false);
            }
        }

        public override void OnRemoveFormList()
        {
            base.OnRemoveFormList();
            if (mMHBLeftUpward != null)
            {
                mMHBLeftUpward.SetMonster(true);
            }
        }
    }
}

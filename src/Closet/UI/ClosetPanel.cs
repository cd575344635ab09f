/*
 * Top-level closet screen. Open finds or creates the panel and, for an item of type 6 or 57, picks
 * a fashion type and a sex-specific item to select; it applies them at once if the side panels
 * exist, or stores them for OnUIResLoaded. OnUIResLoaded starts the closet manager, builds the
 * left, right and center sub-panels and wires the buttons for the level-up popup, the preview
 * toggle and the two currency shortcuts. OnStart and OnPreDestroy pair the subscriptions to
 * fashion results, goods updates and the model-show event, while OnUpdate drives every registered
 * sub-panel through ClosetUIBase.Refrash.
 */
using Game;
using Goods;
using Closet.Model;
using UnityEngine;
using Locale;

namespace Closet.UI
{
    public class ClosetPanel : MaximizeBasePanel
    {
        public override UISceneType sceneType
        {
            get { return UISceneType.Top; }
        }
        #region Field
        private ClosetPanelLeft   mClosetPanelLeft;//左边的选择界面
        private ClosetPanelCenter mClosetPanelCenter;
        private ClosetPanelRight  mClosetPanelRight;//右边的选择界面
        private ClosetLevelUp     mClosetLevelUp;
        private ClosetPreview     mClosetPreview;//预览界面

        private UILabel m_debris;
        private UILabel m_crystal;
        private GameObject m_debrisAdd;
        private GameObject m_crystalAdd;
        /// <summary>
        /// Item and fashion type requested by Open before the sub-panels existed; they are applied
        /// at the end of OnUIResLoaded when both are set.
        /// </summary>
        private int m_openItem;
        private Closet.Model.eFashionType m_openType;
        private int mMaxLevel;

        /// <summary>
        /// Page titles read from text resources in OnUIResLoaded and used by the preview switch.
        /// </summary>
        private static string ClostName = "";
        private static string ClostPreviewName = "";
        #endregion

        #region Open Close API
        public static ClosetPanel Open(int itemId = 0)
        {
            ClosetPanel panel = Common.UIManager.Instance.FindUISceneByType<ClosetPanel>();
            if (panel == null)
            {
                panel = Common.UIManager.Instance.OpenScene<ClosetPanel>("UI/Panel/Closet/ClosetPanel");
            }
            // An itemId of 0 just opens or returns the panel, with nothing preselected.
            if (itemId == 0)
                return panel;
            var cfgItem = Database.Cfgitem.Get(itemId);
            if (cfgItem == null)
                return panel;
            // Any other item type returns the panel without a selection.
            if (cfgItem.itemType != 6
                && cfgItem.itemType != 57)
                return panel;
            // useParam1 gives the fashion type; useParam2 is the item when Sex is 0, and useParam3
            // otherwise.
            int sex = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
            // The sub-panels exist only after OnUIResLoaded, so before then the request is stored
            // instead.
            if (panel.mClosetPanelRight != null && panel.mClosetPanelLeft != null)
            {
                panel.mClosetPanelLeft.ChangeSelectType((eFashionType)cfgItem.useParam1);
                panel.mClosetPanelRight.SetOpenItem((int)(sex == 0 ? cfgItem.useParam2 : cfgItem.useParam3));
            }
            else
            {
                panel.m_openType = (eFashionType)cfgItem.useParam1;
                panel.m_openItem = (int)(sex == 0 ? cfgItem.useParam2 : cfgItem.useParam3);
            }
            return panel;
        }

        public static void Close()
        {
            var panel = Common.UIManager.Instance.FindUISceneByType<ClosetPanel>(false);
            if (panel != null)
                Common.UIManager.Instance.CloseScene(panel);
        }

        public static void RefrashRight()
        {
            var panel = Common.UIManager.Instance.FindUISceneByType<ClosetPanel>(false);
            if (panel != null)
                panel.RefrashRightPanel();
        }
        #endregion

        #region Logic rule
        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            // The manager is started before the sub-panels are built, since the ClosetUIBase
            // constructor caches it.
            Singleton<Closet.Model.ClosetManager>.Instance.OnStart();//初始化衣柜模块
            ClostName = Singleton<TextManager>.Instance.GetText(TextDef.closet_name);
            ClostPreviewName = Singleton<TextManager>.Instance.GetText(TextDef.closet_previewname);
            mClosetPanelRight = new ClosetPanelRight(m_panelOffset.FindChild("AnchorRight"), m_panelOffset);
            mClosetPanelLeft = new ClosetPanelLeft(m_panelOffset.FindChild("AnchorLeft"), m_panelOffset);
            mClosetPanelCenter = new ClosetPanelCenter(m_panelOffset.FindChild("AnchorCenter"), m_panelOffset);

            //按钮
            UIEventListener.Get(m_panelOffset.FindChild("Back/Close").gameObject).onClick = (GameObject go) =>
            {
                Close();
            };
            // Each click builds a fresh ClosetLevelUp, which replaces the previous one in the
            // shared UI table; its RefrashAction keeps this panel's score label in step.
            UIEventListener.Get(m_panelOffset.FindChild("AnchorCenter/LevelUp").gameObject).onClick = (GameObject go) =>
            {
                mClosetLevelUp = new ClosetLevelUp(m_panelOffset.FindChild("LevelUp"), mClosetPanelCenter , m_panelOffset);
                mClosetLevelUp.RefrashAction = RefrashScore;
            };
            // With isSwitch true the page titles swap to the preview name and the side panels
            // hide; with false the closet name returns, the side panels show and the preview
            // reference is dropped.
            System.Action<bool> switchAction = (bool isSwitch) =>
            {
                bool isShow = !isSwitch;
                GameUtil.GetComponent<UILabel>(m_publicUI, "TopLeft/PageName").text = (isShow ? ClostName : ClostPreviewName);
				GameUtil.GetComponent<UILabel>(m_publicUI, "TopLeft/PageNameSmall").text = (isSwitch ? ClostName : ClostPreviewName);
                mClosetPanelRight.Show(isShow);
                mClosetPanelLeft.Show(isShow);
                if (isShow) mClosetPreview = null;
            };
            // Toggles the preview: an open preview is closed and dropped, otherwise a new one is
            // built and the side panels hidden.
            UIEventListener.Get(m_publicUI.FindChild("TopLeft/Switch").gameObject).onClick = (GameObject go) =>
            {
                if (mClosetPreview != null)
                {
                    mClosetPreview.Close();
                    mClosetPreview = null;
                }
                else
                {
                    mClosetPreview = new ClosetPreview(m_panelOffset.FindChild("PreView"), m_panelOffset);
                    switchAction(true);
                    mClosetPreview.CloseAction = switchAction;
                }
            };
            m_debris = m_publicUI.Find("TopRight/Debris/Value").GetComponent<UILabel>();
            m_crystal = m_publicUI.Find("TopRight/Crystal/Value").GetComponent<UILabel>();
            m_debrisAdd = m_publicUI.Find("TopRight/Debris/Add").gameObject;
            UIEventListener.Get(m_debrisAdd).onClick = (GameObject _go) =>
            {
                MainMenuPanel.MainMenuFunc(TMenuType.ImproveForcePanel, 1);
            };
            m_crystalAdd = m_publicUI.Find("TopRight/Crystal/Add").gameObject;
            UIEventListener.Get(m_crystalAdd).onClick = (GameObject _go) =>
            {
                NewShopPanel.Open(NewShopPanel.ShopPanelType.ShopPanel);
            };
            UITexture bgTex = m_publicUI.Find("BG/BGTexture").GetComponent<UITexture>();
            _LoadTexture(bgTex, "Textures/UI/Base_Bg_10");
            // Applies a selection stored by Open before the resources finished loading.
            if (m_openItem != 0 && m_openType != Closet.Model.eFashionType.NONE)
            {
                mClosetPanelLeft.ChangeSelectType(m_openType);
                mClosetPanelRight.SetOpenItem(m_openItem);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefrashScore();
            Closet.Model.IClosetInternal tmpMgr = Singleton<Closet.Model.ClosetManager>.Instance;
            if (tmpMgr != null)
                tmpMgr.FashionOperateResultEvent += Mgr_FashionOperateResultEvent;
            // UpdateItem is called once with zeros to fill the currency labels before goods
            // updates start arriving.
            this.UpdateItem((byte)0, (byte)0);
            Sig.goods.slot_GoodsUpdateOne += this.UpdateItem;
            SpicalShowPanel.showModel += ShowIsModel;
        }
        void ShowIsModel(bool isShow)
        {
            // The center model is hidden while the special show panel reports its model shown, and
            // restored otherwise.
            mClosetPanelCenter.ShowPlayer(!isShow);
        }
        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
            // Each sub-panel is disposed, with nulls skipped, before the shared table is emptied,
            // and then the subscriptions from OnStart are removed.
            DisposeUI(mClosetPanelLeft);
            DisposeUI(mClosetPanelCenter);
            DisposeUI(mClosetPanelRight);
            DisposeUI(mClosetLevelUp);
            DisposeUI(mClosetPreview);

            ClosetUIBase.Clear();
            Closet.Model.IClosetInternal tmpMgr = Singleton<Closet.Model.ClosetManager>.Instance;
            if (tmpMgr != null)
                tmpMgr.FashionOperateResultEvent -= Mgr_FashionOperateResultEvent;
            Game.Sig.goods.slot_GoodsUpdateOne -= this.UpdateItem;
            SpicalShowPanel.showModel -= ShowIsModel;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            ClosetUIBase.Refrash();
        }

        public override void OnInsertToList()
        {
            base.OnInsertToList();
            // Hides the center anchor and player model; OnRemoveFormList shows them again.
            m_panelOffset.FindChild("AnchorCenter").gameObject.SetActive(false);
            mClosetPanelCenter.ShowPlayer(false);
        }

        public override void OnRemoveFormList()
        {
            base.OnRemoveFormList();
            m_panelOffset.FindChild("AnchorCenter").gameObject.SetActive(true);
            mClosetPanelCenter.ShowPlayer(true);
        }

        /// <summary>
        /// Recomputes the table's max level, then reads the level and score, with isMax taken
        /// before clamping. The red point shows only when score &gt;= exp for the clamped level and
        /// the level is below max; for example, level 3 with score 150 and exp 120 shows it.
        /// </summary>
        private void RefrashScore()
        {
            int maxLevel = 0;
            foreach (var data in Database.CfgfashionCollectionLevel.GetAll())
            {
                maxLevel = (maxLevel > data.Level) ? maxLevel : data.Level;
            }
            var lp = GameUtil.GetLocalPlayer();
            uint level = lp.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel);
            bool isMax = level >= maxLevel;
            level = (uint)Mathf.Clamp((int)level, 0, maxLevel);
            int score = lp.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore);
            var cfg = Database.CfgfashionCollectionLevel.Get((int)level);
            int exp = cfg != null ? cfg.Exp : 0;
            m_panelOffset.Find("AnchorCenter/LevelUp/RedPoint").gameObject.SetActive(score >= exp && !isMax);
            GameUtil.GetComponent<UILabel>(m_panelOffset, "AnchorCenter/LevelUp/Label").text = string.Format(Singleton<TextManager>.Instance.GetText(TextDef.closet_score), score, exp);
        }
        private void RefrashRightPanel()
        {
            if(mClosetPanelRight != null)
                mClosetPanelRight.RefrashUI();
        }
        private void DisposeUI(ClosetUIBase ui)
        {
            if (ui != null)
                ui.Dispose();
        }
       
        #endregion

        #region Event

        private void Mgr_FashionOperateResultEvent(Network.Messages.GS2U_FashionResult msg)
        {
            if (msg == null)
                return;
            // Only results with m_type 0 refresh the score summary.
            if (msg.m_type == 0)
                RefrashScore();
        }

        /// <summary>
        /// The parameters are not used; both counters are reread from the backpack for items 20 and
        /// 2601.
        /// </summary>
        private void UpdateItem(byte bagType = (byte)0, byte sortId = (byte)0)
        {
            m_debris.text = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(20).ToString();
            m_crystal.text = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(2601).ToString();
        }
        #endregion
    }
}

/*
 * Runs the improve-force panel: a fighting-force readout plus three toggle pages (BeStrong,
 * GetMaterial, GetExp) whose content components are attached the first time they are selected.
 * Open stores the wanted page in a static field and either opens the scene or shows the existing
 * one again. Once resources load, OnUIResLoaded finds the widgets, subscribes to force changes and
 * panel closes, and selects that page. OpenOtherPanel jumps to another menu and records its panel
 * name; when that panel closes, OnClosePanel shows this panel again and refreshes the BeStrong and
 * GetMaterial lists.
 */
using Game;
using PelnoTra;
using Common;
using UnityEngine;
using MountAndPet;

namespace ImproveFoece
{
    public class ImproveForcePanel : MaximizeBasePanel
    {
        public enum PageType
        {
            BeStrong,
            GetMaterial,
            GetExp,
        }

        void SetOpenType()
        {
            // The toggle is found by the enum's name, so the toggle children must be named
            // BeStrong, GetMaterial and GetExp. Calling OnClick_MainToggle directly also attaches
            // that page's component.
            var tpTransform = m_mainToggleList.Find(m_openType.ToString());
            var tp = tpTransform.GetComponent<UIToggle>();
            tp.SetValue(true);
            OnClick_MainToggle(tpTransform.gameObject);
        }

        public static ImproveForcePanel Open(PageType type)
        {
            // When the menu is not open, nothing is shown and the caller gets null.
            if (!MainMenuPanel.IsMenuActive(TMenuType.ImproveForcePanel))
            {
                return null;
            }
            // Stored before opening because a newly opened panel reads it only in OnUIResLoaded.
            m_openType = type;
            var tp = UIManager.Instance.FindUISceneByType<ImproveForcePanel>();
            if (tp == null)
            {
                tp = UIManager.Instance.OpenScene<ImproveForcePanel>("UI/Panel/ImprovForcePanel/ImprovForcePanel");
            }
            else
            {
                // A panel that already exists is shown again and switched to m_openType once its
                // resources are loaded.
                tp.gameObject.SetActive(true);
                // contentTrs is set by InitButtons during OnUIResLoaded, so null means that step
                // has not run yet and will select the page itself.
                if (tp.contentTrs != null)
                {
                    tp.SetOpenType();
                }
            }
            return tp;
        }

        public static void Close()
        {
            var tp = UIManager.Instance.FindUISceneByType<ImproveForcePanel>(false);
            if (tp != null)
            {
                UIManager.Instance.CloseScene(tp);
            }
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            forceDesc = Locale.TextManager.GetText_S(Locale.TextDef.common_FightingForce) + ": ";
            // thisPanel lets the static OpenOtherPanel reach this instance.
            thisPanel = this;

            offsetTrs = rootTransform.FindChild("PanelOffset/ImprovForcePanel/Anchor/Offset");

            m_forceLab = offsetTrs.FindChild("Force").GetComponent<UIArrayTexture>();

            InitButtons();
            InitForce();


            // Both handlers are removed in OnPreDestroy. The page is selected last because it
            // needs contentTrs and the toggles found above.
            Sig.property.slot_AttributeChange_UInt64 += OnAttributeChange_UInt64;
            Sig.scene.slot_ClosePanel += OnClosePanel;
            HidePageBtn();
            SetOpenType();
        }

        protected override void OnPreDestroy()
        {
            thisPanel = null;
            m_openType = PageType.BeStrong;

            Sig.property.slot_AttributeChange_UInt64 -= OnAttributeChange_UInt64;
            Sig.scene.slot_ClosePanel -= OnClosePanel;
        }

        void InitButtons()
        {
            contentTrs = offsetTrs.FindChild("Content");
            m_beStrong = UnityUtils.RequireComponent<BeStrong>(contentTrs.FindChild("BeStrong").gameObject);
            beStrongBtn = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/BeStrong").gameObject;
            getMaterialBtn = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/GetMaterial").gameObject;
            getExpBtn = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/GetExp").gameObject;
        }

        protected override void OnClick_MainToggle(GameObject go)
        {
            base.OnClick_MainToggle(go);
            if (go == getMaterialBtn)
            {
                // Each page component is attached only once; later selections reuse the stored
                // reference.
                if (m_getMaterial == null)
                {
                    m_getMaterial = UnityUtils.RequireComponent<GetMaterial>(contentTrs.FindChild("GetMaterial").gameObject);
                }
            }
            else if (go == beStrongBtn)
            {
                if (m_beStrong == null)
                {
                    m_beStrong = UnityUtils.RequireComponent<BeStrong>(contentTrs.FindChild("BeStrong").gameObject);
                }
            }
            else if (go == getExpBtn)
            {
                if (m_getExp == null)
                {
                    m_getExp = UnityUtils.RequireComponent<GetExp>(contentTrs.FindChild("GetExp").gameObject);
                }
            }
        }

        void InitForce()
        {
            // Force stays 0 when there is no active scene or local player.
            ulong force = 0;
            var sc = WorldState.activeScene;
            if (sc != null)
            {
                var lp = sc.GetLocalPlayer();
                if (null != lp)
                {
                    force = lp.GetForce(true);
                }
            }
            m_forceLab.SetStrContent(force.ToString(), Color.white, 'Q');
        }

        void OnAttributeChange_UInt64(Character owner, RolebaseAttribute type, ulong value)
        {
            // Only player and pet force changes on the local player redraw the readout, and it
            // shows GetForce(true) rather than the value passed in.
            if (type == RolebaseAttribute.PriProp_PlayerForce
                || type == RolebaseAttribute.PriProp_PetForce)
            {
                var lplayer = owner as LocalPlayer;
                if (lplayer != null)
                {
                    m_forceLab.SetStrContent(lplayer.GetForce(true).ToString()
                                                             , Color.white, 'Q');
                }
            }
        }

        void OnClosePanel(string panelName)
        {
            // Matches only the panel name recorded by OpenOtherPanel, so closing other panels does
            // nothing; GetExp is not refreshed here.
            if ((thisPanel != null) && (thisPanel.openPanelName == panelName))
            {
                rootGameObject.SetActive(true);
                if (m_beStrong != null)
                {
                    m_beStrong.UpdateAll();
                }

                if (m_getMaterial != null)
                {
                    m_getMaterial.UpdateAll();
                }
            }
        }

        void HidePageBtn()
        {
            bool show = false;
            // The GetMaterial toggle is shown if at least one config row's menu is open; an empty
            // table hides it.
            foreach (var item in Database.CfgAccessresources.GetAll())
            {
                if (item != null && MainMenuPanel.IsMenuActive((TMenuType)item.exRelation_UI))
                {
                    show = true;
                    break;
                }
            }
            rootTransform.FindChild("PublicUI/TogglesOffset/Toggles/GetMaterial").gameObject.SetActive(show);
        }

        #region 获取图标对应的打开页面
        public static void OpenOtherPanel(TMenuType type, int sonType = 0)
        {
            MainMenuPanel.MainMenuFunc(type, sonType);
            if (thisPanel != null)
            {
            	// Territory menus request territory info and leave openPanelName unchanged, so
            	// OnClosePanel does not match them. Other menus record their panel name for that
            	// refresh.
            	switch(type)
            	{
                	case TMenuType.PetTerritoryExploit:
                	case TMenuType.PetTerritoryRob:
                		Singleton<MAndPManager>.Instance.RequestQueryTerritoryInfo(true);
                		break;
                	default:
                		thisPanel.openPanelName = MainMenuPanel.GetPanelNameByType(type).ToString();
                		break;
            	}
            }
        }
        #endregion

        string openPanelName = string.Empty;

        string forceDesc;
        static ImproveForcePanel thisPanel;
        Transform offsetTrs;
        UIArrayTexture m_forceLab;
        BeStrong m_beStrong;
        EquipShow m_equipShow;
        GetMaterial m_getMaterial;
        GetExp m_getExp;

        GameObject beStrongBtn;
        GameObject getMaterialBtn;
        GameObject getExpBtn;

        static PageType m_openType;
        Transform contentTrs;
    }
}

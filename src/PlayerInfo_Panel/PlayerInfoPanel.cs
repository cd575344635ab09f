/*
 * Hosts the character info window. Main toggles switch between attribute, package, skill,
 * intensify and ID card pages, each driven by a component attached to a child node when the panel
 * UI loads. Open refuses to show while the player is in the avatar state; otherwise it reuses or
 * creates the single instance and stores the requested page. ApplyOpenPage acts only once the UI
 * is loaded and a page is stored, so the page is applied by whichever of SetOpenPage or
 * OnLoadPanelUI runs second. Red point prompts on the toggles are set on load and then refreshed
 * through a RedPointManager callback, which is registered in InitEvent and removed in
 * OnPreDestroy.
 */
using System;
using UnityEngine;
using Boo.ClientMsg;
using Common;
using Database;
using PelnoTra;
using Goods;

namespace PlayerInfo_Panel
{
    public class PlayerInfoPanel : MaximizeBasePanel
    {
        /// <summary>
        /// Member names must match the main toggle object names, since ApplyOpenPage and
        /// OnClick_MainToggle both find pages by ToString. PageCount marks the end of the list and
        /// stands for no chosen page.
        /// </summary>
        public enum PageType
        {
            Attribute,
            Package,
            Intensify,
            Skill,
            IDCard,
            Title,
            PageCount
        }

        private RoleBaseInfo m_roleBaseInfo;
        private RoleAttribute m_roleAttribute;
        private RoleSkill m_roleSkill;
        private RolePackage m_rolePackage;
        private RoleIntensify m_roleIntensify;
        private RoleIDCard m_roleIDCard;

        /// <summary>
        /// Returns null without opening when there are no local player props. It also returns null
        /// when the player is in the avatar state, after showing a low priority system prompt.
        /// </summary>
        public static PlayerInfoPanel Open(PageType page, RoleIntensify.IntensifyPage intensify=RoleIntensify.IntensifyPage.Refining)
        {
            RolePropertyComponent _rolePropertyComponent = LPersistentData.props;
            if (_rolePropertyComponent == null)
            {
                return null;
            }
            if (_rolePropertyComponent.owner.pfsm.IsExistState(PlayerState.StateOfAvata))
            {
                string tip = Locale.TextManager.GetText_S(Locale.TextDef.prompt_equipFail);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tip, null, null, 0, MsgPriority.Low, true, true);
                return null;
            }

            // Reuses an existing instance, reactivating it, before storing the requested page.
            PlayerInfoPanel p = UIManager.Instance.FindUISceneByType<PlayerInfoPanel>(true);
            if (p == null)
            {
                p = UIManager.Instance.OpenScene<PlayerInfoPanel>("UI/Panel/PlayerInfoPanel/PlayerInfoPanel", true, false);
            }
            else
            {
                p.gameObject.SetActive(true);
            }
            // If the UI has not finished loading, SetOpenPage only stores the page, and
            // OnLoadPanelUI applies it later.
            p.SetOpenPage(page, intensify);
            return p;
        }

        public static void Close()
        {
            PlayerInfoPanel p = UIManager.Instance.FindUISceneByType<PlayerInfoPanel>(false);
            if (p != null)
            {
                UIManager.Instance.CloseScene(p, true);
            }
        }

        /// <summary>
        /// Page last chosen through a main toggle; it starts as PageCount, which matches no page.
        /// </summary>
        PageType m_curPage = PageType.PageCount;
        /// <summary>
        /// Attaches one page component to each child node, so each path must exist under
        /// m_panelOffset. Package sub panel events go to SubPanelOpen_OR_Closed. The final
        /// ApplyOpenPage covers an Open that stored its page before loading finished.
        /// </summary>
        protected override void OnLoadPanelUI()
        {
            GameObject go = m_panelOffset.Find("Left/RoleBaseInfo").gameObject;
            m_roleBaseInfo = go.AddComponent<RoleBaseInfo>();
            go = m_panelOffset.Find("Right/AttributeInfo").gameObject;
            m_roleAttribute = go.AddComponent<RoleAttribute>();
            go = m_panelOffset.Find("Center/Skill").gameObject;
            m_roleSkill = go.AddComponent<RoleSkill>();
            go = m_panelOffset.Find("Right/Package").gameObject;
            m_rolePackage = go.AddComponent<RolePackage>();
            if(m_rolePackage!=null)
            {
                this.m_rolePackage.OnSubPanelOpen_Closed += new RolePackage.SubPanelOpen_ClosedCallBack(this.SubPanelOpen_OR_Closed);
            }
            go = m_panelOffset.Find("Center/Intensify").gameObject;
            m_roleIntensify = go.AddComponent<RoleIntensify>();
            go = m_panelOffset.Find("Center/IDCard").gameObject;
            m_roleIDCard = go.AddComponent<RoleIDCard>();
            ApplyOpenPage();
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            // Sets each prompt once from the current state; later changes arrive through the
            // callback registered in InitEvent.
            UpdateRedPoint(RedPointType.Skill);
            UpdateRedPoint(RedPointType.Package);
            UpdateRedPoint(RedPointType.EquipRefining);
            UpdateRedPoint(RedPointType.EquipUpStar);
            UpdateRedPoint(RedPointType.EquipInlay);
            UpdateRedPoint(RedPointType.EquipSmelt);
            UpdateRedPoint(RedPointType.EquipRecast);
        }

        protected override void InitData()
        {
            base.InitData();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // The same seven types are passed to RemoveRedPointUpdateUI in OnPreDestroy so the
            // callback is released.
            RedPointManager.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.Skill, RedPointType.Package, 
                RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast);
        }

        /// <summary>
        /// Decides per main toggle whether its page is available. Attribute and package always are,
        /// ID card depends on a server setting, intensify on any of five equipment menus being
        /// active and skill on its menu. Every other toggle, and every call with isMain false, gets
        /// false.
        /// </summary>
        protected override bool CheckFunction(bool isMain, GameObject go)
        {
            if (isMain)
            {
                switch (go.name)
                {
                    case "Attribute":
                    case "Package":
                        return true;
                    case "IDCard":
                        return GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(UserDataType.OpenIDCardPanel);
                    case "Intensify":
                        if (MainMenuPanel.IsMenuActive(TMenuType.EquipRefining) || MainMenuPanel.IsMenuActive(TMenuType.EquipUpStar)
                            || MainMenuPanel.IsMenuActive(TMenuType.EquipInlayGem) || MainMenuPanel.IsMenuActive(TMenuType.EquipReplace)
                            || MainMenuPanel.IsMenuActive(TMenuType.EquipSmelt))
                        {
                            return true;
                        }
                        break;
                    case "Skill":
                        return MainMenuPanel.IsMenuActive(TMenuType.Skill);
                }
            }
            return false;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
            if (m_rolePackage != null)
            {
                this.m_rolePackage.OnSubPanelOpen_Closed -= new RolePackage.SubPanelOpen_ClosedCallBack(this.SubPanelOpen_OR_Closed);
            }
            // Guards against a missing manager instance while the panel is destroyed.
            if (RedPointManager.Instance != null)
            {
                RedPointManager.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.Skill, RedPointType.Package,
                RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast);
            }
        }

        /// <summary>
        /// Stays false until Open stores a page, so loading alone selects no page.
        /// </summary>
        private bool hasSetData = false;
        /// <summary>
        /// Page and intensify sub page requested by Open; the defaults here apply only until
        /// SetOpenPage runs.
        /// </summary>
        private PageType page = PageType.Attribute;
        private RoleIntensify.IntensifyPage intensify = RoleIntensify.IntensifyPage.Refining;
        private void SetOpenPage(PageType _page, RoleIntensify.IntensifyPage _intensify)
        {
            hasSetData = true;
            page = _page;
            intensify = _intensify;
            ApplyOpenPage();
        }

        private void ApplyOpenPage()
        {
            // Needs loaded UI, an open panel and a stored page. For example, an Open before
            // loading returns here, then OnLoadPanelUI calls again with hasLoaded true.
            if (!hasLoaded || hasClosed || !hasSetData)
            {
                return;
            }

            GameObject go = null;

            string name = page.ToString();
            go = m_mainToggleList.Find(name).gameObject;
            // Sets the toggle and calls OnClick_MainToggle directly, so m_curPage and the shown
            // components follow the requested page.
            go.GetComponent<UIToggle>().value = true;
            OnClick_MainToggle(go);

            // The intensify sub page is reset only when it differs; e.g. asking for Refining while
            // Refining is current does nothing.
            if (page == PageType.Intensify && m_roleIntensify.m_curPage != intensify)
            {
                m_roleIntensify.m_curPage = intensify;
                m_roleIntensify.ResetPage();
            }
        }

        private bool isOpenSubPanel = false;
        /// <summary>
        /// Called by RolePackage. The state is kept so OnRemoveFormList shows the model again only
        /// when no sub panel is still open.
        /// </summary>
        public void SubPanelOpen_OR_Closed(bool isOpen)
        {
            isOpenSubPanel = isOpen;
            if (m_roleBaseInfo.isActiveAndEnabled)
            {
                m_roleBaseInfo.ShowPlayerModel(!isOpen);		// 有二级界面打开时隐藏模型
            }
        }

        public override void OnRemoveFormList()
        {
            base.OnRemoveFormList();
            if (m_roleBaseInfo.isActiveAndEnabled)
            {
                m_roleBaseInfo.ShowPlayerModel(!isOpenSubPanel);		// 界面恢复显示时判断是否显示模型
            }
        }

        public override void OnInsertToList()
        {
            base.OnInsertToList();
            if (m_roleBaseInfo.isActiveAndEnabled)
            {
                m_roleBaseInfo.ShowPlayerModel(false);		// 界面插入到界面链表时，隐藏模型
            }
        }

        /// <summary>
        /// Forwards attribute changes to the base info and skill pages; both overloads skip
        /// components that have not been created yet.
        /// </summary>
        protected override void CharacterAttributeChanged(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            base.CharacterAttributeChanged(owner, type, value, relativeValue);
            if (m_roleBaseInfo != null)
            {
                m_roleBaseInfo.CharacterAttributeChanged(owner, type, value, relativeValue);
            }
            if (m_roleSkill != null)
            {
                m_roleSkill.CharacterAttributeChanged(owner, type, value, relativeValue);
            }
        }

        protected override void CharacterAttributeChanged(Character owner, RolebaseAttribute type, ulong value)
        {
            base.CharacterAttributeChanged(owner, type, value);
            if (m_roleBaseInfo != null)
            {
                m_roleBaseInfo.CharacterAttributeChanged(owner, type, value);
            }
            if (m_roleSkill != null)
            {
                m_roleSkill.CharacterAttributeChanged(owner, type, value);
            }
        }

        protected override void OnClick_MainToggle(GameObject go)
        {
            base.OnClick_MainToggle(go);

            // Maps the toggle name back to a PageType by name; an unmatched name leaves m_curPage
            // unchanged.
            for (int i = 0; i < (int)PageType.PageCount; ++i)
            {
                if (go.name == ((PageType)i).ToString())
                {
                    m_curPage = (PageType)i;
                    break;
                }
            }

            // Base info, which holds the player model, is shown only on the attribute and package
            // pages.
            m_roleBaseInfo.gameObject.SetActive(m_curPage == PageType.Attribute || m_curPage == PageType.Package);
        }

        protected override void OnClick_SubToggle(GameObject go)
        {
            base.OnClick_SubToggle(go);
        }

        /// <summary>
        /// Updates the prompt dot for the changed type. All five equipment types share the
        /// Intensify toggle, whose dot stays hidden while RoleIntensify.m_panelOpened is set and
        /// otherwise shows if any of the five is on.
        /// </summary>
        private void UpdateRedPoint(RedPointType type)
        {
            switch (type)
            {
                case RedPointType.Skill:
                    m_mainToggleList.Find(PageType.Skill.ToString()).Find("Prompt").gameObject.SetActive(RedPointManager.Instance.GetRedPointState(RedPointType.Skill));
                    break;
                case RedPointType.Package:
                    m_mainToggleList.Find(PageType.Package.ToString()).Find("Prompt").gameObject.SetActive(RedPointManager.Instance.GetRedPointState(RedPointType.Package));
                    break;
                case RedPointType.EquipRefining:
                case RedPointType.EquipUpStar:
                case RedPointType.EquipInlay:
                case RedPointType.EquipSmelt:
                case RedPointType.EquipRecast:
                    m_mainToggleList.Find(PageType.Intensify.ToString()).Find("Prompt").gameObject.SetActive(!RoleIntensify.m_panelOpened && RedPointManager.Instance.GetRedPointState(RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast));
                    break;
                default:
                    break;
            }
        }
    }
}

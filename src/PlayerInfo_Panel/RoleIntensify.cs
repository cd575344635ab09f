/*
 * Runs the equipment-enhancement panel: a list of worn equipment on one side and up to five tabbed
 * pages (refining, up-star, gem inlay, recast, smelt) on the other. Awake builds the list and
 * pages and then calls InitEvent, which subscribes to goods, manager and red-point events and
 * shows only the tabs whose menus are enabled. Choosing a tab goes through SetEquipList and
 * ResetPage, which switch the list's show mode, show one page and pass the selected slot on to it
 * via SelectPartChanged. OnDestroy undoes the subscriptions from InitEvent and unloads the
 * background textures loaded in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Goods;

namespace PlayerInfo_Panel
{
    public class RoleIntensify : MonoBehaviour
    {
        /// <summary>
        /// Each value's ToString() is used as a GameObject name under "Toggles", so renaming a
        /// value also means renaming its toggle in the scene.
        /// </summary>
        public enum IntensifyPage : int
        {
            Refining = 0,
            UpStar,
            InlayGem,
            Recast,
            Smelt,

            /// <summary>
            /// Not a page; it counts the values above it and sizes m_pages.
            /// </summary>
            PageCount
        }

        /// <summary>
        /// Set to true each time the panel is enabled.
        /// </summary>
        public static bool m_panelOpened = false;

        /// <summary>
        /// Holds only the toggles of enabled pages, in enum order; index i here matches index i in
        /// m_pages, not the enum value.
        /// </summary>
        List<UIToggle> m_toggles = new List<UIToggle>();
        GameObject[] m_pages = new GameObject[(int)IntensifyPage.PageCount];

        /// <summary>
        /// -1 until the equipment list reports a selection.
        /// </summary>
        int m_selectPart = -1;

        //装备列表(dress)
        ItemStorage m_equipList;
        Transform m_toggleList;
        EquipRefining m_refining;
        EquipUpStar m_upStar;
        EquipInlayGem m_inlayGem;
        EquipRecast m_recast;
        EquipSmelt m_smelt;

        Transform m_noEquip;
        UISprite m_baseEquipIcon;

        public IntensifyPage m_curPage = IntensifyPage.Refining;

        /// <summary>
        /// Paired by index with m_noEquipBGs in Start: child i of "NoEquip/BG" gets path i.
        /// </summary>
        string[] m_bgTextureNames =
        {
            "Textures/UI/Base_bg_0",
            "Textures/UI/Base_bg_61",
            "Textures/UI/Base_bg_60",
            "Textures/UI/Base_bg_59",
        };
        UITexture[] m_noEquipBGs = new UITexture[4];
        /// <summary>
        /// Set at the end of Awake; ResetPage, ShowNoEquip and the manager callbacks do nothing
        /// while it is false.
        /// </summary>
        bool hasLoaded = false;
        void Awake()
        {
            m_toggleList = transform.Find("Toggles");

            Transform list = transform.Find("Equipment/List");
            m_equipList = list.GetComponent<ItemStorage>();
            // Reuses an ItemStorage already in the scene, and adds one only when none is attached.
            if (m_equipList == null)
            {
                m_equipList = list.gameObject.AddComponent<ItemStorage>();
            }
            m_equipList.Init(2, 100, 120, ContainerType.Item_Location_Dress, ItemSet.DressShowPageType.Refining, false);
            m_equipList.UpdateAll(false);
            // Subscribed after Init and the first UpdateAll, so selection changes reach the pages
            // from then on.
            m_equipList.OnSelectChanged += SelectPartChanged;

            m_refining = transform.Find("Refining").gameObject.AddComponent<EquipRefining>();
            m_upStar = transform.Find("UpStar").gameObject.AddComponent<EquipUpStar>();
            m_inlayGem = transform.Find("InlayGem").gameObject.AddComponent<EquipInlayGem>();
            m_recast = transform.Find("Recast").gameObject.AddComponent<EquipRecast>();
            m_smelt = transform.Find("Smelt").gameObject.AddComponent<EquipSmelt>();


            m_noEquip = transform.Find("NoEquip");
            m_baseEquipIcon = m_noEquip.Find("Equip/Icon").GetComponent<UISprite>();
            Transform BGTrans = m_noEquip.Find("BG");
            for (int i = 0; i < BGTrans.childCount; i++)
            {
                m_noEquipBGs[i] = BGTrans.GetChild(i).GetComponent<UITexture>();
            }
            // Page components must exist before this call, because InitEvent reads their
            // GameObjects and may call ResetPage.
            InitEvent();
            hasLoaded = true;
        }

        void Start()
        {
            for (int i = 0; i < m_noEquipBGs.Length; i++)
            {
                _LoadTexture(m_noEquipBGs[i], m_bgTextureNames[i]);
            }
        }

        /// <summary>
        /// Runs on every re-enable, so the current tab and selected slot are applied to the pages
        /// again.
        /// </summary>
        void OnEnable()
        {
            m_panelOpened = true;
            ResetPage();
        }

        void Update()
        {

        }

        public void OnDestroy()
        {
            // These removals mirror the subscriptions in InitEvent. The singletons are
            // null-checked because the managers may already be gone during teardown.
            Game.Sig.goods.slot_GoodsUpdateAll -= OnDressEquipUpdateAll;
            Game.Sig.goods.slot_GoodsUpdateOne -= OnDressEquipUpdateOne;


            if (Singleton<EquipUpStarManager>.Instance != null)
                Singleton<EquipUpStarManager>.Instance.OnEquipUpStarBack -= UpStarRecv;
            if (Singleton<EquipRefiningManager>.Instance != null)
                Singleton<EquipRefiningManager>.Instance.OnEquipRefiningBack -= RefiningRecv;
            if (Singleton<InlayGemManager>.Instance != null)
                Singleton<InlayGemManager>.Instance.OnEquipGemInfoChanged -= InlayGemRecv;
            if (Singleton<RedPointManager>.Instance != null)
            {
                // Flags the refining red point as changed before this panel stops listening for
                // it.
                Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipRefining);
                Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, 
                    RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast);
            }

            // Textures assigned by _LoadTexture are released here; a load that finishes after
            // destruction is released in its callback instead.
            Texture2D oldTexture = null;
            for (int i = 0; i < m_noEquipBGs.Length; i++)
            {
                if (m_noEquipBGs[i] != null)
                {
                    oldTexture = m_noEquipBGs[i].mainTexture as Texture2D;
                    TextureLoader.UnloadTexture(ref oldTexture);
                }
            }
        }

        void InitEvent()
        {
            Game.Sig.goods.slot_GoodsUpdateAll += OnDressEquipUpdateAll;
            Game.Sig.goods.slot_GoodsUpdateOne += OnDressEquipUpdateOne;


            Singleton<EquipUpStarManager>.Instance.OnEquipUpStarBack += UpStarRecv;
            Singleton<EquipRefiningManager>.Instance.OnEquipRefiningBack += RefiningRecv;
            Singleton<InlayGemManager>.Instance.OnEquipGemInfoChanged += InlayGemRecv;

            // After registering, each type is refreshed once so the prompts are right without
            // waiting for the first change event.
            Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint,
                RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast);
            UpdateRedPoint(RedPointType.EquipRefining);
            UpdateRedPoint(RedPointType.EquipUpStar);
            UpdateRedPoint(RedPointType.EquipInlay);
            UpdateRedPoint(RedPointType.EquipSmelt);
            UpdateRedPoint(RedPointType.EquipRecast);


            GameObject toggleGo = null;
            GameObject pageGo = null;

            // Keeps the page chosen before filtering, so it can be restored if its menu is still
            // enabled.
            IntensifyPage tempPage = m_curPage;
            bool isActive = false;
            bool isFirstActive = false;

            // Builds the tab list from scratch. Disabled tabs are hidden, and enabled ones are
            // appended to m_toggles and m_pages at the same index. For example, with Refining
            // disabled and UpStar enabled, index 0 holds the UpStar toggle and m_upStar's object.
            for (int index = 0; index < (int)IntensifyPage.PageCount; index++)
            {
                IntensifyPage curPage = (IntensifyPage)index;
                toggleGo = m_toggleList.Find(curPage.ToString()).gameObject;
                TMenuType menuType = TMenuType.EquipRefining;
                switch (curPage)
                {
                    case IntensifyPage.Refining:
                        menuType = TMenuType.EquipRefining;
                        pageGo = m_refining.gameObject;
                        break;

                    case IntensifyPage.UpStar:
                        menuType = TMenuType.EquipUpStar;
                        pageGo = m_upStar.gameObject;
                        break;

                    case IntensifyPage.InlayGem:
                        menuType = TMenuType.EquipInlayGem;
                        pageGo = m_inlayGem.gameObject;
                        break;

                    case IntensifyPage.Recast:
                        menuType = TMenuType.EquipReplace;
                        pageGo = m_recast.gameObject;
                        break;

                    case IntensifyPage.Smelt:
                        menuType = TMenuType.EquipSmelt;
                        pageGo = m_smelt.gameObject;
                        break;
                }
                // The first enabled page is taken as a fallback, and the page chosen earlier is
                // marked if it is still enabled.
                if (MainMenuPanel.IsMenuActive(menuType))
                {
                    if (tempPage == curPage)
                    {
                        isActive = true;
                    }
                    if (!isFirstActive)
                    {
                        m_curPage = curPage;
                        isFirstActive = true;
                    }

                    toggleGo.SetActive(true);
                    m_toggles.Add(toggleGo.transform.GetComponent<UIToggle>());
                    m_pages[m_toggles.Count - 1] = pageGo;
                }
                else
                {
                    toggleGo.SetActive(false);
                }
            }
            // If the earlier page is still enabled, it wins over the first enabled one. For
            // example, with tempPage InlayGem and every menu enabled, the fallback is Refining,
            // but m_curPage goes back to InlayGem.
            if (m_curPage != tempPage)
            {
                if (isActive)
                {
                    m_curPage = tempPage;
                }
            }

            for (int index = 0; index < m_toggles.Count; index++)
            {
                toggleGo = m_toggles[index].gameObject;
                UIEventListener.Get(toggleGo).onClick += OnClick_Toggle;
            }
            // With no enabled tab, no toggle is set and ResetPage is not called here.
            if (m_toggles.Count > 0)
            {
                m_toggleList.Find(m_curPage.ToString()).GetComponent<UIToggle>().SetValue(true);
                ResetPage();
            }
        }

        /// <summary>
        /// Applies m_curPage: the list's show mode is set first, the page whose toggle name matches
        /// is shown and the others hidden, and the stored slot is then passed to the now-current
        /// page.
        /// </summary>
        public void ResetPage()
        {
            if (!hasLoaded) return;

            string curPage = m_curPage.ToString();
            SetEquipList(curPage);

            for (int index = 0; index < m_toggles.Count; index++)
            {
                if (m_toggles[index].gameObject.name == curPage)
                {
                    m_toggles[index].value = true;
                    m_pages[index].SetActive(true);
                }
                else
                {
                    m_toggles[index].value = false;
                    m_pages[index].SetActive(false);
                }
            }
            // Clears effects left on the refining and up-star pages when switching pages.
            m_refining.CleanVFX();
            m_upStar.CleanVFX();

            SelectPartChanged(m_selectPart);
        }

        /// <summary>
        /// When shown, the placeholder icon is picked by slot number, e.g. slot 3 uses sprite
        /// "equipback_3", and sized to the atlas sprite when the atlas has it.
        /// </summary>
        public void ShowNoEquip(bool isShow)
        {
            if (!hasLoaded) return;

            m_noEquip.gameObject.SetActive(isShow);
            if (isShow)
            {
                m_baseEquipIcon.spriteName = "equipback_" + m_selectPart;
                UISpriteData spriteData = m_baseEquipIcon.GetAtlasSprite();
                if (spriteData != null)
                {
                    m_baseEquipIcon.width = spriteData.width;
                    m_baseEquipIcon.height = spriteData.height;
                }
            }
        }

        /// <summary>
        /// The callback may run after this component is destroyed. Unity's overloaded null check
        /// then makes this == null, and the texture is unloaded instead of assigned.
        /// </summary>
        void _LoadTexture(UITexture trans, string path)
        {
            TextureLoader.AsyncLoadTexture(path, (retObject) =>
            {
                Texture2D tex = retObject as Texture2D;
                if (this != null)
                {
                    if (trans != null && tex != null)
                    {
                        trans.mainTexture = tex;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            });
        }

        /// <summary>
        /// Full refreshes are skipped while the panel is hidden, and only the dress container is
        /// handled.
        /// </summary>
        void OnDressEquipUpdateAll(byte bagType)
        {
            if (!isActiveAndEnabled) return;
            if (bagType == (byte)ContainerType.Item_Location_Dress)
            {
                m_equipList.UpdateAll(true);
            }
        }

        void OnDressEquipUpdateOne(byte bagType, byte sortId)
        {
            if (bagType == (byte)ContainerType.Item_Location_Dress)
            {
                m_equipList.UpdateOne(sortId, false);
            }
        }

        /// <summary>
        /// Only the refining and up-star pages check for an empty slot. When the slot is empty, the
        /// page is hidden and the placeholder shown. The other pages get the slot number whatever
        /// it holds.
        /// </summary>
        void SelectPartChanged(int part)
        {
            m_selectPart = part;
            Goods.GoodsInfoBase goods = Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, (byte)part);
            // Hides any placeholder left from a previous page, even on pages that never show it.
            ShowNoEquip(false);
            if (m_curPage == IntensifyPage.Refining)
            {
                if (goods == null)
                {
                    ShowNoEquip(true);
                    m_refining.gameObject.SetActive(false);
                    return;
                }
                ShowNoEquip(false);
                m_refining.gameObject.SetActive(true);
                m_refining.selectPart = part;
            }
            else if (m_curPage == IntensifyPage.UpStar)
            {
                if (goods == null)
                {
                    ShowNoEquip(true);
                    m_upStar.gameObject.SetActive(false);
                    return;
                }
                ShowNoEquip(false);
                m_upStar.gameObject.SetActive(true);
                m_upStar.selectPart = part;
            }
            else if (m_curPage == IntensifyPage.InlayGem)
            {
                m_inlayGem.selectPart = part;
            }
            else if (m_curPage == IntensifyPage.Recast)
            {
                m_recast.selectPart = part;
            }
            else if (m_curPage == IntensifyPage.Smelt)
            {
                m_smelt.selectPart = part;
            }
        }


        /// <summary>
        /// Maps a toggle name to the list's show mode and the page value. A name that matches no
        /// case returns Refining and leaves the list unchanged. The list is redrawn only when the
        /// show mode really changes, so clicking the active tab again does no full refresh.
        /// </summary>
        IntensifyPage SetEquipList(string pageName)
        {
            ItemSet.DressShowPageType showType = ItemSet.DressShowPageType.UnDefine;
            IntensifyPage state = IntensifyPage.Refining;
            switch (pageName)
            {
                case "Refining":
                    showType = ItemSet.DressShowPageType.Refining;
                    state = IntensifyPage.Refining;
                    break;

                case "UpStar":
                    showType = ItemSet.DressShowPageType.UpStar;
                    state = IntensifyPage.UpStar;
                    break;

                case "InlayGem":
                    showType = ItemSet.DressShowPageType.InlayGem;
                    state = IntensifyPage.InlayGem;
                    break;

                case "Recast":
                    showType = ItemSet.DressShowPageType.Recast;
                    state = IntensifyPage.Recast;
                    break;

                case "Smelt":
                    showType = ItemSet.DressShowPageType.Smelt;
                    state = IntensifyPage.Smelt;
                    break;
            }

            if (showType != ItemSet.DressShowPageType.UnDefine && showType != m_equipList.m_showPage)
            {
                m_equipList.m_showPage = showType;
                m_equipList.UpdateAll(true);
            }
            return state;
        }

        void OnClick_Toggle(GameObject go)
        {
            if (go == null) return;
            // The clicked toggle's object name decides the page, which ties the scene names to the
            // enum.
            m_curPage = SetEquipList(go.name);
            ResetPage();
        }

        /// <summary>
        /// After a successful up-star, only the changed slot in the list is redrawn. Failures
        /// change nothing here.
        /// </summary>
        void UpStarRecv(int part, bool succeed)
        {
            if (hasLoaded)
            {
                if (succeed)
                {
                    m_equipList.UpdateOne((byte)part, true);
                }
            }
        }

        void RefiningRecv(byte part, bool succeed)
        {
            if (hasLoaded)
            {
                if (succeed)
                {
                    m_equipList.UpdateOne(part, true);
                }
            }
        }

        /// <summary>
        /// Gem changes have no success flag, so the slot is redrawn on every notification.
        /// </summary>
        void InlayGemRecv(int part)
        {
            if (hasLoaded)
            {
                m_equipList.UpdateOne((byte)part, true);
            }
        }

        /// <summary>
        /// Each red-point type shows or hides the "Prompt" child of the matching tab toggle, as
        /// read from RedPointManager. Types not listed here are ignored.
        /// </summary>
        void UpdateRedPoint(RedPointType type)
        {
            switch (type)
            {
                case RedPointType.EquipRefining:
                    m_toggleList.Find(IntensifyPage.Refining.ToString()).Find("Prompt").gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipRefining));
                    break;

                case RedPointType.EquipUpStar:
                    m_toggleList.Find(IntensifyPage.UpStar.ToString()).Find("Prompt").gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipUpStar));
                    break;

                case RedPointType.EquipInlay:
                    m_toggleList.Find(IntensifyPage.InlayGem.ToString()).Find("Prompt").gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipInlay));
                    break;

                case RedPointType.EquipSmelt:
                    m_toggleList.Find(IntensifyPage.Smelt.ToString()).Find("Prompt").gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipSmelt));
                    break;

                case RedPointType.EquipRecast:
                    m_toggleList.Find(IntensifyPage.Recast.ToString()).Find("Prompt").gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.EquipRecast));
                    break;
            }
        }
    }
}

/*
 * Builds a picker panel whose pages offer emoticons, stock sentences and the player's items,
 * equipment, runes and materials, and passes whatever the player clicks to delegates the owner
 * sets through the public properties. Awake looks up each goods page's grid and wires the tab,
 * page-type and close buttons. Start builds the emoticon and sentence grids once and selects the
 * Item page. OnEnable and tab clicks rebuild only the current goods grid from the backpack or rune
 * managers. Closing only deactivates the object, so the next activation refreshes the grid again.
 */
using System.Collections.Generic;
using UnityEngine;
using Database;
using Locale;
using Common;
using Goods;
using System;

public class MailInsertPanel : MonoBehaviour
{
    private const int KMinGridNr = 24;// 物品最少格子数

    /// <summary>
    /// Item, Equipment, Rune and Material index the per-page arrays below; End is their count and
    /// also the "no page yet" value held until Start runs.
    /// </summary>
    private enum TItemPageType
    {
        None = -1,
        Item,
        Equipment,
        Rune,
        Material,
        End,
    }

    /// <summary>
    /// Stored as the listener parameter on the page-type buttons and read back by OnChangePage to
    /// pick the background frame.
    /// </summary>
    private enum TPageType
    {
        Face,
        History,
        Item,
        Common,
    }

    /// <summary>
    /// Filled only through the voidDelegate* properties and handed to each goods cell when its grid
    /// is rebuilt.
    /// </summary>
    private UIEventListener.VoidDelegate[] m_delegate = new UIEventListener.VoidDelegate[(int)TItemPageType.End];  //事件句柄
    private TItemPageType m_curPage = TItemPageType.End;  //当前页码

    private UIEventListener.VoidDelegate _voidDelegateFace; //点表情包句柄
    private UIEventListener.VoidDelegate _voidDelegateUseful;   //点常用语句柄

    /// <summary>
    /// Grid parents of the goods cells, one per TItemPageType, found in Awake.
    /// </summary>
    private Transform[] m_trans = new Transform[(int)TItemPageType.End];
    /// <summary>
    /// Tab toggles and page roots that OnToggleItemChanged pairs by index to show the selected
    /// page.
    /// </summary>
    private UIToggle[] m_toggleItems = new UIToggle[(int)TItemPageType.End];
    private GameObject[] m_itemsGO = new GameObject[(int)TItemPageType.End];

    private Transform m_frame;
    private Transform m_frameL;
    /// <summary>
    /// Must run before Start, because SetCommondDelegate clones m_commonItem.
    /// </summary>
    void Awake()
    {
        Transform anchor = transform.Find("Anchor"); 
        m_trans[(int)TItemPageType.Equipment] = anchor.Find("EquipmentPanel/Mask/Child");
        m_trans[(int)TItemPageType.Item] = anchor.Find("ItemsPanel/Mask/Child");
        m_trans[(int)TItemPageType.Rune] = anchor.Find("RunePanel/Mask/Child");
        m_trans[(int)TItemPageType.Material] = anchor.Find("JewelPanel/Mask/Child");

        m_commonItem = anchor.Find("CommonItem").gameObject;

        InitEvent();
    }

    // Use this for initialization
    void Start()
    {
        SetFaceDelegate();
        SetCommondDelegate();

        // OnEnable has already run once before Start with m_curPage at End, which matches no
        // branch in UpdateCurPage, so this is the first real fill.
        m_curPage = TItemPageType.Item;
        UpdateCurPage();

    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Refreshes the current goods page every time the panel is shown again.
    /// </summary>
    void OnEnable()
    {
        UpdateCurPage();
    }

    private void InitEvent()
    {
        GameObject go = transform.FindChild("Anchor/FrameSprite").gameObject;
        // Clicking the background frame or the Close button both just hide the panel.
        UIEventListener.Get(go).onClick = OnCloseInsertPanel;
        go = transform.FindChild("Anchor/Close").gameObject;
        UIEventListener.Get(go).onClick = OnCloseInsertPanel;

        go = transform.FindChild("Anchor/RightItemsGrid/Equipment").gameObject;
        if (go)
        {
            UIEventListener listen = UIEventListener.Get(go);
            listen.onClick = OnClickTab;
            listen.parameter = (int)TItemPageType.Equipment;

            // The toggle may be absent; OnToggleItemChanged skips null entries.
            UIToggle uiToggle = go.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Equipment] = uiToggle;
        }
        m_itemsGO[(int)TItemPageType.Equipment] = transform.FindChild("Anchor/EquipmentPanel").gameObject;

        go = transform.FindChild("Anchor/RightItemsGrid/Items").gameObject;
        if (go)
        {
            UIEventListener listen = UIEventListener.Get(go);
            listen.onClick = OnClickTab;
            listen.parameter = (int)TItemPageType.Item;

            UIToggle uiToggle = go.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Item] = uiToggle;
        }
        m_itemsGO[(int)TItemPageType.Item] = transform.FindChild("Anchor/ItemsPanel").gameObject;

        go = transform.FindChild("Anchor/RightItemsGrid/Jewel").gameObject;
        if (go)
        {
            UIEventListener listen = UIEventListener.Get(go);
            listen.onClick = OnClickTab;
            listen.parameter = (int)TItemPageType.Material;

            UIToggle uiToggle = go.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Material] = uiToggle;
        }
        m_itemsGO[(int)TItemPageType.Material] = transform.FindChild("Anchor/JewelPanel").gameObject;

        go = transform.FindChild("Anchor/RightItemsGrid/Rune").gameObject;
        if (go)
        {
            UIEventListener listen = UIEventListener.Get(go);
            listen.onClick = OnClickTab;
            listen.parameter = (int)TItemPageType.Rune;

            UIToggle uiToggle = go.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Rune] = uiToggle;
        }
        m_itemsGO[(int)TItemPageType.Rune] = transform.FindChild("Anchor/RunePanel").gameObject;


        go = transform.FindChild("Anchor/TypeGrid/Items").gameObject;
        if (go)
        {
            UIEventListener listen = UIEventListener.Get(go);
            // Plain assignment replaces any existing click handler. It must come before the += at
            // the later Items block, otherwise OnChangePage would be wiped from this button.
            listen.onClick = OnToggleItemChanged;
        }

        Transform tran = transform.FindChild("Anchor/TypeGrid/Face");
        if (tran)
        {
            UIEventListener listen = UIEventListener.Get(tran.gameObject);
            listen.onClick += OnChangePage;
            listen.parameter = (int)TPageType.Face;

            // Called directly once so the background frames match the Face page before any click.
            OnChangePage(tran.gameObject);
        }

        tran = transform.FindChild("Anchor/TypeGrid/Items");
        if (tran)
        {
            UIEventListener listen = UIEventListener.Get(tran.gameObject);
            listen.onClick += OnChangePage;
            listen.parameter = (int)TPageType.Item;
        }

        tran = transform.FindChild("Anchor/TypeGrid/Useful");
        if (tran)
        {
            UIEventListener listen = UIEventListener.Get(tran.gameObject);
            listen.onClick += OnChangePage;
            listen.parameter = (int)TPageType.Common;
        }

        tran = transform.FindChild("Anchor/TypeGrid/History");
        if (tran)
        {
            UIEventListener listen = UIEventListener.Get(tran.gameObject);
            listen.onClick += OnChangePage;
            listen.parameter = (int)TPageType.History;
        }
    }

    private void SetFaceDelegate()
    {
        Transform content = transform.Find("Anchor/FacePanel/Mask/Child");
        Transform split = transform.Find("Anchor/FacePanel/Mask/Child/Split");
        Transform fenge_col = transform.Find("Anchor/FacePanel/Mask/fenge/column");

        UIGrid fenge_grid = transform.Find("Anchor/FacePanel/Mask/fenge/row").GetComponent<UIGrid>();
        GameObject fenge_row = transform.Find("Anchor/FacePanel/Mask/fenge/sprite").gameObject;

        UIAtlas facetlas = UIResourPath.expression;
        Dictionary<string, int> vipexpressions = HTMLUtilities.expressionVip;
        Dictionary<string, HTMLUtilities.TFace> faces = HTMLUtilities.supportedFace;

        // 按所需vip级排序
        Dictionary<int, List<HTMLUtilities.TFace>> kvps = new Dictionary<int, List<HTMLUtilities.TFace>>();
        // Groups faces by required VIP level. A prefix missing from expressionVip leaves vipnr at
        // 0, which becomes key 100. Example: a face needing level 3 goes under key 3, and a plain
        // face goes under 100.
        foreach (KeyValuePair<string, HTMLUtilities.TFace> kv in faces)
        {
            int vipnr = 0;
            vipexpressions.TryGetValue(kv.Value.m_prefix, out vipnr);

            if (vipnr == 0) vipnr = 100; // 一般表情在后面

            List<HTMLUtilities.TFace> facekv = null;
            if (!kvps.TryGetValue(vipnr, out facekv))
            {
                facekv = new List<HTMLUtilities.TFace>();
                kvps.Add(vipnr, facekv);
            }
            facekv.Add(kv.Value);
        }
        // 排序
        List<KeyValuePair<int, List<HTMLUtilities.TFace>>> kvpl = new List<KeyValuePair<int, List<HTMLUtilities.TFace>>>();
        foreach (KeyValuePair<int, List<HTMLUtilities.TFace>> kvp in kvps)
        {
            kvpl.Add(kvp);
        }
        // Ascending by key, so low VIP levels come first and the plain group (100) last. Keys are
        // small, so the subtraction cannot overflow.
        kvpl.Sort(
            (KeyValuePair<int, List<HTMLUtilities.TFace>> a, KeyValuePair<int, List<HTMLUtilities.TFace>> b) =>
            {
                return a.Key - b.Key;
            } 
        );

        // Layout: six faces per row. Each step is 50+26=76 to the right, and each new row moves
        // down 50+28=78. The faces in a row sit at x 0, 76, 152, 228, 304, 380.
        int w = 50;
        int h = 50;

        int copacity = 0;
        int col = 6;
        Vector2 pos = Vector2.zero;
        Vector2 add = new Vector2(w, w);
        if (split != null)
        {
            split.gameObject.SetActive(false);
        }

        // Key 100 is mapped back to 0 below, so vip holds the real required level.
        int vipLevelLimitation = Singleton<VipManager>.Instance.VipLevel;
        for (int i = 0; i < kvpl.Count; ++i)
        {
            KeyValuePair<int, List<HTMLUtilities.TFace>> kv = kvpl[i];
            int vip = kv.Key;
            if (vip == 100)
            {
                vip = 0;
            }

            if (vip > 0)
            {
                continue;
            }

            List<HTMLUtilities.TFace> facekv = kv.Value;
            if (facekv.Count == 0)
            {
                continue;
            }
            // A group that left a partial row makes the next group start on a fresh row.
            if (copacity != 0)
            {
                copacity = 0;
                pos.y = pos.y - add.y;
                pos.x = 0;
            }
            GameObject go;
            if (split == null)
            {
                go = null;
            }
            else
            {
                // The hidden Split template is cloned per group as its header. Its label height
                // pushes the row position down.
                go = NGUITools.AddChild(content.gameObject, split.gameObject);
            }

            if(go)
            {
                go.transform.localPosition = new Vector3(split.localPosition.x, pos.y, 0);
                go.SetActive(false);

                UILabel label = go.GetComponent<UILabel>();
                if (label != null)
                {
                    pos.y = pos.y - (add.y + label.height) / 2f;
                    if (vip > 0)
                    {
                        string format = Locale.TextManager.GetText_S(Locale.TextDef.chat_insert_expression_for_vip);
                        label.text = string.Format(format, vip);
                    }
                    else
                    {
                        label.text = Locale.TextManager.GetText_S(Locale.TextDef.chat_insert_expression_normal);
                    }
                }
            }

            // cnt starts at 1 and grows with every full row. Example with 8 faces: one full row
            // gives cnt 2, separator width 2*78=156, and two separator rows are added, one at the
            // full row and one after the group.
            int cnt = 1;
            for (int fi = 0; fi < facekv.Count; ++fi)
            {
                HTMLUtilities.TFace tf = facekv[fi];

                Color thecolor = vip > vipLevelLimitation ? Color.gray : Color.white;
                // SetupFace returns null for a null parent or face, and then the slot is not
                // consumed.
                GameObject t = SetupFace(content, facetlas, tf, w, h, (int)add.x, (int)add.y, thecolor);
                if (t != null)
                {
                    t.transform.localPosition = pos;

                    if (++copacity >= col)
                    {
                        copacity = 0;
                        pos.x = 0;
                        pos.y = pos.y - (add.y + 28);
                        cnt++;
                        NGUITools.AddChild(fenge_grid.gameObject, fenge_row).SetActive(true);
                    }
                    else
                    {
                        pos.x = pos.x + (add.x + 26);
                    }
                }

            }
            // Always adds one more separator row after the group's faces, whether or not the last
            // row was full.
            NGUITools.AddChild(fenge_grid.gameObject, fenge_row).SetActive(true); //分隔符
            fenge_grid.repositionNow = true;

            // Every column separator is stretched to the height covered by this group's rows.
            int width = cnt * (h + 28);
            for (int j = 0; j < fenge_col.childCount; ++j)
            {
                fenge_col.GetChild(j).GetComponent<UISprite>().width = width;
            }
        }
    }

    /// <summary>
    /// Builds one clickable face cell under parent. A non-Frame face gets an animation from its
    /// prefixSprs frame list. The collider is selw×selh. A "Select" child sprite one depth above
    /// becomes the toggle's highlight, and the face record is stored as the listener parameter for
    /// OnFaceIconClick.
    /// </summary>
    private GameObject SetupFace(Transform parent, UIAtlas atlas, HTMLUtilities.TFace face, int w, int h, int selw, int selh, Color color)
    {
        if (parent == null || face == null)
        {
            return null;
        }

        GameObject go = NGUITools.AddChild(parent.gameObject);
        go.name = face.m_prefix;

        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = face.m_prefix;
        sprite.width = w;
        sprite.height = h;
        sprite.color = color;

        // Frame-type faces stay static; the other types loop their frame list.
        if (face.m_type != HTMLUtilities.TFaceType.Frame)
        {
            UISpriteAnimation anim = go.AddComponent<UISpriteAnimation>();
            Dictionary<string, List<string>> map = HTMLUtilities.prefixSprs;
            List<string> spriteNames = null;
            if (map.TryGetValue(face.m_prefix, out spriteNames))
            {
                anim.SetSprites(spriteNames);
            }
            anim.snap = false;
            anim.isLoop = true;
            anim.framesPerSecond = anim.isLoop ? 5 : 5;
        }

        BoxCollider col = go.AddComponent<BoxCollider>();
        col.size = new Vector3(selw, selh, 0f);

        go.AddComponent<TweenColor>();
        // Lets a drag that starts on a face scroll the containing scroll view.
        go.AddComponent<UIDragScrollView>();

        GameObject goSel = NGUITools.AddChild(go);
        goSel.name = "Select";
        UISprite selSprite = goSel.AddComponent<UISprite>();
        UIResourPath.SetAllSprite(ResourceType.Public, selSprite, "Select");
        selSprite.width = selw;
        selSprite.height = selh;
        selSprite.depth = sprite.depth + 1;

        UIToggle toggle = go.AddComponent<UIToggle>();
        // All faces share toggle group 23, so selecting one clears the highlight on the others.
        toggle.group = 23;
        toggle.activeSprite = selSprite;
        UIEventListener listen = UIEventListener.Get(go);
        listen.onClick += OnFaceIconClick;
        listen.parameter = face;
        return go;
    }

    private GameObject m_commonItem;
    /// <summary>
    /// Fills the sentence list from CfgChatCommon. Existing children are reused by index, and extra
    /// rows are cloned from m_commonItem with a reset local transform. Run it once: handlers are
    /// added with +=, so a second run would attach OnSendCommond again to reused rows.
    /// </summary>
    private void SetCommondDelegate()
    {
        Transform content = this.transform.Find("Anchor/CommonPanel/Mask/Child");
        UIGrid grid = content == null ? null : content.GetComponent<UIGrid>();

        CfgChatCommon [] chats = CfgChatCommon.GetAll();

        for (int i = 0; i < chats.Length; ++i)
        {
            GameObject go = null;
            if (i < content.childCount)
            {
                go = content.GetChild(i).gameObject;
            }
            else
            {
                go = GameObject.Instantiate(m_commonItem) as GameObject;
                go.transform.parent = content;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                go.transform.localScale = Vector3.one;
            }
            // Zero-padded names keep name order equal to index order up to 999, e.g. "009" before
            // "010".
            go.name = i.ToString("000");

            UIEventListener.Get(go).onClick += OnSendCommond;
            UILabel label = go.transform.Find("Text").GetComponent<UILabel>();

            UIResourPath.SetNormalFont(label, FontStyle.Normal);
            label.text = chats[i].sentence;
        }

        if (grid != null)
        {
            grid.Reposition();
        }


    }

    /// <summary>
    /// Fills a goods grid and never shrinks it. The count is at least KMinGridNr, rounded up to a
    /// full row, and at least the existing child count. Example: 30 goods with maxPerLine 4 gives
    /// 30%4=2, so 32 cells. If 40 children already exist, all 40 are visited, and cells past the
    /// goods become empty so stale entries are cleared.
    /// </summary>
    private void RefresGoods(Transform parentTrans, List<Goods.GoodsInfoBase> goods, UIEventListener.VoidDelegate eventDelegate)
    {
        if (parentTrans == null || goods == null)
            return;
        UIGrid grid = parentTrans.GetComponent<UIGrid>();
        if (grid)
        {
            int totalNum = goods.Count < KMinGridNr ? KMinGridNr : goods.Count;//最小为KMinGridNr格
            //如果多出来是几个格子未满一行,补齐一行
            int remain = totalNum % grid.maxPerLine;
            if (remain > 0)
            {
                totalNum += grid.maxPerLine - remain;
            }
            totalNum = totalNum < parentTrans.childCount ? parentTrans.childCount : totalNum;
            for (int i = 0; i < totalNum; i++)
            {
                GoodGrid goodGrid = null;
                Transform tr = i < parentTrans.childCount ? parentTrans.GetChild(i) : null;
                if (tr == null)
                {
                    // A new cell gets an identity local transform and the grid's layer, so it
                    // matches the reused cells.
                    goodGrid = GoodGrid.CreateEmpty();
                    Transform trans = goodGrid.transform;
                    trans.parent = grid.transform;
                    trans.localPosition = Vector3.zero;
                    trans.localRotation = Quaternion.identity;
                    trans.localScale = Vector3.one;
                    goodGrid.gameObject.layer = grid.gameObject.layer;
                }
                else
                {
                    goodGrid = tr.GetComponent<GoodGrid>();

                }
                if (i < goods.Count)
                {

                    // The exact type is compared, so only EquipInfo cells are named by m_uid;
                    // every other goods type uses m_id.
                    if (goods[i].GetType() != typeof(EquipInfo))
                    {
                        goodGrid.gameObject.name = goods[i].m_id.ToString();
                    }
                    else
                    {
                        goodGrid.gameObject.name = goods[i].m_uid.ToString();
                    }
                    goodGrid.Set(goods[i], 0);
                    // The delegate value is copied here, so a delegate set after this refresh
                    // reaches the cells only on the next rebuild.
                    goodGrid.OnClick = eventDelegate;
                }
                else
                {
                    goodGrid.SetEmpty();
                    goodGrid.gameObject.name = "Empty_" + i;
                }
            }
            grid.repositionNow = true;
            // The scroll view is expected on the grid's parent. It is reset only when active, so
            // the list starts from the top.
            UIScrollView scroll = parentTrans.parent.GetComponent<UIScrollView>();
            if (scroll != null && scroll.gameObject.activeSelf)
            {
                scroll.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Same sizing and reuse rules as RefresGoods, but for runes. A null list is accepted and
    /// yields KMinGridNr rounded up to a full row of empty cells. Each rune cell shows its config
    /// entry with the rune's level and bind flag.
    /// </summary>
    private void RefresRune(Transform parentTrans, List<Network.Messages.RuneInfo> runs, UIEventListener.VoidDelegate eventDelegate)
    {
        if (parentTrans == null)
            return;
        UIGrid grid = parentTrans.GetComponent<UIGrid>();
        if (grid)
        {
            int totalNum = runs == null ? KMinGridNr : (runs.Count < KMinGridNr ? KMinGridNr : runs.Count);//最小为KMinGridNr格
            //如果多出来是几个格子未满一行,补齐一行
            int remain = totalNum % grid.maxPerLine;
            if (remain > 0)
            {
                totalNum += grid.maxPerLine - remain;
            }
            totalNum = totalNum < parentTrans.childCount ? parentTrans.childCount : totalNum;
            for (int i = 0; i < totalNum; i++)
            {
                GoodGrid goodGrid = null;
                Transform tr = i < parentTrans.childCount ? parentTrans.GetChild(i) : null;
                if (tr == null)
                {
                    goodGrid = GoodGrid.CreateEmpty();
                    Transform trans = goodGrid.transform;
                    trans.parent = grid.transform;
                    trans.localPosition = Vector3.zero;
                    trans.localRotation = Quaternion.identity;
                    trans.localScale = Vector3.one;
                    goodGrid.gameObject.layer = grid.gameObject.layer;
                }
                else
                {
                    goodGrid = tr.GetComponent<GoodGrid>();
                }
                if (runs != null && i < runs.Count)
                {
                    goodGrid.gameObject.name = runs[i].m_runeUID.ToString();
                    Cfgrune rune = Cfgrune.Get((int)runs[i].m_runeID);
                    goodGrid.Set(rune, runs[i].m_level);
                    goodGrid.SetBind(runs[i].m_isBind);
                    goodGrid.OnClick = eventDelegate;
                }
                else
                {
                    goodGrid.SetEmpty();
                    goodGrid.gameObject.name = "Empty_" + i;
                }
            }
            grid.repositionNow = true;
            UIScrollView scroll = parentTrans.parent.GetComponent<UIScrollView>();
            if (scroll != null && scroll.gameObject.activeSelf)
            {
                scroll.ResetPosition();
            }
        }
    }


    /// <summary>
    /// Rebuilds only the page in m_curPage. Rune data comes as RuneInfo, so it takes its own path.
    /// Item, Equipment and Material lists are copied into one GoodsInfoBase list for RefresGoods.
    /// End or None matches neither branch and does nothing.
    /// </summary>
    private void UpdateCurPage()
    {
        if (m_curPage == TItemPageType.Rune)//符文特殊
        {
            List<Network.Messages.RuneInfo> runeList = Singleton<Rune.RuneManager>.Instance.listRuneInfo;
            RefresRune(m_trans[(int)m_curPage], runeList, m_delegate[(int)m_curPage]);
        }
        else if (m_curPage > TItemPageType.None && m_curPage < TItemPageType.End)
        {
             List<GoodsInfoBase> infoList = new List<GoodsInfoBase>();
            switch (m_curPage)
            {
                case TItemPageType.Item:
                    List<ItemInfo> items = Singleton<BackpackInfoManager>.Instance.GetItemList();
                    for (int i = 0; i < items.Count; i++)
                    {
                        infoList.Add(items[i]);
                    }
                    break;
                case TItemPageType.Equipment:
                    List<EquipInfo> equips = Singleton<BackpackInfoManager>.Instance.GetEquipList(true);
                    for (int i = 0; i < equips.Count; i++)
                    {
                        infoList.Add(equips[i]);
                    }
                    break;
                case TItemPageType.Material:
                    List<GoodsInfoBase> mterials = Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Material_Bag);
                    for (int i = 0; i < mterials.Count; i++)
                    {
                        infoList.Add(mterials[i]);
                    }
                    break;
            }

            RefresGoods(m_trans[(int)m_curPage], infoList, m_delegate[(int)m_curPage]);
        }
    }


    /// <summary>
    /// The face, goods and sentence properties each set the handler for one kind of selection. The
    /// goods ones write into m_delegate at their page's index.
    /// </summary>
    public UIEventListener.VoidDelegate voidDelegateFace
    {
        set { _voidDelegateFace = value; }
        get { return _voidDelegateFace; }
    }
    public UIEventListener.VoidDelegate voidDelegateItem 
    {
        set { m_delegate[(int)TItemPageType.Item] = value; }
        get { return m_delegate[(int)TItemPageType.Item]; }
    }
    public UIEventListener.VoidDelegate voidDelegateEqui 
    {
        set { m_delegate[(int)TItemPageType.Equipment] = value; }
        get { return m_delegate[(int)TItemPageType.Equipment]; }
    }
    public UIEventListener.VoidDelegate voidDelegateJewel 
    {
        set { m_delegate[(int)TItemPageType.Material] = value; }
        get { return m_delegate[(int)TItemPageType.Material]; }
    }
    public UIEventListener.VoidDelegate voidDelegateRune
    {
        set { m_delegate[(int)TItemPageType.Rune] = value; }
        get { return m_delegate[(int)TItemPageType.Rune]; }
    }
    public UIEventListener.VoidDelegate voidDelegateUseful
    {
        set { _voidDelegateUseful = value; }
        get { return _voidDelegateUseful; }
    }

    /// <summary>
    /// History and Common use the large background, BGSpriteL. Face and Item use BGSprite. Only the
    /// History and Common scroll views are reset to the top.
    /// </summary>
    private void OnChangePage(GameObject go)
    {
        UIEventListener listen = go.GetComponent<UIEventListener>();
        if (listen)
        {
            TPageType curPage = (TPageType)(int)listen.parameter;

            m_frame = transform.FindChild("Anchor/BGSprite");
            m_frameL = transform.FindChild("Anchor/BGSpriteL");
            bool full = (curPage != TPageType.Item && curPage != TPageType.Face);
            if (m_frame)
            {
                m_frame.gameObject.SetActive(!full);
            }
            if (m_frameL)
            {
                m_frameL.gameObject.SetActive(full);
            }

            UIScrollView uiScroll = null;
            if (curPage == TPageType.History)
            {
                uiScroll = transform.FindChild("Anchor/HistoryPanel").GetComponent<UIScrollView>();
            }
            else if (curPage == TPageType.Common)
            {
                uiScroll = transform.FindChild("Anchor/CommonPanel").GetComponent<UIScrollView>();
            }

            if (uiScroll)
            {
                uiScroll.ResetPosition();
            }

        }
    }

    /// <summary>
    /// Forwards the clicked sentence row; its child label holds the sentence text.
    /// </summary>
    private void OnSendCommond(GameObject go)
    {
        if(_voidDelegateUseful != null)
        {
            _voidDelegateUseful(go);
        }
    }

    /// <summary>
    /// Blocks a face only when its prefix has a VIP requirement above the player's current level.
    /// In that case it shows a system message and returns without calling the face delegate. Faces
    /// with no entry, or a missing listener, pass straight through.
    /// </summary>
    private void OnFaceIconClick(GameObject go)
    {
        UIEventListener listen = go.GetComponent<UIEventListener>();
        HTMLUtilities.TFace face = (listen != null) ? (HTMLUtilities.TFace)listen.parameter : null;

        if (face != null)
        {
            int vip = 0;
            Dictionary<string, int> vipexpressions = HTMLUtilities.expressionVip;
            if (vipexpressions.TryGetValue(face.m_prefix, out vip))
            {
                if (vip > Singleton<VipManager>.Instance.VipLevel)
                {
                    ButtonInformation buttoninfo = new ButtonInformation();
                    buttoninfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();

                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                        Locale.TextManager.GetText_S(Locale.TextDef.chat_insert_expression_cannot_use_), buttoninfo, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
        }

        if (_voidDelegateFace != null)
        {
            _voidDelegateFace(go);
        }
    }

    /// <summary>
    /// A click on the tab that is already current is ignored, so the grid isn't rebuilt.
    /// </summary>
    private void OnClickTab(GameObject go)
    {
        UIEventListener listen = go ? go.GetComponent<UIEventListener>() : null;

        if (listen != null)
        {
            TItemPageType newPage = (TItemPageType)listen.parameter;
            if (newPage != m_curPage)
            {
                m_curPage = newPage;
                UpdateCurPage();
            }
        }
    }

/// <summary>
/// Shows each goods page whose tab toggle is on and hides the others. Pages without a toggle are
/// left untouched.
/// </summary>
private void OnToggleItemChanged(GameObject go)
    {
        for (int i = 0; i < (int)TItemPageType.End; i++ )
        {
            if (m_toggleItems[i] != null && m_itemsGO[i])
            {
                m_itemsGO[i].SetActive(m_toggleItems[i].value);
            }
        }
    }
    private void OnCloseInsertPanel(GameObject go)
    {
        this.gameObject.SetActive(false);
    }
}

/*
 * Builds and runs a chat insert panel: a grid of emoticons, a list of common phrases, a list of
 * past chat messages, and tabbed grids of backpack goods. Whatever the player picks is passed out
 * through the public delegates: OnClickText gets phrase text, OnClickNode gets a ChatNode from a
 * face or a goods cell, and OnClickHistory gets the nodes of one history entry. OnUIResLoaded
 * first caches the goods grid roots and wires all button events; callers then hand over history
 * with SetHistorys and call ResetDeleget, which rebuilds every list from current data. The arrays
 * indexed by TItemPageType, m_curPage and m_historyChat are the state shared by the builders and
 * the click handlers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using Database;
using UnityEngine;


public class InsertPanel : UIScene
{
    /// <summary>
    /// Minimum number of cells in a goods grid, so a nearly empty bag still shows a full page of
    /// empty slots; RefresGoods also rounds the count up to whole rows.
    /// </summary>
    private const int KMinGridNr = 24;

    // 5 个不同类型
    // =======================================================
    enum TItemPageType
    {
        /// <summary>
        /// With None at -1, Item starts at 0, so these values index m_trans, m_toggleItems and
        /// m_itemsGO directly.
        /// </summary>
        None = -1,
        Item,       //道具
        Equipment , //装备
        Rune,       //符文
        Material,   //材料
        Furniture,  //家具
        /// <summary>
        /// Sentinel equal to the number of real tabs (5); it sizes the arrays and marks "no page"
        /// before load.
        /// </summary>
        End,
    }

    /// <summary>
    /// These values are stored in UIEventListener.parameter on the TypeGrid buttons and cast back
    /// in OnChangePage.
    /// </summary>
    enum TPageType
    {
        Face,
        History,
        Item,
        Common,
    }
    /// <summary>
    /// OnClickText receives the sentence of a clicked common phrase; OnClickNode receives a
    /// ChatNode plus text, from both face clicks and goods cells.
    /// </summary>
    public delegate void ClickText(string text);
    public delegate void ClickNode(ChatNode node,string text);
    public ClickText OnClickText;
    public ClickNode OnClickNode;
    
    /// <summary>
    /// Receives every node of one history entry at once, so the caller can re-insert the whole
    /// message.
    /// </summary>
    public delegate void ClickHistory(List<ChatNode> nodes);
    public ClickHistory OnClickHistory;

    /// <summary>
    /// Short and long background frames, looked up again on every OnChangePage.
    /// </summary>
    private Transform m_frame;
    private Transform m_frameL;
    /// <summary>
    /// Template row cloned by SetCommondDelegate when there are more phrases than existing rows.
    /// </summary>
    private GameObject m_commonItem;

    /// <summary>
    /// Reuses an already loaded panel and only re-activates it; otherwise loads the prefab. The
    /// instance is returned so the caller can set delegates and histories.
    /// </summary>
    public static InsertPanel Open()
    {        
        InsertPanel instance = Common.UIManager.Instance.FindUISceneByType<InsertPanel>();
        if (instance == null)
        {
            instance = Common.UIManager.Instance.OpenScene<InsertPanel>("UI/Panel/ChatSystem/InsertPanel");
        }
        else
        {
            instance.gameObject.SetActive(true);
        }
        return instance;
    }

    
    /// <summary>
    /// Does nothing when no panel is open.
    /// </summary>
    public static void Close()
    {
        InsertPanel instance = Common.UIManager.Instance.FindUISceneByType<InsertPanel>();
        if (instance != null)
        {
            Common.UIManager.Instance.CloseScene (instance);
        }
    }
    /// <summary>
    /// 每週期調用Close,需要重置表情、歷史記錄
    /// </summary>
    public void ResetDeleget()
    {
        // Rebuilds faces, phrases, history and the current goods page; SetHistorys has to run
        // before this, because the history rows are built from m_historyChat.
        SetFaceDelegate();
        SetCommondDelegate();
        SetHistoryDelegate();
        UpdateCurPage();
    }
    /// <summary>
    /// A null argument is ignored and the previous list is kept. The list is stored by reference
    /// and shows up only at the next SetHistoryDelegate.
    /// </summary>
    public void SetHistorys(List<List<ChatNode>> historys)
    {
        if (historys != null)
        {
            m_historyChat = historys;
        }
    }


    /// <summary>
    /// Fills the tab-indexed grid roots; the Material tab uses the JewelPanel node. m_curPage
    /// becomes Item here, so UpdateCurPage only has a valid page after load.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Transform trans = (rootTransform.Find("Anchor")); 

        m_trans[(int)TItemPageType.Equipment]  = trans.Find("RightItems/EquipmentPanel/Mask/Child");
        m_trans[(int)TItemPageType.Item]  = trans.Find("RightItems/ItemsPanel/Mask/Child");
        m_trans[(int)TItemPageType.Rune]  = trans.Find("RightItems/RunePanel/Mask/Child");
        m_trans[(int)TItemPageType.Material]  = trans.Find("RightItems/JewelPanel/Mask/Child");
        m_trans[(int)TItemPageType.Furniture]  = trans.Find("RightItems/FurniturePanel/Mask/Child");
        m_commonItem = trans.Find("CommonItem").gameObject;
        m_curPage = TItemPageType.Item;
        InitEvent();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    /// <summary>
    /// Both the background FrameSprite and the Close button close the panel; each tab button stores
    /// its TItemPageType as the listener parameter for OnClickTab.
    /// </summary>
    void InitEvent()
    {
        GameObject go = rootTransform.FindChild("Anchor/FrameSprite").gameObject;
        UIEventListener.Get(go).onClick = OnCloseInsertPanel;

        go = rootTransform.FindChild("Anchor/Close").gameObject;
        UIEventListener.Get(go).onClick = OnCloseInsertPanel;
        
        
        // 给tab
        GameObject item = rootTransform.FindChild("Anchor/RightItems/RightItemsGrid/Equipment").gameObject;
        // Records the tab's UIToggle so OnToggleItemChanged can match panel visibility to it.
        if (item)
        {
            UIEventListener listener = UIEventListener.Get(item);
            listener.onClick = OnClickTab;
            listener.parameter = (int)TItemPageType.Equipment;
            
            UIToggle toggle = item.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Equipment] = toggle;
        }
        m_itemsGO[(int)TItemPageType.Equipment] = rootTransform.FindChild("Anchor/RightItems/EquipmentPanel").gameObject;
        
        item = rootTransform.FindChild("Anchor/RightItems/RightItemsGrid/Items").gameObject;
        if (item)
        {
            UIEventListener listener = UIEventListener.Get(item);
            listener.onClick = OnClickTab;
            listener.parameter = (int)TItemPageType.Item;
            
            UIToggle toggle = item.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Item] = toggle;
        }
        m_itemsGO[(int)TItemPageType.Item] = rootTransform.FindChild("Anchor/RightItems/ItemsPanel").gameObject;
        
        // The Jewel button and panel belong to the Material page type.
        item = rootTransform.FindChild("Anchor/RightItems/RightItemsGrid/Jewel").gameObject;
        if (item)
        {
            UIEventListener listener = UIEventListener.Get(item);
            listener.onClick = OnClickTab;
            listener.parameter = (int)TItemPageType.Material;
            
            UIToggle toggle = item.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Material] = toggle;
        }
        m_itemsGO[(int)TItemPageType.Material] = rootTransform.FindChild("Anchor/RightItems/JewelPanel").gameObject;
        
        item = rootTransform.FindChild("Anchor/RightItems/RightItemsGrid/Furniture").gameObject;
        if (item)
        {
            // The Furniture tab is forced visible, unlike the other tabs.
            item.SetActive(true);
            UIEventListener listener = UIEventListener.Get(item);
            listener.onClick = OnClickTab;
            listener.parameter = (int)TItemPageType.Furniture;
            
            UIToggle toggle = item.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Furniture] = toggle;
        }
        m_itemsGO[(int)TItemPageType.Furniture] = rootTransform.FindChild("Anchor/RightItems/FurniturePanel").gameObject;
        
        item = rootTransform.FindChild("Anchor/RightItems/RightItemsGrid/Rune").gameObject;
        if (item)
        {
            UIEventListener listener = UIEventListener.Get(item);
            listener.onClick = OnClickTab;
            listener.parameter = (int)TItemPageType.Rune;
            
            UIToggle toggle = item.GetComponent<UIToggle>();
            m_toggleItems[(int)TItemPageType.Rune] = toggle;
        }
        m_itemsGO[(int)TItemPageType.Rune] = rootTransform.FindChild("Anchor/RightItems/RunePanel").gameObject;
        
        // 給标签  按子控件的开关状态来设置可见性
        item = rootTransform.FindChild("Anchor/TypeGrid/Items").gameObject;
        // The Items type button first gets OnToggleItemChanged by assignment, and later
        // OnChangePage is added with +=. Both then run on click, but only because the assignment
        // comes first; swapped, it would drop OnChangePage.
        if (item)
        {
            UIEventListener listener = UIEventListener.Get(item.gameObject);
            listener.onClick = OnToggleItemChanged;
        }

        Transform findTrans = rootTransform.FindChild("Anchor/TypeGrid/Face");
        if (findTrans)
        {
            UIEventListener listener = UIEventListener.Get(findTrans.gameObject);
            listener.onClick += OnChangePage;
            listener.parameter = (int)TPageType.Face;
            // Runs once at setup as if Face were clicked, so the panel starts with the short
            // frame.
            OnChangePage(findTrans.gameObject);
        }
        
        findTrans = rootTransform.FindChild("Anchor/TypeGrid/Items");
        if (findTrans)
        {
            UIEventListener listener = UIEventListener.Get(findTrans.gameObject);
            listener.onClick += OnChangePage;
            listener.parameter = (int)TPageType.Item;
        }

        findTrans = rootTransform.FindChild("Anchor/TypeGrid/Useful");
        if (findTrans)
        {
            UIEventListener listener = UIEventListener.Get(findTrans.gameObject);
            listener.onClick += OnChangePage;
            listener.parameter = (int)TPageType.Common;
        }

        findTrans = rootTransform.FindChild("Anchor/TypeGrid/History");
        if (findTrans)
        {
            UIEventListener listener = UIEventListener.Get(findTrans.gameObject);
            listener.onClick += OnChangePage;
            listener.parameter = (int)TPageType.History;
        }
        
    }
    /// <summary>
    /// Groups all supported faces by their VIP requirement, sorts the groups, clears the old icons
    /// except Split, and lays out icons nine per row at 70-pixel steps. Only the group without a
    /// VIP requirement is actually shown.
    /// </summary>
    void SetFaceDelegate()
    {
        Transform root = rootTransform.Find("Anchor/FacePanel/Mask/Child");
        Transform split = rootTransform.Find("Anchor/FacePanel/Mask/Child/Split");
        UIAtlas atlas = UIResourPath.expression;
        var vipDict = HTMLUtilities.expressionVip;    // VIP配置
        var dict =  HTMLUtilities.supportedFace;    // 所有表情
        Dictionary<int, List<HTMLUtilities.TFace>> data = new Dictionary<int, List<HTMLUtilities.TFace>>();
        foreach (var p in dict)    
        {
            int vip = 0;
            // A missing entry leaves vip at 0, so faces with no entry and faces with an explicit 0
            // both fall into group 100.
            vipDict.TryGetValue(p.Value.m_prefix, out vip);
            if (vip == 0)
            {
                vip = 100;   // 无法享受VIP加成的表情
            }
            List<HTMLUtilities.TFace> faces = null;
            if (!data.TryGetValue(vip, out faces))
            {
                faces = new List<HTMLUtilities.TFace>();
                data.Add(vip, faces);
            }
            
            faces.Add(p.Value);
        }
        
        // 排序 从0开始
        List<KeyValuePair<int, List<HTMLUtilities.TFace>>> pairs = new List<KeyValuePair<int, List<HTMLUtilities.TFace>>>();
        foreach (var p in data)
        {
            pairs.Add(p);
        }
        // Ascending by VIP key, so group 100, the faces with no requirement, is placed after any
        // numbered groups.
        pairs.Sort((a, b) =>
        {
            return a.Key - b.Key;
        });

        const int kW = 60;
        const int kH = 60;
        
        
        Vector2 pos;
        int cur;
        int linenNum;
        var szSelect = new Vector2(kW + 10, kH + 10);
        pos = Vector2.zero;
        cur = 0;
        linenNum = 9;
            
        if (split != null)
        {
            split.gameObject.SetActive(false);
        }
        if (root != null)
        {
            // Walks backwards while destroying children, so earlier indices stay valid; Split is
            // kept and reused.
            for (int k = root.childCount - 1; k >= 0; --k)
            {
                Transform old = root.GetChild(k);
                if (old != split)
                {
                    NGUITools.Destroy(old.gameObject);
                }
            }
        }

        int vipLevel = Singleton<VipManager>.Instance.VipLevel;
        for (int i = 0; i < pairs.Count; i++)
        {
            // Maps the key 100 back to a requirement of 0.
            var vipnum = pairs[i].Key == 100 ? 0 : pairs[i].Key;
            
            // VIP表情不显示
            if (vipnum > 0)
            {
                continue;
            }

            var items = pairs[i].Value;
            if (items.Count <= 0)
            {
                continue;
            }
            // 不是同一组，先换一行
            if ( cur != 0)
            {
                cur = 0;
                pos.y -= szSelect.y;
                pos.x = 0;
            }
            
            for (int j = 0; j < items.Count; j ++)
            {
                var face = items[j];
                GameObject go;
                Color col;
                // Gray marks a face whose requirement is above the player's VIP level.
                col = vipnum > vipLevel ? Color.gray : Color.white;
                go = SetupFace(root, atlas, face, kW, kH, (int)szSelect.x, (int)szSelect.y, col);
                // SetupFace returns null only for a null parent or face; the slot is then not
                // advanced.
                if (go != null)
                {
                    go.transform.localPosition = pos;
                    // With linenNum 9 and a 70-pixel step, faces sit at x = 0, 70, ..., 560; after
                    // the ninth, x goes back to 0 and y drops by 70.
                    if (++cur >= linenNum)
                    {
                        cur = 0;
                        pos.x = 0;
                        pos.y -= szSelect.y;
                    }
                    else
                    {
                        pos.x += szSelect.x;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds one clickable face icon. Faces not of the Frame type get a looping animation made
    /// from their sprite list in prefixSprs. The collider matches the 70x70 layout cell, and toggle
    /// group 23 lets only one face show its 120x120 Select highlight at a time. The face object
    /// itself is the listener parameter read back by OnFaceIconClick.
    /// </summary>
    GameObject SetupFace(Transform parent, UIAtlas atlas, HTMLUtilities.TFace face, int w, int h, int selw, int selh, Color color)
    {
        if(parent == null || face == null)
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

        //动态图片
        if (face.m_type != HTMLUtilities.TFaceType.Frame)
        {
            UISpriteAnimation anim = go.AddComponent<UISpriteAnimation>();
            var dict = HTMLUtilities.prefixSprs;
            List<string> spriteNames = null;
            // When the prefix has no sprite list, the animation is still added but gets no
            // sprites.
            if(dict.TryGetValue(face.m_prefix, out spriteNames))
            {
                anim.SetSprites(spriteNames);
            }
            anim.snap = false;
            anim.isLoop = true;
            anim.framesPerSecond = anim.isLoop ? 5 : 5;
        }

        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(selw, selh, 0);


        go.AddComponent<TweenColor>();
        go.AddComponent<UIDragScrollView>();

        GameObject select = NGUITools.AddChild(go);
        select.name = "Select";
        UISprite activeSprit =select.AddComponent<UISprite>();
        UIResourPath.SetAllSprite(ResourceType.Public, activeSprit, "Select_0");
        activeSprit.depth = 5;
        activeSprit.width = 120;
        activeSprit.height = 120;
        activeSprit.type = UIBasicSprite.Type.Sliced;
        UIToggle toggle = go.AddComponent<UIToggle>();
        toggle.group = 23;
        toggle.activeSprite = activeSprit;

        UIEventListener listener = UIEventListener.Get(go);
        listener.onClick += OnFaceIconClick;
        listener.parameter = face;
        return go;
    }
    /// <summary>
    /// 消息
    /// </summary>
    void SetCommondDelegate()
    {
        // Reuses existing rows by index and clones m_commonItem only for extra configs, so
        // repeated calls don't pile up rows.
        Transform root = rootTransform.Find("Anchor/CommonPanel/Mask/Child");
        UIGrid grid = root == null ? null : root.GetComponent<UIGrid>();
        var configs = CfgChatCommon.GetAll();

        for (int i = 0; i < configs.Length; ++i)
        {
            GameObject rowGo = null;
            if (i < root.childCount)
            {
                rowGo = root.GetChild(i).gameObject;
            }
            else
            {
                rowGo = GameObject.Instantiate(m_commonItem) as GameObject;
                rowGo.transform.parent = root;
                rowGo.transform.localPosition = Vector3.zero;
                rowGo.transform.localRotation = Quaternion.Euler(0, 0, 0);
                rowGo.transform.localScale = Vector3.one;
            }
            // Zero-padded names ("000", "001", ...) keep alphabetical order the same as config
            // order.
            rowGo.name = i.ToString("000");
            // Removing the handler before adding it keeps a reused row from firing OnSendCommond
            // twice after several rebuilds.
            UIEventListener.Get(rowGo).onClick -= OnSendCommond;
            UIEventListener.Get(rowGo).onClick += OnSendCommond;

            UILabel label = rowGo.transform.Find("Text").GetComponent<UILabel>();
            UIResourPath.SetNormalFont(label);
            label.text = configs[i].sentence;
        }

        if (grid != null)
        {
            grid.Reposition();
        }
    }
    /// <summary>
    /// 游戏内历史消息
    /// </summary>
    void SetHistoryDelegate()
    {
        // Destroys every history row and builds one row per entry in m_historyChat. Each row's
        // listener parameter is the entry's index, which OnPickHistory reads back.
        Transform root = rootTransform.Find("Anchor/HistoryPanel/Mask/Child");
        UIGrid grid = root == null ? null : root.GetComponent<UIGrid>();
        for (int k = root.childCount - 1; k >= 0; --k)
        {
            NGUITools.Destroy(root.GetChild(k).gameObject);
        }
        
        for (int i = 0; i < m_historyChat.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject);
            UISprite spr = go.AddComponent<UISprite>();
            UIResourPath.SetAllSprite(ResourceType.Public, spr, "Base_Bg4_10");
            spr.type = UIBasicSprite.Type.Sliced;
            spr.width = (int)grid.cellWidth;
            // Two pixels shorter than the grid cell, which leaves a gap between rows.
            spr.height = (int)grid.cellHeight - 2;
            spr.autoResizeBoxCollider = true;
            spr.depth = 1;
            BoxCollider bc = go.AddComponent<BoxCollider>();
            bc.size = new Vector3(spr.width, spr.height);
            UIEventListener listener = UIEventListener.Get(go);
            listener.onClick += OnPickHistory;
            listener.parameter = i;

            GameObject txtgo = NGUITools.AddChild(go);
            txtgo.name = "text";
            UILabel txtlb = txtgo.AddComponent<UILabel>();
            UIResourPath.SetNormalFont(txtlb);
            txtlb.overflowMethod = UILabel.Overflow.ResizeFreely;
            txtlb.depth = spr.depth + 1;
            txtlb.color = new Color32(0xa6, 0xa6, 0xa6, 255);
            List<ChatNode> nodes = m_historyChat[i];
            StringBuilder str = Common.StringUtils.newStringBuilder;
            for (int j = 0; j < nodes.Count; j++)
            {
                // An entry whose node has an empty m_param1 is logged with its index, but its text
                // is still appended.
                if (nodes[j].m_param1.Length == 0)
                {
                    Common.ULogFile.sharedInstance.LogError("error" + i);
                }
                str.Append(nodes[j].GetDisplayText());
            }
            // 将文本中的\n、\r换成<br>
            string finalTe = str.ToString().Replace("\n", "<br>").Replace("\r", "<br>");
            // 文本超长时显示...
            for (int j = 0; j < finalTe.Length; )
            {
                if (txtlb.width + 50 < grid.cellWidth)
                {
                    txtlb.text += finalTe[j++];
                }
                else
                {
                    txtlb.text += "...";
                    break;
                }
            }
            go.AddComponent<UIDragScrollView>();
        }
        // repositionNow defers layout to the grid's next update; the scroll view is reset only
        // while it is active.
        grid.repositionNow = true;
        UIScrollView scrollView = root.transform.parent.GetComponent<UIScrollView>();
        if (scrollView != null && scrollView.gameObject.activeSelf)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Fills a goods grid, growing it with empty GoodGrid cells as needed. Cells past goods.Count
    /// are cleared to an empty state and are never destroyed.
    /// </summary>
    void RefresGoods(Transform parentTrans, List<Goods.GoodsInfoBase> goods)
    {
        if (parentTrans == null || null == goods)
        {
            return;
        }
        UIGrid grid = parentTrans.GetComponent<UIGrid>();   // 用用背包物品节点的grid布局
        if (grid)
        {
            // Example: 25 goods with maxPerLine 6 gives 25, remainder 1, so 30 cells; 10 goods
            // gives the minimum 24, which already fills whole rows.
            int cellCount = goods.Count < KMinGridNr ? KMinGridNr : goods.Count;
            int remainNr = cellCount % grid.maxPerLine;
            if (remainNr > 0)
            {
                cellCount += (grid.maxPerLine - remainNr);
            }
            // The count never drops below the current number of children, so a grid only grows,
            // and the leftover cells are set empty below.
            cellCount = cellCount < parentTrans.childCount ? parentTrans.childCount : cellCount;  // 是表格数和当前孩子数量取大的 表格数?每一格? (实际就是表格数和当前格子取大)
            for (int i = 0; i < cellCount; ++i)
            {
                GoodGrid goodGrid = null;
                Transform child = i < parentTrans.childCount ? parentTrans.GetChild(i) : null;
                if (child == null)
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
                    goodGrid = child.GetComponent<GoodGrid>();
                }
                if (i < goods.Count)
                {
                    // Only objects of exactly type EquipInfo are named by m_uid; every other goods
                    // type uses m_id.
                    if(typeof(Goods.EquipInfo) == goods[i].GetType())
                    {
                        goodGrid.name = goods[i].m_uid.ToString();
                    }
                    else
                    {
                        goodGrid.name = goods[i].m_id.ToString();
                    }
                    goodGrid.Set(goods[i], 0);
                    // This copies the delegate's current value, so a later change to OnClickNode
                    // only reaches the cells at the next refresh.
                    goodGrid.OnClickNode = OnClickNode;
                }
                else
                {
                    goodGrid.SetEmpty();
                    goodGrid.name = "Empty_" + i;
                }
            }
            grid.repositionNow = true;
            UIScrollView scrollView = parentTrans.parent.GetComponent<UIScrollView>();
            if (scrollView != null && scrollView.gameObject.activeSelf)
            {
                scrollView.ResetPosition();
            }

        }
    }

  
    /// <summary>
    /// 更新当前页
    /// </summary>
    void UpdateCurPage()
    {
        // Gathers the goods for m_curPage into one base-type list: Equipment from
        // GetEquipList(true), Item from GetItemList, and Material, Furniture and Rune from their
        // containers. Rune reads Item_Location_Pet_Bag.
        List<Goods.GoodsInfoBase> goodInfo = new List<Goods.GoodsInfoBase>();
        switch (m_curPage)
        {
            case TItemPageType.Item:
                List<Goods.ItemInfo> itemsInfo = Singleton<Goods.BackpackInfoManager>.Instance.GetItemList();
                for (int i = 0; i < itemsInfo.Count; i++)
                {
                    goodInfo.Add(itemsInfo[i]);
                }
                break;
            case TItemPageType.Equipment:
                List<Goods.EquipInfo> equipInfo = Singleton<Goods.BackpackInfoManager>.Instance.GetEquipList(true);
                for (int i = 0; i < equipInfo.Count; i++)
                {
                    goodInfo.Add(equipInfo[i]);
                }
                break;
            case TItemPageType.Material:
                List<Goods.GoodsInfoBase> material = Singleton<Goods.BackpackInfoManager>.Instance.GetBaseInfo(Goods.ContainerType.Item_Location_Material_Bag);
                for (int i = 0; i < material.Count; i++)
                {
                    goodInfo.Add(material[i]);
                }
                break;
            case TItemPageType.Furniture:
                List<Goods.GoodsInfoBase> furniture = Singleton<Goods.BackpackInfoManager>.Instance.GetBaseInfo(Goods.ContainerType.Item_Location_Furniture);
                for (int i = 0; i < furniture.Count; ++i)
                {
                    goodInfo.Add(furniture[i]);
                }
                break;
            case TItemPageType.Rune:
                List<Goods.GoodsInfoBase> rune = Singleton<Goods.BackpackInfoManager>.Instance.GetBaseInfo(Goods.ContainerType.Item_Location_Pet_Bag);
                for (int i = 0; i < rune.Count; i++)
                {
                    goodInfo.Add(rune[i]);
                }
                break;
        }
        // The goods go to the grid root cached in OnUIResLoaded for this page.
        RefresGoods(m_trans[(int)m_curPage], goodInfo);
    }
    /// <summary>
    /// History and Common pages use the long frame BGSpriteL, while Face and Item use the short
    /// one. The History or Common scroll view is also reset to its start.
    /// </summary>
    void OnChangePage(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            // The parameter is a boxed int set in InitEvent, so it is unboxed to int before the
            // enum cast.
            TPageType type = (TPageType)(int)listener.parameter;
            m_frame = rootTransform.FindChild("Anchor/BGSprite");   // 边框
            m_frameL = rootTransform.FindChild("Anchor/BGSpriteL");   // 边框
            bool longf = type == TPageType.History || type == TPageType.Common;
            if (m_frame)
            {
                
                m_frame.gameObject.SetActive(!longf);
            }
            if (m_frameL)
            {
                m_frameL.gameObject.SetActive(longf);
            }

            UIScrollView scroll = null;
            if (type == TPageType.History)
            {
                scroll = (rootTransform.FindChild("Anchor/HistoryPanel")).GetComponent<UIScrollView>();
            }
            else if (type == TPageType.Common)
            {
                scroll = (rootTransform.FindChild("Anchor/CommonPanel")).GetComponent<UIScrollView>();
            }
            if (scroll)
            {
                scroll.ResetPosition();
            }
        }
    }

    void OnSendCommond(GameObject go)
    {
        if (OnClickText != null)
        {
            // Takes the first UILabel under the row, which is the Text label filled by
            // SetCommondDelegate.
            string text = go.GetComponentInChildren<UILabel>().text;
            OnClickText(text);
        }
    }
    /// <summary>
    /// A face whose VIP requirement is above the player's level shows a system message and is not
    /// inserted; faces with no entry in expressionVip pass through.
    /// </summary>
    void OnFaceIconClick(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        var face = listener == null ? null : listener.parameter as HTMLUtilities.TFace;
        int vip = 0;
        var dict = HTMLUtilities.expressionVip;     // VIP配置
        if (face != null && dict.TryGetValue(face.m_prefix, out vip))
        {
            if (vip > Singleton<VipManager>.Instance.VipLevel)
            {
                ButtonInformation btnMsgbox = new ButtonInformation();
                btnMsgbox.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                Singleton<SinglePanelMgr>.Instance.MessagePanel(
                     MsgType.SystemMsg,
                     Locale.TextManager.GetText_S(Locale.TextDef.chat_insert_expression_cannot_use_),
                     btnMsgbox, null, 0,MsgPriority.Low,true,true
                );
                return;
            }
        }
        if (OnClickNode != null)
        {
            // ChatManager turns the face into a ChatNode; its prefix goes along as the text.
            OnClickNode(Singleton<ChatManager>.Instance.GetFramesImage(face), face.m_prefix);
        }
    }

    //仅仅添加一个外部事件调用
    void OnPickHistory(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            int index = (int)listener.parameter;
            if (index >= 0 && index < m_historyChat.Count)
            {
                if (OnClickHistory != null)
                {
                    OnClickHistory(m_historyChat[index]);
                }
            }  
        }
    }

    /* 更换不同类型（物品、符文等）的容器列表 */
    void OnClickTab(GameObject go)
    {
        UIEventListener listener = go == null ? null : go.GetComponent<UIEventListener>();
        if (listener != null)
        {
            TItemPageType type = (TItemPageType)(listener.parameter);
            if (type != m_curPage)
            {
                m_curPage = type;
                UpdateCurPage();
            }
        }
    }
    /*
     * 名字起的不太好,实质上应该是容器列表的开关响应
     */
    void OnToggleItemChanged(GameObject go)
    {
        // Shows each goods panel exactly when its tab toggle is on; tabs without a toggle or a
        // panel are left alone.
        for (int i = 0; i < (int)TItemPageType.End; ++i)
        {
            if (m_toggleItems[i] != null && m_itemsGO[i])
            {
                m_itemsGO[i].SetActive(m_toggleItems[i].value);
            }
        }
    }
    /// <summary>
    /// Shared by the background sprite and the Close button.
    /// </summary>
    void OnCloseInsertPanel(GameObject go)
    {
        Close();
    }
    /// <summary>
    /// Stays End until OnUIResLoaded sets it to Item.
    /// </summary>
    TItemPageType m_curPage = TItemPageType.End;
    /// <summary>
    /// All three arrays are indexed by TItemPageType, from Item (0) up to but not including End.
    /// </summary>
    Transform[] m_trans = new Transform[(int)TItemPageType.End];
    UIToggle[] m_toggleItems = new UIToggle[(int)TItemPageType.End];
    GameObject[] m_itemsGO = new GameObject[(int)TItemPageType.End];
    /// <summary>
    /// Starts as an empty list, so SetHistoryDelegate builds no rows until SetHistorys supplies
    /// data.
    /// </summary>
    List<List<ChatNode>> m_historyChat = new List<List<ChatNode>>();
}

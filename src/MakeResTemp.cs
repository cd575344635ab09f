/*
 * Base page for resource crafting: a left-hand list picks a recipe, and the detail area shows the
 * target, the required currencies and materials, and the remaining daily count. OnUIResLoaded
 * finds the detail nodes, builds the reusable currency and material slots, asks the subclass to
 * fill the list, and loads the background textures. Picking a recipe calls UpdateDetail, which
 * clears every slot and fills them again from the recipe's NeedItem. While filling, m_maxNum is
 * narrowed to how many crafts the bag and the daily limit allow, and m_equpmentUIDList tracks
 * which bag equipment is already shown so that no piece appears twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Goods;
using Common;
using Locale;
using UICommon;
using Daily;
using Database;

/// <summary>资源合成的子类页面模板，每种类型的合成都继承自此类 </summary>
public class MakeResTemp : UIScene
{
    #region 成员变量

    /// <summary>
    /// Background texture paths, matched by index to the children of "BG/Textures".
    /// </summary>
    protected string[] m_BGTexturePath = new string[]
    {
        "Textures/UI/Base_Bg_17",
        "Textures/UI/Base_Bg_18",
        "Textures/UI/Base_Bg_19",
        "Textures/UI/Base_Bg_20",
    };

    /// <summary>界面背景纹理分配 </summary>
    private void InitBgPic()
    {
        // Without this node the page simply keeps no background.
        Transform transform = _rootTransform.Find("BG/Textures");
        if (transform == null) { return; }

        for (int i = 0; i < transform.childCount; i++)
        {
            // Child i gets path i, so the child order under the node decides which image each one
            // shows.
            _LoadTexture(m_BGTexturePath[i], transform.GetChild(i).GetComponent<UITexture>());
        }
    }

    private void _LoadTexture(string path, UITexture bg)
    {
        // The load finishes later, so by then the page may already be closed.
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            Texture2D tex = retObject as Texture2D;
            // If the page is still open, the texture is applied and recorded in
            // m_dynaUsedTextures. If it has closed, the texture is unloaded at once so it is not
            // kept.
            if (!(hasClosed))
            {
                if (bg != null && tex != null)
                {
                    bg.mainTexture = tex;
                }

                m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
        }, 0);
    }

    /// <summary>除玩家当前有的货币外，需要的所有类型货币 </summary>
    protected MoneyShowInfo[] moneyShowInfo = new MoneyShowInfo[2];
    /// <summary>需要的物品 </summary>
    protected MaterialShowInfo[] materialShowInfo = new MaterialShowInfo[6];
    /// <summary>最大可转换的数量 </summary>
    protected int m_maxNum = 1;
    /// <summary>当前转化数量 </summary>
    protected int m_curNum = 1;
    /// <summary>用于临时存储的列表 </summary>
    protected List<ulong> m_equpmentUIDList = new List<ulong>();

    /// <summary>转换目标对象 </summary>
    protected GameObject curTargetObj;
    /// <summary>
    /// Parent that each new target icon is created under. It is also the source of targetPos.
    /// </summary>
    protected GameObject targetParentObj;

    /// <summary>左侧转换目标的列表对象 </summary>
    protected Transform m_itemListParent;

    /// <summary>目标转换物的显示信息 </summary>
    protected CfgItemTinker curInfo;

    /// <summary>
    /// "Detail" node. InitShowInfo and UpdateDetail look up every slot under it.
    /// </summary>
    protected Transform detailTrs;
    /// <summary>当前的转换次数</summary>
    protected UILabel m_dailyCount;
    /// <summary>搜索框</summary>
    protected UIInput m_searchInput;

    #endregion

    #region 转换目标显示 与 刷新

    #region 成员变量

    /// <summary>
    /// One currency slot. It is hidden and shown through its localScale, not through SetActive.
    /// </summary>
    protected class MoneyShowInfo
    {
        public Transform trs;
        public UILabel numLab;
        public UISprite iconSpr;

        /// <summary>
        /// Expects the children "Num" (a label) and "Icon" (a sprite).
        /// </summary>
        public MoneyShowInfo(Transform trs)
        {
            this.trs = trs;
            numLab = trs.FindChild("Num").GetComponent<UILabel>();
            iconSpr = trs.FindChild("Icon").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// One material slot. obj holds a "lock" child and a "GetBtn" button, and itemObj is the icon
    /// created inside the slot for the current recipe.
    /// </summary>
    protected class MaterialShowInfo
    {
        public GameObject obj;
        public Transform getBtnTrs;
        public UILabel getBtnLab;
        public GameObject itemObj;

        /// <summary>
        /// itemObj stays null until SetItemInfo or SetEquipInfo creates the icon.
        /// </summary>
        public MaterialShowInfo(Transform trs)
        {
            obj = trs.gameObject;
            getBtnTrs = trs.FindChild("GetBtn");
            getBtnLab = getBtnTrs.FindChild("Name").GetComponent<UILabel>();
        }
    }

    #endregion

    /// <summary>
    /// World position of the target icon's parent, or the origin before OnUIResLoaded has set it.
    /// </summary>
    public Vector3 targetPos
    {
        get { return targetParentObj != null ? targetParentObj.transform.position : Vector3.zero; }
    }

    protected void InitShowInfo()
    {
        // Slots are found by child names "0", "1", … up to the array length, so the prefab needs
        // six material children and two currency children.
        Transform needMaterialTrans = detailTrs.FindChild("NeedMaterial");
        for (int i = 0; i < materialShowInfo.Length; i++)
        {
            materialShowInfo[i] = new MaterialShowInfo(needMaterialTrans.FindChild(i.ToString()));
        }

        Transform moneyTrans = detailTrs.FindChild("NeedMoney");
        for (int i = 0; i < moneyShowInfo.Length; i++)
        {
            moneyShowInfo[i] = new MoneyShowInfo(moneyTrans.FindChild(i.ToString()));

            // The handler reads the Cfgitem that SetMoneyInfo stores as the listener parameter.
            // Until a recipe sets it, clicks show no tip.
            UIEventListener.Get(moneyShowInfo[i].trs.gameObject).onClick = (_go => 
            {
                if (_go != null)
                {
                    UIEventListener listener = UIEventListener.Get(_go);
                    Cfgitem parameter = listener.parameter as Cfgitem;
                    if (parameter != null)
                    {
                        Singleton<BaseTips>.Instance.TipsPanelShow(parameter, _go, true, null, null, null, true);
                    }
                }
            });
        }
    }
    #endregion

    #region 资源信息列表刷新

    /// <summary>刷新列表 </summary>
    public virtual void InitItemList()
    {
    }

    /// <summary>按输入重新搜索刷新列表 </summary>
    protected virtual void ReInitItemList(string checkName)
    {
    }

    #endregion

    #region Unity Native Function

    /// <summary>
    /// Order matters: the slots must exist before InitItemList or any UpdateDetail call, because
    /// UpdateDetail writes into materialShowInfo, moneyShowInfo and m_dailyCount.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        detailTrs = rootTransform.FindChild("Detail");
        targetParentObj = detailTrs.FindChild("TargetItem").gameObject;

        m_dailyCount = detailTrs.Find("DailyCount/Value").GetComponent<UILabel>();

        m_searchInput = rootTransform.FindChild("ItemList/Search").GetComponent<UIInput>();
        UIEventListener.Get(m_searchInput.transform.Find("Button").gameObject).onClick += OnClick_Search;

        InitShowInfo();

        InitItemList();

        InitBgPic();
    }

    #endregion

    #region 按钮

    /// <summary> 搜索框事件 </summary>
    protected void OnClick_Search(GameObject go)
    {
        // An empty box, or a box still holding the placeholder text, counts as no search. The full
        // list is rebuilt and the player is asked to type a name.
        string searchName = m_searchInput.value;
        if (searchName.Equals("") || searchName.Equals(TextManager.GetText_S(TextDef.compose_text)))
        {
            InitItemList();
            // 请输入搜索名称
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.itemtinker_inputname), null, null, 0, MsgPriority.Low, true, true);
        }
        else
        {
            // Filtering is left to the subclass override.
            ReInitItemList(searchName);
        }
    }

    #endregion

    #region 接口函数

    /// <summary> 销毁父容器下所有子对象 </summary>
    protected void DestroyAllChild(Transform parent)
    {
        if (parent == null) { return; }

        // The index never advances. Detaching child 0 lowers childCount right away, so the loop
        // ends once the parent is empty, even though Destroy itself is deferred.
        for (int i = 0; i < parent.childCount; )
        {
            Transform child = parent.GetChild(0);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary> 左侧列表按钮回调 </summary>
    protected void UpdateDetail(GameObject go)
    {
        // List entries carry their CfgItemTinker as the listener parameter.
        if (go != null)
        {
            UIEventListener listener = UIEventListener.Get(go);
            UpdateDetail(listener.parameter as CfgItemTinker);
        }
    }

    /// <summary>
    /// Rebuilds the whole detail area for a recipe. It clears the slots and the UID list, shows the
    /// target, then walks NeedItem and gives each entry the next free currency or material slot. A
    /// slot index moves forward only when filling succeeds, so a failed entry leaves its slot for
    /// the next one.
    /// </summary>
    protected void UpdateDetail(CfgItemTinker info)
    {
        if (info == null) { return; }

        curInfo = info;
        SetTargetInfo(info.itemid, info.Quality, info.sourceType);
        ClearAllMaterial();
        m_equpmentUIDList.Clear();

        int itemIndex = 0;
        int moneyIndex = 0;
        // Starts unbounded. Each SetItemInfo call then lowers it.
        m_maxNum = int.MaxValue;
        // Crafts left today are the daily maximum minus today's counter for this recipe; for
        // example 10 - 3 = 7. That number is shown and also caps m_maxNum.
        int dailyCount = info.maxchange_day - Daily.DailyManager.Instance.GetDailyCounter(Daily.TDailyCounter.ResourceExchange, info.id);
        m_dailyCount.text = dailyCount.ToString();
        if (curInfo.NeedItem != null)
        {
            for (int i = 0; i < curInfo.NeedItem.Length; i++)
            {
                Materialcost item = curInfo.NeedItem[i];
                if (item == null) { continue; }
                // A negative id names a currency type by its negation.
                if (item.id < 0)//压着的是“财富”
                {
                    MoneyShowInfo tempInfo = moneyIndex < moneyShowInfo.Length ? moneyShowInfo[moneyIndex] : null;
                    if (SetMoneyInfo(tempInfo, item))
                    {
                        moneyIndex++;
                    }
                }
                else//物品
                {
                    //先将材料锁隐藏
                    if (itemIndex < materialShowInfo.Length && materialShowInfo[itemIndex].obj != null)
                    {
                        // ClearAllMaterial locks every slot, and each slot that receives an entry
                        // is unlocked here.
                        materialShowInfo[itemIndex].obj.transform.Find("lock").gameObject.SetActive(false);
                    }

                    MaterialShowInfo tempInfo = itemIndex < materialShowInfo.Length ? materialShowInfo[itemIndex] : null;
                    // Ids below 30000 are read as props. The rest are built as equipment through
                    // SetEquipInfo.
                    if (item.id < 30000)//道具
                    {
                        if (SetItemInfo(dailyCount, tempInfo, item))
                        {
                            itemIndex++;
                        }
                    }
                    else if (SetEquipInfo(tempInfo, item, null))//装备
                    {
                        itemIndex++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggle handler for a collapsible group in a grid. A header's listener parameter is its own
    /// child index (an int). The rows after it, up to the next int-tagged header, follow the
    /// toggle. For example, with a header at 2, rows at 3 and 4, and the next header at 5, only 3
    /// and 4 switch.
    /// </summary>
    protected void UpdateShowSub(GameObject go)
    {
        Transform parent = go.transform.parent;
        int index = (int)UIEventListener.Get(go).parameter;
        UIToggle toggle = go.transform.GetComponent<UIToggle>();
        bool result = toggle.value;
        GameObject child;
        // 将其下级的对象的SetActive状态全部设置成与toggle一致
        for (int i = index + 1; i < parent.childCount; i++)
        {
            child = parent.GetChild(i).gameObject;
            string name = child.name;
            if (UIEventListener.Get(child).parameter is int)
            {
                break;
            }
            child.SetActive(result);
        }
        // 下级子节点可能改变状态，所以需要大小变换
        UIGrid grid = parent.GetComponent<UIGrid>();
        if (grid != null)
        {
            // Reposition closes the gaps left by rows that were just hidden.
            grid.Reposition();
        }
    }

    #endregion

    #region 工具函数
    // 创建目标物体
    protected bool SetTargetInfo(int itemId, int quality, int sourceType)
    {
        // Returns false when no icon was created, including for any sourceType other than 0, 1 or
        // 2.
        bool result = false;
        if (curTargetObj != null)
        {
            // DestroyImmediate removes the old icon before the new one is added under the same
            // parent.
            GameObject.DestroyImmediate(curTargetObj);
            curTargetObj = null;
        }

        EquipInfo equip = null;

        if (sourceType == 0 || sourceType == 2)
        {
            // Types 0 and 2 show an item stacked to the current craft count. Type 1 builds an
            // equipment preview at the recipe's quality.
            curTargetObj = ItemSet.SetItem(targetParentObj, itemId, (uint)m_curNum);
        }
        else if (sourceType == 1)
        {
            equip = EquipProduced.ProduceEquip(itemId, quality);
            curTargetObj = ItemSet.SetEquip(targetParentObj, equip, false, false);
        }

        if (curTargetObj != null)
        {
            // A 100×100 collider so the icon can receive clicks. The tip reads curTargetObj when
            // the click happens.
            curTargetObj.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
            UIEventListener listener = UIEventListener.Get(curTargetObj);
            listener.onClick = (_go) =>
            {
                if (sourceType == 0 || sourceType == 2)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(itemId, curTargetObj, true, null, null, null, true);
                }
                else if (sourceType == 1)
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(equip, curTargetObj, null, null, null, true, true);
                }
            };

            result = true;
        }
        return result;
    }

    /// <summary>设置货币类型及数量 </summary>
    protected bool SetMoneyInfo(MoneyShowInfo showInfo, Materialcost material)
    {
        bool result = false;
        if (showInfo != null && material != null)
        {
            //货币类型
            int moneyType = -material.id;
            // The negated id is turned into a wealth type and then into its item config. For
            // example, an id of -3 gives wealth type 3.
            int itemid = ItemSet.GetWealthyItemId((WealthType)moneyType);
            Database.Cfgitem item = Database.Cfgitem.GetFromDict(itemid);
            if (item != null)
            {
                // 背景
                showInfo.trs.localScale = Vector3.one;
                // 贴图
                UIResourPath.SetAllIcon(ResourceType.Item, showInfo.iconSpr, item.iconPath.ToString());
                // Stored here for the click handler set up in InitShowInfo.
                UIEventListener.Get(showInfo.trs.gameObject).parameter = item;
                //货币数量
                UILabelTool.SetMaterial(showInfo.numLab, (WealthType)moneyType, (long)(material.needNum * m_curNum));
                result = true;
            }
        }

        return result;
    }

    /// <summary>设置物品数量 </summary>
    protected bool SetItemInfo(int dailyCount, MaterialShowInfo showInfo, Materialcost material)
    {
        // Returns true only when an icon was created. Only then does the caller use up a slot.
        bool result = false;
        if (showInfo != null && material != null)
        {
            GameObject itemObj = ItemSet.SetItem(showInfo.obj, material.id, 1u);
            if (itemObj != null)
            {
                showInfo.itemObj = itemObj;
                UILabel numLab = ItemManagement.GetItemNum(showInfo.itemObj.transform);
                if (numLab != null)
                {
                    numLab.enabled = true;
                }
                showInfo.getBtnLab.text = TextManager.GetText_S(TextDef.common_Prompt_Get);
                // Integer division gives the whole crafts the bag can cover. For example, 25 owned
                // with 10 needed gives 2, and with 7 crafts left today m_maxNum becomes at most 2.
                int matNum = Goods.BackpackInfoManager.GetItemNum(0, material.id) / material.needNum;
                m_maxNum = Mathf.Min(m_maxNum, Mathf.Min(matNum, dailyCount));
                bool show = UILabelTool.SetMaterial(numLab, material.id, (long)(material.needNum * m_curNum));
                // The "Get" button appears at full size only when SetMaterial returns true, and
                // otherwise stays scaled to zero.
                showInfo.getBtnTrs.localScale = show ? Vector3.one : Vector3.zero;
                UIEventListener listener = UIEventListener.Get(showInfo.getBtnTrs.gameObject);

                // Jump to where the material is obtained, passing ResourceMakePanel to ItemJump.
                listener.onClick = (_go) => { ItemJumpPanel.ItemJump(material.id, new UIPanelName[] { UIPanelName.ResourceMakePanel }); };
                itemObj.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
                UIEventListener itemListener = UIEventListener.Get(itemObj);
                itemListener.onClick = (_go) =>
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(material.id, itemObj, true, null, null, null, true);
                };

                result = true;
            }
        }

        return result;
    }

    /// <summary>设置装备 </summary>
    protected bool SetEquipInfo(MaterialShowInfo showInfo, Materialcost material, EquipInfo equip)
    {
        bool result = false;
        if (showInfo != null && material != null)
        {
            // With no equip passed in, the first choice is a piece from the bag that is not
            // already shown in another slot.
            if (equip == null)
            {
                equip = GetEquipInBag(material.id);
            }

            bool haveInBag = true;
            if (equip == null)
            {
                // With none in the bag, a display-only piece is produced and the button offers
                // "Get" instead of "Replace".
                equip = EquipProduced.ProduceEquip(material.id, -1, true);
                haveInBag = false;
            }
            else if (!m_equpmentUIDList.Contains(equip.m_uid))
            {
                // Recording the UID keeps later slots and the replace list from offering the same
                // piece.
                m_equpmentUIDList.Add(equip.m_uid);
            }

            GameObject itemObj = ItemSet.SetEquip(showInfo.obj, equip, false, false);
            if (itemObj != null)
            {
                showInfo.itemObj = itemObj;
                showInfo.getBtnTrs.localScale = Vector3.one;
                //如果背包中存在该装备，则显示“替换”
                if (haveInBag)
                {
                    showInfo.getBtnLab.text = TextManager.GetText_S(TextDef.common_Prompt_Replace);
                    UIEventListener listener = UIEventListener.Get(showInfo.getBtnTrs.gameObject);
                    listener.onClick = (_go) => 
                    {
                        // After a piece is picked, the current icon is removed and its UID
                        // released. Then this method runs again with the chosen piece, which
                        // records the new UID.
                        EquipInfoDel del = new EquipInfoDel((info) =>
                        {
                            if (showInfo.itemObj != null)
                            {
                                GameObject.DestroyImmediate(showInfo.itemObj);
                                showInfo.itemObj = null;
                            }

                            if (m_equpmentUIDList.Contains(equip.m_uid))
                            {
                                m_equpmentUIDList.Remove(equip.m_uid);
                            }
                            SetEquipInfo(showInfo, material, info);
                        });
                        // The candidates leave out every UID in m_equpmentUIDList, including the
                        // piece shown in this slot.
                        Singleton<SinglePanelMgr>.Instance.EquipSelectpanel(del, SelectType.OtherEquips, GetCanReplaceEquip(material.id));
                    };
                    
                }
                else//否则显示“获取”
                {
                    showInfo.getBtnLab.text = TextManager.GetText_S(TextDef.common_Prompt_Get);
                    UIEventListener listener = UIEventListener.Get(showInfo.getBtnTrs.gameObject);
                    listener.onClick = (_go) => { ItemJumpPanel.ItemJump(material.id, new UIPanelName[] { UIPanelName.ResourceMakePanel }); };
                }

                itemObj.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
                UIEventListener itemListener = UIEventListener.Get(itemObj);
                itemListener.onClick = (_go) =>
                {
                    Singleton<BaseTips>.Instance.TipsPanelShow(equip, itemObj, null, null, null, true, true);
                };

                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the last unused piece with this id, or null when every piece is used or none is
    /// owned.
    /// </summary>
    protected EquipInfo GetEquipInBag(int id)
    {
        EquipInfo result = null;
        List<EquipInfo> goods = Singleton<BackpackInfoManager>.Instance.GetEquipListById(id);
        for (int i = 0; i < goods.Count; i++)
        {
            if (goods[i] != null && !m_equpmentUIDList.Contains(goods[i].m_uid))
            {
                result = goods[i];
            }
        }

        return result;
    }

    /// <summary>
    /// Every owned piece with this id that is not shown in any slot.
    /// </summary>
    protected List<EquipInfo> GetCanReplaceEquip(int id)
    {
        List<EquipInfo> result = new List<EquipInfo>();
        List<EquipInfo> goods = Singleton<BackpackInfoManager>.Instance.GetEquipListById(id);
        for (int i = 0; i < goods.Count; i++)
        {
            if (goods[i] != null && !m_equpmentUIDList.Contains(goods[i].m_uid))
            {
                result.Add(goods[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// Puts every slot back to empty: material slots are locked, their icons destroyed and their
    /// buttons hidden, and currency slots are scaled to zero.
    /// </summary>
    protected void ClearAllMaterial()
    {
        for (int i = 0; i < materialShowInfo.Length; i++)
        {
            if (materialShowInfo[i].obj != null)
            {
                materialShowInfo[i].obj.transform.Find("lock").gameObject.SetActive(true);
            }
            if (materialShowInfo[i].itemObj != null)
            {
                GameObject.DestroyImmediate(materialShowInfo[i].itemObj);
                materialShowInfo[i].itemObj = null;
            }
            materialShowInfo[i].getBtnTrs.localScale = Vector3.zero;
        }

        for (int i = 0; i < moneyShowInfo.Length; i++)
        {
            moneyShowInfo[i].trs.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Sets the "CanMake" mark on each list entry. Entries are named by their recipe id, and those
    /// whose names do not parse or that lack the mark are skipped. The list of lacking materials is
    /// ignored.
    /// </summary>
    public void UpdateAllItemPrompt()
    {
        if(m_itemListParent != null)
        {
            List<int> matlacks = null;
            for (int i = 0; i < m_itemListParent.childCount; i++)
            {
                Transform child = m_itemListParent.GetChild(i);
                if (child != null)
                {
                    int itemId = 0;
                    Transform transTag = child.FindChild("CanMake");
                    if(transTag != null && int.TryParse(child.name, out itemId))
                    {
                        CfgItemTinker info = CfgItemTinker.Get(itemId);
                        if (info != null)
                        {
                            transTag.localScale = ResourceMakeManager.GetNoEnoughMaterialId(info.NeedItem, out matlacks) ? Vector3.one : Vector3.zero;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the detail only if the changed recipe is the one on display.
    /// </summary>
    public void UpdatePrompt(CfgItemTinker info)
    {
        if (info != null &&
            curInfo != null && 
            info.id == curInfo.id)
        {
                UpdateDetail(info);
        }
    }
    #endregion
}

/*
 * A single item slot in the UI. Each instance is a clone of one shared prefab that loads the first
 * time the class is used. It shows one kind of data at a time: a bag good, a Cfgitem row, a
 * Cfgequipment row, a Cfgrune row, or nothing. m_dataType records which kind it is. Each Set
 * overload stores its data and m_param, then redraws through SetupUI. SetupUI hides or shows the
 * widgets for that kind, sets the icon and number, and finishes with the quality background. Awake
 * caches the child widgets that SetupUI writes to. A click on the background goes first to
 * OnClickNode for chat insertion, then to the OnClick delegate, and then to the default tips.
 */
using UnityEngine;
using Goods;
using System;

using Locale;
using UICommon;
using Res;
using Common;
using OpMap;
using Database;

internal class GoodGrid : MonoBehaviour
{
    /// <summary>
    /// The prefab is loaded synchronously in static initialisation, and every Create call clones
    /// it.
    /// </summary>
    static GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/ChatSystem/Item");

    /// <summary>
    /// SetupUI, OnInsertNode and OnClickItem switch on this value to choose which data field to
    /// read.
    /// </summary>
    public enum TDataType
    {
        EDType_Empty = 0,               /// 空
        EDType_GoodBaseInfo = 1,        /// 背包物品 真实物品
        EDType_Item = 2,                /// Cfgitem表数据 非真实物品
        EDType_Equipment = 3,           /// 装备数据
        EDType_Rune = 4,                /// 符文数据

        
    }

    public static GoodGrid Create(Goods.GoodsInfoBase good, int param = 0)
    {
        // When the new object is active, Unity runs Awake inside AddComponent, so the widgets are
        // cached before Set runs.
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if (go != null)
        {
            GoodGrid qua = go.AddComponent<GoodGrid>();
            qua.Set(good, param);
            return qua;
        }
        return null;
    }

    public static GoodGrid Create(Database.Cfgitem item, int num = 0)
    {
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if (go != null)
        {
            GoodGrid qua = go.AddComponent<GoodGrid>();
            qua.Set(item, num);
            return qua;
        }
        return null;
    }

    /// <summary>
    /// For equipment, param is used as the quality shown by the quality background.
    /// </summary>
    public static GoodGrid Create(Database.Cfgequipment equip, int param = 0)
    {
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if (go != null)
        {
            GoodGrid qua = go.AddComponent<GoodGrid>();
            qua.Set(equip, param);
            return qua;
        }
        return null;
    }

    public static GoodGrid CreateEmpty()
    {
        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        if (go != null)
        {
            GoodGrid qua = go.AddComponent<GoodGrid>();
            qua.SetEmpty();
            return qua;
        }
        return null;
    }

    public UISprite sprQualityBg
    {
        get { return m_sprQualityBg; }
    }

    public UISprite sprBg
    {
        get { return m_Bg; }
    }

    public UISprite sprBind
    {
        get { return m_sprBind; }
    }

    public UILabel lbNum
    {
        get { return m_lbNum; }
    }

    void Awake()
    {
       // A toggle on the slot always starts unchecked.
       UIToggle uiToggle= transform.GetComponent<UIToggle>();
       if(uiToggle!=null)
       {
           uiToggle.value = false;
       }

        m_sprIcon = transform.FindChild("Icon").GetComponent<UISprite>();
        m_lbNum = transform.FindChild("Num").GetComponent<UILabel>();
        m_sprQualityBg = transform.FindChild("QualityBG").GetComponent<UISprite>();
        m_sprBind = transform.FindChild("Bind").GetComponent<UISprite>();
        m_Bg = transform.FindChild("BG").GetComponent<UISprite>();
        // The handler is assigned rather than added, so it replaces any earlier click handler on
        // the background.
        UIEventListener.Get(m_Bg.gameObject).onClick = OnClickGood;
        // With the default Empty type, this hides the icon, the number and the quality background.
        SetupUI();
        SetBind(false);
    }

    public void Set(Goods.GoodsInfoBase good, int num)
    {
        // Setting the same good, count and type again returns without a redraw.
        if (m_good == good && m_param == num && m_dataType == TDataType.EDType_GoodBaseInfo)
            return;
        m_dataType = TDataType.EDType_GoodBaseInfo;
        m_good = good;
        m_param = num;
        // While the object is inactive, only the fields change. The widgets keep showing the
        // previous data.
        if (gameObject.activeSelf)
        {
            SetupUI();
            // This runs after SetupUI because SetupEmpty, which SetupUI calls, always hides the
            // bind sprite.
            SetBind(good.isBind);
        }      
      
    }

    public void SetBind(bool bind)
    {
        if(m_sprBind)
            m_sprBind.gameObject.SetActive(bind);
    }

    public void Set(Database.Cfgequipment equip, int param)
    {
        if (m_equip == equip && m_param == param && m_dataType == TDataType.EDType_Equipment)
            return;
        m_dataType = TDataType.EDType_Equipment;
        m_equip = equip;
        m_param = param;
        if (gameObject.activeSelf)
        {
            
            SetupUI();
        }
    }

    /// <summary>
    /// Items and runes redraw even when the object is inactive, unlike goods and equipment.
    /// </summary>
    public void Set(Database.Cfgitem item, int num)
    {
        if (m_item == item && m_param == num && m_dataType == TDataType.EDType_Item)
            return;
        m_dataType = TDataType.EDType_Item;
        m_item = item;
        m_param = num;
        SetupUI();
    }

    public void Set(Database.Cfgrune rune, int param)
    {
        if (m_rune == rune && m_param == param && m_dataType == TDataType.EDType_Rune)
            return;
        m_dataType = TDataType.EDType_Rune;
        m_rune = rune;
        m_param = param;
        SetupUI();
    }

    /// <summary>
    /// Only the Item type is affected. Here the label is shown even for 0, whereas SetupItem hides
    /// it at 0 or less.
    /// </summary>
    public void SetNumber(int num)
    {
        if (m_dataType == TDataType.EDType_Item)
        {
            m_param = num;
            if (m_lbNum)
            {
                m_lbNum.text = num.ToString();
                m_lbNum.gameObject.SetActive(true);
            }
        } 
    }

    public void SetNumber(string param,Color color)
    {
        if (m_dataType == TDataType.EDType_Item)
        {
            // m_param is set to 0, so any later SetupUI on this item would hide the label and
            // leave it reading "0".
            m_param = 0;
            if (m_lbNum)
            {
                m_lbNum.text = param;
                m_lbNum.color = color;
                m_lbNum.gameObject.SetActive(true);
            }
        } 
    }

    /// <summary>
    /// This clears the data and OnClickNode, but m_param and the OnClick delegate keep their
    /// values.
    /// </summary>
    public void SetEmpty()
    {
        m_dataType = TDataType.EDType_Empty;
        OnClickNode = null;
        m_good = null;
        m_equip = null;
        m_item = null;
        m_rune = null;
        if (gameObject.activeSelf)
            SetupUI();
    }

    public void DisableEffect()
    {
        // An empty name removes the current effect without loading a new one.
        SetEffect("");
    }

    public void SetEffect(string effect)
    {
        var effectTrans = transform.FindChild("effect");
        // The old "effect" child is destroyed at once, so it is gone before the new one takes the
        // same name.
        if (effectTrans)
            UnityEngine.GameObject.DestroyImmediate(effectTrans.gameObject);
        if (!string.IsNullOrEmpty(effect))
        {
            var asset = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(effect);
            if(asset != null)
            {
                GameObject go = GameObject.Instantiate(asset) as GameObject;
                // The effect is moved to the grid's layer so that it renders with the grid.
                ModifyModelLayer(go.transform, gameObject.layer);
                go.name = "effect";
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                if (go != null)
                {
                    go.SetActive(true);
                    ParticleSystem[] particles = go.transform.GetComponentsInChildren<ParticleSystem>(true);
                    foreach (var particle in particles)
                    {
                        particle.Play();
                    }
                    UITexture[] textures = go.transform.GetComponentsInChildren<UITexture>(true);
                    foreach (var texture in textures)
                    {
                        // Every UITexture in the effect is given depth 10.
                        texture.depth = 10;
                    }
                }
            }
        }
    }

    void ModifyModelLayer(Transform trans, int layer)//设置layer
    {
        if (trans != null)
        {
            trans.gameObject.layer = layer;
            for(int i = 0; i < trans.childCount; i++)
            {
                ModifyModelLayer(trans.GetChild(i), layer);
            }
        }
    }

    public TDataType type { get { return m_dataType; } }
    public Goods.GoodsInfoBase good { get { return m_good; } }
    public Database.Cfgequipment equip { get { return m_equip; } }
    public Database.Cfgitem item { get { return m_item; } }
    public int param { get { return m_param; } }

    public UIEventListener.VoidDelegate OnClick { get { return m_goodDelegate; } set { m_goodDelegate = value; } }

    void SetupUI()
    {
        // -1 hides the quality background. The Empty type, and a bag good that is neither an item
        // nor equipment, both keep -1.
        int quality = -1;
        // Everything is made visible first, and each case hides what it lacks.
        SetupEmpty(false);
        switch (m_dataType)
        {
            case TDataType.EDType_Empty:
                {
                    SetupEmpty(true);
                }
                break;
			case TDataType.EDType_Item:
				{
					SetupItem(m_item);
					// A null item hides the icon and number, but quality 0 still shows the quality
					// background.
					quality = m_item == null ? 0 : m_item.quality;
				}
				break;
            case TDataType.EDType_Rune:
                {
                    SetupRune(m_rune);
                    quality = m_rune == null ? 0 : m_rune.quality;
                }
                break;
            case TDataType.EDType_Equipment:
                {
                    SetupEquip(m_equip);
                    // A config equipment takes its quality from m_param, while a bag equipment
                    // uses its own m_quality.
                    quality = m_param;
                }
                break;
            case TDataType.EDType_GoodBaseInfo:
                {
                    ItemInfo itemInfo = m_good as ItemInfo;
                    EquipInfo equip = m_good as EquipInfo;
                    if (itemInfo != null)
                    {
                        Database.Cfgitem cfgItem = itemInfo == null ? null : Database.Cfgitem.GetFromDict((int)itemInfo.m_id);
                        SetupItem(cfgItem);
                        quality = cfgItem == null ? 0 : cfgItem.quality;
                    }
                    else if (equip != null)
                    {
                        Database.Cfgequipment cfgEquip = equip == null ? null : Database.Cfgequipment.GetFromDict((int)equip.m_id);
                        SetupEquip(cfgEquip);
                        quality = equip.m_quality;
                    }
                    else
                    {
                        // A good that is neither ItemInfo nor EquipInfo is drawn as empty.
                        SetupEmpty(true);
                    }
                }
                break;
        }
        SetupQuality(quality);
    }

    void SetupQuality(int q)
    {
        if (m_sprQualityBg)
        {
            m_sprQualityBg.gameObject.SetActive(q >= 0);
            if (q >= 0)
                UIResourPath.SetQualityBgGrid(m_sprQualityBg, q);
        }
    }

    void SetupEquip(Database.Cfgequipment equip)
    {
        if (equip != null)
        {
            if (m_sprIcon != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Equip, m_sprIcon, equip.Icon.ToString());
            }

            if (m_lbNum != null)
            {
                m_lbNum.gameObject.SetActive(false);
            }
        } else
        {
            SetupEmpty(true);
        }
    }

    void SetupItem(Database.Cfgitem item)
    {
        if (item != null)
        {
            if (m_sprIcon != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_sprIcon, item.iconPath.ToString());
            }

            if (m_lbNum != null)
            {
                // Counts above 10000 are formatted by UIData.GetStrNum, while 500 shows as "500".
                // The label is hidden at 0 or less.
                if (param > 10000)
                    m_lbNum.text = UIData.GetStrNum((ulong)param);
                else
                    m_lbNum.text = "" + param;
                m_lbNum.gameObject.SetActive(param > 0);
            }
        } else
        {
            SetupEmpty(true);
        }
    }

    void SetupRune(Database.Cfgrune rune)
    {
        if (rune != null)
        {
            if (m_sprIcon != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Rune, m_sprIcon, rune.Icon.ToString());
            }
            // A rune shows its level, so param 3 reads "Lv.3". The label stays visible from
            // SetupEmpty(false).
            m_lbNum.text = "Lv." + param;
        }
        else
        {
            SetupEmpty(true);
        }
    }

    /// <summary>
    /// The bind sprite is hidden for both true and false, so callers that need it call SetBind
    /// afterwards.
    /// </summary>
    void SetupEmpty(bool isEmpty)
    {
        if (m_sprIcon != null)
        {
            m_sprIcon.gameObject.SetActive(!isEmpty);
        }
        if (m_lbNum != null)
        {
            m_lbNum.gameObject.SetActive(!isEmpty);
        }
        if (m_sprQualityBg != null)
        {
            m_sprQualityBg.gameObject.SetActive(!isEmpty);
        }
        if (m_sprBind)
        {
            m_sprBind.gameObject.SetActive(false);
        }
    }
    void OnClickGood(GameObject go)
    {
        if (OnClickNode != null)
        {
            OnInsertNode(gameObject);
        }
        else
        {
            if (m_goodDelegate != null)
            {
                m_goodDelegate(gameObject);
            }
            else
            {
                OnClickItem(gameObject);
            }
        }
    }

    /// <summary>
    /// Only bag goods and runes produce a chat node. For other types OnClickNode receives a null
    /// node and an empty name.
    /// </summary>
    void OnInsertNode(GameObject go)
    {
        GoodGrid gridItem = go.transform.GetComponent<GoodGrid>();

        ChatNode aCnode = null;
        string sGoodName = "";
        switch (gridItem.type)
        {
            case TDataType.EDType_GoodBaseInfo:
                {
                    Goods.GoodsInfoBase goodInfo = gridItem.good;
                    ItemInfo pItem = goodInfo as ItemInfo;
                    EquipInfo pEquip = goodInfo as EquipInfo;

                    if (pItem != null)
                    {
                        int itemId = (int)pItem.m_id;
                        aCnode = Singleton<ChatManager>.Instance.GetItemNode(itemId);
                        sGoodName = Database.Cfgitem.GetFromDict(itemId).name;
                    }
                    else if (pEquip != null)
                    {
                        aCnode = Singleton<ChatManager>.Instance.GetEquipNode(pEquip.m_uid);
                        sGoodName = Database.Cfgequipment.GetFromDict((int)pEquip.m_id).Name;
                    }
                }
                break;
            case TDataType.EDType_Rune:
                {
                    if (gridItem.m_rune != null)
                    {
                        // A rune's uid is parsed from the GameObject's name, so rune grids must be
                        // named with that number. Convert.ToUInt64 throws FormatException
                        // otherwise.
                        ulong uid = System.Convert.ToUInt64(go.name);
                        aCnode = Singleton<ChatManager>.Instance.GetRuneNode(uid);
                        sGoodName = gridItem.m_rune.Name;
                    }
                }
                break;
        }

        OnClickNode(aCnode, sGoodName);
    }

    /// <summary>
    /// Bag goods open tips by uid, config items by id, and equipment by ID together with param.
    /// Empty and rune grids do nothing.
    /// </summary>
    void OnClickItem(GameObject go)
    {

        if(go != null)
        {
            GoodGrid gridItem = go.transform.GetComponent<GoodGrid>();
            switch (gridItem.type)
            {
                case TDataType.EDType_GoodBaseInfo:
                    {
                        Goods.GoodsInfoBase goodInfo = gridItem.good;
                        ItemInfo pItem = goodInfo as ItemInfo;
                        EquipInfo pEquip = goodInfo as EquipInfo;

                        if (pItem != null)
                        {
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(pItem.m_uid, go);
                        }
                        else if (pEquip != null)
                        {
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(pEquip.m_uid, go);
                        }
                    }
                    break;
                case TDataType.EDType_Item:
                    {
                        if (gridItem.item != null)
                        {
                            // Items with useType 14 open RechargeShowPetPanel instead of a tip.
                            if (gridItem.item.useType == 14)
                            {
                                RechargeShowPetPanel.Open(gridItem.item);
                                return;
                            }
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(gridItem.item.id, go, false, null, null, null, true);
                        }
                    }
                    break;
                case TDataType.EDType_Equipment:
					{
                            if(gridItem.equip != null )
                            {
                                    Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(gridItem.equip.ID,
                                        gridItem.param, false,go);    
                            }
                    }
                    break;
                    
            }
        }
    }

    /// <summary>
    /// Fields are declared after use. The default type is Empty, so a grid set to nothing draws as
    /// empty.
    /// </summary>
    TDataType m_dataType = TDataType.EDType_Empty;
    Goods.GoodsInfoBase m_good = null;
    Database.Cfgequipment m_equip = null;
    Database.Cfgitem m_item = null;
    Database.Cfgrune m_rune = null;
    int m_param = 0;//数目 或者强化品质 
    /// <summary>
    /// 当点击开启界面时调用
    /// </summary>
    public InsertPanel.ClickNode OnClickNode;
    /// <summary>
    /// 点击本组件时，回调的函数
    /// </summary>
    private UIEventListener.VoidDelegate m_goodDelegate;

    /// <summary>
    /// These widgets are found in Awake and read by the Setup methods. Most of those methods check
    /// them for null before use.
    /// </summary>
    private UISprite m_sprIcon;
    private UISprite m_sprQualityBg;
    private UISprite m_sprBind;
    private UISprite m_Bg;
    private UILabel m_lbNum;
}

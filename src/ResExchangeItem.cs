/*
 * Builds a grid of exchange-offer cells from a list of ExchangeResource entries and passes the
 * selected offer's shop config row to a ResExchangePanel. SetInfo stores the list and calls
 * Initialize, which caches widgets under the template targetItem; UpdateAll then filters offers,
 * writes each one into the template with SetItem and clones it. The template's widgets are shared
 * scratch state that is rewritten per offer. Each clone carries a PassData whose shop row the
 * click handlers read back through GetClickItem. The panel must be assigned through
 * SetNPCShopPanel before cells are built or clicked.
 */
using UnityEngine;
using Common;
using System.Collections.Generic;
using Network.Messages;
using Database;

public class ResExchangeItem : MonoBehaviour
{
    /// <summary>
    /// Cells per grid row; spacing is the horizontal step and padding the vertical step between
    /// cells, in local units.
    /// </summary>
    public int maxColumns = 4;
    public int spacing = 300;
    public int padding = 100;

    public GameObject targetItem;
    public GameObject clickObj;
    private int curGroup = 0;
    /// <summary>
    /// These belong to the template found by GetComponent, not to the clones, so writing them only
    /// affects clones made afterwards.
    /// </summary>
    UISprite m_icon, m_quality, m_qualityBg;
    UILabel m_name, m_price1, m_price2;
    UISprite m_priceIcon1, m_priceIcon2;
    GameObject m_hideBg;
    private ResExchangePanel resExchangePanel;
    private List<ExchangeResource> props = null;

    /// <summary>
    /// Attached to each clone through UICustomDataHolder; attachedData holds the Cfgsourceshop row
    /// that GetClickItem returns.
    /// </summary>
    class PassData { public int id;public int specialCode;public object attachedData; }

    public ResExchangePanel SetNPCShopPanel { set { resExchangePanel = value; } }
    public void ShowCurrentItem()
    {
        if(props != null)
            OnClick_Item(clickObj);
    }
    GameObject isPiece;
    /// <summary>
    /// On re-enable after cells exist, reapplies the drag rule and reselects clickObj so the panel
    /// shows its info again.
    /// </summary>
    void OnEnable()
    {
        if (props != null)
        {
            if (resExchangePanel != null)
                resExchangePanel.GetDragPanel().GetComponent<UIScrollView>().disableDragIfFits = (transform.childCount < 8);
            OnClick_Item(clickObj);
        }
    }
    /// <summary>
    /// Must run after props is set, because UpdateAll iterates it. The template is activated and
    /// its selection marker hidden so clones start active and unselected.
    /// </summary>
    public void Initialize()
    {
        GetComponent();

        if (targetItem != null)
        {
            targetItem.SetActive(true);
            ItemManagement.GetSelectObj(targetItem.transform).SetActive(false);
            UpdateAll();
        }
    }

    private void UpdateAll()
    {
        int index = 0;
        int curCareer = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        for (int i = 0; i < props.Count; i++)
        {
            Cfgsourceshop saleInfo = Cfgsourceshop.Get((int)props[i].m_id);
            // An offer with no config row, a higher open level than the player's, or the wrong
            // career gets no cell and does not advance index.
            if (saleInfo != null && ItemCheck.GetLevel >= saleInfo.openlv && saleInfo.CheckCareer(curCareer))
            {
                PassData pData = new PassData() { id = saleInfo.id, attachedData = saleInfo };
                // The template is filled before cloning, so each clone snapshots the current
                // offer's name, icon and prices.
                SetItem(targetItem, saleInfo);
                GameObject item = NGUITools.AddChild(gameObject, targetItem);

                UICustomDataHolder.Get(item).data = pData;

                UIEventListener.Get(item).onClick += OnClick_item_ShowPetHandler;
                item.name = System.Convert.ToString(saleInfo.itemid);
                // With 4 columns, spacing 300 and padding 100, index 5 gives x = 5 % 4 * 300 = 300
                // and y = -5 / 4 * 100 = -100, the second cell of the second row.
                item.transform.localPosition = new Vector3(index % maxColumns * spacing, -index / maxColumns * padding, 0);
                if (index == 0)
                {
                    clickObj = item;
                }
                index++;
            }
        }
        // One-shot request to scroll to and highlight an item. It is cleared after the search
        // whether or not a cell was found.
        if (ResExchangePanel.m_openSelectItemID != 0)
        {
            for (int i = 0; i < props.Count; i++)
            {
                if (ResExchangePanel.m_openSelectItemID == (long)props[i].m_itemID)
                {
                    // Cells are named by item id in the loop above; offers without a cell are skipped.
                    Transform targetItemID = transform.Find(System.Convert.ToString(props[i].m_itemID));
                    if (targetItemID == null)
                        break;
                    // The numerator rounds (i + 1) / 2 up, giving the row in a two-per-row layout.
                    // For i = 4 and 10 offers, it gives 3, divided by 11 / 2 = 5, so 0.6. It uses
                    // the offer's position in props, not its cell index.
                    float percent = (float)((i + 1) / 2 + ((i + 1) % 2 == 0 ? 0 : 1)) / ((props.Count + 1) / 2);
                    resExchangePanel.SetPanelDrgAmount(0, percent);
                    clickObj = targetItemID.gameObject;
                    // The clone must contain a child named Selected, or this dereference throws.
                    GameObject selected = clickObj.transform.Find("Selected").gameObject;
                    selected.SetActive(true);
                    TweenScale selectedTweenScale = selected.GetComponent<TweenScale>();
                    selectedTweenScale.enabled = true;
                    selectedTweenScale.Play(true);
                    // After 1.6 seconds it reverses the pulse and resets the scale. It is skipped
                    // if the panel closed or the tween was destroyed.
                    TimerUtil.SetTimeOut(1.6f, () =>
                    {
                        if (resExchangePanel.hasClosed || selectedTweenScale == null) return;
                        selectedTweenScale.Play(false);
                        selectedTweenScale.enabled = false;
                        selectedTweenScale.transform.localScale = Vector3.one;
                    });
                    break;
                }
            }
            ResExchangePanel.m_openSelectItemID = 0;
        }
    }

    /// <summary>
    /// The mouse on item click function.
    /// </summary>
    /// <param name="go">clicked game object.</param>
    void OnClick_item_ShowPetHandler(GameObject go)
    {
        if (go == null)
            return;

        if (clickObj != null)
        {
            ItemManagement.GetSelectObj(clickObj.transform).SetActive(false);
        }

        clickObj = go;
        ItemManagement.GetSelectObj(go.transform).SetActive(true);

        // While inactive, only the selection marker moves and the panel info is not refreshed.
        if (gameObject.activeSelf)
        {
            Cfgsourceshop saleInfo = GetClickItem(go);
            // Unlike OnClick_Item, this skips the panel call when the clone carries no shop row.
            if (saleInfo != null)
            {
                resExchangePanel.ShowPropInfo(saleInfo);
            }
        }
    }

    /// <summary>
    /// The mouse on item click function.
    /// </summary>
    /// <param name="go">clicked game object.</param>
    void OnClick_Item(GameObject go)
    {

        if (go == null)
            return;

        if (clickObj != null)
        {
            ItemManagement.GetSelectObj(clickObj.transform).SetActive(false);
        }

        clickObj = go;
        ItemManagement.GetSelectObj(go.transform).SetActive(true);

        if (gameObject.activeSelf)
        {
            Cfgsourceshop saleInfo = GetClickItem(go);
            // A null row from GetClickItem is passed on to the panel unchanged.
            resExchangePanel.ShowPropInfo(saleInfo);
        }
    }


    /// <summary>
    /// Sets the item.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="info">Info.</param>
    void SetItem(GameObject go, Cfgsourceshop info)
    {
        // Item config is tried first and equipment config second. If neither exists, the name and
        // icon keep whatever the previous offer wrote into the template.
        Cfgitem cfgitem = Cfgitem.GetFromDict(info.itemid);
        if (cfgitem != null)
        {
            m_name.text = cfgitem.name;
            m_name.color = Goods.GoodsValue.GetColor(cfgitem.quality);
            UIResourPath.SetQualityBgGrid(m_quality, cfgitem.quality);
            UIResourPath.SetAllIcon(ResourceType.Item, m_icon, cfgitem.iconPath.ToString());
            isPiece.SetActive(cfgitem.itemType == (int)ItemType.PIECE);
        }
        else
        { 
            isPiece.SetActive(false);
            Cfgequipment cfgEquip = Cfgequipment.GetFromDict(info.itemid);
            if (cfgEquip != null)
            {
                m_name.text = cfgEquip.Name;
                m_name.color = Goods.GoodsValue.GetColor(cfgEquip.QualityType);
                // The quality frame here comes from the shop row, while the name color comes from
                // the equipment's own quality.
                UIResourPath.SetQualityBgGrid(m_quality, info.Quality);
                UIResourPath.SetAllIcon(ResourceType.Equip, m_icon, cfgEquip.Icon.ToString());
            }
        }

        int itemCount = info.payItem.Length;
        m_price2.gameObject.SetActive(false);
        // HideBG covers the cell when the remaining count is zero or less.
        m_hideBg.SetActive(Singleton<EquipResolveManager>.Instance.GetRemainCount(info) <= 0);

        // Each payItem entry holds a currency id at [0] and an amount at [1]. Only the first two
        // entries have their own slots.
        for (int i = 0; i < itemCount; i++)
        {
            UISprite m_pricesprite = m_priceIcon1;
            UILabel m_price = m_price1;
            int id = info.payItem[i][0];
            if (i == 1)
            {
                m_pricesprite = m_priceIcon2;
                m_price = m_price2;
                // The second price slot is shown only for a positive amount.
                m_price2.gameObject.SetActive(info.payItem[i][1] > 0);
            }

            // A non-positive id is a negated WealthType that is mapped to its item id, so -3 looks
            // up WealthType 3.
            Cfgitem price = Cfgitem.GetFromDict(id > 0 ? id : ItemSet.GetWealthyItemId((WealthType)(-id)));
            if (price != null)
            {
                UICustomDataHolder.Get(m_pricesprite.gameObject).data = price;
                UIResourPath.SetAllIcon(ResourceType.Item, m_pricesprite, price.iconPath.ToString());
            }
            m_price.text = info.payItem[i][1].ToString();
        }
    }

    /// <summary>
    /// Child paths are fixed, so a template missing any of them throws on lookup.
    /// </summary>
    void GetComponent()
    {
        Transform tr = targetItem.transform;
        m_icon = tr.FindChild("Pic").GetComponent<UISprite>();
        m_quality = tr.FindChild("Pic/Quality").GetComponent<UISprite>();
        m_qualityBg = tr.FindChild("Pic/QualityBG").GetComponent<UISprite>();
        m_name = tr.FindChild("Name").GetComponent<UILabel>();
        m_price1 = tr.FindChild("Price1").GetComponent<UILabel>();
        m_price2 = tr.FindChild("Price2").GetComponent<UILabel>();
        m_priceIcon1 = tr.FindChild("Price1/BG").GetComponent<UISprite>();
        m_priceIcon2 = tr.FindChild("Price2/BG").GetComponent<UISprite>();
        m_hideBg = tr.FindChild("HideBG").gameObject;
        isPiece = tr.FindChild("Pic/isPiece").gameObject;
    }

    /// <summary>
    /// Returns null when the clone has no PassData or its attached data is not a shop row.
    /// </summary>
    Cfgsourceshop GetClickItem(GameObject sender)
    {
        PassData pData = UICustomDataHolder.Get(sender).data as PassData;
        if (pData != null)
        {
            Cfgsourceshop cfgShop = pData.attachedData as Cfgsourceshop;
            if (cfgShop != null)
                return cfgShop;
        }
        return null;
    }
    public void SetInfo(List<ExchangeResource> item,int group)
    {
        curGroup = group;
        props = item;
        Initialize();
    }

    /// <summary>
    /// Replaces the entry with the same m_id and refreshes the panel. Only the selected clone's
    /// HideBG is updated, matched by name against the item id, so clickObj must already exist.
    /// </summary>
    public void UpdateOne(ExchangeResource info)
    {
        for (int i = 0; i < props.Count; i++)
        {
            if (props[i].m_id == info.m_id)
            {
                props[i] = info;
                break;
            }
        }
        Cfgsourceshop saleInfo = Cfgsourceshop.Get((int)info.m_id);
        resExchangePanel.ShowPropInfo(saleInfo);

        if (info.m_itemID.ToString() == clickObj.name)
        {
            clickObj.transform.FindChild("HideBG").gameObject.SetActive(Singleton<EquipResolveManager>.Instance.GetRemainCount(saleInfo) <= 0);
        }
    }
}

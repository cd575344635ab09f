/*
 * Shows one badge collection as a pop-up: its items, each lit or dimmed by whether the player owns
 * it, plus the badge's description, point value and an owned/total count. Open reuses a live panel
 * or opens a new one, stores the badge id and runs OnOpen, which relies on the widgets
 * OnUIResLoaded has found. OnOpen reads the collection config and rebuilds the list with SetItems
 * before SetInfo fills the labels, because SetInfo prints the counts SetItems has just computed.
 * Clicking an item reads its id back from the object's name to show that item's description.
 */
using System.Collections.Generic;
using UnityEngine;

public class BadgeObjectPanel : UIScene
{
    const int countPerRow = 3;
    const int MaxRowNum = 2;
    const float IconColorValue = 90f;
    const float LabColorValue = 120f;
    const string ItemStr = "item_";

    public int m_badgeId;

    public GameObject m_itemsList;
    GameObject m_labs;

    private UIScrollView m_itemScrolView;
    private UILabel m_description;
    private UILabel m_achievePoint;

    private Database.Cfgachievecollection m_badgeInfo;

    private GameObject m_item;
    private UISprite m_itemPic;
    private UILabel m_itemLab;

    private UILabel m_proportion;

    private int m_mapId;
    private int m_acquiredItemsCount;
    private int m_totalItemsCount;

    /// <summary>
    /// Reopening an already live panel reactivates it and refreshes it for the new badge id instead
    /// of making a second one.
    /// </summary>
    public static BadgeObjectPanel Open(int badgeID)
    {
        BadgeObjectPanel s_instance = Common.UIManager.Instance.FindUISceneByType<BadgeObjectPanel>(false);
        if (s_instance == null)
        {
            s_instance = Common.UIManager.Instance.OpenScene<BadgeObjectPanel>("UI/Panel/AchievementPanel/BadgeObjectPanel", true, true);
        }
        else
        {
            s_instance.gameObject.SetActive(true);
        }
        s_instance.m_badgeId = badgeID;
        s_instance.OnOpen();
        return s_instance;
    }

    public static void Close()
    {
        BadgeObjectPanel s_instance = Common.UIManager.Instance.FindUISceneByType<BadgeObjectPanel>(false);
        if (s_instance != null)
        {
            Common.UIManager.Instance.CloseScene(s_instance, true);
        }
    }

    /// <summary>
    /// The Item child is a template that SetItems fills and clones, not an entry of the list.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        Transform offset = this.rootTransform.FindChild("Offset");

        UIEventListener.Get(offset.FindChild("Btns/Close").gameObject).onClick += delegate(GameObject go) {
            Common.UIManager.Instance.CloseScene(this, true);
        };

        this.m_itemsList = offset.transform.FindChild("InnerPanel/InnerList").gameObject;
        this.m_itemScrolView = this.m_itemsList.GetComponent<UIScrollView>();
        this.m_labs = offset.FindChild("Labels").gameObject;
        this.m_description = this.m_labs.transform.FindChild("Description").GetComponent<UILabel>();
        this.m_achievePoint = this.m_labs.transform.FindChild("AchievePoint").GetComponent<UILabel>();
        this.m_item = offset.FindChild("Item").gameObject;
        this.m_itemPic = this.m_item.transform.FindChild("ItemPic").GetComponent<UISprite>();
        this.m_itemLab = this.m_item.transform.FindChild("ItemName").GetComponent<UILabel>();
        this.m_proportion = this.m_labs.transform.FindChild("Proportion").GetComponent<UILabel>();
    }

    private void OnOpen()
    {
        this.m_badgeInfo = Database.Cfgachievecollection.Get(m_badgeId);
        // The map id is kept because SetItems asks AchievementManager about ownership by map and
        // item id.
        this.m_mapId = this.m_badgeInfo.map;
        this.SetItems();
        this.SetInfo();
    }
   
    private void SetInfo()
    {
        Database.Cfgachievement cfgAchiv = Database.Cfgachievement.Get(this.m_badgeInfo.achieveid);

        if (cfgAchiv != null)
        {
            // The point label takes the second value of the list returned by GetReward(0); with
            // fewer than two values the label keeps whatever text it had.
            List<int> rewardList = cfgAchiv.GetReward(0);

            if (rewardList != null && rewardList.Count > 1)
            {
                this.m_achievePoint.text = rewardList[1].ToString();
            }
        }
        

        this.m_labs.transform.FindChild("InstanceName").GetComponent<UILabel>().text = this.m_badgeInfo.describe;

        // For example, 2 owned items out of 5 prints "2/5".
        this.m_proportion.text = Common.StringUtils.CombineString(m_acquiredItemsCount.ToString(), "/", m_totalItemsCount.ToString());
    }

    /// <summary>
    /// Lit items get plain white; dimmed ones scale the constants by 1/256, so the icon turns grey
    /// at about 0.35 (90/256) and the name a lighter grey at about 0.47 (120/256).
    /// </summary>
    private void SetItemColor(GameObject obj, bool isBright)
    {
        if (obj == null)
        {
            return;
        }

        Transform itemPicT = obj.transform.FindChild("ItemPic");
        Transform itemNameT = obj.transform.FindChild("ItemName");

        UISprite itemSprite = itemPicT.GetComponent<UISprite>();
        UILabel itemName = itemNameT.GetComponent<UILabel>();

        if (isBright)
        {
            itemSprite.color = new Color((float)1, (float)1, (float)1);
            itemName.color = new Color((float)1, (float)1, (float)1);
        }
        else
        {
            itemSprite.color = new Color(IconColorValue / 256f, IconColorValue / 256f, IconColorValue / 256f);
            itemName.color = new Color(LabColorValue / 256f, LabColorValue / 256f, LabColorValue / 256f);
        }
    }

    private void SetItems()
    {
        m_acquiredItemsCount = 0;

        Transform listT = this.m_itemsList.transform;
        // Walks backward because setting parent to null takes the child out of the list at once
        // and shifts later indices; detaching also removes it from the list before the deferred
        // Destroy runs. Only children named with the item_ prefix are removed.
        for (int c = listT.childCount - 1; c >= 0; c--)
        {
            Transform child = listT.GetChild(c);
            if (child.name.StartsWith(ItemStr))
            {
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
        }

        if(m_badgeInfo != null)
        {
            List<int> itemsId = this.m_badgeInfo.GetItems();
            bool bright = false;

            m_totalItemsCount = itemsId.Count;

            for (int i = 0; i < m_totalItemsCount; i++)
            {
                Database.Cfgitem cfgitem = Database.Cfgitem.GetFromDict(itemsId[i]);

                if (cfgitem != null)
                {
                    // The template's icon and name are set before it is cloned, so each copy
                    // starts with this item's look; if the item config is missing, the copy keeps
                    // the previous item's icon and name.
                    UIResourPath.SetAllSprite(ResourceType.Item, this.m_itemPic, Common.StringUtils.CombineString(ItemStr, cfgitem.useParam1.ToString()));
                    this.m_itemLab.text = cfgitem.name;
                }

                GameObject newObj = NGUITools.AddChild(this.m_itemsList, m_item);
                UIEventListener.Get(newObj).onClick += OnClickItem;
                // The clone is named item_<id>, for example item_1005, which OnClickItem splits on
                // '_' to get the id back.
                newObj.name = Common.StringUtils.CombineString(ItemStr, itemsId[i].ToString());
                newObj.transform.localScale = Vector3.one;

                bright = Singleton<AchievementManager>.Instance.IsOwnedBadgeItem(this.m_mapId, itemsId[i]);

                if (bright)
                {
                    m_acquiredItemsCount++;
                }

                // The first item is clicked on the player's behalf so the description starts with
                // that item's text.
                if (i == 0)
                {
                    OnClickItem(newObj);
                }

                SetItemColor(newObj, bright);
            }
        }
    }

    private void OnClickItem(GameObject go)
    {
        // A name without '_' or with no number after it leaves itemId at 0, and the description
        // stays unchanged when no item config is found.
        string[] itemIdIndex = go.name.Split(new char[] { '_' });
        int itemId =0;
        if (itemIdIndex != null && itemIdIndex.Length > 1)
        {
            int.TryParse(itemIdIndex[1], out itemId);
        }

        Database.Cfgitem cfgItem = Database.Cfgitem.GetFromDict(itemId);

        if (cfgItem != null)
        {
            this.m_description.text = cfgItem.desc;
        }
    }
}

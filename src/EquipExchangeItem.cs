/*
 * Builds a vertical list of exchange rows from a template object and lets the player choose a
 * quantity and buy each entry. For each ExchangeResource, AddItem first writes the item's icon,
 * text, prices and limit into the template's widgets and then clones it, so every clone keeps that
 * row's values. AddButton renames each clone's controls to the row index, and SetCurInfo turns
 * that name back into an index in resourceList, which every quantity and buy handler relies on.
 * Quantities change by tap, by hold-to-repeat in Update or by drag, are clamped by ShowNum, and
 * OnClick_Buy sends the chosen count to the server.
 */
using Common;
using Common.CommonHelper;
using Database;
using Locale;
using Network;
using Network.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipExchangeItem : MonoBehaviour
{
    /// <summary>
    /// Per-row state, stored in resourceList at the row's index.
    /// </summary>
    private class ResourceInfo
    {
        public uint uid;

        public uint uitemId;

        public int limitLevel;

        public UILabel curLabel;

        public UILabel restLabel;

        public int curNum;

        public int maxNum;
    }

    /// <summary>
    /// Template row: its widgets are overwritten for every row built, and the clones are added
    /// under this component's object.
    /// </summary>
    public GameObject targetItem;

    public int spacing = 100;

    /// <summary>
    /// Tint for buy buttons of rows that are out of stock or above the player's level.
    /// </summary>
    [HideInInspector]
    private Color buyBtnColor = new Color(0.5f, 0.5f, 0.5f);

    private List<ResourceInfo> resourceList = new List<ResourceInfo>();

    private byte curGroup;

    /// <summary>
    /// Time of the latest press on either Add or Minus, shared by both, used for tap and hold
    /// timing.
    /// </summary>
    private float curTime;

    /// <summary>
    /// Time of the last hold-repeat step, used by ChangeBuyNum to space the steps.
    /// </summary>
    private float chanegTime;

    private bool addIsPress;

    private bool minusIsPress;

    /// <summary>
    /// Number of resourceItem entries already processed, so a later enable resumes instead of
    /// rebuilding rows.
    /// </summary>
    private int loadNum;

    private List<ExchangeResource> resourceItem;

    private ResourceInfo curInfo;

    private Transform itemTrans;

    private UISprite picIcon;

    private UISprite picQuality;

    private UISprite picQualityBg;

    private UILabel describe;

    private UILabel gold;

    private UILabel purple;

    private UILabel curNum;

    private UILabel restNum;

    private void Awake()
    {
        if (targetItem != null)
        {
            itemTrans = targetItem.transform;
            picIcon = itemTrans.FindChild("Pic").GetComponent<UISprite>();
            picQuality = itemTrans.FindChild("Pic/Quality").GetComponent<UISprite>();
            picQualityBg = itemTrans.FindChild("Pic/QualityBG").GetComponent<UISprite>();
            describe = itemTrans.FindChild("Desc").GetComponent<UILabel>();
            gold = itemTrans.FindChild("Gold/Price").GetComponent<UILabel>();
            purple = itemTrans.FindChild("Purple/Price").GetComponent<UILabel>();
            curNum = itemTrans.FindChild("Num/Num").GetComponent<UILabel>();
            restNum = itemTrans.FindChild("Rest/Value").GetComponent<UILabel>();
            picQuality.enabled = false;
            SetName();
        }
    }

    /// <summary>
    /// Rows are built only when the object is enabled after SetInfo has supplied the list;
    /// otherwise the coroutine exits at once.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(UpdateAllIEnumerator(loadNum));
    }

    /// <summary>
    /// Starts at the first unprocessed entry: with 5 entries and loadNum 3, only entries 3 and 4
    /// are added. All rows are built in one frame, before the single yield.
    /// </summary>
    private IEnumerator UpdateAllIEnumerator(int index)
    {
        if (targetItem != null && resourceItem != null)
        {
            // Row index continues from the rows already built, so it matches resourceList positions.
            int curIndex = resourceList.Count;
            for (int i = index; i < resourceItem.Count; i++)
            {
                AddItem(resourceItem[i], ref curIndex);
                // Advances even when AddItem skips an entry for null info or a missing config, so
                // skipped entries are not retried.
                loadNum = i + 1;
            }
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Both calls run every frame, but each acts only while its button is held.
    /// </summary>
    private void Update()
    {
        ChangeBuyNum(addIsPress, true);
        ChangeBuyNum(minusIsPress, false);
    }

    private void SetName()
    {
        itemTrans.FindChild("Gold/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.tips_price);
        itemTrans.FindChild("Purple/Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.tips_price);
        itemTrans.FindChild("Rest/Value").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.tips_price);
    }

    /// <summary>
    /// Only stores the data; rows appear on the next OnEnable.
    /// </summary>
    public void SetInfo(List<ExchangeResource> item, byte group)
    {
        curGroup = group;
        resourceItem = item;
    }

    /// <summary>
    /// Matches rows by exchange id, refreshes the limit and resets the chosen quantity to 1.
    /// </summary>
    public void UpdateOne(ExchangeResource info)
    {
        for (int i = 0; i < resourceList.Count; i++)
        {
            if (resourceList[i].uid == info.m_id)
            {
                resourceList[i].maxNum = info.m_limit;
                resourceList[i].restLabel.text = info.m_limit.ToString();
                resourceList[i].curNum = 1;
                resourceList[i].curLabel.text = resourceList[i].curNum.ToString();
            }
        }
    }

    /// <summary>
    /// i is the next row index and advances only when a row is created, so skipped entries leave no
    /// gaps in positions or in resourceList.
    /// </summary>
    private void AddItem(ExchangeResource info, ref int i)
    {
        if (info != null)
        {
            Cfgitem cfgitem = Cfgitem.GetFromDict((int)info.m_itemID);
            if (cfgitem != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, picIcon, cfgitem.iconPath.ToString());
                string description = $"[76EE00]{cfgitem.name}:[-]{cfgitem.desc}";
                WordwrapUtil.WrappedUILabel(describe, description);
                List<PayItemOfExchange> payItems = info.m_payItem;
                purple.text = string.Empty;
                gold.text = string.Empty;
                if (payItems != null)
                {
                    for (int j = 0; j < payItems.Count; j++)
                    {
                        // Payment entries with code -1 fill the purple price and -2 the gold
                        // price; other codes are ignored, and both labels start blank.
                        switch (payItems[j].m_item)
                        {
                            case -1:
                                purple.text = payItems[j].m_number.ToString();
                                break;
                            case -2:
                                gold.text = payItems[j].m_number.ToString();
                                break;
                        }
                    }
                }
                restNum.text = info.m_limit.ToString();
                UIResourPath.GetQualityGrid(picQuality, cfgitem.quality);
                UIResourPath.SetQualityBgGrid(picQualityBg, cfgitem.quality);
                // The clone copies the template as just filled, which is why the widgets are set
                // before this call.
                GameObject item = NGUITools.AddChild(base.gameObject, targetItem);
                AddButton(item, info, i);
                i++;
            }
        }
    }

    private void AddButton(GameObject go, ExchangeResource info, int i)
    {
        Transform row = go.transform;
        GameObject buyButton = row.FindChild("BuyButton").gameObject;
        GameObject addButton = row.FindChild("Num/Add").gameObject;
        GameObject minusButton = row.FindChild("Num/Minus").gameObject;
        GameObject numField = row.FindChild("Num/Num").gameObject;
        // These names double as row indices for SetCurInfo.
        addButton.name = i.ToString();
        minusButton.name = i.ToString();
        numField.name = i.ToString();
        UIEventListener.Get(addButton).onPress += OnClick_Add;
        UIEventListener.Get(minusButton).onPress += OnClick_Minus;
        UIEventListener.Get(numField).onDrag += OnDrag_Num;
        UIEventListener.Get(buyButton).onClick += OnClick_Buy;
        buyButton.name = i.ToString();
        // The greying is only visual; OnClick_Buy repeats the same stock and level checks.
        if (info.m_limit == 0 || (int)info.m_playerLevel > ItemCheck.GetLevel)
        {
            buyButton.GetComponent<UISprite>().color = buyBtnColor;
        }

        // Rows stack downward; with spacing 100, row 2 sits at y = -200.
        row.localPosition = new Vector3(0f, (float)(-spacing * i), 0f);
        ResourceInfo resourceInfo = new ResourceInfo();
        resourceInfo.curLabel = numField.GetComponent<UILabel>();
        resourceInfo.restLabel = row.FindChild("Rest/Value").GetComponent<UILabel>();
        resourceInfo.uid = info.m_id;
        resourceInfo.uitemId = info.m_itemID;
        resourceInfo.limitLevel = (int)info.m_playerLevel;
        resourceInfo.maxNum = info.m_limit;
        resourceInfo.curNum = 1;
        resourceList.Add(resourceInfo);
        resourceInfo.curLabel.text = resourceInfo.curNum.ToString();
    }

    /// <summary>
    /// A press records the time; a release within 0.5 s adds one. Longer holds are handled in
    /// Update through addIsPress.
    /// </summary>
    private void OnClick_Add(GameObject go, bool isPressed)
    {
        SetCurInfo(go);
        if (curInfo != null)
        {
            if (isPressed)
            {
                curTime = Time.time;
            }
            addIsPress = isPressed;
            // A release within 0.5 s of the press counts as a tap and changes the quantity by one.
            if (!isPressed && Time.time - curTime <= 0.5f)
            {
                curInfo.curNum++;
                ShowNum();
            }
        }
    }

    private void OnClick_Minus(GameObject go, bool isPressed)
    {
        SetCurInfo(go);
        if (curInfo != null)
        {
            if (isPressed)
            {
                curTime = Time.time;
            }
            minusIsPress = isPressed;
            if (!isPressed && Time.time - curTime <= 0.5f)
            {
                curInfo.curNum--;
                ShowNum();
            }
        }
    }

    /// <summary>
    /// Adds the horizontal drag delta truncated to an int: 3.7 adds 3, and -0.9 adds nothing.
    /// </summary>
    private void OnDrag_Num(GameObject go, Vector2 num)
    {
        SetCurInfo(go);
        if (curInfo != null)
        {
            curInfo.curNum += (int)num.x;
            ShowNum();
        }
    }

    /// <summary>
    /// The object's name must be a row index given by AddButton.
    /// </summary>
    private void SetCurInfo(GameObject go)
    {
        if (resourceList[Convert.ToInt32(go.name)] != null)
        {
            curInfo = resourceList[Convert.ToInt32(go.name)];
        }
        else
        {
            curInfo = null;
        }
    }

    /// <summary>
    /// Clamps to maxNum first and then to at least 1, so a row with maxNum 0 still shows 1. With
    /// maxNum 5, 7 becomes 5 and -2 becomes 1.
    /// </summary>
    private void ShowNum()
    {
        curInfo.curNum = ((curInfo.curNum <= curInfo.maxNum) ? curInfo.curNum : curInfo.maxNum);
        curInfo.curNum = ((curInfo.curNum >= 1) ? curInfo.curNum : 1);
        curInfo.curLabel.text = curInfo.curNum.ToString();
    }

    /// <summary>
    /// While held for 0.5 to 1.5 s, the count steps once per gap of more than 0.1 s; after 1.5 s
    /// the gap drops to 0.01 s, so counting speeds up.
    /// </summary>
    private void ChangeBuyNum(bool isPress, bool isAdd)
    {
        if (curInfo != null)
        {
            if (isPress && 0.5f < Time.time - curTime && Time.time - curTime <= 1.5f && 0.1f < Time.time - chanegTime)
            {
                if (isAdd)
                {
                    curInfo.curNum++;
                }
                else
                {
                    curInfo.curNum--;
                }
                ShowNum();
                chanegTime = Time.time;
            }
            if (isPress && 1.5f < Time.time - curTime && 0.01f < Time.time - chanegTime)
            {
                if (isAdd)
                {
                    curInfo.curNum++;
                }
                else
                {
                    curInfo.curNum--;
                }
                ShowNum();
                chanegTime = Time.time;
            }
        }
    }

    /// <summary>
    /// On passing the stock and level checks, sends the quantity as a ushort with the exchange id;
    /// otherwise it shows the shop limit prompt.
    /// </summary>
    private void OnClick_Buy(GameObject go)
    {
        SetCurInfo(go);
        if (curInfo != null && curInfo.maxNum > 0 && ItemCheck.GetLevel >= curInfo.limitLevel)
        {
            U2GS_ResourceExchange request = new U2GS_ResourceExchange();
            request.m_itemCount = (ushort)curInfo.curNum;
            request.m_id = curInfo.uid;
            Networker.Instance.SendMessage(request);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.shop_limit), null, null, 0, MsgPriority.Low, true, true);
        }
    }
}

/*
 * Asks the player how many of an item to donate toward another guild member's request, then sends
 * the give request. The static currentInfo carries the request into the panel. Open stores it
 * before finding or opening the scene, and OnUIResLoaded wires the controls on first load; a
 * reused scene resets the input and redraws at once. The add, minus and max buttons and typed
 * input clamp the count, store it in currentInfo.donateCount and redraw through
 * UpdateConfirmPanel. OnPreDestroy clears currentInfo, which makes those handlers return early.
 */
using UnityEngine;

using Common;
using Guild;
using Goods;
using Locale;
using Database;

public class DonateConfirmPanel : UIScene
{
    /// <summary>
    /// Request data: needCount caps how many can be donated, donateCount is the chosen amount and
    /// starts at 1, and roleID is the recipient sent with the give request.
    /// </summary>
    public class DonateInfo
    {
        public int id;
        public string playerName;
        public int needCount;
        public int donateCount = 1;
        public ulong roleID;
        public DonateInfo(int _id , string _name , int _count , ulong _roleID)
        {
            id = _id;
            playerName = _name;
            needCount = _count;
            roleID = _roleID;
        }
    }


    #region field
    private GameObject confirm_item;
    private UISprite confirm_itemIcon;
    private GameObject confirm_itemPiece;
    private UILabel confirm_desc;
    private UIInput confirm_input;
    private GameObject confirm_add;
    private GameObject confirm_minus;
    private GameObject confirm_max;
    private GameObject confirm_okBtn;
    private GameObject confirm_cancelBtn;
    private GameObject confirm_close;
    private UILabel confirm_itemCount;
    private GuildManager mgr;
    private ulong mRoleID;


    /// <summary>
    /// Static so Open can set it before the scene exists and OnUIResLoaded can read it later; it
    /// holds one request at a time.
    /// </summary>
    private static DonateInfo currentInfo;
    #endregion



    public static DonateConfirmPanel Open(DonateInfo info)
    {
        currentInfo = info;
        DonateConfirmPanel scene = UIManager.Instance.FindUISceneByType<DonateConfirmPanel>(false);

        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<DonateConfirmPanel>("UI/Panel/Guild/DonateConfirmPanel", true, true);
        }
        else
        {
            scene.gameObject.SetActive(true);
            // A reused scene does not go through OnUIResLoaded again, so the input and display are
            // refreshed here from the new request.
            scene.confirm_input.value = currentInfo.donateCount.ToString();
            scene.OpenConfirmPanel();
        }

        return scene;
    }

    public static void Close()
    {
        DonateConfirmPanel panel = UIManager.Instance.FindUISceneByType<DonateConfirmPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

 
    protected override void OnUIResLoaded()
    {
        mRoleID = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        mgr = Guild.GuildManager.Instance;
        confirm_item = rootTransform.Find("item").gameObject;
        confirm_itemIcon = rootTransform.Find("item/icon").GetComponent<UISprite>();
        confirm_itemPiece = rootTransform.Find("item/piece").gameObject;
        confirm_desc = rootTransform.Find("InformationText/Text").GetComponent<UILabel>();
        confirm_input = rootTransform.Find("info/Input").GetComponent<UIInput>();
        confirm_add = rootTransform.Find("info/AddButton").gameObject;
        confirm_minus = rootTransform.Find("info/MinusButton").gameObject;
        confirm_max = rootTransform.Find("info/MaxButton").gameObject;
        confirm_okBtn = rootTransform.Find("ButtonOne").gameObject;
        confirm_cancelBtn = rootTransform.Find("ButtonTwo").gameObject;
        confirm_close = rootTransform.Find("Close").gameObject;
        confirm_itemCount = rootTransform.Find("item/count").GetComponent<UILabel>();

        UIEventListener.Get(confirm_add).onClick += ClickAdd;
        UIEventListener.Get(confirm_minus).onClick += ClickMinus;
        UIEventListener.Get(confirm_max).onClick += ClickMax;
        UIEventListener.Get(confirm_okBtn).onClick += delegate(GameObject o)
        {
            if (currentInfo != null)
            {
                // Sends recipient, item id and chosen count, with the id narrowed to ushort and
                // the count to uint for the message.
                mgr.GuildLoopTask_Give_Request(currentInfo.roleID, (ushort)currentInfo.id, (uint)currentInfo.donateCount);
            }
        };
        // Typed input is clamped by InputSelet on every change.
        confirm_input.onChange.Add(new global::EventDelegate(InputSelet));
        UIEventListener.Get(confirm_cancelBtn).onClick += delegate(GameObject o)
        {
            Close();
        };
        UIEventListener.Get(confirm_close).onClick += delegate(GameObject o)
        {
            Close();
        };

        // Draws the first request only after every reference above is set, since OpenConfirmPanel
        // uses them.
        OpenConfirmPanel();
    }

    protected override void OnPreDestroy()
    {
        currentInfo = null;
    }

    /// <summary>
    /// Looks the id up in the item config below 30000 and in the equipment config otherwise, and
    /// closes the panel when that entry is missing. It then fills the icon, quality frame,
    /// bag/requested count and the localized description with the colored name and requester.
    /// </summary>
    void OpenConfirmPanel()
    {
        string takeName = "";
        int takeQuality = 0;
        if (currentInfo.id < 30000)
        {
            Cfgitem item = Cfgitem.Get(currentInfo.id);
            if (item == null)
            {
                Close();
                return;
            }
            takeQuality = item.quality;
            takeName = item.name;
            UIResourPath.SetAllIcon(ResourceType.Item, confirm_itemIcon, item.iconPath.ToString());
            // The piece marker shows only for items whose itemType is 28.
            confirm_itemPiece.SetActive(item.itemType == 28);

            UIResourPath.SetQualityBgGrid(confirm_item.GetComponent<UISprite>(), takeQuality);
        }
        else
        {
            Cfgequipment cfg = Cfgequipment.Get(currentInfo.id);
            if (cfg == null)
            {
                Close();
                return;
            }
            takeQuality = cfg.QualityType;
            takeName = cfg.Name;
            UIResourPath.SetAllIcon(ResourceType.Item, confirm_itemIcon, cfg.Icon.ToString());

            UIResourPath.SetQualityBgGrid(confirm_item.GetComponent<UISprite>(), takeQuality);
        }
        ItemInfo tipItem = new ItemInfo();
        tipItem.m_id = (uint)currentInfo.id;
        // Stores the id on the icon for ClickItem. Assigning onClick with = replaces the handler,
        // so repeated redraws do not stack clicks.
        UICustomDataHolder.Get(confirm_item).data = tipItem;
        UIEventListener.Get(confirm_item).onClick = ClickItem;

        int totalCount = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(currentInfo.id);
        // Shows the bag count, then the chosen count inside a color tag; with 7 in the bag and 3
        // chosen the label reads 7/3 with the 3 tinted.
        confirm_itemCount.text = string.Format("{0}/[00FF0CFF]{1}[-]", totalCount, currentInfo.donateCount);
        string name = "[" + GoodsValue.GetRGBColor(takeQuality) + "]【" + takeName + "】*" + currentInfo.donateCount + "[-]";
        confirm_desc.text = string.Format(TextManager.GetText_S(TextDef.guild_donation_string13), name, currentInfo.playerName);
    }

    /// <summary>
    /// Redraws the count and description from the current bag contents; a nonzero updateValue also
    /// overwrites donateCount. Missing config leaves the name empty and quality 0 instead of
    /// closing.
    /// </summary>
    public void UpdateConfirmPanel(int updateValue = 0)
    {
        if (currentInfo == null)
        {
            return;
        }
        int totalCount = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(currentInfo.id);


        if (updateValue != 0)
        {
            currentInfo.donateCount = updateValue;
            confirm_itemCount.text = string.Format("{0}/[00FF0CFF]{1}[-]", totalCount, 1);
        }
        else
        {
            confirm_itemCount.text = string.Format("{0}/[00FF0CFF]{1}[-]", totalCount, currentInfo.donateCount);	
        }

        string takeName = "";
        int takeQuality = 0;
        if (currentInfo.id < 30000)
        {
            Cfgitem item = Cfgitem.Get(currentInfo.id);
            if (item != null)
            {
                takeName = item.name;
                takeQuality = item.quality;

            }
        }
        else
        {
            Cfgequipment cfg = Cfgequipment.Get(currentInfo.id);
            if (cfg != null)
            {
                takeQuality = cfg.QualityType;
                takeName = cfg.Name;
            }
        }

        string name = "[" + GoodsValue.GetRGBColor(takeQuality) + "]【" + takeName + "】*" + currentInfo.donateCount + "[-]";
        confirm_desc.text = string.Format(TextManager.GetText_S(TextDef.guild_donation_string13), name, currentInfo.playerName);
    }

    private void ClickAdd(GameObject obj)
    {
        if (currentInfo == null)
        {
            return;
        }
        int value = 0;
        // TryParse leaves value at 0 when the label text is not a number, so Add then moves to 1.
        int.TryParse(confirm_input.label.text, out value);

        int totalHave = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(currentInfo.id);
        // The upper limit is the smaller of owned and needed: 5 in the bag and 3 needed gives 3,
        // so Add at 3 only shows the prompt.
        int can = totalHave < currentInfo.needCount ? totalHave : currentInfo.needCount;
        if (value >= can)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.synthesis_item_numadd), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        confirm_input.label.text = ++value + "";

        currentInfo.donateCount = value;

        UpdateConfirmPanel(0);
    }

    private void ClickMinus(GameObject obj)
    {
        if (currentInfo == null)
        {
            return;
        }
        int value = 0;
        int.TryParse(confirm_input.label.text, out value);
        // Below 1 is not allowed; Minus at 1 only shows the prompt.
        if (value <= 1)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.synthesis_item_numreduce), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        confirm_input.label.text = --value + "";

        currentInfo.donateCount = value;

        UpdateConfirmPanel(0);
    }

    private void ClickMax(GameObject obj)
    {
        if (currentInfo == null)
        {
            return;
        }
        int value = 0;
        int.TryParse(confirm_input.label.text, out value);

        int totalHave = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(currentInfo.id);
        int can = totalHave < currentInfo.needCount ? totalHave : currentInfo.needCount;
        // At the limit this shows the same prompt as Add; otherwise the count jumps straight to
        // the limit.
        if (value >= can)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.synthesis_item_numadd), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        confirm_input.label.text = can.ToString();

        currentInfo.donateCount = can;

        UpdateConfirmPanel(0);
    }

    private void InputSelet()
    {
        if (currentInfo == null)
        {
            return;
        }
        // The initial 1 is overwritten by TryParse, which yields 0 for non-numeric text; that 0 is
        // then raised to 1 below.
        int value = 1;
        int.TryParse(confirm_input.value, out value);

        int totalHave = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(currentInfo.id);
        int can = totalHave < currentInfo.needCount ? totalHave : currentInfo.needCount;
        // Clamps into 1 to can: with can 3, typing 8 becomes 3 and typing 0 becomes 1.
        if (value > can)
        {
            confirm_input.value = can.ToString();
        }
        else
        {
            confirm_input.value = value <= 0 ? 1.ToString() : value.ToString();
        }
        // Re-reads the clamped text so donateCount matches what the field now shows.
        int.TryParse(confirm_input.value, out value);

        currentInfo.donateCount = value;

        UpdateConfirmPanel(0);
    }

    private void ClickItem(GameObject icon)
    {
        EventSound.play(5);
        // Ids below 30000 open the item tip by id. Other ids need the equipment config for id and
        // quality, and no tip opens when that entry is missing.
        GoodsInfoBase itembase = UICustomDataHolder.Get(icon).data as GoodsInfoBase;
        if (itembase != null)
        {
            if (itembase.m_id < 30000)
            {
                UICommon.Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)itembase.m_id, icon);
            }
            else
            {
                Database.Cfgequipment data = Database.Cfgequipment.Get((int)itembase.m_id);
                if (data != null)
                {
                    UICommon.Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(data.ID, data.QualityType, false, icon);
                }
            }
        }
    }
}

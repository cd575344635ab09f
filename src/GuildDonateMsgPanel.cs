/*
 * Explains a single guild donation wish. Open caches the task, item ID and needed count in static
 * fields. When loaded, the panel looks the ID up as an item or equipment config and shows its
 * quality-coloured name with the bag count against the need. One button asks the guild manager to
 * post the wish; the other closes the popup and jumps to where the item can be obtained.
 */
using Network;
using Network.Messages;
using Database;
using UnityEngine;
using Locale;
using Common;
using Goods;
using GcGameCommon;

/// <summary>
/// 公会捐献-信息说明
/// </summary>
public class GuildDonateMsgPanel : UIScene
{
    GameObject closeBtn;
    GameObject getBtn;
    GameObject getWayBtn;

    UILabel text;
    GameObject maskBtn;

    /// <summary>
    /// Static so Open can set them before the prefab loads; OnUIResLoaded reads them afterwards.
    /// </summary>
    private static Cfgtask cfgTask;
    private static int itemID;
    private static int needCount;
    private Cfgitem cfgItem;
    private Cfgequipment cfgEquip;

    public static GuildDonateMsgPanel Open(Cfgtask task, int _itemID, int _needCount)
    {
        cfgTask = task;
        itemID = _itemID;
        needCount = _needCount;
        var scene = UIManager.Instance.FindUISceneByType<GuildDonateMsgPanel>(false);
        if (!scene)
        {
            scene = UIManager.Instance.OpenScene<GuildDonateMsgPanel>("UI/Panel/Guild/GuildDonateMsgPanel", false);
        }
        else
        {
            scene.gameObject.SetActive(true);
        }
        return scene;

    }

    public static void Close()
    {
        var scene = UIManager.Instance.FindUISceneByType<GuildDonateMsgPanel>(false);
        if (scene != null)
        {
            UIManager.Instance.CloseScene(scene);
        }
    }

    public override UISceneType sceneType { get { return UISceneType.PopUp; } }
    protected override void OnUIResLoaded()
    {
        // IDs below 30000 are read from the item table and all others from the equipment table, so
        // only one of cfgItem or cfgEquip is looked up.
        if (itemID < 30000)
        {
            cfgItem = Cfgitem.GetFromDict(itemID);
        }
        else
        {
            cfgEquip = Cfgequipment.Get(itemID);
        }
        closeBtn = rootTransform.Find("panel/Close").gameObject;
        getBtn = rootTransform.Find("panel/ButtonOne").gameObject;
        getWayBtn = rootTransform.Find("panel/ButtonTwo").gameObject;
        text = rootTransform.Find("panel/InformationText/Text").GetComponent<UILabel>();
        maskBtn = rootTransform.Find("panel/Mask").gameObject;
        // The close button and the background mask share one close handler.
        UIEventListener.Get(closeBtn).onClick = UIEventListener.Get(maskBtn).onClick = (GameObject o) =>
        {
            Close();
        };
        UIEventListener.Get(getBtn).onClick = ClickGetBtn;
        UIEventListener.Get(getWayBtn).onClick = ClickGetWayBtn;
        Init();
    }

    private void Init()
    {
        string itemName = "";
        if (cfgItem != null)
        {
            // NGUI colour markup: the quality colour opens the name and [-] closes it. If neither
            // config was found, the name stays empty.
            itemName = "[" + GoodsValue.GetRGBColor(cfgItem.quality) + "]" + cfgItem.name + "[-]";
        }
        else if (cfgEquip != null)
        {
            itemName = "[" + GoodsValue.GetRGBColor(cfgEquip.QualityType) + "]" + cfgEquip.Name + "[-]";
        }
        // Counted from the matching bag: items when cfgItem exists, otherwise equipment.
        int haveCount = cfgItem != null ? BackpackInfoManager.Instance.GetItemCountInBag(itemID) : BackpackInfoManager.Instance.GetEquipCountInBag(itemID);
        string format = "[A6A6A6FF]" + TextManager.GetText_S(TextDef.guild_claim_string4) + "[-]";
        // Fills the localized format with name, bag count and needed count, in that order, inside
        // a grey colour tag.
        text.text = string.Format(format, itemName, haveCount, needCount);
    }

    private void ClickGetBtn(GameObject obj)
    {
        // The request is sent only when the manager reports the count check passes; otherwise a
        // prompt is shown instead.
        if (Guild.GuildManager.Instance.LoopTaskGetCountEngouh())
        {
            Guild.GuildManager.Instance.GuildLoopTask_WantGet_Request((ushort)cfgTask.id);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_donation_string11), null, null, 0, MsgPriority.Low, true, true);
        }
    }

    private void ClickGetWayBtn(GameObject obj)
    {
        // Closed first, so the jump target opens without this popup over it.
        Close();
        if (cfgItem != null)
        {
            ItemJumpPanel.JumpFunc(cfgItem.ItemJump);
        }
        else if (cfgEquip != null)
        {
            ItemJumpPanel.JumpFunc(cfgEquip.ItemJump);
        }
    }
}

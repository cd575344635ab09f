/*
 * Shows a gem upgrade preview and sends the upgrade request. The preview covers the current gem,
 * its next level, the count held against the two needed and the gold cost. Both public Open
 * overloads reuse or create the single panel, then call an InitData overload that sets the mode (1
 * for a gem inlaid at an equipment slot, 4 for a gem given by item id). The shared InitData then
 * fills both preview nodes, so OnUIResLoaded must already have cached the nodes and the cost
 * label. When the item has no next level, the panel closes itself; the Up button passes the stored
 * mode, positions and item id to InlayGemManager.
 */
using UnityEngine;

using Boo.ClientMsg;
using Common;
using Database;
using PelnoTra;
using Goods;
using Locale;

public class InlayGemUpPanel : UIScene
{
    /// <summary>
    /// Mode passed to GemOperate: 1 when opened for an inlaid gem, 4 when opened from an item id.
    /// Mode 1 also counts the inlaid gem back into the held count.
    /// </summary>
    private int m_upGemType = 0;
    private int m_equipPos = 0;
    private int m_gemPos = 0;
    private int m_itemID = 0;
    /// <summary>
    /// Set by InitData when fewer than two gems are available; it makes the Up button also open the
    /// item jump panel.
    /// </summary>
    private bool m_lackGem = false;

    private Transform m_preGemNode = null;
    private Transform m_nextGemNode = null;
    private UILabel m_cost = null;

    /// <summary>
    /// Base career of the local player, used only to swap the HitMin attribute icon for the Ace
    /// career.
    /// </summary>
    private int m_career = 0;

    /// <summary>
    /// 镶嵌界面打开
    /// </summary>
    public static InlayGemUpPanel Open(int equipPos, int gemPos)
    {
        InlayGemUpPanel p = Open();
        p.InitData(equipPos, gemPos);
        return p;
    }
    /// <summary>
    /// 武魂镶嵌添加默认提示打开
    /// </summary>
    public static InlayGemUpPanel Open(int id)
    {
        // Mode 4 opens from an item id alone; InitData resets the equip and gem positions to 0.
        InlayGemUpPanel p = Open();
        p.InitData(id);
        return p;
    }
    private static InlayGemUpPanel Open()
    {
        // Looks up an existing instance so repeated opens reuse one panel instead of loading the
        // prefab again.
        InlayGemUpPanel p = UIManager.Instance.FindUISceneByType<InlayGemUpPanel>(false);
        if (p == null)
        {
            p = UIManager.Instance.OpenScene<InlayGemUpPanel>("UI/Panel/PlayerInfoPanel/InlayGemUpPanel", false, true);
        }
        else
        {
            // Reactivates the reused instance so it shows again before its data is refreshed.
            p.gameObject.SetActive(true);
        }
        return p;
    }

    public static void Close()
    {
        InlayGemUpPanel p = UIManager.Instance.FindUISceneByType<InlayGemUpPanel>(false);
        if (p != null)
        {
            UIManager.Instance.CloseScene(p, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_preGemNode = _rootTransform.Find("PreGem");
        m_nextGemNode = _rootTransform.Find("NextGem");
        // Label that shows the gold held against the upgrade cost.
        m_cost = _rootTransform.Find("Cost/Value").GetComponent<UILabel>();
        InitEvent();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    private void InitData(int equipPos, int gemPos)
    {
        m_upGemType = 1;
        m_equipPos = equipPos;
        m_gemPos = gemPos;
        // Reads the gem inlaid at this equipment slot and gem slot to learn its item id.
        InlayGemManager.GemInfo info = InlayGemManager.Instance.GetGemInfo(m_equipPos, m_gemPos);
        m_itemID = info.m_info.m_gemID;
        m_career = Cfgplayer_desc.GetBaseCareer(LPersistentData.localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Career));
        InitData();
    }
    private void InitData(int id)
    {
        m_upGemType = 4;
        m_equipPos = 0;
        m_gemPos = 0;
        m_itemID = id;
        m_career = Cfgplayer_desc.GetBaseCareer(LPersistentData.localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Career));
        InitData();
    }

    /// <summary>
    /// Fills the current and next level previews from m_itemID. Item id 0, a missing item config or
    /// a useParam2 of 0 or less closes the panel instead.
    /// </summary>
    private void InitData()
    {
        bool openSelf = false;
        if (m_itemID == 0)
        {
            openSelf = true;
        }
        else
        {
            Cfgitem cfg = Cfgitem.GetFromDict(m_itemID);
            if (cfg == null || cfg.useParam2 <= 0)
            {
                openSelf = true;
            }
            else
            {
                // 升级预览面板
                UISprite icon = m_preGemNode.Find("Icon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.iconPath.ToString());
                icon = m_preGemNode.Find("BG").GetComponent<UISprite>();
                UIResourPath.SetQualityBgGrid(icon, cfg.quality);
                UILabel label = m_preGemNode.Find("Name").GetComponent<UILabel>();
                label.text = cfg.name;
                label.color = GoodsValue.GetColor(cfg.quality);
                label.effectColor = GoodsValue.GetEffectColor(cfg.quality);
                // Bag count only. In mode 4 this is the whole supply, e.g. 1 in the bag shows a
                // red 1 over 2 and sets m_lackGem.
                int count = BackpackInfoManager.Instance.GetItemCountInBag(m_itemID);
                if (m_upGemType == 1)
                {
                    ++count;		// 镶嵌界面点击时，原宝石已从背包P出，应加回
                }
                string color = "[00ff00]";
                m_lackGem = false;
                if (count < 2)		// 合成所需数量为2
                {
                    // The flag reflects whether this opening is short of gems.
                    m_lackGem = true;
                    color = "[ff0000]";
                }
                UILabel numLabel = m_preGemNode.Find("Num").GetComponent<UILabel>();
                // Text reads held/needed, with only the held number colored by the NGUI color tag,
                // e.g. a green 3 followed by /2.
                numLabel.text = color + count + "[-]/" + 2;

                // The property row is keyed by the item's useParam4 and useParam3; the second
                // value of its first cost entry is the gold price.
                Cfggemproperty gemInfo = Cfggemproperty.GetFromDict(cfg.useParam4, cfg.useParam3);
                if (gemInfo != null)
                {
                    int cost = gemInfo.cost[0][1];
                    float gold = WorldState.activeScene.GetLocalPlayer().props.GetBaseProp<int>(RolebaseAttribute.Gold);
                    // Gold goes through UIData.GetStrNum with argument 4 while the cost is printed
                    // raw; e.g. 500 gold against a cost of 800 turns the gold red.
                    string strNum = UIData.GetStrNum((ulong)gold, 4);
                    color = "[00ff00]";
                    if (cost > gold)
                    {
                        color = "[ff0000]";
                    }
                    m_cost.text = color + strNum + "[-]/" + cost;
                }

                // The first pro entry holds a battle property id and its bonus; the id selects the
                // CfgbattlePropInfo used for the icon.
                CfgbattlePropInfo infoType = CfgbattlePropInfo.Get(gemInfo.pro[0][0]);
                UILabel desc = m_preGemNode.Find("Desc").GetComponent<UILabel>();
                desc.text = "+" + gemInfo.pro[0][1];
                icon = m_preGemNode.Find("AttributeIcon").GetComponent<UISprite>();
                int proPerty = infoType.propertyId;
                // For the Ace base career, a HitMin property shows the HitMax icon instead.
                if (m_career == (int)Career.enc_Ace && proPerty == (int)AllBattleProp.FinalProp_HitMin)
                {
                    proPerty = (int)AllBattleProp.FinalProp_HitMax;
                }
                icon.spriteName = "Attribute_" + proPerty;
                // Resizes the sprite to its atlas size; skipped when the sprite name is not found
                // in the atlas.
                UISpriteData spriteData = icon.GetAtlasSprite();
                if (spriteData != null)
                {
                    icon.width = spriteData.width;
                    icon.height = spriteData.height;
                }

                // 升级后面板
                Cfgitem nextCfg = Cfgitem.GetFromDict(cfg.useParam2);
                icon = m_nextGemNode.Find("Icon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, icon, nextCfg.iconPath.ToString());
                icon = m_nextGemNode.Find("BG").GetComponent<UISprite>();
                UIResourPath.SetQualityBgGrid(icon, nextCfg.quality);
                label = m_nextGemNode.Find("Name").GetComponent<UILabel>();
                label.text = nextCfg.name;
                label.color = GoodsValue.GetColor(nextCfg.quality);
                label.effectColor = GoodsValue.GetEffectColor(nextCfg.quality);
                gemInfo = Cfggemproperty.GetFromDict(nextCfg.useParam4, nextCfg.useParam3);
                infoType = CfgbattlePropInfo.Get(gemInfo.pro[0][0]);
                desc = m_nextGemNode.Find("Desc").GetComponent<UILabel>();
                desc.text = "+" + gemInfo.pro[0][1];
                icon = m_nextGemNode.Find("AttributeIcon").GetComponent<UISprite>();
                // The icon reuses proPerty from the current gem, career swap included, so both
                // previews show the same attribute icon.
                icon.spriteName = "Attribute_" + proPerty;
                spriteData = icon.GetAtlasSprite();
                if (spriteData != null)
                {
                    icon.width = spriteData.width;
                    icon.height = spriteData.height;
                }
            }
        }
        if (openSelf)
        {
            // Open still returns the panel to its caller even when it closes here.
            InlayGemUpPanel.Close();
        }
    }

    private void InitEvent()
    {
        UIEventListener.Get(_rootTransform.Find("CloseButton").gameObject).onClick += OnClick_Close;
        UIEventListener.Get(_rootTransform.Find("UpButton").gameObject).onClick += OnClick_UpGem;
    }

    private void OnClick_Close(GameObject go)
    {
        InlayGemUpPanel.Close();
    }

    private void OnClick_UpGem(GameObject go)
    {
        // The request is sent even when gems or gold are short. When gems are short, the item jump
        // panel also opens for the same item id before this panel closes.
        InlayGemManager.Instance.GemOperate(m_upGemType, m_equipPos, m_gemPos, (ulong)m_itemID);
        if (m_lackGem)
        {
            ItemJumpPanel.ItemJump(m_itemID);
        }
        InlayGemUpPanel.Close();
    }
}

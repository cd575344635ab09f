/*
 * Caches the replies to a request to look at another player and offers lookups over the lists in
 * those replies. Initialize registers handlers for four reply types once, and Uninitialize
 * disposes that registration. RequestOther sends the role ID with a view type taken from
 * CheckOtherType. A role reply is stored and opens CheckOtherPanel, a fashion reply is only stored
 * for the fashion page to read later, and a pet reply is stored and adds the pet page to a panel
 * already open. The part lookups scan a list and return the first match, or 0 or null.
 */
using System;
using System.Collections.Generic;
using Common;
using Network;
using Network.Packets;
using Network.Messages;
using UICommon;
using EquipmentDefine;
using UnityEngine;
using Marriage;

/// <summary>
/// The value is sent as the request's byte view type: EquipOrRune is 0 and each following member
/// counts up by one, while Role is an alias that also equals 0.
/// </summary>
public enum CheckOtherType
{
    EquipOrRune = 0,
    Title,
    PlusMinus,
    Achievement,
    ImageBook,
    Personalization,
    Fashion ,
    Enchant ,
    Pet ,
    Identity ,
    RoleAttribute ,
    Marriage,
    // The role's basic look info (equipment and runes), asked by the "check info" options.
    Role = EquipOrRune,
}
public class CheckOtherManager : Singleton<CheckOtherManager>
{
    public GS2U_LookRPInfo_Result roleInfo;  //玩家信息
    public GS2U_Identity_Ack cardInfo; //名片信息
    public GS2U_LookRPInfo_Fashion fashionInfo;//时装信息
    public GS2U_LookRPInfo_Pet petInfo;//宠物信息
    public GS2U_LookRPInfo_Marriage marriageInfo;//结婚信息

    #region net message
    NetMessageReg m_msgReg;

    /// <summary>
    /// Keeps Initialize and Uninitialize from registering or disposing the handlers twice.
    /// </summary>
    bool m_isInit = false;
    public override void Initialize()
    {
        if (!m_isInit)
        {
            RegistMsg();
            m_isInit = true;
        }
    }

    public override void Uninitialize()
    {
        if (m_isInit)
        {
            UnRegistMsg();
            m_isInit = false;
        }
    }
    void RegistMsg()
    {
        // Each reply type is bound to the OnNetMessage overload for that type; the handlers stay
        // active until Uninitialize disposes the registration.
        m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
        {
            NetMessageReg.Bind<GS2U_LookRPInfo_Result>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LookRPInfo_Fashion>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LookRPInfo_Pet>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LookRPInfo_Marriage>(OnNetMessage),
        });
    }


    void UnRegistMsg()
    {
        if (m_msgReg != null)
            m_msgReg.Dispose();
        m_msgReg = null;
    }

    /// <summary>
    /// Drops every cached reply; panels that read these fields afterwards get null.
    /// </summary>
    public void ClearData()
    {
        roleInfo = null;
        cardInfo = null;
        fashionInfo = null;
        petInfo = null;
        marriageInfo = null;
    }

    #endregion
    #region 查看玩家返回
    /// <summary>
    /// 返回玩家数据
    /// </summary>
    void OnNetMessage(GS2U_LookRPInfo_Result msg)
    {
        if (msg == null) return;
        roleInfo = msg;
        //打开玩家界面
        CheckOtherPanel.Open(CheckOtherPanel.PanelType.RoleAttribute);
    }

    /// <summary>
    /// The fashion reply is kept for the fashion page, which reads it when it opens.
    /// </summary>
    void OnNetMessage(GS2U_LookRPInfo_Fashion msg)
    {
        if (msg == null) return;
        fashionInfo = msg;
    }

    void OnNetMessage(GS2U_LookRPInfo_Pet msg)
    {
        if (msg == null) return;
        petInfo = msg;
        // The pet page is added only when a CheckOtherPanel is already open; otherwise the reply
        // is just stored.
        CheckOtherPanel panel = Common.UIManager.Instance.FindUISceneByType<CheckOtherPanel>(false);
        if (panel != null)
            panel.AddPanelCode(CheckOtherPanel.PanelType.Pet);
    }

    void OnNetMessage(GS2U_LookRPInfo_Marriage msg)
    {
    }
    #endregion

    #region 请求其他玩家数据
    /// <summary>
    /// 请求其他玩家数据
    /// </summary>
    public void RequestOther(ulong rID, CheckOtherType type)
    {
        U2GS_LookRPInfo_Request msg = new U2GS_LookRPInfo_Request();
        msg.m_roleID = rID;
        msg.m_view_type = (byte)type;
        Networker.Instance.SendMessage(msg);
    }
    #endregion
    
    #region 寻找装备
    /// <summary>
    /// 寻找某部位的装备
    /// </summary>
    public int GetEquipIDByPart(EquipmentDefine.EquipmentType part, List<EquipItemInfo> equips)
    {
        // Each equipped item is looked up in the equipment config; items with no config row are
        // skipped, and the first whose Type equals the part's enum value wins. The result is 0
        // when the list is null or nothing matches.
        if (equips == null) return 0;
        Database.Cfgequipment pConfig = null;              
        for (int i = 0; i < equips.Count; ++i)
        {
            pConfig = Database.Cfgequipment.Get((int)equips[i].m_itemID);
            if (pConfig != null && (int)part == pConfig.Type)
            {
                return (int)equips[i].m_itemID;
            }
        }
        return 0;
    }

    public EquipItemInfo GetEquipByPart(EquipmentDefine.EquipmentType part, List<EquipItemInfo> equips)
    {
        if (equips == null) return null;
        Database.Cfgequipment pConfig = null;
        for (int i = 0; i < equips.Count; ++i)
        {
            pConfig = Database.Cfgequipment.Get((int)equips[i].m_itemID);
            if (pConfig != null && (int)part == pConfig.Type)
            {
                return equips[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 寻找某部位的时装
    /// </summary>
    public int GetFashionByPart(FashionEquipType part, List<uint> fashions)
    {
        // Each worn fashion ID is looked up in the fashion config, and the first whose SubType
        // equals the part's enum value gives its config Id. The result is 0 when the list is null
        // or nothing matches.
        if (fashions == null) return 0;
        Database.Cfgfashion pConfig = null;
        for (int i = 0; i < fashions.Count; ++i)
        {
            pConfig = Database.Cfgfashion.Get((int)fashions[i]);
            if (pConfig != null && pConfig.SubType == (int)part)
            {
                return pConfig.Id;
            }
        }
        return 0;
    }

    /// <summary>
    /// 获取某部位精炼等级
    /// </summary>
    public int GetRefiningLvByPart(int part, List<EquipRefineLevel> equips)
    {
        // Returns the level of the first entry whose m_type equals the part, or 0 when the list is
        // null or holds no such entry; GetStarLvByPart below works the same way.
        if (equips == null) return 0;
        for (int i = 0; i < equips.Count; ++i)
        {
            if (equips[i].m_type == part)
            {
                return equips[i].m_level;
            }
        }
        return 0;
    }
    /// <summary>
    /// 获取某部位强化等级
    /// </summary>
    public int GetStarLvByPart(int part, List<EquipStarLevel> equips)
    {
        if (equips == null) return 0;
        for (int i = 0; i < equips.Count; ++i)
        {
            if (equips[i].m_type == part)
            {
                return equips[i].m_level;
            }
        }
        return 0;
    }
    #endregion
}

/*
 * Holds what one equipment tip displays: the source equipment, its config name, type, description,
 * level and class, quality, bind state, time text, sell price, tier-bonus ID and count, attribute
 * list and the clicked object, all filled by BaseTips.
 */
using ClientService.Update_Manage;
using Database;
using Game;
using Goods;
using JsonFx.Json;
using Newbie.NeedFunctionGuide;
using Network.Messages;
using System.Collections.Generic;
using UICommon;
using UnityEngine;

public class EquipTipsModel
{
    public Goods.EquipInfo equipInfo;

    public int classId = 0;
    public int classCount = 0;
    public string itemName;
    public string itemType;
    public string itemDesc;
    public int itemLevel = 1;
    public int itemClasee = 0;
    public int itemQuality = 0;
    public string timeDesc = "";
    public bool isBind = false;
    public BaseTips.EquipOtherInfo curEquipInfo = null;
    public List<Goods.Info> itemInfo;

    public int itemPrice = 1;
    public GameObject clickObj;
}

/*
 * Routes requests to show item, equipment, fashion, rune or furniture tips to the matching panel.
 * It is a singleton holding one reference per panel kind, plus a separate equipment-compare panel.
 * Public entry points take a config ID, a backpack UID, a container slot or a goods object and
 * build a model from config and backpack data. A private opener then closes other kinds of tips
 * and fills the pooled panel. Goods not in the backpack are queried from the server, and the
 * pending request is kept in one static record that the reply handlers match by UID. EquipProduced
 * builds equipment with base and unique-tier attributes from config alone.
 */
using System.Collections.Generic;
using Database;
using Game;
using Goods;
using Locale;
using ProtoBuf;
using UnityEngine;
using Network;
using Network.Messages;
using Common;
using System;
using Newbie.NeedFunctionGuide;
using Rune;

namespace UICommon
{
    //tips基类，统一显示各类tips
    public class BaseTips : Singleton<BaseTips>
    {
        /// <summary>
        /// One reference per tip kind, kept after the panel closes; CloseAllTips closes whichever
        /// are non-null, and SetLockInfo reads m_equipTips.
        /// </summary>
        private ItemTips m_itemTips;
        private EquipTips m_equipTips;
        /// <summary>
        /// The compare panel is opened as its own scene, apart from m_equipTips, so two equipment
        /// panels can be open together.
        /// </summary>
        private EquipTips m_compareTips;
        private FashionTips m_fashionTips;
        private RuneTips m_runeTips;
        private FurnitureTips m_furnitureTips;

        /// <summary>
        /// A pending server query for goods not in the backpack. No third button is recorded, so a
        /// tip shown from the reply has at most two buttons.
        /// </summary>
        class ClickInfo
        {
            public ulong uid;
            public GameObject obj;
            public ButtonInformation btnOne;
            public ButtonInformation btnTwo;
        }

        private NetMessageReg m_msgReg;
        /// <summary>
        /// Static and reused: a new query overwrites it, so only the latest request's reply passes
        /// the UID check and earlier replies are dropped. It is not cleared after a match.
        /// </summary>
        private static ClickInfo clickInfo = new ClickInfo();

        /// <summary>
        /// Hooks both query-result handlers; Uninitialize disposes this registration to unhook
        /// them.
        /// </summary>
        public override void Initialize()
        {
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_QueryEquipResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_QueryItemResult>(OnNetMessage)
                );
        }

        public override void Uninitialize()
        {
            // The null check and reset make a repeated call, or one made before Initialize, do
            // nothing.
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }

        /// <summary>
        /// Shows the reply only when its UID equals the latest pending request, reusing the stored
        /// object and two buttons; the tip opens monopolizing, with no third button.
        /// </summary>
        void OnNetMessage(GS2U_QueryEquipResult msg)
        {
            if (msg.m_equipInfo != null)
            {
                EquipInfo info = new EquipInfo(msg.m_equipInfo);
                if (clickInfo != null && info.m_uid == clickInfo.uid)
                {
                    TipsPanelShow(info, clickInfo.obj, clickInfo.btnOne, clickInfo.btnTwo);
                }
            }
        }

        /// <summary>
        /// Matches the same way as the equipment reply, but the data becomes an ItemInfo and goes
        /// to the item tip.
        /// </summary>
        void OnNetMessage(GS2U_QueryItemResult msg)
        {
            if (msg.m_itemInfo != null)
            {
                ItemInfo info = new ItemInfo(msg.m_itemInfo);
                if (clickInfo != null && info.m_uid == clickInfo.uid)
                {
                    TipsPanelShow(info, clickInfo.obj, clickInfo.btnOne, clickInfo.btnTwo);
                }
            }
        }


        //是否锁定
        public void SetLockInfo(ulong uid, bool isLock)
        {
            // Updates the lock display only when the open equipment tip shows this UID; other UIDs
            // are ignored.
            if (m_equipTips != null && m_equipTips.getUid == uid)
            {
                m_equipTips.SetLock(isLock);
            }
        }


        //item相关
        private void ItemTips(ItemTipsModel m, ButtonInformation one, ButtonInformation two, ButtonInformation three,bool isMonopolize)
        {
            // Other kinds are closed first (see CloseAllTips), then the item panel is fetched from
            // the default GlobalUI group.
            CloseAllTips(ItemType.Item);
            m_itemTips = GlobalUI.sharedInstance.Get<ItemTips>(GlobalUI.GroupId.Default);
            if (m_itemTips != null)
            {
                m_itemTips.SetInfo(m, one, two, three);
                // A non-monopolizing tip disables its BoxCollider, so the panel's collider no
                // longer catches clicks.
                if (!isMonopolize)
                {
                    m_itemTips.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }


        //equip相关
        private void EquipTips(EquipTipsModel m, ButtonInformation one, ButtonInformation two, ButtonInformation three, bool isMonopolize, bool isCompare = false, GameObject changePosObj = null,bool showStrenthBtn = true,bool isCompareOther = true)
        {
            // The normal path closes other tips and fills the pooled panel with the flag set to
            // true. The compare path opens a separate EquipTipsPanel scene, passes false, closes
            // nothing and ignores isMonopolize.
            if (!isCompare)
            {
                CloseAllTips(ItemType.Equipment);
                m_equipTips = GlobalUI.sharedInstance.Get<EquipTips>(GlobalUI.GroupId.Default);
                if (m_equipTips != null)
                {
                    m_equipTips.SetInfo(m, one, two, three,true,changePosObj,showStrenthBtn,isCompareOther);
                    if (!isMonopolize)
                        m_equipTips.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                m_compareTips = UIManager.Instance.OpenScene<EquipTips>("UI/Panel/UIToos/EquipTipsPanel");
                if (m_compareTips != null)
                {
                    m_compareTips.SetInfo(m, one, two, three, false, changePosObj, showStrenthBtn, isCompareOther);
                }
            }
        }


        //fashion相关
        private void FashionTips(GameObject posObj, int career, Fashion.FashionData data, bool isMonopolize)
        {
            CloseAllTips(ItemType.Fashion);
            m_fashionTips = GlobalUI.sharedInstance.Get<FashionTips>(GlobalUI.GroupId.Default);
            if (m_fashionTips != null)
            {
                m_fashionTips.SetInfo(posObj, career, data);
                if (!isMonopolize)
                {
                    m_fashionTips.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        //ri相关
        private void RuneTips(GameObject cliObj, RuneInfo ri, bool isMonopolize, bool showBtn, int showXQ)
        {
            // The rune close leaves the compare and furniture tips open.
            CloseAllTips(ItemType.Rune);
            m_runeTips = GlobalUI.sharedInstance.Get<RuneTips>(GlobalUI.GroupId.Default);
            if (m_runeTips != null)
            {
                m_runeTips.SetInfo(cliObj, ri, showBtn, showXQ);
                if (!isMonopolize)
                {
                    m_runeTips.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        //家园建造菜单
        private void FurnitureTip(FurnitureTipsModel m, ButtonInformation one, ButtonInformation two, ButtonInformation three, bool isMonopolize)
        {
            CloseAllTips(ItemType.Furniture);
            m_furnitureTips = GlobalUI.sharedInstance.Get<FurnitureTips>(GlobalUI.GroupId.Default);
            if (m_furnitureTips != null)
            {
                m_furnitureTips.SetInfo(m, one, two, three);
                if (!isMonopolize)
                {
                    m_furnitureTips.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        //关闭tips
        public void CloseAllTips(ItemType type = ItemType.Count)
        {
            // Count closes all six panels. Each other type closes a subset that never includes its
            // own kind's field, which the caller then replaces. Equipment and Furniture close the
            // compare panel, while Item, Fashion and Rune leave it open.
            switch (type)
            {
                case ItemType.Count://关闭所有tips界面
                    if (m_itemTips != null)
                        UIManager.Instance.CloseScene(m_itemTips);
                    if (m_equipTips != null)
                        UIManager.Instance.CloseScene(m_equipTips);
                    if (m_fashionTips != null)
                        UIManager.Instance.CloseScene(m_fashionTips);
                    if (m_compareTips != null)
                        UIManager.Instance.CloseScene(m_compareTips);
                    if (m_runeTips != null)
                        UIManager.Instance.CloseScene(m_runeTips);
                    if (m_furnitureTips != null)
                        UIManager.Instance.CloseScene(m_furnitureTips);
                    break;
                case ItemType.Equipment:
                    if (m_itemTips != null)
                        UIManager.Instance.CloseScene(m_itemTips);
                    if (m_fashionTips != null)
                        UIManager.Instance.CloseScene(m_fashionTips);
                    if (m_compareTips != null)
                        UIManager.Instance.CloseScene(m_compareTips);
                    if (m_runeTips != null)
                        UIManager.Instance.CloseScene(m_runeTips);
                    if (m_furnitureTips != null)
                        UIManager.Instance.CloseScene(m_furnitureTips);
                    break;
                case ItemType.Item:
                    if (m_equipTips != null)
                        UIManager.Instance.CloseScene(m_equipTips);
                    if (m_fashionTips != null)
                        UIManager.Instance.CloseScene(m_fashionTips);
                    if (m_runeTips != null)
                        UIManager.Instance.CloseScene(m_runeTips);
                    if (m_furnitureTips != null)
                        UIManager.Instance.CloseScene(m_furnitureTips);
                    break;
                case ItemType.Fashion:
                    if (m_itemTips != null)
                        UIManager.Instance.CloseScene(m_itemTips);
                    if (m_equipTips != null)
                        UIManager.Instance.CloseScene(m_equipTips);
                    if (m_runeTips != null)
                        UIManager.Instance.CloseScene(m_runeTips);
                    if (m_furnitureTips != null)
                        UIManager.Instance.CloseScene(m_furnitureTips);
                    break;
                case ItemType.Rune:
                    if (m_itemTips != null)
                        UIManager.Instance.CloseScene(m_itemTips);
                    if (m_equipTips != null)
                        UIManager.Instance.CloseScene(m_equipTips);
                    if (m_fashionTips != null)
                        UIManager.Instance.CloseScene(m_fashionTips);
                    break;
                case ItemType.Furniture:
                    if (m_itemTips != null)
                        UIManager.Instance.CloseScene(m_itemTips);
                    if (m_equipTips != null)
                        UIManager.Instance.CloseScene(m_equipTips);
                    if (m_fashionTips != null)
                        UIManager.Instance.CloseScene(m_fashionTips);
                    if (m_compareTips != null)
                        UIManager.Instance.CloseScene(m_compareTips);
                    if (m_runeTips != null)
                        UIManager.Instance.CloseScene(m_runeTips);
                    break;
            }
        }

        /// <summary>
        /// 道具详情tips面板
        /// </summary>
        /// <param name="itemId">道具ID（数据库）</param>
        /// <param name="cliObj">点击的物体</param>
        /// <param name="isBind">是否绑定</param>
        /// <param name="buttonOne">按钮</param>
        /// <param name="buttonTwo">按钮</param>
        /// <param name="buttonThree">按钮</param>
        /// <param name="isMonopolize">是否独占</param>
        public void TipsPanelShow(int itemId, GameObject cliObj, bool isBind = false, ButtonInformation buttonOne = null, ButtonInformation buttonTwo = null, ButtonInformation buttonThree = null, bool isMonopolize = true)
        {
            // An unknown config ID shows nothing.
            Database.Cfgitem info = Database.Cfgitem.GetFromDict(itemId);
            if (info != null)
                TipsPanelShow(info, cliObj, isBind, buttonOne, buttonTwo, buttonThree, isMonopolize);
        }

        public void TipsPanelShow(Database.Cfgitem item, GameObject cliObj, bool isBind = false, ButtonInformation buttonOne = null, ButtonInformation buttonTwo = null, ButtonInformation buttonThree = null, bool isMonopolize = true)
        {
            if (item == null) return;
            // SetItem only stores the config here; isBind is set afterwards from the argument. An
            // end time of -1 makes GetTimeDesc use the config's usefulLife directly as the
            // duration.
            ItemTipsModel model = new ItemTipsModel();
            SetItem(model, item);
            model.clickObj = cliObj;
            model.isBind = isBind;
            model.timeDesc = GetTimeDesc(-1, item.usefulLife);
            ItemTips(model, buttonOne, buttonTwo, buttonThree, isMonopolize);
        }

        public void TipsPanelShow(Goods.GoodsInfoBase goods, GameObject cliObj, ButtonInformation one = null, ButtonInformation two = null, ButtonInformation three = null, bool isMonopolize = true, bool isCompareOther = true)
        {
            if (goods == null) return;
            // EquipInfo is tested first, and goods of neither type show nothing. Equipment is
            // passed with no extra info, not as compare and with the strengthen button shown.
            EquipInfo equipInfo = goods as EquipInfo;
            ItemInfo itemInfo = goods as ItemInfo;
            if (equipInfo != null)
            { //装备菜单
                EquipTipsPanelShow(equipInfo, cliObj, one, two, three, isMonopolize,null,false,null, true,isCompareOther);
            }
            else if (itemInfo != null)
            {
                ItemTipsPanelShow(itemInfo, cliObj, one, two, three, isMonopolize);
            }
        }

        public void TipsPanelShow(ulong goodId, GameObject cliObj, ButtonInformation buttonOne = null, ButtonInformation buttonTwo = null, ButtonInformation buttonThree = null, bool isMonopolize = true)
        {
            // The backpack is checked first. A UID not found there is tried as a rune, whose tip
            // ignores the buttons, and the method returns either way.
            Goods.GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByUID(goodId);
            if (goods == null)
            {
                Network.Messages.RuneInfo ri = RuneManager.Instance.GetRuneInfo(goodId);
                if (ri != null)
                {
                    Singleton<BaseTips>.Instance.RuneTipsShow(cliObj,ri, isMonopolize);
                }

                return;
            }
            TipsPanelShow(goods, cliObj, buttonOne, buttonTwo, buttonThree, isMonopolize);
        }

        public void TipsPanelShow(ulong goodId, ulong roleCode, GameObject cliObj, ButtonInformation buttonOne = null, ButtonInformation buttonTwo = null, ButtonInformation buttonThree = null, bool isMonopolize = true)
        {
            // Goods not in the backpack are requested from the server with the owner's role ID.
            // The tip appears later through OnNetMessage, and only if the reply still matches
            // clickInfo.
            Goods.GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByUID(goodId);
            if (goods == null)
            {
                clickInfo.uid = goodId;
                clickInfo.obj = cliObj;
                clickInfo.btnOne = buttonOne;
                clickInfo.btnTwo = buttonTwo;

                Network.Messages.U2GS_QueryEquipByUID queryMsg = new Network.Messages.U2GS_QueryEquipByUID();
                queryMsg.m_equipUID = goodId;
                queryMsg.m_roleID = roleCode;
                Network.Networker.Instance.SendMessage(queryMsg);

                return;
            }
            TipsPanelShow(goods, cliObj, buttonOne, buttonTwo, buttonThree, isMonopolize);
        }


        public void TipsPanelShow(Goods.ContainerType type, byte sortId, GameObject cliObj, UIButtonType buttonOne = UIButtonType.None, UIButtonType buttonTwo = UIButtonType.None, UIButtonType buttonThree = UIButtonType.None, bool isMonopolize = true)
        {
            // An empty slot shows nothing. Each button type is turned into a button bound to this
            // container and these goods.
            Goods.GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(type, sortId);
            if (goods == null)
                return;

            ButtonInformation one = BaseButton.Instance.GetUIButton(buttonOne, type, goods, true);
            ButtonInformation two = BaseButton.Instance.GetUIButton(buttonTwo, type, goods, true);
            ButtonInformation three = BaseButton.Instance.GetUIButton(buttonThree, type, goods, true);

            TipsPanelShow(goods, cliObj, one, two, three, isMonopolize, true);
        }

        /// <summary>
        /// 装备详情tips面板
        /// </summary>
        /// <param name="equipId">装备ID（数据库）</param>
        /// <param name="equipQuality">装备品质</param>
        /// <param name="isBind">是否绑定</param>
        /// <param name="cliObj">点击的物体</param>
        public void TipsPanelShow(int equipId, int equipQuality, bool isBind, GameObject cliObj)
        {
            // Builds equipment purely from config; an unknown ID gives null, and nothing is shown.
            EquipTipsPanelShow(EquipProduced.ProduceEquip(equipId, equipQuality, isBind), cliObj, null, null, null, true, null);
        }

        //装备
        public void EquipTipsPanelShow(Goods.EquipInfo equip, GameObject cliObj,
            ButtonInformation one,
            ButtonInformation two,
            ButtonInformation three,
            bool isMonopolize,
            EquipOtherInfo otherInfo,
            bool isCompare = false,
            GameObject changePosObj = null,
            bool showStrentBtn = true,
            bool isCompareOther = true)
        {
            if (equip == null) return;
            EquipTipsModel model = new EquipTipsModel();
            model.equipInfo = equip;
            // A missing config does not stop the tip; the fallback time is then 0, which shows as
            // eternal.
            Database.Cfgequipment cfg = Database.Cfgequipment.GetFromDict((int)equip.m_id);
            model.clickObj = cliObj;
            model.timeDesc = GetTimeDesc(equip.endTime, (cfg == null ? 0 : cfg.usefulLife));
            // Without otherInfo, a default is built from the player's career and the star level
            // for the config's equipment type, or type 0 without a config.
            SetEquip(model, equip, otherInfo == null ?
                    new EquipOtherInfo(ItemCheck.GetCareer, Singleton<EquipUpStarManager>.Instance.GetStarLvByType(cfg == null ? (byte)0 : (byte)cfg.Type)) : otherInfo);
            // Order matters here. The first SetEquip creates model.itemInfo as a new list, and
            // this config pass only appends skills when that list exists, so swapping the two
            // calls would drop the skills.
            SetEquip(model, cfg);

            EquipTips(model, one, two, three, isMonopolize, isCompare, changePosObj, showStrentBtn,isCompareOther);
        }

        //道具
        public void ItemTipsPanelShow(Goods.ItemInfo item, GameObject cliObj,
            ButtonInformation one,
            ButtonInformation two,
            ButtonInformation three,
            bool isMonopolize)
        {
            if (item == null) return;
            ItemTipsModel model = new ItemTipsModel();
            // A missing config still shows the tip with backpack data only. The two SetItem
            // overloads fill different fields, so their order does not change the result.
            Database.Cfgitem cfg = Database.Cfgitem.GetFromDict((int)item.m_id);
            model.clickObj = cliObj;
            model.timeDesc = GetTimeDesc(item.endTime, (cfg == null ? 0 : cfg.usefulLife));
            SetItem(model, cfg);
            SetItem(model, item);
            ItemTips(model, one, two, three, isMonopolize);
        }

        //时装
        public void FashionTipsShow(GameObject cliObj, int career, Fashion.FashionData data, bool isMonopolize = true)
        {
            FashionTips(cliObj, career, data, isMonopolize);
        }

        //寻到的符文
        public void RuneTipsShow(GameObject cliObj, RuneInfo ri, bool isMonopolize = true, bool showBtn = false, int showXQ = 0)
        {
            RuneTips(cliObj, ri, isMonopolize, showBtn, showXQ);
        }

        //符文
        public void RuneTipsShow(GameObject cliObj, ulong runeUID)
        {
            // Only stores the clicked object on RuneManager and sends the query by rune UID; this
            // method opens no panel itself.
            Singleton<RuneManager>.Instance.goForTips = cliObj;
            Network.Messages.U2GS_QueryRuneTips msg = new U2GS_QueryRuneTips();
            msg.m_runeUID = runeUID;
            Networker.Instance.SendMessage(msg);
        }

        //家园家具tips
        public void FurnitureTipsShow(int furnitureID, GameObject CliObj = null, bool isMonopolize = true)
        {
            var cfg_furniture = Database.Cfghome_furniture.Get(furnitureID);
            // An unknown furniture ID shows nothing.
            if (cfg_furniture == null)
                return;
            var cfg_lifeskill_logo = Database.Cfglifeskill_info.Get(cfg_furniture.poolid);
            ButtonInformation one = null;
            // The make button is offered only when the furniture's life-skill config has a
            // non-empty first stuff entry.
            if (cfg_lifeskill_logo != null && cfg_lifeskill_logo.stuff != null && cfg_lifeskill_logo.stuff.Length > 0 && cfg_lifeskill_logo.stuff[0].Length > 0)
            {
                one = new ButtonInformation();
                one.buttonName = TextManager.GetText_S(TextDef.home_build_buyset);
                one.buttonFunc += () =>
                {
                    // The level is read at click time, not when the tip opens. For example, Making
                    // level 3 against a required 5 shows the low-skill message and uses nothing.
                    int level = Singleton<LifeSkillManager>.Instance.GetSkillInfo(LifeSkillType.Making).m_level;
                    var cfgSkill = Cfglifeskill_info.Get(cfg_furniture.poolid);
                    if(level >=  cfgSkill.level)
                    {
                        Singleton<LifeSkillManager>.Instance.UseLifeSkill(LifeSkillType.Making, 0, cfg_furniture.poolid);
                    }
                    else
                    {
                       SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.home_lowskilllevel));
                       return; 
                    }
                };
            }

            // This second button is always offered and opens the main menu's Bussy entry; there is
            // no third button.
            ButtonInformation two = new ButtonInformation();
            two.buttonName = TextManager.GetText_S(TextDef.home_build_ahbuy);
            two.buttonFunc = () =>
            {
                MainMenuPanel.MainMenuFunc(TMenuType.Bussy);
            };

            FurnitureTipsModel model = new FurnitureTipsModel();
            model.id = furnitureID;
            model.clickObj = CliObj;
            FurnitureTip(model, one, two, null, isMonopolize);
        }

        #region 装备信息转换
        private void SetEquip(EquipTipsModel model, Database.Cfgequipment info)
        {
            if (info != null)
            {
                if (info.QualityType == 2)//金装需要显示金装件数
                {
                    model.classId = info.TierBonusID;
                    // Other quality types leave classId and classCount at 0.
                    model.classCount = BackpackInfoManager.Instance.GetEquipCount(info.TierBonusID);
                }
                model.itemName = info.Name;
                model.itemDesc = info.Explain;
                model.itemType = GoodsValue.GetEquipType(info.Class, info.Type);
                model.itemLevel = info.EquipLevel;
                model.itemClasee = info.Class;
                // Skill entries are appended only if the backpack-data SetEquip has already
                // created the list.
                if (model.itemInfo != null)
                {
                    SetPropertyInfo(model.itemInfo, info.Skill1, 0, 0, true);
                    SetPropertyInfo(model.itemInfo, info.Skill2, 0, 0, true);
                }
            }
        }

        private void SetEquip(EquipTipsModel model, EquipInfo info,EquipOtherInfo otherInfo)
        {
            if (info != null)
            {
                // A new list is built, so skills appended later do not change the equipment's own
                // attribute collection.
                model.itemInfo = new List<Goods.Info>(info.info.ToArray());
                model.itemQuality = info.m_quality;
                model.isBind = info.isBind;
                model.curEquipInfo = otherInfo;
                // The sell price comes from the equipment ID and quality and replaces the default
                // of 1.
                model.itemPrice = (int)PriceMath.CalculateSellPrice((int)info.m_id, info.m_quality, 0);
            }
        }
        #endregion

        #region 道具信息转换
        private void SetItem(ItemTipsModel model, ItemInfo info)
        {
            if (info != null)
            {
                model.isBind = info.isBind;
                model.itemNum = (int)info.m_count;
                model.itemInfo = info;
            }
        }

        private void SetItem(ItemTipsModel model, Database.Cfgitem info)
        {
            if (info != null)
            {
                model.item = info;
            }
        }
        #endregion

        #region 信息转换
        private void SetPropertyInfo(List<Goods.Info> attributes, int key, float value, int calcType, bool isSkill = false)
        {
            // A key of 0 adds nothing, and a nonzero calcType sets m_calcType to true. The shown
            // calls pass value 0 and calcType 0, so each nonzero skill key adds one Skill entry
            // with value 0.
            if (key != 0)
            {
                Goods.Info info = new Goods.Info();
                info.m_propKey = key;
                if (isSkill)
                    info.m_propType = (int)ItemPropType.Skill;
                else
                    info.m_propType = (int)ItemPropType.Basic;
                info.m_propValue = value;
                info.m_calcType = calcType == 0 ? false : true;
                attributes.Add(info);
            }
        }
        #endregion

        //获取时间字串
        public static string GetTimeDesc(long time, long dbTime, bool isChar = false)
        {
            string desc = "";
            // Zero stays 0 and shows as eternal. A negative end time means dbTime is used as the
            // duration, so a dbTime of 0 is also eternal. A positive time is an end moment, turned
            // into remaining time by subtracting the current game time.
            time = time == 0 ? 0 : (time < 0 ? dbTime : time - (long)GameTime.GetCurTime);

            if (time == 0)
                desc += TextManager.GetText_S(TextDef.buff_eternal);
            else
            {
                // Finite times are wrapped in the NGUI red color tag.
                desc += "[ff0000]";
                // For example, 90000 remaining is over 86400, so it gives 1 day, and the 3600 left
                // rounds up to 1 hour, making "1d1h" with isChar. Days are floored but hours round
                // up, so 86401 also gives 1d1h.
                if (time > 24 * 60 * 60)
                {
                    desc += (int)(time / (24 * 60 * 60));
                    desc += isChar ? "d" : TextManager.GetText_S(TextDef.closet_day);
                    time %= 24 * 60 * 60;
                    desc += (int)(Math.Ceiling(time / (double)(60 * 60)));
                    desc += isChar ? "h" : TextManager.GetText_S(TextDef.hour);
                }
                else if (time > 60 * 60)
                {
                    desc += (int)(Math.Ceiling(time / (double)(60 * 60)));
                    desc += isChar ? "h" : TextManager.GetText_S(TextDef.hour);
                }
                else
                {
                    desc += (int)(Math.Ceiling(time / (double)(60)));
                    desc += isChar ? "m" : TextManager.GetText_S(TextDef.minute);
                }
            }
            return desc.ToString(); ;
        }

        //额外传递装备的属性
        public class EquipOtherInfo
        {
            /// <summary>
            /// The only constructor overwrites both fields, so -1 is just the initializer.
            /// </summary>
            public int partLv = -1;
            public int curCareer;

            public EquipOtherInfo(int career,int lv)
            {
                curCareer = career;
                partLv = lv;
            }
        }
    }



    /// <summary>
    /// 装备生产类...用于只需要itemID就显示装备信息的情况...（提高性能，降低网络数据传输）...如：BOSS掉落、当前身上装备
    /// </summary>
    public class EquipProduced
    {
        /// <summary>
        /// Returns null for an unknown config ID. A negative quality falls back to the config's
        /// QualityType.
        /// </summary>
        public static EquipInfo ProduceEquip(int equipId, int equipQuality, bool isBind = false)
        {
            EquipInfo equip = null;
            Database.Cfgequipment dbInfo = Database.Cfgequipment.GetFromDict(equipId);
            if (dbInfo != null)
            {
                equip = new EquipInfo();
                equip.isBind = isBind;
                equip.m_id = (uint)equipId;
                equip.m_randomPropsCount = dbInfo.propsCount;
                equip.m_quality = (byte)(equipQuality < 0 ? dbInfo.QualityType : equipQuality);
                equip.replacetimes = 0;
                // Each base prop is the config minimum times one plus the quality improvement: a
                // Min of 100 with an improvement of 0.2 becomes 120. The force score is computed
                // before the list is sorted by BpAttributeComparer.
                equip.info = new List<Goods.Info>();
                //品质加成
                float qualityI = Goods.GoodsValue.GetQualityImprove(equip.m_quality) + 1; 
                //添加base属性
                AddBaseProps(dbInfo.PropType1, dbInfo.Min1, qualityI, equip.info);
                AddBaseProps(dbInfo.PropType2, dbInfo.Min2, qualityI, equip.info);
                AddBaseProps(dbInfo.PropType3, dbInfo.Min3, qualityI, equip.info);
                AddBaseProps(dbInfo.PropType4, dbInfo.Min4, qualityI, equip.info);
                AddBaseProps(dbInfo.PropType5, dbInfo.Min5, qualityI, equip.info);
                //添加幸运属性
                AddParticualProps(dbInfo.UniqTierID,dbInfo.ItemLevel,equip.info);
                //计算装备评分.....
                equip.equipForce = (int)ForceCalculator.GetEquipForce(equip);
                //按属性类型做排序
                equip.info.Sort(new Goods.BackpackInfoManager.BpAttributeComparer());
            }
            return equip;
        }

        private static int GetEquipQuality(int type)
        {
            int quality = type;
            switch (type)
            {
                case (int)GoodsQuality.normal:
                    quality = (int)GoodsQuality.normal;
                    break;
                case (int)GoodsQuality.fix:
                    quality = (int)GoodsQuality.fix;
                    break;
                case (int)GoodsQuality.purple:
                    quality = (int)GoodsQuality.purple;
                    break;
                case (int)GoodsQuality.gold:
                    quality = (int)GoodsQuality.gold;
                    break;
            }
            return quality;
        }

        private static void AddBaseProps(int key, int value,float qualityImpro, List<Goods.Info> info)
        {
            // A zero key or zero value is skipped, and the stored value is the scaled float, not
            // the integer minimum.
            if (key != 0 && value != 0)
            {
                Goods.Info propertyInfo = new Goods.Info();
                propertyInfo.m_propType = 1;
                propertyInfo.m_propKey = key;
                propertyInfo.m_propValue = value*qualityImpro;
                info.Add(propertyInfo);
            }
        }

        private static void AddParticualProps(int uniqTierID,int equipLv, List<Goods.Info> info)
        {
            // Zero means no unique tier. Each affix ID is resolved at the equipment's ItemLevel,
            // and a missing affix config is skipped. The rest keep the config's Min with no
            // quality scaling, have m_calcType true when MulityOrPlus is nonzero, and store the
            // affix ID cast to ushort.
            if (uniqTierID != 0)
            {
                CfgUniqTierProperty pro = CfgUniqTierProperty.Get(uniqTierID);
                if (pro != null && pro.arrUniqAffixs != null)
                {
                    for (int i = 0; i < pro.arrUniqAffixs.Length; i++)
                    {
                        CfgEquipAffixes c = CfgEquipAffixes.GetByIdAndLevel(pro.arrUniqAffixs[i],equipLv);
                        if (c != null)
                        {
                            Goods.Info propertyInfo = new Goods.Info();
                            propertyInfo.m_propType = 3;
                            propertyInfo.m_propKey = c.PropType;
                            propertyInfo.m_propValue = c.Min;
                            propertyInfo.m_affixId = (ushort)(pro.arrUniqAffixs[i]);
                            propertyInfo.m_calcType = !(c.MulityOrPlus == 0);
                            info.Add(propertyInfo);
                        }
                    }
                }
            }
        }
    }
}

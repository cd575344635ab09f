/*
 * Drives the pet attribute panel: stats, star-up and rebirth material slots, and the actions that
 * spend those materials. Awake caches child widgets and wires the buttons. OnUpdatePet stores the
 * pet in m_data and calls InitPet, which refreshes the material slots, stars, attribute rows and
 * button states. The bag-update signal re-runs InitPet on the stored pet. The button handlers read
 * the material ids and counts that DisplayStuffUI and DisplayNeedMaterial last wrote, then show a
 * confirmation, send a network request, or open the item-source jump panel.
 */
using Common;
using Database;
using Game;
using Goods;
using JsonFx.Json;
using Locale;
using Network;
using Network.Messages;
using System;
using System.Collections.Generic;
using UI;
using UniScene;
using UnityEngine;

namespace MountAndPet
{
    public class MAndPAttributePanel : MonoBehaviour
    {
        private UILabel mName;
        private UILabel mBattleValue;
        private UILabel mReborn;
        private Transform mList;
        private Transform mNode;
        /// <summary>
        /// Local Y of the template row "List/0", read once in Awake; attribute row i is placed at
        /// this Y minus i row heights.
        /// </summary>
        private float mFirstNodeY;
        /// <summary>
        /// The plain-named stuff fields belong to the star-up slot ("Up/Stuff"); the _0 fields
        /// belong to the rebirth slot ("Up/Stuff_0").
        /// </summary>
        private UILabel mStuffValue;
        private UISprite mStuffIcon;
        private UILabel mStuffValue_0;
        private UISprite mStuffIcon_0;
        /// <summary>
        /// Count of the star-up item currently in the bag, compared against m_stuffNumber (the
        /// amount required) to decide whether the upgrade can proceed.
        /// </summary>
        private int m_stuffNumberAll;
        private int m_stuffNumber;
        private int m_stuffID;
        /// <summary>
        /// Bag count and required amount for the rebirth item, filled by DisplayNeedMaterial and
        /// read by OnButtonReborn.
        /// </summary>
        private int m_stuffNumberAll_0;
        private int m_stuffNumber_0;
        private int m_stuffID_0;
        private Transform mButtonReborn;
        private UILabel mButtonRebornLabel;
        private Transform mButtonChange;
        private Transform mButtonUpdate;
        private Transform mStarBar;
        private Transform mButtonRename;
        private Transform mButtonName1;
        private UILabel mButtonUpdateLabel;
        private UILabel m_txtPetUp;
        /// <summary>
        /// Read from the global setup key "maxreborn" in Awake; nothing else in this class reads
        /// it.
        /// </summary>
        private int m_maxreborn;
        /// <summary>
        /// The pet last passed to OnUpdatePet; UpdateItem and every action handler work on it and
        /// return early while it is null.
        /// </summary>
        private MAPNode m_data;
        /// <summary>
        /// Root objects of the two material slots and the "max reached" tips; ShowOrHideReborn and
        /// ShowOrHideStar always toggle each tip opposite to its slot.
        /// </summary>
        private GameObject stuffReborn;
        private GameObject stuffStar;
        private GameObject maxRebornTip;
        private GameObject maxStarTip;

        /// <summary>
        /// Refreshes every part of the panel for one pet. The two Display calls must run first
        /// because they refill the m_stuff fields that the buttons use. Both action buttons are
        /// greyed and their colliders disabled when the pet cannot act.
        /// </summary>
        void InitPet(MAPNode info)
        {
            DisplayStuffUI(info);
            DisplayNeedMaterial(info);
            var level = null == info ? 0 : info.Star;
            MAndPInfoPanel.SetStartUpInfo(level, mStarBar);
            UpdateAttributeList(info);

            // Star-up is blocked when the pet is not lit, is already at the manager's max star
            // level, or is marked special.
            var bNotToLevelUp = !info.IsLight || info.Star >= MAndPManager.Instance.MaxStarLevel ||
                                    info.IsSpecial;
            mButtonUpdate.GetComponent<UISprite>().color = bNotToLevelUp ? Color.gray : Color.white;
            mButtonUpdate.GetComponent<BoxCollider>().enabled = !bNotToLevelUp;

            // Despite the name, true means rebirth is still possible: the pet is lit and below the
            // max rebirth level.
            var bIsReBornMax = info.IsLight && info.reBorn < MAndPManager.Instance.MaxRebornLevel;
            mButtonReborn.GetComponent<UISprite>().color = bIsReBornMax ? Color.white : Color.gray;
            mButtonReborn.GetComponent<BoxCollider>().enabled = bIsReBornMax;
            mBattleValue.gameObject.SetActive(false);

            // The hint text depends only on whether the pet is lit.
            m_txtPetUp.text = info.IsLight ? TextManager.GetText_S(TextDef.pet_add_notice_own) : TextManager.GetText_S(TextDef.pet_add_notice_unown);

        }

        /// <summary>
        /// Public entry point. The pet is stored before InitPet runs so that later bag updates and
        /// button clicks refer to the same pet.
        /// </summary>
        public void OnUpdatePet(MAPNode info)
        {
            m_data = info;
            InitPet(info);
        }

        /// <summary>
        /// Caches all child widgets by fixed hierarchy paths, so renaming a child in the prefab
        /// breaks the lookup here. Also hooks the buttons and subscribes to bag updates; OnDestroy
        /// removes that subscription.
        /// </summary>
        void Awake()
        {
            // Loads the background asynchronously. The callback checks that the panel still
            // exists, because it may fire after the panel has been destroyed.
            TextureLoader.AsyncLoadTexture("Textures/UI/Base_Bg_0", (retObject) =>
            {
                var icon = retObject as Texture2D;
                if (icon != null)
                {
                    if ((this != null) && (this.transform != null))
                    {
                        var target = this.transform.FindChild("bntpre");
                        if (target != null)
                        {
                            var ttr = target.GetComponent<UITexture>();
                            if (ttr != null)
                            {
                                ttr.mainTexture = icon;
                            }
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref icon);//加载成功时，图标但未挂接，销毁
                    }
                }
            });

            mList = transform.Find("List");
            mNode = transform.Find("List/0");
            mFirstNodeY = mNode.localPosition.y;

            mButtonRename = transform.Find("Up/ButtonName");
            mButtonName1 = transform.Find("Up/ButtonName1");
            mName = transform.Find("Up/ButtonName/Name").GetComponent<UILabel>();
            mReborn = transform.Find("Up/reborn").GetComponent<UILabel>();
            mBattleValue = transform.Find("Up/BattleValue").GetComponent<UILabel>();
            // The label's authored text is kept as a format string; UpdateAttributeList fills it
            // with the computed battle value.
            m_battleString = mBattleValue.text;

            mStuffValue = transform.Find("Up/Stuff/Value").GetComponent<UILabel>();
            mStuffIcon = transform.Find("Up/Stuff/Icon").GetComponent<UISprite>();

            mStuffValue_0 = transform.Find("Up/Stuff_0/Value").GetComponent<UILabel>();
            mStuffIcon_0 = transform.Find("Up/Stuff_0/Icon").GetComponent<UISprite>();

            m_txtPetUp = transform.Find("Up/text").GetComponent<UILabel>();
            mButtonUpdate = transform.Find("Up/ButtonUpdate");
            mButtonChange = transform.Find("Up/ButtonChange");
            mStarBar = transform.Find("Up/Star");
            
            mButtonUpdateLabel = mButtonUpdate.Find("Name").GetComponent<UILabel>();
            // The authored button caption is kept as the default label; DisplayStuffUI swaps in
            // the breakthrough text when needed.
            m_updateStr = mButtonUpdateLabel.text;

            mButtonReborn = transform.Find("Up/ButtonReborn");
            mButtonRebornLabel = mButtonReborn.Find("Name").GetComponent<UILabel>();
            m_rebornStr = mButtonRebornLabel.text;

            // Starts with zero stars shown until a pet is supplied.
            MAndPInfoPanel.SetStartUpInfo(0, mStarBar);
            maxRebornTip = transform.Find("Up/maxRebornTip").gameObject;
            maxStarTip = transform.Find("Up/maxStarTip").gameObject;

            UIEventListener.Get(mButtonUpdate.gameObject).onClick += OnButtonUpdate;
            stuffStar = transform.Find("Up/Stuff").gameObject;
            UIEventListener.Get(stuffStar).onClick += OnButtonStuff;
            stuffReborn = transform.Find("Up/Stuff_0").gameObject;
            UIEventListener.Get(stuffReborn).onClick += OnButtonStuff_0;
            UIEventListener.Get(mButtonName1.gameObject).onClick += OnButtonRename;
            // Plain assignment replaces any click handler already on these two buttons, while the
            // other buttons use +=.
            UIEventListener.Get(transform.Find("Up/ButtonAdd").gameObject).onClick = btnAddHandler;
            UIEventListener.Get(transform.Find("Up/ButtonAdd_0").gameObject).onClick = btnAddMaterialHandler;
            UIEventListener.Get(mButtonReborn.gameObject).onClick += OnButtonReborn;
            m_maxreborn = Cfgglobalsetup.GetInt("maxreborn");
            // Any single-slot bag change re-runs InitPet, so material counts, progress bars and
            // red points stay current.
            Sig.goods.slot_GoodsUpdateOne += UpdateItem;
        }
        /// <summary>
        /// Signal handler; it ignores its slot arguments and simply rebuilds the whole panel for
        /// the stored pet.
        /// </summary>
        void UpdateItem(byte bagType = 0, byte sortId = 0)
        {
            if (null == m_data) return;
            InitPet(m_data);
        }

        /// <summary>
        /// Shows the rebirth slot and button, or hides both and shows the max-rebirth tip instead.
        /// </summary>
        void ShowOrHideReborn(bool isShow)
        {
            stuffReborn.SetActive(isShow);
            mButtonReborn.gameObject.SetActive(isShow);
            maxRebornTip.SetActive(!isShow);
        }

        void ShowOrHideStar(bool isShow)
        {
            stuffStar.SetActive(isShow);
            mButtonUpdate.gameObject.SetActive(isShow);
            maxStarTip.SetActive(!isShow);
        }

        /// <summary>
        /// For the PetRebron type only, shows or removes the red point on the rebirth button
        /// according to the manager's stored state; any other type falls through and does nothing.
        /// </summary>
        void UpdateRedPoint(RedPointType type)
        {
            RedPointType tRedPointType = type;
            UISprite tSprite;
            switch (tRedPointType)
            {
                case RedPointType.PetRebron://战魂突破
                    tSprite =  mButtonReborn.GetComponent<UISprite>();
                    if (tSprite != null)
                    {
                        if (RedPointManager.Instance.GetRedPointState(RedPointType.PetRebron ))
                        {
                            RedPointManager.Instance.AddRedPoint(tSprite, 100);
                        }
                        else
                        {
                            RedPointManager.Instance.DeletRedPoint(tSprite);
                        }
                    }
                return;
            }
        }

        void OnDestroy()
        {
            //删除Node之外的所有子项
            for (int i = mList.childCount - 1; 0 < i; i--)
            {
                // The loop stops before index 0, so the template row stays and only cloned rows
                // are destroyed.
                Destroy(mList.GetChild(i).gameObject);
            }
            if (RedPointManager.Instance != null)
            {
                // Unregisters the red-point callback for rebirth; this is guarded because the
                // manager instance may already be gone at teardown.
                RedPointManager.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, new RedPointType[] { RedPointType.PetRebron });//战魂突破
            }
            Sig.goods.slot_GoodsUpdateOne -= UpdateItem;
        }

        void Start()
        {
            
        }

        void OnEnable()
        {

        }

        #region 按钮回调
        /// <summary>
        /// Opens the acquisition panel for the current star-up item, returning to the mount/pet
        /// info panel afterwards.
        /// </summary>
        void btnAddHandler(GameObject go)
        {
            ItemJumpPanel.ItemJump(m_stuffID,
                new UIPanelName[] { UIPanelName.RidePetInfoPanel });
        }

        void btnAddMaterialHandler(GameObject go)
        {
            ItemJumpPanel.ItemJump(m_stuffID_0,
                new UIPanelName[] { UIPanelName.RidePetInfoPanel });
        }

        /// <summary>
        /// Renames the manager's current battle pet, not m_data.
        /// </summary>
        void OnButtonRename(GameObject go)
        {
            if (MAndPManager.Instance.CurBattleInfo != null)
            {
                MAndPReNamePanel.Open(MAndPManager.Instance.CurBattleInfo);
            }
        }

        void OnButtonStuff(GameObject go)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(m_stuffID, go);
        }

        void OnButtonStuff_0(GameObject go)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(m_stuffID_0, go);
        }

        /// <summary>
        /// Shares the PetEnhancePromotion cooldown with OnButtonUpdate, so a click on either button
        /// within 1.5 seconds is ignored. It then checks the pet-level requirement of the next
        /// rebirth config before checking materials. Sound only plays when the clicked object has a
        /// UIButtonDefine.
        /// </summary>
        void OnButtonReborn(GameObject go)
        {
            if (!OperateCD.OpCdHandle(OperateCD.OpType.OpType_PetEnhancePromotion, true, 1.5f))
            {
                return;
            }
            var buttonDefine = go.GetComponent<UIButtonDefine>();
            var soundFlag = buttonDefine != null;
            if (null == m_data) return;

            Cfgpet cfgPet = Cfgpet.Get(m_data.ID);
            Cfgpetreborn tCfgPetReborn = null;
            if (cfgPet != null)
            {
                // The config is looked up by the pet's EnhCost group and the target rebirth level,
                // which is the current level plus one.
                tCfgPetReborn = MAndPManager.Instance.GetCfgPetReborn(cfgPet.EnhCost, m_data.reBorn + 1);
            }
            if (tCfgPetReborn != null)
            {
                // Example: limit_reborn 40 with pet level 35 shows the level-limit prompt with 40
                // and sends nothing.
                if ( tCfgPetReborn.limit_reborn > m_data.level)
                {
                    if (soundFlag) EventSound.play(14);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.pet_level_limit1), tCfgPetReborn.limit_reborn), null, null);
                    return;
                }
            }

            // m_stuffNumberAll_0 and m_stuffNumber_0 come from the last DisplayNeedMaterial call,
            // so the check relies on the panel having been refreshed.
            if (m_stuffNumberAll_0 >= m_stuffNumber_0)
            {
                // When the manager reports a replacement item, the request is sent only after the
                // player confirms a prompt naming that item. Otherwise it is sent immediately.
                if (MAndPManager.Instance.IsReplaceItem(m_data, m_stuffID_0))
                {
                    var buttonInfo1 = new ButtonInformation();
                    buttonInfo1.buttonName = TextManager.Instance.GetTextConfirm();
                    buttonInfo1.buttonFunc = () =>
                    {
                        var netMsg = new U2GS_RawPet();
                        netMsg.m_petID = m_data.ID;
                        Networker.Instance.SendMessage(netMsg);
                        if (soundFlag) EventSound.play(31);
                    };

                    var buttonInfo2 = new ButtonInformation();
                    buttonInfo2.buttonName = TextManager.Instance.GetTextCancel();
                    buttonInfo2.buttonFunc = null;
                    Cfgitem tStuffItem = Cfgitem.Get(m_stuffID_0);
                    string tStuffItemName = "";
                    if (tStuffItem != null)
                    {
                        tStuffItemName = tStuffItem.name;
                    }
                    string tCostSacrificeItem = string.Format(TextManager.GetText_S(TextDef.pet_reborntext),
                        tStuffItemName);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tCostSacrificeItem, buttonInfo1, buttonInfo2);
                }
                else
                {
                    var netMsg = new U2GS_RawPet();
                    netMsg.m_petID = m_data.ID;
                    Networker.Instance.SendMessage(netMsg);
                    if (soundFlag) EventSound.play(31);
                }
                // The effect prefab is preloaded whenever materials suffice, even if the player
                // later cancels the prompt.
                VFXManager.Instance.PreloadPrefab("ui/vfx_25_65", true);
            }
            else
            {
                if (soundFlag) EventSound.play(14);
                ItemJumpPanel.ItemJump(m_stuffID_0,
                    new UIPanelName[] { UIPanelName.RidePetInfoPanel });
            }
        }

        /// <summary>
        /// Same cooldown, null and level checks as rebirth, but keyed on the star level. A missing
        /// config for the current star stops the action silently.
        /// </summary>
        void OnButtonUpdate(GameObject go)
        {
            if (!OperateCD.OpCdHandle(OperateCD.OpType.OpType_PetEnhancePromotion, true, 1.5f))
            {
                return;
            }
            var buttonDefine = go.GetComponent<UIButtonDefine>();
            var soundFlag = buttonDefine!=null;

            if (null == m_data) return;

            Cfgpet cfgPet = Cfgpet.Get(m_data.ID);
            Cfgpetreborn tCfgPetNow = null;
            Cfgpetreborn tCfgPetNext = null;
            if (cfgPet != null)
            {
                tCfgPetNext = MAndPManager.Instance.GetCfgPetReborn(cfgPet.EnhCost, m_data.Star + 1);
                tCfgPetNow = MAndPManager.Instance.GetCfgPetReborn(cfgPet.EnhCost, m_data.Star);
            }
            if (tCfgPetNext != null)
            {
                if (tCfgPetNext.limit_star > m_data.level)
                {
                    if (soundFlag) EventSound.play(14);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.pet_level_limit1), tCfgPetNext.limit_star), null, null);
                    return;
                }
            }
            if (tCfgPetNow == null)
            {
                return;
            }
            if (m_stuffNumberAll >= m_stuffNumber)
            {
                // A star_up value of 1 marks a breakthrough step. It asks for confirmation listing
                // every item_star cost, while other steps send the upgrade request directly.
                if (tCfgPetNow.star_up == 1)//突破
                {
                    var buttonInfo1 = new ButtonInformation();
                    buttonInfo1.buttonName = TextManager.Instance.GetTextConfirm();
                    buttonInfo1.buttonFunc = ComfirmStarUp;

                    var buttonInfo2 = new ButtonInformation();
                    buttonInfo2.buttonName = TextManager.Instance.GetTextCancel();
                    buttonInfo2.buttonFunc = null;
                    var stuffString = string.Empty;
                    for (int i = 0; tCfgPetNow.item_star != null && i < tCfgPetNow.item_star.Length; i++)
                    {
                        int[] offerItem = tCfgPetNow.item_star[i];
                        if (offerItem != null && offerItem.Length >= 2)
                        {
                            var cfgItem = Cfgitem.GetFromDict(offerItem[0]);
                            if (cfgItem != null)
                            {
                                // Entries are appended with a leading space each time; for
                                // example, costs (A,2) and (B,5) give " AX2 BX5".
                                stuffString = string.Format("{0} {1}X{2}",
                                    stuffString, cfgItem.name, offerItem[1]);
                            }
                        }
                    }
                    var costFormat = string.Format(TextManager.GetText_S(TextDef.petBreakConfirm), stuffString);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, costFormat, buttonInfo1, buttonInfo2);
                    if (soundFlag) EventSound.play(5);
                }
                else
                {
                    var netMsg = new U2GS_UpStartPet();
                    netMsg.m_petID = m_data.ID;
                    Networker.Instance.SendMessage(netMsg);
                    if (soundFlag) EventSound.play(31);
                }
            }
            else
            {
                if (soundFlag) EventSound.play(14);
                ItemJumpPanel.ItemJump(m_stuffID,
                    new UIPanelName[] { UIPanelName.RidePetInfoPanel});
            }
        }

        /// <summary>
        /// Confirm callback for a breakthrough. It re-reads the current star config and checks
        /// every item_star entry against the bag, because counts may have changed since the prompt
        /// opened. It jumps to the first item that falls short, or sends the upgrade if none does.
        /// </summary>
        void ComfirmStarUp()
        {
            if (null == m_data) return;
            var buttonDefine = mButtonUpdate.GetComponent<UIButtonDefine>();
            var soundFlag = buttonDefine != null;
            Cfgpet cfgPet = Cfgpet.Get(m_data.ID);
            Cfgpetreborn tCfgPetNow = null;
            if (cfgPet != null)
            {
                tCfgPetNow = MAndPManager.Instance.GetCfgPetReborn(cfgPet.EnhCost, m_data.Star);
            }
            if (tCfgPetNow != null)
            {
                #region 检测材料是否足够
                for (int i = 0; tCfgPetNow.item_star != null && i < tCfgPetNow.item_star.Length; i++)
                {
                    int[] offerItem = tCfgPetNow.item_star[i];
                    if (offerItem != null && offerItem.Length >= 2)
                    {
                        int stuffItemID = offerItem[0];
                        int tItemNum = BackpackInfoManager.Instance.GetItemCountInBag(stuffItemID);
                        if (tItemNum < offerItem[1])
                        {
                            if (soundFlag) EventSound.play(14);
                            ItemJumpPanel.ItemJump(stuffItemID,
                                new UIPanelName[] { UIPanelName.RidePetInfoPanel});
                            return;
                        }
                    }
                }
                #endregion
                var netMsg = new U2GS_UpStartPet();
                netMsg.m_petID = m_data.ID;
                Networker.Instance.SendMessage(netMsg);
                if (soundFlag) EventSound.play(31);
            }
        }
        /// <summary>
        /// Not attached to any button in Awake.
        /// </summary>
        void OnButtonChange(GameObject go)
        {
            if (null == m_data) return;
            MAndPManager.Instance.SwitchPet(m_data.ID);
        }
        #endregion

        /// <summary>
        /// Rebuilds the attribute rows from the pet's list, keeping only the six pet stat keys.
        /// Rows are named by their display index and reused if present, otherwise cloned from the
        /// template. Surplus rows are destroyed at the end.
        /// </summary>
        public void UpdateAttributeList(MAPNode data)
        {
            // Called with the pet's own attribute list before that list is read below.
            MAndPManager.Instance.CalcBaseProps(data.AttributeList, data.ID,data.Quality, data.Star, data.reBorn);
            
            mName.text = data.Name;
            mName.color = GoodsValue.GetColor(data.Quality);
            mBattleValue.text = string.Format(m_battleString, MAndPManager.Instance.CalcPVEPetBattle(data));
            mReborn.text = MAndPInfoPanel.GetRebornDes(data.reBorn);

            int i = 0;
            var bgUI = mNode.Find("bg").GetComponent<UISprite>();

            for (int j = 0; j < data.AttributeList.Count; j++)
            {
                var key_Value = data.AttributeList[j];
                //属性刷新成完整列表，排除掉返还的属性。
                if (key_Value.key == (int)FormulaKey.petspeed||key_Value.key == (int)FormulaKey.petlife||key_Value.key == (int)FormulaKey.petphysicattack ||
                    key_Value.key == (int)FormulaKey.petphysicdefense || key_Value.key == (int)FormulaKey.petmagicattack || key_Value.key == (int)FormulaKey.PetMagicDef)
                {
                    var key = Database.CfgbattlePropInfo.Get(key_Value.key);
                    if (key != null)
                    {
                        // Row "0" is the template itself, so the first shown attribute reuses it
                        // rather than a clone.
                        var child = mList.Find(i.ToString());

                        //实例化
                        if (child == null)
                        {
                            var go = Instantiate(mNode.gameObject) as GameObject;
                            child = go.transform;
                            child.name = i.ToString();
                            child.parent = mList;
                            child.localScale = Vector3.one;
                        }
                        // Example: first Y 100 and background height 40 put row 2 at Y 20.
                        child.localPosition = new Vector3(mNode.localPosition.x, mFirstNodeY - bgUI.height * i, 0);
                        child.gameObject.SetActive(true);

                        #region 填充
                        var nameLabel = child.Find("Label").GetComponent<UILabel>();
                        // These two keys get dedicated localized labels; all other kept keys use
                        // the config description.
                        if (key_Value.key == 135)
                        {
                            nameLabel.text = TextManager.GetText_S(TextDef.attribute_life_show);

                        }
                        else if (key_Value.key == 157)
                        {
                            nameLabel.text = TextManager.GetText_S(TextDef.mount_speed_show);

                        }
                        else
                        {
                            nameLabel.text = key.desc;
                        }
                        // The shown value adds the rune bonus for this pet and key to the base
                        // value.
                        var attNum = key_Value.value + Rune.RuneManager.Instance.GetPetRuneAtt(data.ID, key_Value.key);
                        child.Find("Value").GetComponent<UILabel>().text = UIData.GetAttributrInfo(key.display, attNum);

                        var propertyIcon = child.Find("sprite").GetComponent<UISprite>();
                        propertyIcon.spriteName = "Attribute_" + key.propertyId;
                        propertyIcon.MakePixelPerfect();

                        // The background shows on odd rows only (1, 3, …), giving alternating
                        // stripes.
                        child.Find("bg").gameObject.SetActive(!((i & 1) == 0));
                        #endregion
                        i++;
                    }
                }
            }

            // Deletes rows from index i upward, but never row 0, so the template survives even
            // when no attribute is shown.
            for (int j = mList.childCount - 1, c = System.Math.Max(i, 1); j >= c; j--)//child
            {
                Destroy(mList.GetChild(j).gameObject);
            }

            var scrollView = mList.GetComponent<UIScrollView>();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// Resolves the material id and required count for one level, resetting both to 0 first.
        /// Type 0 (star-up) takes the first item_star row of the EnhCost config for that star
        /// level. Any other type reads idTable[level]. A 3-entry row is (primary id, alternative
        /// id, count) and switches to the alternative when the bag lacks enough of the primary but
        /// holds enough of the alternative. Example: row {A, B, 5} with 2 A and 7 B gives id B,
        /// count 5. A 2-entry row is (id, count). At or above the max level both outputs stay 0.
        /// </summary>
        public static void GetStuffIDAndNumber(int groupID, int[][] idTable, int level, ref int num, ref int id, int stuffType)
        {
            num = 0;
            id = 0;
            if (stuffType == 0)//材料类型：spirit
            {
                if (level < MAndPManager.Instance.MaxStarLevel)
                {
                    var cf = MAndPManager.Instance.GetCfgPetReborn(groupID, level);
                    if (cf == null)
                    {
                        return;
                    }
                    var info = cf.item_star;
                    var row = info[0];
                    if (row.Length >= 2)
                    {
                        id = row[0];
                        num = row[1];
                    }
                }
            }
            else//reborn
            {
                if (level < MAndPManager.Instance.MaxRebornLevel)
                {
                    var row = idTable[level];
                    if (row != null && row.Length == 3)
                    {
                        id = row[0];
                        int tOptionalItem = row[1];
                        num = row[2];
                        if (BackpackInfoManager.Instance.GetItemCountInBag(id) < num &&
                            BackpackInfoManager.Instance.GetItemCountInBag(tOptionalItem) >= num)
                        {
                            id = tOptionalItem;
                        }
                    }
                    else if (row != null && row.Length == 2)
                    {
                        id = row[0];
                        num = row[1];
                    }
                }
            }
        }

        /// <summary>
        /// Format templates captured from the authored label text in Awake.
        /// </summary>
        string m_battleString = string.Empty;
        string m_rebornStr = string.Empty;
        string m_updateStr = string.Empty;

        //当前需要升级的材料
        void DisplayNeedMaterial(MAPNode info)
        {
            m_stuffID_0 = 0;
            m_stuffNumber_0 = 0;
            m_stuffNumberAll_0 = 0;
            var cfgPet = Database.Cfgpet.Get(info.ID);
            Cfgpetreborn tCfgPetReborn = null;

            if (cfgPet != null && cfgPet.avatar != null)
            {
                MAndPAttributePanel.GetStuffIDAndNumber(0, cfgPet.avatar, info.reBorn, ref m_stuffNumber_0, ref m_stuffID_0, 1);
                tCfgPetReborn = MAndPManager.Instance.GetCfgPetReborn(cfgPet.EnhCost, info.reBorn + 1);
            }
   
            bool isLevEnough = false;
                
            // The level counts as enough only when the next rebirth config exists and the pet's
            // level reaches its limit_reborn.
            if (tCfgPetReborn != null)
            {
                if (info.level < tCfgPetReborn.limit_reborn)
                {
                    isLevEnough = false;
                }
                else
                {
                    isLevEnough = true;
                }
            }
            else
            {
                isLevEnough = false;
            }

            int tID = m_stuffID_0;
            
            Cfgitem fastbuyitem = Cfgitem.GetFromDict(m_stuffID_0);
            UIResourPath.SetAllIcon(ResourceType.Item, mStuffIcon_0, fastbuyitem!=null?fastbuyitem.iconPath.ToString():string.Empty);

            m_stuffNumberAll_0 = BackpackInfoManager.Instance.GetItemCountInBag(m_stuffID_0);
            UILabelTool.SetMaterial(mStuffValue_0, m_stuffID_0, m_stuffNumber_0, 0);
            var bMaxLevel = !info.IsLight || info.reBorn >= MAndPManager.Instance.MaxRebornLevel ||
                            info.IsSpecial;
            if (bMaxLevel)
            {
                mStuffValue_0.text = "";
            }

            UISprite tButtonReborn = mButtonReborn.GetComponent<UISprite>();
            if (tButtonReborn != null) 
            {
                // The red point appears when the pet is lit, meets the level limit, holds enough
                // material and is below the max rebirth level.
                if (info.IsLight && isLevEnough && m_stuffNumberAll_0 >= m_stuffNumber_0 && info.reBorn < MAndPManager.Instance.MaxRebornLevel) {
                    RedPointManager.Instance.AddRedPoint(tButtonReborn, 100);
            } else {
                RedPointManager.Instance.DeletRedPoint(tButtonReborn);
            }
            }

            UISprite mStuffProgress = transform.Find("Up/Stuff_0/progressbar").GetComponent<UISprite>();
            // Example: holding 3 of 10 fills 0.3. A zero requirement counts as full because 0 >= 0
            // takes the first branch and avoids dividing by zero.
            mStuffProgress.fillAmount = (m_stuffNumberAll_0 >= m_stuffNumber_0) ? 1 : m_stuffNumberAll_0 / (float)m_stuffNumber_0;

            // A material id of 0 means nothing resolved, for example at the max level, so the
            // max-rebirth tip replaces the slot.
            ShowOrHideReborn(tID != 0);
        }

        void DisplayLevel(MAPNode info)
        {
        }


        //当前需要进阶的材料
        void DisplayStuffUI(MAPNode info)
        {
            m_stuffID = 0;
            m_stuffNumber = 0;
            m_stuffNumberAll = 0;
            //材料（精魂）
            Database.Cfgpet tCfgPet = Database.Cfgpet.Get(info.ID);
            if (tCfgPet != null)
            {
                GetStuffIDAndNumber(tCfgPet.EnhCost, null, info.Star, ref m_stuffNumber, ref m_stuffID, 0);
             }
            int tID = m_stuffID;
            Cfgitem fastbuyitem = Cfgitem.GetFromDict(m_stuffID);
            UIResourPath.SetAllIcon(ResourceType.Item, mStuffIcon, fastbuyitem != null ? fastbuyitem.iconPath.ToString() : string.Empty);

             
            m_stuffNumberAll = BackpackInfoManager.Instance.GetItemCountInBag(m_stuffID);
            UILabelTool.SetMaterial(mStuffValue, m_stuffID, m_stuffNumber, 0);
            bool   bMaxLevel = !info.IsLight || info.Star >= MAndPManager.Instance.MaxStarLevel ||  info.IsSpecial;
            if (bMaxLevel)
            {
                mStuffValue.text = "";
            }

            UISprite mStuffProgress = transform.Find("Up/Stuff/progressbar").GetComponent<UISprite>();
            // Same fill rule as the rebirth bar: 3 of 10 gives 0.3, and a zero requirement counts
            // as full.
            mStuffProgress.fillAmount = (m_stuffNumberAll >= m_stuffNumber) ? 1 : m_stuffNumberAll / (float)m_stuffNumber;

            string tStuffDesc = m_updateStr;
            #region 是否突破
            if (info != null && info.Star < MAndPManager.Instance.MaxStarLevel)
            {
                Cfgpet tCfgPetInfo = Cfgpet.Get(info.ID);
                Cfgpetreborn cf = null;
                if (tCfgPetInfo != null)
                {
                    cf = MAndPManager.Instance.GetCfgPetReborn(tCfgPetInfo.EnhCost, info.Star);
                    if (cf != null)
                    {
                        // A breakthrough step replaces the default "update" caption with the
                        // common breach text.
                        if (cf.star_up == 1)//突破
                        {
                            tStuffDesc = TextManager.GetText_S(TextDef.common_breach);
                        }
                    }
                }
            }
            mButtonUpdateLabel.text = tStuffDesc;
            #endregion
            // With no resolved star-up item the slot and button hide and the max-star tip shows.
            ShowOrHideStar(tID != 0);
        }
    }
}

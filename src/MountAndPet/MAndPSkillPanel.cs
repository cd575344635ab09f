/*
 * Drives a Unity NGUI panel that lists a mount or pet's skills and shows unlock or upgrade details
 * for the selected one. OnUpdatePet is the entry point: it builds one button per skill from the
 * node's SkillList, or from the configured base skills when that list is null, and a click or
 * swipe reaches ClickSkillBtn, which hands the chosen skill to ShowSkill. ShowSkill picks the
 * unlock or upgrade view, and CheckConditionLimit and CheckCost fill the requirement and cost rows
 * and report whether each is met. After the first OnUpdatePet, UpdateSkill also runs whenever
 * MAndPManager raises OnUpdatePetSkill, refreshing the selected skill, until OnDestroy
 * unsubscribes. Awake must run before any of this, since every method uses the child references it
 * caches.
 */
using System;
using System.Collections.Generic;
using Database;
using Goods;
using UnityEngine;

namespace MountAndPet
{
    public class MAndPSkillPanel : MonoBehaviour
    {
        /// <summary>
        /// 拖动方向
        /// </summary>
        private enum DirectionType
        {
            /// <summary>
            /// A handled left or right swipe is reset to none on release, so a later tap with no
            /// swipe does not repeat the previous move.
            /// </summary>
            none = 0,
            left,
            right,
        }

        #region 变量
        /// <summary>
        /// Set on the first OnUpdatePet so that UpdateSkill is added to OnUpdatePetSkill only once;
        /// OnDestroy removes it.
        /// </summary>
        public bool isAddUpdateSkill = false;
        /// <summary>
        /// Last swipe direction recorded by BtnOnDrag; BtnOnPress uses it on release and resets it.
        /// </summary>
        private DirectionType directType = DirectionType.none;
        private MAPNode m_data;
        private Transform m_list;
        /// <summary>
        /// Row template found at List/0. OnUpdateListAll also reuses it as row 0, and OnDestroy
        /// keeps it while removing the other rows.
        /// </summary>
        private Transform m_node;
        /// <summary>
        /// Read once in Awake as the top of the list column; OnUpdateListAll places row n at this Y
        /// minus n row heights.
        /// </summary>
        private float m_firstNodeY;
        private Transform m_updateButton;
        //skill
        private GameObject skillBtnTmp;
        private UIGrid skillBtns;
        private UILabel skillName;
        private UILabel skillName2;
        private UILabel skillTip;
        private UILabel currentDesc;
        private UILabel nextDesc;
        private GameObject conditions;
        private UILabel conditionLabel;
        private UIGrid conditionGrid;
        private UILabel lvCondition;
        private GameObject starCondition;
        private Transform stars;
        private UILabel starLabel;
        private UILabel rebornCondition;
        private GameObject unlockBtn;
        private GameObject upgradeBtn;

        private GameObject cost;
        private UISprite itemIcon;
        private GameObject piece;
        private UISprite moneyIcon;
        private UILabel itemCount;
        private UIProgressBar itemProgress;
        private UILabel moneyCount;
        private UILabel moneyName;

        /// <summary>
        /// Skill button that is currently highlighted. Its UICustomDataHolder data is the
        /// PetSkillBaseInfo that ShowSkill and the unlock and upgrade requests use.
        /// </summary>
        private GameObject currentSelectSkill;
        /// <summary>
        /// Position of the selected button, parsed from its name; BtnOnPress steps one place from
        /// it to find the neighbour.
        /// </summary>
        private int skillIndex = 0;

        private GameObject dragBtn;
        private GameObject itemObj;
        private GameObject moneyObj;

        private GameObject nextInfoObj;
        #endregion
        #region 公有方法
        /// <summary>
        /// Entry point for new data. The first call subscribes to skill updates and builds the
        /// buttons. Later calls rebuild the buttons when the pet changes, and otherwise only
        /// refresh the selected skill.
        /// </summary>
        public void OnUpdatePet(MAPNode info)
        {
            // Computed before m_data is replaced, so it compares the incoming node with the
            // previous one. On a first call m_data is null, so this counts as a different pet.
            bool samePet = m_data != null && m_data.ID == info.ID;
            m_data = info;
            if (!isAddUpdateSkill)
            {
                isAddUpdateSkill = true;
                MAndPManager.Instance.OnUpdatePetSkill += UpdateSkill;
                InitSkillBtns(m_data);
            }
            else if (!samePet)
            {
                InitSkillBtns(m_data);
            }
            else
            {
                // Same pet: the current buttons and selection are kept and only the details are
                // redrawn.
                UpdateSkill(m_data);
            }
        }
        #endregion
        #region 各种初始化

        private void Awake()
        {
            m_list = transform.Find("List");
            m_node = transform.Find("List/0");
            m_firstNodeY = m_node.localPosition.y;
            m_updateButton = transform.Find("Update");
            UIEventListener.Get(m_updateButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnButtonUpdate);

            skillBtnTmp = transform.Find("skillBtnTmp").gameObject;
            skillBtns = transform.Find("skillBtns").GetComponent<UIGrid>();
            skillName = transform.Find("infos/name").GetComponent<UILabel>();
            skillName2 = transform.Find("infos/next/name").GetComponent<UILabel>();
            skillTip = transform.Find("infos/tip").GetComponent<UILabel>();
            currentDesc = transform.Find("infos/currentDesc").GetComponent<UILabel>();
            nextDesc = transform.Find("infos/next/nextDesc").GetComponent<UILabel>();
            conditions = transform.Find("conditions").gameObject;
            conditionLabel = transform.Find("conditions/conditionLabel").GetComponent<UILabel>();
            conditionGrid = transform.Find("conditions/grid").GetComponent<UIGrid>();
            lvCondition = transform.Find("conditions/grid/lvCondition").GetComponent<UILabel>();
            rebornCondition = transform.Find("conditions/grid/rebornCondition").GetComponent<UILabel>();
            starCondition = transform.Find("conditions/grid/starCondition").gameObject;
            stars = transform.Find("conditions/grid/starCondition/Star");
            starLabel = transform.Find("conditions/grid/starCondition/starLv").GetComponent<UILabel>();
            unlockBtn = transform.Find("unlockBtn").gameObject;
            upgradeBtn = transform.Find("upgradeBtn").gameObject;
            cost = transform.Find("cost").gameObject;
            itemIcon = transform.Find("cost/item/Icon").GetComponent<UISprite>();
            piece = transform.Find("cost/item/piece").gameObject;
            moneyIcon = transform.Find("cost/money/Icon").GetComponent<UISprite>();
            itemCount = transform.Find("cost/item/count").GetComponent<UILabel>();
            itemProgress = transform.Find("cost/item/process").GetComponent<UIProgressBar>();
            moneyCount = transform.Find("cost/money/count").GetComponent<UILabel>();
            moneyName = transform.Find("cost/money/name").GetComponent<UILabel>();
            dragBtn = transform.Find("dragBtn").gameObject;
            // The drag area and every skill button share BtnOnDrag and BtnOnPress, so a swipe on
            // either can change the selection.
            UIEventListener.Get(dragBtn).onDrag = BtnOnDrag;
            UIEventListener.Get(dragBtn).onPress = BtnOnPress;
            itemObj = transform.Find("cost/item").gameObject;
            moneyObj = transform.Find("cost/money").gameObject;
            UIEventListener.Get(upgradeBtn).onClick = ClickUpgradeSkill;
            UIEventListener.Get(unlockBtn).onClick = ClickUnlockSkill;

            nextInfoObj = transform.Find("infos/next").gameObject;
        }
        private void BtnOnDrag(GameObject obj, Vector2 v)
        {
            // Only a horizontal delta beyond 0.5 on either side changes the recorded direction.
            // Smaller deltas keep what was recorded earlier in the same press: a delta of 0.3
            // after one of -2 still leaves left.
            if (v.x > 0.5)
            {
                directType = DirectionType.right;
            }
            else if (v.x < -0.5)
            {
                directType = DirectionType.left;
            }
        }
        /// <summary>
        /// On release, a right swipe selects the previous skill and a left swipe the next. A
        /// release with no swipe changes nothing.
        /// </summary>
        private void BtnOnPress(GameObject obj, bool isPressed)
        {
            if (!isPressed)
            {
                //	开按钮的时候才让它容易响应	
                Transform child = null;
                int index = 0;
                if (directType == DirectionType.right)
                {
                    directType = DirectionType.none;
                    // A right swipe on the first skill gives -1 and does nothing.
                    index = skillIndex - 1;
                    if (index < 0)
                    {
                        return;
                    }
                }
                else if (directType == DirectionType.left)
                {
                    directType = DirectionType.none;
                    index = skillIndex + 1;
                    // The upper bound uses the same source as InitSkillBtns: the node's SkillList
                    // when present, otherwise the configured base skills.
                    int count = m_data.SkillList != null ? m_data.SkillList.Count : Cfgpet.Get(m_data.ID).BaseSkill.Length;
                    if (index >= count)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
                // Buttons are named after their position in the source list, so the neighbour is
                // found by name. A position skipped for a missing skill config has no button, and
                // then the swipe does nothing.
                child = skillBtns.transform.Find(index.ToString());
                if (child != null)
                {
                    ClickSkillBtn(child.gameObject);
                }
            }
        }

        private void InitSkillBtns(MAPNode info)
        {
            Cfgpet pet = Cfgpet.Get(info.ID);
            // Without a pet config, the old buttons stay as they are.
            if (pet == null) return;

            int i = 0;
            // Unity defers Destroy to the end of the frame, so childCount does not shrink during
            // this loop and every old button is removed.
            for (i = 0; i < skillBtns.transform.childCount; i++)
            {
                Destroy(skillBtns.transform.GetChild(i).gameObject);
            }

            Transform tmp = null;
            Cfgskill skill = null;
            if (info.SkillList != null)
            {
                for (int index = 0; index < info.SkillList.Count; index++)
                {
                    skill = Cfgskill.Get(info.SkillList[index].m_petSkillId);
                    if (skill == null)
                    {
                        continue;
                    }
                    tmp = NGUITools.AddChild(skillBtns.gameObject, skillBtnTmp).transform;
                    // The name is the list position, not the count of buttons created, so
                    // skillIndex and BtnOnPress stay aligned with the source list.
                    tmp.name = index.ToString();
                    tmp.gameObject.SetActive(true);
                    // The server skill entry is stored on the button; ClickSkillBtn and
                    // UpdateSkill read it back from here.
                    Common.UICustomDataHolder.Get(tmp.gameObject).data = info.SkillList[index];
                    UIEventListener.Get(tmp.gameObject).onClick = ClickSkillBtn;
                    UIEventListener.Get(tmp.gameObject).onDrag = BtnOnDrag;
                    UIEventListener.Get(tmp.gameObject).onPress = BtnOnPress;
                    UIResourPath.SetAllIcon(ResourceType.Skill, tmp.Find("selected/Icon").GetComponent<UISprite>(), skill.SkillIcon.ToString());
                    UIResourPath.SetAllIcon(ResourceType.Skill, tmp.Find("normal/Icon").GetComponent<UISprite>(), skill.SkillIcon.ToString());
                    if (index == 0) //第一个技能
                    {
                        // Selecting the first entry shows its details at once. If that entry has
                        // no skill config, this build selects nothing.
                        ClickSkillBtn(tmp.gameObject);
                    }
                }
            }
            else
            {
                int[] baseSkill = pet.BaseSkill;
                for (int index = 0; index < baseSkill.Length; index++)
                {
                    skill = Cfgskill.Get(baseSkill[index]);
                    if (skill == null)
                    {
                        continue;
                    }
                    tmp = NGUITools.AddChild(skillBtns.gameObject, skillBtnTmp).transform;
                    tmp.name = index.ToString();
                    tmp.gameObject.SetActive(true);

                    // Base skills have no server entry, so a new PetSkillBaseInfo is made here
                    // with only its skill id set.
                    Network.Messages.PetSkillBaseInfo skillInfo = new Network.Messages.PetSkillBaseInfo();
                    skillInfo.m_petSkillId = (ushort)skill.SkillID;

                    Common.UICustomDataHolder.Get(tmp.gameObject).data = skillInfo;
                    UIEventListener.Get(tmp.gameObject).onClick = ClickSkillBtn;
                    UIEventListener.Get(tmp.gameObject).onDrag = BtnOnDrag;
                    UIEventListener.Get(tmp.gameObject).onPress = BtnOnPress;
                    UIResourPath.SetAllIcon(ResourceType.Skill, tmp.Find("selected/Icon").GetComponent<UISprite>(), skill.SkillIcon.ToString());
                    UIResourPath.SetAllIcon(ResourceType.Skill, tmp.Find("normal/Icon").GetComponent<UISprite>(), skill.SkillIcon.ToString());
                    if (index == 0) //第一个技能
                    {
                        ClickSkillBtn(tmp.gameObject);
                    }
                }
            }

            // Tells UIGrid to lay out the new buttons on its next update.
            skillBtns.repositionNow = true;
        }
        private void ClickSkillBtn(GameObject obj)
        {
            // Clicking the button that is already selected does nothing, so its details are not
            // redrawn.
            if (currentSelectSkill == obj) return;

            // The name must parse as a whole number, as InitSkillBtns sets it.
            skillIndex = int.Parse(obj.name);

            GameObject normal = null;
            GameObject selected = null;
            // Each button shows one of normal and selected, so flipping both on the old button and
            // then the new one moves the highlight. This relies on the template starting with
            // exactly one of them active.
            if (currentSelectSkill != null)
            {
                normal = currentSelectSkill.transform.Find("normal").gameObject;
                selected = currentSelectSkill.transform.Find("selected").gameObject;
                normal.SetActive(!normal.activeSelf);
                selected.SetActive(!selected.activeSelf);
            }

            currentSelectSkill = obj;
            normal = currentSelectSkill.transform.Find("normal").gameObject;
            selected = currentSelectSkill.transform.Find("selected").gameObject;
            normal.SetActive(!normal.activeSelf);
            selected.SetActive(!selected.activeSelf);

            Network.Messages.PetSkillBaseInfo skill = Common.UICustomDataHolder.Get(obj).data as Network.Messages.PetSkillBaseInfo;
            Common.UICustomDataHolder.Get(currentSelectSkill).data = skill;

            // Data is null when the button holds anything other than a PetSkillBaseInfo; the
            // highlight still moves, but the details stay unchanged.
            if (skill != null)
            {
                ShowSkill(skill);
            }
        }
        #endregion
        #region skill
        /// <summary>
        /// Handler for OnUpdatePetSkill and for the same-pet path of OnUpdatePet. It finds the
        /// entry in the fresh SkillList that has the selected button's skill id, stores it on that
        /// button and redraws the details. Nothing is redrawn when SkillList is null, when nothing
        /// is selected, or when no id matches.
        /// </summary>
        private void UpdateSkill(MAPNode info)
        {
            // The node is replaced even when the method returns early, so later swipes and
            // requests use the newer data.
            m_data = info;
            List<Network.Messages.PetSkillBaseInfo> skills = m_data.SkillList;
            if (skills == null)
            {
                return;
            }

            Network.Messages.PetSkillBaseInfo selectedSkill = currentSelectSkill == null ? null : Common.UICustomDataHolder.Get(currentSelectSkill).data as Network.Messages.PetSkillBaseInfo;
            if (selectedSkill == null)
            {
                return;
            }

            for (int index = 0; index < skills.Count; index++)
            {
                if (selectedSkill.m_petSkillId == skills[index].m_petSkillId && currentSelectSkill != null)
                {
                    Common.UICustomDataHolder.Get(currentSelectSkill).data = skills[index];

                    // The inner search finds the selected button among the current children and
                    // stores the same entry again. If it is not among the children, the outer path
                    // still shows the details.
                    for (int i = 0; i < skillBtns.transform.childCount; i++)
                    {
                        if (skillBtns.transform.GetChild(i).gameObject == currentSelectSkill)
                        {
                            Common.UICustomDataHolder.Get(skillBtns.transform.GetChild(i).gameObject).data = skills[index];
                            ShowSkill(skills[index]);
                            return;
                        }
                    }

                    ShowSkill(skills[index]);
                    return;
                }
            }
        }
        private void ShowSkill(Network.Messages.PetSkillBaseInfo skill)
        {
            Database.Cfgskill cfg = Database.Cfgskill.Get(skill.m_petSkillId);
            if (cfg == null)
            {
                return;
            }

            // An unlit pet, or a level of 0, is shown as level 1. For example, a lit pet at level
            // 4 reads rows 4 and 5, and an unlit pet at level 4 reads rows 1 and 2.
            int level = m_data.IsLight && skill.m_petSkillLv != 0 ? skill.m_petSkillLv : 1;

            Cfgpet_skills_upgrading upgrade = Cfgpet_skills_upgrading.GetPetSkillGradeByIDAndLv(skill.m_petSkillId, level);
            // Without a row for the current level, nothing on the panel changes.
            if (upgrade == null)
            {
                return;
            }

            Cfgpet_skills_upgrading nextUpgrade = Cfgpet_skills_upgrading.GetPetSkillGradeByIDAndLv(skill.m_petSkillId, level + 1);

            skillName2.text = skillName.text = cfg.SkillName;

            bool unlock = skill.m_petSkillIsUnlock == 1;
            // Full level means that no row exists for level + 1.
            bool fullLevel = nextUpgrade == null;

            currentDesc.text = upgrade.des;
            // Shown again on every call because the full-level branch hides it.
            nextInfoObj.SetActive(true);

            if (!m_data.IsLight) //坐骑未点亮
            {
                // An unlit pet shows only the name and the current description; every action,
                // condition and cost is hidden.
                skillTip.text = "";
                nextDesc.text = "";
                cost.SetActive(false);
                conditions.SetActive(false);
                unlockBtn.SetActive(false);
                upgradeBtn.SetActive(false);
            }
            else
            {
                if (!unlock && cfg.Unnormal != 1) //没有解锁而且不是特殊技能
                {
                    upgradeBtn.SetActive(false);
                    unlockBtn.SetActive(true);
                    conditionLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_1);
                    skillTip.text = Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_2);
                    nextDesc.text = "";

                    // Unlocking checks the current level's row. Skills that are unlocked, or whose
                    // Unnormal is 1, go to the upgrade branch, which checks the next level's row.
                    bool limit = CheckConditionLimit(skill, upgrade);
                    bool canAfford = CheckCost(upgrade);

                    // Unmet requirements show the condition rows and met ones show the cost rows;
                    // the two never show together.
                    conditions.SetActive(!limit);
                    this.cost.SetActive(limit);
                    // CheckCost has already recoloured both buttons, so SetBtnState must run after
                    // it to set the final state. When limit is false, the unlock button is hidden
                    // again even though it was activated above.
                    if (limit)
                    {
                        if (canAfford)
                        {
                            SetBtnState(unlockBtn, true, limit);
                            // When requirements and cost are both met, the unlock request waits
                            // for a click on the unlock button.
                        }
                        else
                        {
                            SetBtnState(unlockBtn, false, limit);
                        }
                    }
                    else
                    {
                        SetBtnState(unlockBtn, false, limit);
                    }
                }
                else
                {
                    upgradeBtn.SetActive(false);
                    unlockBtn.SetActive(false);
                    conditionLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_3);
                    skillTip.text = skill.m_petSkillLv + Locale.TextManager.GetText_S(Locale.TextDef.level);

                    if (fullLevel)
                    {
                        nextInfoObj.SetActive(false);
                        nextDesc.text = Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_4);
                        cost.SetActive(false);
                        conditions.SetActive(false);
                        // At full level the tip becomes the level number, the localised level text
                        // and then the full-level notice, and the next-level block is hidden.
                        skillTip.text += Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_level_full);
                    }
                    else
                    {
                        upgradeBtn.SetActive(true);
                        nextDesc.text = nextUpgrade.des;

                        bool limit = CheckConditionLimit(skill, nextUpgrade);
                        bool canAfford = CheckCost(nextUpgrade);

                        conditions.SetActive(!limit);
                        this.cost.SetActive(limit);
                        // The upgrade button is clickable only when the requirements and the cost
                        // are both met, and is hidden when the requirements are not met.
                        SetBtnState(upgradeBtn, !limit ? false : canAfford, limit);
                    }
                }
            }
        }

        private bool CheckConditionLimit(Network.Messages.PetSkillBaseInfo info, Cfgpet_skills_upgrading upgrade)
        {
            // Each configured limit (value above 0) adds one and each met limit takes it away
            // again, so the count ends as the number of unmet limits. For example, a level limit
            // of 30 and a reborn limit of 2, with role level 35 and reborn 1, leaves 1, and the
            // method returns false.
            int trueCount = 0;//满足条件的数量

            int lv = upgrade.level_limit;
            int star = upgrade.star_limit;
            int wash = upgrade.reborn_limit;

            string tmp = "";
            if (lv > 0)
            {
                trueCount++;
                tmp = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_5), lv);
                lvCondition.gameObject.SetActive(true);
                if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) >= lv)
                {
                    // NGUI colour tags give green text when the limit is met and red when it is
                    // not; [-] ends the colour.
                    lvCondition.text = "[00FF02FF]" + tmp + "[-]";
                    trueCount--;
                }
                else
                {
                    lvCondition.text = "[FF0000FF]" + tmp + "[-]";
                }
            }
            else
            {
                lvCondition.gameObject.SetActive(false);
            }

            if (star > 0)
            {
                trueCount++;
                tmp = Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_6);
                starCondition.SetActive(true);
                // The star row draws the required star count into stars; the label only carries
                // the colour.
                MAndPInfoPanel.SetStartUpInfo(star, stars);
                if (m_data.Star >= star)
                {
                    starLabel.text = "[00FF02FF]" + tmp + "[-]";
                    trueCount--;
                }
                else
                {
                    starLabel.text = "[FF0000FF]" + tmp + "[-]";
                }
            }
            else
            {
                starCondition.SetActive(false);
            }

            if (wash > 0)
            {
                trueCount++;
                tmp = String.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_skill_7), (" " + wash));
                rebornCondition.gameObject.SetActive(true);
                if (m_data.reBorn >= wash)
                {
                    rebornCondition.text = "[00FF02FF]" + tmp + "[-]";
                    trueCount--;
                }
                else
                {
                    rebornCondition.text = "[FF0000FF]" + tmp + "[-]";
                }
            }
            else
            {
                rebornCondition.gameObject.SetActive(false);
            }
            // Lays the grid out again because rows were shown or hidden above.
            conditionGrid.Reposition();

            // True when no configured limit is unmet, which includes a row with no limits at all.
            if (trueCount == 0)
            {
                return true;
            }

            return false;
        }

        private void ClickItem(GameObject obj)
        {
            // Opens the item tip only when the icon's data is a GoodsInfoBase; CheckCost stores an
            // ItemInfo there.
            Goods.GoodsInfoBase info = Common.UICustomDataHolder.Get(obj).data as Goods.GoodsInfoBase;
            if (info != null)
            {
                UICommon.BaseTips.Instance.TipsPanelShow((int)info.m_id, obj);
            }
        }

        private bool CheckCost(Cfgpet_skills_upgrading upgrade)
        {
            // item_cost and coin_cost are read as id and amount pairs; an empty array gives id 0
            // and amount 0.
            int itemID = upgrade.item_cost.Length == 0 ? 0 : upgrade.item_cost[0];
            int itemCost = upgrade.item_cost.Length == 0 ? 0 : upgrade.item_cost[1];
            int coinID = upgrade.coin_cost.Length == 0 ? 0 : upgrade.coin_cost[0];
            int coinCost = upgrade.coin_cost.Length == 0 ? 0 : upgrade.coin_cost[1];

            int heldCount = BackpackInfoManager.GetItemNum(0, itemID);
            bool itemFlag = heldCount >= itemCost;

            Cfgitem cfgitem = Cfgitem.Get(itemID);
            // The item row appears only when the id has an item config.
            if (cfgitem != null)
            {
                itemObj.SetActive(true);
                this.itemCount.text = heldCount + "/" + itemCost;
                // For example, 3 held out of 10 needed gives 0.3.
                itemProgress.value = (float)heldCount / itemCost;
                UIResourPath.SetAllIcon(ResourceType.Item, itemIcon, cfgitem.iconPath.ToString());
                piece.SetActive(cfgitem.itemType == 28);//itemType28=Piece

                ItemInfo itemInfo = new ItemInfo();
                itemInfo.m_id = (uint)cfgitem.id;
                itemInfo.m_count = (uint)itemCost;
                Common.UICustomDataHolder.Get(itemIcon.gameObject).data = itemInfo;

                //按钮点击
                UIEventListener.Get(itemIcon.gameObject).onClick = ClickItem;
            }
            else
            {
                itemObj.SetActive(false);
            }

            int coinOwn = RoleDefine.GetCoinNumByWealthyUseType(coinID);
            bool moneyFlag = coinOwn >= coinCost;

            // A coin id of 0, which includes an empty coin_cost, hides the money row.
            if (coinID != 0)
            {
                moneyObj.SetActive(true);
                // The money label shows the cost before the amount owned, for example 500/1200.
                this.moneyCount.text = coinCost + "/" + coinOwn;
                moneyName.text = RoleDefine.GetNameOfWealthyUseType(coinID) + ":";
                UIResourPath.SetAllSprite(ResourceType.Public, moneyIcon, UIResourPath.GetMoneyIcon(coinID));
            }
            else
            {
                moneyObj.SetActive(false);
            }

            // Both buttons are coloured and enabled from the same check. The caller's SetBtnState
            // then sets the visible button again.
            if (itemFlag && moneyFlag)
            {
                unlockBtn.GetComponent<UISprite>().color = Color.white;
                unlockBtn.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                unlockBtn.GetComponent<UISprite>().color = Color.grey;
                unlockBtn.GetComponent<BoxCollider>().enabled = false;
            }
            if (itemFlag && moneyFlag)
            {
                upgradeBtn.GetComponent<UISprite>().color = Color.white;
                upgradeBtn.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                upgradeBtn.GetComponent<UISprite>().color = Color.grey;
                upgradeBtn.GetComponent<BoxCollider>().enabled = false;
            }

            // Gives the same result as itemFlag && moneyFlag.
            return heldCount >= itemCost && coinOwn >= coinCost;
        }

        /// <summary>
        /// Shows the button only when requirements are met (condition). When shown, clickable sets both
        /// its colour and whether its collider takes clicks.
        /// </summary>
        private void SetBtnState(GameObject btn, bool clickable, bool condition)
        {
            if (condition)
            {
                btn.SetActive(true);
                btn.GetComponent<UISprite>().color = clickable ? Color.white : Color.grey;
                btn.GetComponent<BoxCollider>().enabled = clickable;
            }
            else
            {
                btn.SetActive(false);
            }
        }

        private void ClickUpgradeSkill(GameObject obj)
        {
            if (currentSelectSkill == null) return;
            Network.Messages.PetSkillBaseInfo skill = Common.UICustomDataHolder.Get(currentSelectSkill).data as Network.Messages.PetSkillBaseInfo;
            if (skill == null) return;
            // Request type 2 is used for upgrade and 1 for unlock; ClickUnlockSkill sends 1.
            MAndPManager.Instance.RequestPetSkill(2, m_data.ID, skill.m_petSkillId);
        }

        private void ClickUnlockSkill(GameObject obj)
        {
            // Reads the skill from the selected button, as the upgrade handler does, and sends
            // request type 1 with the pet id and the skill id.
            if (currentSelectSkill == null) return;
            Network.Messages.PetSkillBaseInfo skill = Common.UICustomDataHolder.Get(currentSelectSkill).data as Network.Messages.PetSkillBaseInfo;
            if (skill == null) return;
            MAndPManager.Instance.RequestPetSkill(1, m_data.ID, skill.m_petSkillId);
        }

        #endregion
        #region page展示

        void OnDestroy()
        {
            // The null check covers the case where the manager instance no longer exists.
            // Unsubscribing stops the manager from calling UpdateSkill on this destroyed panel.
            if (null != MAndPManager.Instance)
                MAndPManager.Instance.OnUpdatePetSkill -= UpdateSkill;

            // Stops at 1 so that child 0, the template row, is kept.
            for (int i = m_list.childCount - 1; i > 0; i--)
            {
                Destroy(m_list.GetChild(i).gameObject);
            }

        }

        /// <summary>
        /// Fills the List column with one row per SkillList entry. Rows are reused by name and the
        /// template is cloned for any missing one; leftover rows are then removed and scrolling is
        /// reset. A null node gives no rows, and the template stays hidden.
        /// </summary>
        void OnUpdateListAll(MAPNode data)
        {
            int index = 0;
            // Hidden first. If there is at least one skill, Find("0") returns this same template
            // and shows it again as row 0.
            m_node.gameObject.SetActive(false);
            BoxCollider nodeBox = m_node.GetComponent<BoxCollider>();
            for (int i = 0; data != null && i < data.SkillList.Count; i++)
            {
                Network.Messages.PetSkillBaseInfo skillData = data.SkillList[i];
                Cfgskill skillCfg = Cfgskill.Get(skillData.m_petSkillId);

                Transform skillNode = m_list.Find(index.ToString());
                if (skillNode == null)
                {
                    // A clone copies the template's current state, which the rest of the loop then
                    // overwrites.
                    GameObject go = GameObject.Instantiate(m_node.gameObject) as GameObject;
                    skillNode = go.transform;
                    skillNode.name = index.ToString();
                    skillNode.parent = m_list;
                    skillNode.localScale = Vector3.one;
                }
                // For example, a first Y of 100 and a collider height of 80 put row 2 at Y -60.
                skillNode.localPosition = new Vector3(m_node.localPosition.x, m_firstNodeY - nodeBox.size.y * index, 0);
                skillNode.gameObject.SetActive(true);
                //锁状态
                Transform lockTransform = skillNode.Find("Lock");
                UILabel lockDesLabel = skillNode.Find("LockDes").GetComponent<UILabel>();
                UISprite maskSprite = skillNode.Find("mask").GetComponent<UISprite>();
                // Rows with index 0 never show the lock, mask or lock text; other rows show them
                // while the skill is locked.
                lockTransform.gameObject.SetActive(skillData.m_petSkillIsUnlock == 0 && skillData.m_petSkillIndex > 0);
                maskSprite.gameObject.SetActive(skillData.m_petSkillIsUnlock == 0 && skillData.m_petSkillIndex > 0);
                lockDesLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_starLevel_releaseLevel), skillData.m_petSkillIndex);
                int lv = 0;
                // When a release level is found, the text shows half of it, so 10 shows 5;
                // otherwise the text keeps the skill index.
                if (MAndPInfoBasePanel.GetPetSkillReleaseLevel(data.ID, skillData.m_petSkillIndex, ref lv))
                {
                    lockDesLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_starLevel_releaseLevel), lv / 2);
                }
                lockDesLabel.gameObject.SetActive(skillData.m_petSkillIsUnlock == 0 && skillData.m_petSkillIndex > 0);
                lockTransform.localPosition = new Vector3(-115, lockTransform.localPosition.y, 0);
                //品质框
                int quality = 0;
                CfgpetSkill cfgPetSkill = CfgpetSkill.Get(skillData.m_petSkillId);
                if (cfgPetSkill != null)
                {
                    // Quality stays 0 when the pet skill has no config.
                    quality = cfgPetSkill.Quality;
                }
                UISprite iconBackground = skillNode.Find("IconBack").GetComponent<UISprite>();
                iconBackground.color = GoodsValue.GetColor(quality);
                //等级
                UILabel levelLabel = skillNode.Find("Level").GetComponent<UILabel>();
                levelLabel.text = skillData.m_petSkillLv.ToString();
                // A level of 0 hides the label.
                levelLabel.gameObject.SetActive(skillData.m_petSkillLv != 0);
                //来源类型
                UILabel sourceTypeLabel = skillNode.Find("Type").GetComponent<UILabel>();
                sourceTypeLabel.gameObject.SetActive(true);
                // Index 0 gets the talent text; any other index gets the added-skill text.
                sourceTypeLabel.text = skillData.m_petSkillIndex == 0 ? Locale.TextManager.GetText_S(Locale.TextDef.pet_talent) : Locale.TextManager.GetText_S(Locale.TextDef.pet_owerAdd);

                Cfgskill skillInfo = Cfgskill.Get(skillData.m_petSkillId);
                if (skillInfo != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, skillNode.Find("Icon").GetComponent<UISprite>(), skillInfo.SkillIcon.ToString());
                    skillNode.Find("Name").GetComponent<UILabel>().text = skillInfo.SkillName;
                    // A SkillInfo of "0" is treated as no description.
                    skillNode.Find("Des").GetComponent<UILabel>().text = SkillPanelLogic.NewReplaceString(skillInfo.SkillInfo == "0" ? "" : skillInfo.SkillInfo,
                                                             skillInfo.SkillData, skillData.m_petSkillLv, 0, false);
                }


                index++;
            }

            // Removes rows from the end down to the first unused index, but never row 0, so the
            // template survives even when there are no skills.
            for (int i = m_list.childCount - 1, to = Math.Max(index, 1); i >= to; i--)
            {
                Destroy(m_list.GetChild(i).gameObject);
            }

            UIScrollView scrollView = m_list.GetComponent<UIScrollView>();
            // Moves the scroll view back to its start after the rows change.
            scrollView.ResetPosition();
        }

        private void OnButtonUpdate(GameObject go)
        {
            // Opens the skill upgrade panel with the current node, which is null before the first
            // OnUpdatePet.
            RideablePetSkillUpPanel.Open(m_data);
        }
        #endregion
    }
}

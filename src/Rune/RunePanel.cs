/*
 * Drives the rune screen: four main tabs (player slots, pet slots, melt, cast) share one grid of
 * RuneBagItem bag cells and one row of bag buttons. currMainTabIndex picks which page's selection
 * a bag click, a button or a refresh works on. OnUIResLoaded finds the widgets, then a coroutine
 * builds the bag cells over several frames; until it sets hasInitItem, UpdateBag only refreshes
 * the buttons. Selections are stored as rune UIDs, with 0 meaning empty, and are looked up again
 * through RuneManager when drawn. Actions are checked locally and sent as network messages, and
 * the public UpdateUI, CheckSelectRune and CheckMeltList let outside code redraw afterwards.
 */
using Common;
using Database;
using Goods;
using PelnoTra;
using MountAndPet;
using Network;
using Network.Messages;
using System.Collections;
using System.Collections.Generic;
using UICommon;
using UniScene;
using UnityEngine;
using Res;
using Locale;

namespace Rune
{
    public class RunePanel : UIScene
    {
        /// <summary>
        /// Holds the seven property checkbox transforms of the cast page in row order, so index i
        /// here is also the row index used with the main rune's sorted random property list.
        /// InitCastComponents fills it once.
        /// </summary>
        List<Transform> listTransCB = new List<Transform>();
        /// <summary>
        /// 0 is the LeftRuneItem1 slot, which holds the main rune, and 1 is the LeftRuneItem2 slot,
        /// which holds the material. BtnFRHandler places the bag pick into whichever slot this
        /// names.
        /// </summary>
        internal int cast_currSelectedPos = 0; // 当前使用的位置
        /// <summary>
        /// The rune last picked on the cast page. It is compared against the two slot UIDs to
        /// decide whether a click places a rune, removes one or only shows tips.
        /// </summary>
        internal ulong cast_currSelectedRuneUID = 0; // 当前选中的符文
        internal ulong cast_currSelectedRuneUID1 = 0; // 当前选中1位置的符文
        internal ulong cast_currSelectedRuneUID2 = 0; // 当前选中2位置的符文
        /// <summary>
        /// Reset to 0 whenever a new main rune is placed. cast_BtnDoHandler uses it to choose which
        /// m_indexNumber is sent.
        /// </summary>
        internal int cast_currCBIndex = 0; // 当前选中的属性索引
        private Transform cast_transItem1; // 左边符文1
        private Transform cast_transItem2; // 左边符文2
        private Transform cast_transCBon; // 选中属性背景
        private UILabel cast_lblAtt1; // 属性列表
        private UILabel cast_lblAtt2; // 属性列表
        private UILabel cast_lblCost; // 花费
        /// <summary>
        /// Written by UpdateCastUI from the material rune's config and compared with the player's
        /// gold in cast_BtnDoHandler, so it only holds the current cost after a redraw.
        /// </summary>
        private int cast_cost; // 花费
        private List<Transform> melt_listTransEatItem = new List<Transform>(); // 左边吃符文栏
        /// <summary>
        /// Material UIDs in insertion order, at most 10. melt_BtnFRHandler drops the oldest one
        /// when an eleventh is added, and this list object itself is sent in U2GS_RuneMelt.
        /// </summary>
        internal List<ulong> melt_listSelectedUID = new List<ulong>(); // 吃符文的栏
        private Transform melt_transLeftRuneItem; // 左边被吃符文栏
        private Transform melt_list; // 属性list
        private UISlider melt_sliderExp; // 经验条
        private UISlider melt_sliderExpNext; // 下一级经验条
        private UILabel melt_lblExp; // 经验数值
        private UILabel melt_lblCost; // 铜币花费
        private UILabel melt_lblTips; // 提示
        private UILabel meltLevel; // 当前等级
        private UILabel meltNextLevel; // 下一级
        private UISprite meltUpIcon; // 箭头
        private UILabel meltNum; // 吃的符文数量
        /// <summary>
        /// 0 means there is no melt target; most melt actions return early or show a prompt while
        /// it is 0.
        /// </summary>
        internal ulong melt_currUID = 0; // 当前被吃的符文id
        /// <summary>
        /// melt_UnloadRune and melt_BtnFRHandler act on this UID, comparing it with melt_currUID
        /// and with the material list to decide what a click does.
        /// </summary>
        internal ulong melt_currBagUID = 0; // 当前选中的背包符文
        /// <summary>
        /// Sum of the material level costs, set by ComputeChange during UpdateMeltUI and checked
        /// against gold before melting.
        /// </summary>
        private uint melt_cost = 0; // 吃符文花费
        //--------------------------------------
        internal int currMainTabIndex = 0; // 当前处于哪个大页签 0人 1宠物 2熔炼 3铸造
        /// <summary>
        /// Chooses whose runes UpdateBag lists; switching the main tab to Player or Pet also forces
        /// it to 0 or 1.
        /// </summary>
        internal int currBagTabIndex = 0; // 当前包处于哪个页签 0人 1宠物
        /// <summary>
        /// Stays false until InitItem has created every bag cell, which keeps UpdateBag from
        /// filling a half-built listRuneBagItem.
        /// </summary>
        private bool hasInitItem = false;
        private GameObject goBtnTJXQ;
        private GameObject goBtnQBXX;
        private GameObject goBtnXX;
        private GameObject goBtnXQ;
        private GameObject goBtnFR;
        private GameObject goBtnYJFR;
        /// <summary>
        /// Filled by ShowRuneInfo and cleared on every main tab switch.
        /// </summary>
        private UILabel lblInfo;
        private UITexture textureBg;
        private GameObject goPlayerRedPoint = null;
        private GameObject goPetRedPoint = null;
        private GameObject goPlayerBagRedPoint = null;
        private GameObject goPetBagRedPoint = null;
        /// <summary>
        /// One pool sized to the larger of the player and pet grid maxima and reused for both bag
        /// tabs; UpdateBag hides cells beyond the current tab's maximum.
        /// </summary>
        private List<RuneBagItem> listRuneBagItem = new List<RuneBagItem>(); // 背包格子
       
        //------------数字类的所有变量前缀都为cast_--------------

        private string m_perPageName = "Player";

        /// <summary>
        /// 初始化铸造UI
        /// </summary>
        private void InitCastComponents()
        {
            // Called once from OnUIResLoaded. The two slot items carry parameters 0 and 1, which
            // OnClickCastRuneItem reads back as cast_currSelectedPos.
            cast_transItem1 = rootTransform.FindChild("Pages/Cast/LeftRuneItem1");
            cast_transItem2 = rootTransform.FindChild("Pages/Cast/LeftRuneItem2");
            cast_lblAtt1 = rootTransform.FindChild("Pages/Cast/SpAtt1/Lbl2").GetComponent<UILabel>();
            cast_lblAtt2 = rootTransform.FindChild("Pages/Cast/SpAtt1/Lbl3").GetComponent<UILabel>();
            cast_lblCost = rootTransform.FindChild("Pages/Cast/LblCost").GetComponent<UILabel>();
            UIEventListener.Get(rootTransform.FindChild("Pages/Cast/BtnDo").gameObject).onClick += cast_BtnDoHandler;
            UIEventListener le = UIEventListener.Get(cast_transItem1.gameObject);
            le.onClick += OnClickCastRuneItem;
            le.parameter = 0;
            le = UIEventListener.Get(cast_transItem2.gameObject);
            le.onClick += OnClickCastRuneItem;
            le.parameter = 1;
            // All seven checkboxes start hidden; UpdateCastCB shows only as many of them as the
            // main rune has random properties.
            for (int i = 0; i < 7; i++)
            {
                listTransCB.Add(rootTransform.FindChild("Pages/Cast/SpAtt1/SpCB" + i));
                le = UIEventListener.Get(listTransCB[i].gameObject);
                le.onClick += OnClickCastCB;
                le.parameter = i;
                listTransCB[i].gameObject.SetActive(false);
            }
            // The highlight starts hidden. UpdateCastCB shows it only while a main rune is placed
            // and moves it onto the chosen checkbox.
            cast_transCBon = rootTransform.FindChild("Pages/Cast/SpAtt1/SpCBon");
            cast_transCBon.gameObject.SetActive(false);

            rootTransform.Find("Pages/Cast/LeftRuneItem1/LblDesc").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.main_rune);
            rootTransform.Find("Pages/Cast/LeftRuneItem2/LblDesc").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.aid_rune);
            rootTransform.Find("Pages/Cast/SpAtt1/Lbl1").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.choose_cast_prop);
            rootTransform.Find("Pages/Cast/LblTips").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.cast_aid_rune_tips);
            rootTransform.Find("Pages/Cast/BtnDo/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.cast);

            // The melt page wires the same back handler, which returns to the tab recorded by
            // SwitchToMeltOrCast.
            UIEventListener.Get(rootTransform.Find("Pages/Cast/BackBtn").gameObject).onClick += OnClickBackBtn;
        }

        /// <summary>
        /// 清除铸造相关数据
        /// </summary>
        private void ClearCastUIData()
        {
            // cast_currSelectedRuneUID is left as it was, so the last pick can still match slot
            // checks in OnClickCastRuneItem or OnClickItem after a tab switch.
            cast_currSelectedPos = 0;
            cast_currSelectedRuneUID1 = 0;
            cast_currSelectedRuneUID2 = 0;
            cast_currCBIndex = 0;
        }

        /// <summary>
        /// 检查选中的符文是否被吃了
        /// </summary>
        public void CheckSelectRune()
        {
            // A slot whose rune GetRuneInfo no longer returns is emptied. A slot already at 0 is
            // looked up too, and it ends as 0 whether or not the lookup finds anything.
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID1);
            if (ri == null)
            {
                cast_currSelectedRuneUID1 = 0;
            }
            ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID2);
            if (ri == null)
            {
                cast_currSelectedRuneUID2 = 0;
            }
        }

        /// <summary>
        /// 更新铸造UI
        /// </summary>
        private void UpdateCastUI()
        {
            // Redraws both slots, then the main rune's property columns and checkboxes, then the
            // material cost. It reads only the stored UIDs, so it can be called after any change
            // to them.
            cast_transItem1.FindChild("SpSelected").gameObject.SetActive(cast_currSelectedPos == 0);
            cast_transItem2.FindChild("SpSelected").gameObject.SetActive(cast_currSelectedPos == 1);
            SetItemData(cast_transItem1, cast_currSelectedRuneUID1);
            SetItemData(cast_transItem2, cast_currSelectedRuneUID2);
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID1);
            if (ri != null)
            {
                if (ri.m_randProps == null)
                {
                    return;
                }
                // The list is sorted in place by m_indexNumber so that row i of the labels lines
                // up with checkbox i. cast_BtnDoHandler later indexes m_randProps of the same rune
                // with cast_currCBIndex.
                ri.m_randProps.Sort((a, b) => { return a.m_indexNumber.CompareTo(b.m_indexNumber); });
                string lblAtt1 = "";
                string lblAtt2 = "";
                // Builds two parallel newline-separated columns: names go into lblAtt1 and
                // formatted values into lblAtt2. For example, two properties give "A\nB\n" and
                // "v1\nv2\n". The value formatter gets true when the property's calc type is
                // basePoint.
                for (int i = 0; i < ri.m_randProps.Count; i++)
                {
                    CfgbattlePropInfo c = CfgbattlePropInfo.Get(ri.m_randProps[i].m_prop.m_prop);
                    string strv = UIData.GetAttributrInfo(c.display,ri.m_randProps[i].m_prop.m_value,ri.m_randProps[i].m_prop.m_calcType == (byte)E_PropType.basePoint);
                    lblAtt1 = string.Format("{0}{1}\n", lblAtt1, c.desc);
                    lblAtt2 = string.Format("{0}{1}\n", lblAtt2, strv);
                }
                cast_lblAtt1.text = lblAtt1;
                cast_lblAtt2.text = lblAtt2;
            }
            else
            {
                cast_lblAtt1.text = "";
                cast_lblAtt2.text = "";
            }
            // Also runs when ri is null, which hides every checkbox and the highlight.
            UpdateCastCB(ri);
            ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID2);
            if (ri != null)
            {
                // A material without random properties returns here before the cost is touched, so
                // cast_cost and its label keep the values from the previous redraw.
                if (ri.m_randProps == null)
                {
                    return;
                }
                Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                // The cost depends only on the material rune's config row, not on the main rune.
                cast_cost = Cfgrune_smeltcost.GetCost(r);
                UILabelTool.SetMaterial(cast_lblCost, -1, cast_cost, 0); ;
            }
            else
            {
                cast_lblCost.text = "";
            }
        }
        /// <summary>
        /// 更新铸造属性UI
        /// </summary>
        /// <param name="ri"></param>
        private void UpdateCastCB(RuneInfo ri)
        {
            // Example: with three random properties and cast_currCBIndex 1, boxes 0-2 are shown,
            // boxes 3-6 are hidden and the highlight moves onto box 1. If the index is past the
            // shown boxes, the highlight keeps its last position.
            cast_transCBon.gameObject.SetActive(ri != null);
            for (int i = 0; i < 7; i++)
            {
                if (ri == null)
                {
                    listTransCB[i].gameObject.SetActive(false);
                    continue;
                }
                if (i < ri.m_randProps.Count)
                {
                    listTransCB[i].gameObject.SetActive(true);
                    if (cast_currCBIndex == i)
                    {
                        cast_transCBon.localPosition = listTransCB[i].localPosition;
                    }
                }
                else
                {
                    listTransCB[i].gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// 设置铸造侧栏符文的数据
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="runeUID"></param>
        private void SetItemData(Transform trans, ulong runeUID)
        {
            // UID 0 blanks the slot and hides SpUsed but keeps the slot visible. Any other UID
            // must resolve in RuneManager and in Cfgrune. A quality of 0 clears the frame instead
            // of requesting a grid sprite.
            if (runeUID == 0)
            {
                trans.FindChild("LblLv").GetComponent<UILabel>().text = "";
                trans.FindChild("LblName").GetComponent<UILabel>().text = "";
                trans.FindChild("SpItem").GetComponent<UISprite>().spriteName = "";
                trans.FindChild("SpQuality").GetComponent<UISprite>().spriteName = "";
                trans.FindChild("SpUsed").gameObject.SetActive(false);
                return;
            }
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(runeUID);
            Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
            trans.FindChild("LblLv").GetComponent<UILabel>().text = "LV." + ri.m_level;
            trans.FindChild("LblName").GetComponent<UILabel>().text = "";
            UIResourPath.SetAllIcon(ResourceType.Rune, trans.FindChild("SpItem").GetComponent<UISprite>(), r.Icon.ToString());
            UISprite quailtyUI = trans.Find("SpQuality").GetComponent<UISprite>();
            if (r.quality == 0)
            {
                quailtyUI.spriteName = "";
            }
            else
            {
                UIResourPath.SetQualityBgGrid(quailtyUI, r.quality);
            }
            trans.FindChild("SpUsed").gameObject.SetActive(true);
        }
        /// <summary>
        /// 展示铸造要吃的符文
        /// </summary>
        /// <param name="index"></param>
        /// <param name="runeUID"></param>
        public void SwitchToMeltOrCast(int index, ulong runeUID)
        {
            // Records the name of the active main tab toggle so that OnClickBackBtn can switch
            // back to it, for example "Pet" when the request came from the pet page.
            m_perPageName = UIToggle.GetActiveToggle(rootTransform.Find("Tab/Player").GetComponent<UIToggle>().group).transform.gameObject.name;

            // Index 2 opens melt with runeUID as both target and bag pick. Index 3 opens cast with
            // runeUID in the main slot and moves the slot selection to the material slot, so the
            // next bag pick fills that slot. Any other index only records the page name. The UIDs
            // are assigned after the toggle switch, so if the switch runs OnMainTabChange, its
            // clear step comes first and cannot wipe them.
            switch (index)
            {
                case 2:
                    rootTransform.Find("Tab/Melt").GetComponent<UIToggle>().SetValue(true);
                    melt_currBagUID = melt_currUID = runeUID;
                    UpdateMeltUI();
                    UpdateBag();
                    break;
                case 3:
                    rootTransform.Find("Tab/Cast").GetComponent<UIToggle>().SetValue(true);
                    cast_currSelectedRuneUID = cast_currSelectedRuneUID1 = runeUID;
                    cast_currSelectedPos = 1;
                    UpdateCastUI();
                    UpdateBag();
                    break;
            }
        }

        /// <summary>
        /// Turns the recorded tab toggle back on, then redraws the cast page and the bag whichever
        /// page the button was pressed on.
        /// </summary>
        private void OnClickBackBtn(GameObject go)
        {
            rootTransform.Find("Tab/" + m_perPageName).GetComponent<UIToggle>().SetValue(true);
            UpdateCastUI();
            UpdateBag();
        }
        /// <summary>
        /// 点击铸造左侧栏
        /// </summary>
        /// <param name="go"></param>
        private void OnClickCastRuneItem(GameObject go)
        {
            // A click on the slot that is already selected never changes state. It shows tips only
            // when the current pick is the rune held in that slot.
            UIEventListener le = UIEventListener.Get(go);
            if (cast_currSelectedPos == (int)le.parameter)
            {
                // 如果点两下会弹出tips
                if (cast_currSelectedRuneUID != 0 && ((cast_currSelectedPos == 0 && cast_currSelectedRuneUID == cast_currSelectedRuneUID1) || (cast_currSelectedPos == 1 && cast_currSelectedRuneUID == cast_currSelectedRuneUID2)))
                {
                    BaseTips.Instance.RuneTipsShow(go, RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID), true, false, 0);
                }
                return;
            }
            cast_currSelectedPos = (int)le.parameter;
            cast_transItem1.FindChild("SpSelected").gameObject.SetActive(cast_currSelectedPos == 0);
            cast_transItem2.FindChild("SpSelected").gameObject.SetActive(cast_currSelectedPos == 1);
            // 铸造自己不能刷新背包
            if ((cast_currSelectedPos == 0 && cast_currSelectedRuneUID1 != 0 && cast_currSelectedRuneUID1 != cast_currSelectedRuneUID) ||
               (cast_currSelectedPos == 1 && cast_currSelectedRuneUID2 != 0 && cast_currSelectedRuneUID2 != cast_currSelectedRuneUID))
            {
                cast_currSelectedRuneUID = cast_currSelectedPos == 0 ? cast_currSelectedRuneUID1 : cast_currSelectedRuneUID2;
                UpdateBag();
            }
            else
            {
                UpdateBagBtn();
            }
        }
        /// <summary>
        ///  点击属性
        /// </summary>
        /// <param name="go"></param>
        private void OnClickCastCB(GameObject go)
        {
            // Clicking the box that is already chosen returns at once. Otherwise only the
            // checkboxes are redrawn, because the labels and the cost do not depend on the chosen
            // row.
            UIEventListener le = UIEventListener.Get(go);
            int ind = (int)le.parameter;
            if (ind == cast_currCBIndex)
            {
                return;
            }
            cast_currCBIndex = ind;
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID1);
            UpdateCastCB(ri);
        }

        /// <summary>
        /// 卸下铸造侧栏的符文
        /// </summary>
        private void cast_UnloadRune()
        {
            // Empties whichever slot holds the current pick. If the pick matches neither slot, the
            // redraw still runs but no slot changes.
            if (cast_currSelectedRuneUID1 == 0 && cast_currSelectedRuneUID2 == 0)
            {
                return;
            }
            if (cast_currSelectedRuneUID == cast_currSelectedRuneUID1)
            {
                cast_currSelectedRuneUID1 = 0;
            }
            if (cast_currSelectedRuneUID == cast_currSelectedRuneUID2)
            {
                cast_currSelectedRuneUID2 = 0;
            }
            UpdateCastUI();
            UpdateBag();
        }

        /// <summary>
        /// 铸造按钮
        /// </summary>
        /// <param name="go"></param>
        private void cast_BtnDoHandler(GameObject go)
        {
            // Checks run in this order: main rune, material rune, random properties, gold. Every
            // failure except missing properties shows a prompt, and none of them sends anything.
            if (cast_currSelectedRuneUID1 == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_chooseTarget), null, null);
                return;
            }
            if (cast_currSelectedRuneUID2 == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_chooseMelt), null, null);
                return;
            }
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID1);
            if (ri.m_randProps == null)
            {
                return;
            }
            // Gold counts as 0 when player properties are not loaded, so any positive cost then
            // fails the check.
            int goldCount = 0;
            if (LPersistentData.props != null)
            {
                goldCount = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold); ;
            }
            if (cast_cost > goldCount)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.J_2), null, null);
                return;
            }
            U2GS_RuneCast r = new U2GS_RuneCast();
            r.m_targetUID = cast_currSelectedRuneUID1;
            r.m_materialUID = cast_currSelectedRuneUID2;
            // The server receives the property's m_indexNumber, not the row number. After the sort
            // in UpdateCastUI, row 2 for example sends the third-smallest index number.
            r.m_indexNumber = ri.m_randProps[cast_currCBIndex].m_indexNumber;
            Networker.Instance.SendMessage(r);
            // The effect plays at the chosen checkbox as soon as the request is sent;
            // ShowPropEffect can play it again on the same box.
            VFXManager.Instance.PlayAt("ui/vfx_25_47", listTransCB[cast_currCBIndex].position, LayerUtils.UITop);
        }

        /// <summary>
        /// 播放铸造属性特效
        /// </summary>
        public void ShowPropEffect()
        {
            // Plays the effect only while the cast tab is open, at the checkbox of
            // cast_currCBIndex.
            if (currMainTabIndex == 3)
            {
                VFXManager.Instance.PlayAt("ui/vfx_25_47", listTransCB[cast_currCBIndex].position, LayerUtils.UITop);
            }
        }

        /// <summary>
        /// 快速放入
        /// </summary>
        /// <param name="go"></param>
        private void BtnYJFRHandler(GameObject go)
        {
            // Needs a melt target; UpdateBagBtn shows this button only on the melt tab, with a
            // target and fewer than 10 materials. The query result replaces the material list
            // rather than extending it, so materials picked earlier are dropped.
            RuneInfo arg = RuneManager.Instance.GetRuneInfo(melt_currUID);
            Cfgrune c = Cfgrune.Get((int)arg.m_runeID);
            List<RuneInfo> tmpRuneInfos = RuneManager.Instance.GetRuneByMaxQualityAndPos(2, 0, c.Type, 10, melt_currUID);
            if (tmpRuneInfos.Count == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_noRune), null, null);
                return;
            }
            melt_listSelectedUID.Clear();
            for (int i = 0; i < tmpRuneInfos.Count; i++)
            {
                melt_listSelectedUID.Add(tmpRuneInfos[i].m_runeUID);
            }
            // The bag is redrawn, then the melt page. The success prompt always follows at this
            // point, because an empty result has already returned above.
            UpdateBag();
            UpdateMeltUI();
            if (melt_listSelectedUID.Count>0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_putOk), null, null);
            }
        }

        #region 熔炼
        /// <summary>
        /// 初始化熔炼UI
        /// </summary>
        private void InitMeltComponents()
        {
            // Called once from OnUIResLoaded. The ten material cells carry parameters 0-9, which
            // match indexes into melt_listSelectedUID.
            melt_transLeftRuneItem = rootTransform.FindChild("Pages/Melt/LeftRuneItem");
            UIEventListener.Get(melt_transLeftRuneItem.gameObject).onClick += OnClickMeltRuneItem;
            melt_sliderExp = rootTransform.FindChild("Pages/Melt/SpProgress").GetComponent<UISlider>();
            melt_sliderExpNext = rootTransform.FindChild("Pages/Melt/SpProgressGetExp").GetComponent<UISlider>();
            melt_lblExp = rootTransform.FindChild("Pages/Melt/SpProgress/Label").GetComponent<UILabel>();
            melt_lblCost = rootTransform.FindChild("Pages/Melt/LblCost").GetComponent<UILabel>();
            melt_lblTips = rootTransform.FindChild("Pages/Melt/LblTips").GetComponent<UILabel>();
            melt_list = rootTransform.FindChild("Pages/Melt/SpAtt/List");
            Transform trans = rootTransform.FindChild("Pages/Melt/LevelUp");
            meltLevel = trans.Find("Cur").GetComponent<UILabel>();
            meltNextLevel = trans.Find("Next").GetComponent<UILabel>();
            meltUpIcon = trans.Find("Icon").GetComponent<UISprite>();
            meltNum = rootTransform.FindChild("Pages/Melt/MeltNum").GetComponent<UILabel>();
            for (int i = 0; i < 10; i++)
            {
                melt_listTransEatItem.Add(rootTransform.FindChild("Pages/Melt/Items/LeftRuneItem" + i));
                UIEventListener le = UIEventListener.Get(melt_listTransEatItem[i].gameObject);
                le.onClick += OnClickMeltEatRuneItem;
                le.parameter = i;
            }
            UIEventListener.Get(rootTransform.FindChild("Pages/Melt/BtnDo").gameObject).onClick += melt_BtnDoHandler;
            rootTransform.Find("Pages/Melt/SpAtt/Lbl1").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.predict_change);
            rootTransform.Find("Pages/Melt/BtnDo/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.melt);
            UIEventListener.Get(rootTransform.Find("Pages/Melt/BackBtn").gameObject).onClick += OnClickBackBtn;
        }
        /// <summary>
        /// 点击熔炼的左侧符文栏
        /// </summary>
        /// <param name="go"></param>
        private void OnClickMeltRuneItem(GameObject go)
        {
            // The first click on the target slot makes the target the bag pick; a second click,
            // while it is still the pick, shows its tips.
            if (melt_currUID == 0)
            {
                return;
            }
            if (melt_currUID == melt_currBagUID)
            {
                BaseTips.Instance.RuneTipsShow(go, RuneManager.Instance.GetRuneInfo(melt_currBagUID), true, false, 0);
            }
            melt_currBagUID = melt_currUID;
            UpdateBag();
        }
        /// <summary>
        /// 点击熔炼的吃材料的符文
        /// </summary>
        /// <param name="go"></param>
        private void OnClickMeltEatRuneItem(GameObject go)
        {
            // A click inside the filled part of the list makes that material the pick, and a
            // repeat click shows its tips. Clicks on empty cells change nothing here.
            UIEventListener le = UIEventListener.Get(go);
            int ind = (int)le.parameter;

            if (ind < melt_listSelectedUID.Count)
            {
                if (melt_listSelectedUID[ind] == melt_currBagUID)
                {
                    BaseTips.Instance.RuneTipsShow(go, RuneManager.Instance.GetRuneInfo(melt_currBagUID), true, false, 0);
                }
                melt_currBagUID = melt_listSelectedUID[ind];
                UpdateBag();
            }
            // The steps below run only while currMainTabIndex is 1. They treat ind as a slot of
            // the selected pet and either select the rune there or show its tips, as
            // OnClickPetRuneItem does.
            if (currMainTabIndex != 1)
            {
                return;
            }
            RuneInfo xInfo = RuneManager.Instance.GetRuneInfo((uint)pet_currSelectedPetId, (int)le.parameter);
            if (xInfo != null && xInfo.m_runeUID != pet_currSelectedRuneUID)
            {
                RuneBagItem item = GetRuneBagItem(pet_currSelectedRuneUID);
                if (item != null)
                {
                    item.SetSelected(false);
                }
                pet_currSelectedRuneUID = xInfo.m_runeUID;
                UpdateBagBtn();
                UpdatePetRuneUI();
                ShowRuneInfo(pet_currSelectedRuneUID);
                return;
            }
            if (xInfo != null && xInfo.m_runeUID == pet_currSelectedRuneUID)
            {
                BaseTips.Instance.RuneTipsShow(go, xInfo, true, false, 0);
            }
        }
        /// <summary>
        /// 清除熔炼的数据
        /// </summary>
        private void ClearMeltUIData()
        {
            // Empties the target and the materials but leaves melt_currBagUID set, so the previous
            // pick can still be placed by melt_BtnFRHandler.
            melt_currUID = 0;
            melt_listSelectedUID.Clear();
        }

        /// <summary>
        /// 检查熔炼列表中的符文是否被自动卸下
        /// </summary>
        public void CheckMeltList()
        {
            // The step back is needed because items are removed while walking forward. Example:
            // with [A, B, C] and B gone, i is 1 when B is removed, drops to 0, and the next pass
            // checks C at index 1.
            for (int i = 0; i < melt_listSelectedUID.Count; i++)
            {
                RuneInfo ri = RuneManager.Instance.GetRuneInfo(melt_listSelectedUID[i]);
                if (ri == null)
                {
                    melt_listSelectedUID.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }
        /// <summary>
        /// 更新熔炼ui
        /// </summary>
        private void UpdateMeltUI()
        {
            // A target that cannot be found blanks the whole page and resets melt_currUID, so
            // later clicks see no target.
            RuneInfo eatRi = RuneManager.Instance.GetRuneInfo(melt_currUID);
            if (eatRi == null)
            {
                melt_cost = 0;
                melt_currUID = 0;
                melt_sliderExp.value = 0;
                melt_sliderExpNext.value = 0;
                melt_lblExp.text = "";
                melt_lblCost.text = "";
                melt_lblTips.text = TextManager.GetText_S(TextDef.rune_chooseCastfirst);
                // 被吃符文清空
                melt_transLeftRuneItem.FindChild("LblLv").GetComponent<UILabel>().text = "";
                melt_transLeftRuneItem.FindChild("LblName").GetComponent<UILabel>().text = "";
                melt_transLeftRuneItem.FindChild("SpItem").GetComponent<UISprite>().spriteName = "";
                melt_transLeftRuneItem.FindChild("SpQuality").GetComponent<UISprite>().spriteName = "";
                // 属性清空
                for (int i = 0; i < melt_list.childCount; i++)
                {
                    melt_list.GetChild(i).gameObject.SetActive(false);
                }
                for (int i = 0; i < 10; i++)
                {
                    SetEatItemData(melt_listTransEatItem[i], 0);
                }
                return;
            }
            Cfgrune r = Cfgrune.Get((int)eatRi.m_runeID);
            uint newExp;
            uint needLv = 1;

            melt_cost = 0;
            bool isExpChange = ComputeChange(eatRi, r, out newExp, out melt_cost);
            // needLv is the exp required at the target's current level, and both sliders and the
            // label are relative to it. Example: m_exp 30, needLv 100 and materials worth 50 give
            // newExp 80, slider values 0.3 and 0.8, and the label "30[00ff00](+50)[-]/100". newExp
            // can exceed needLv; addedLevel then gives the level reached according to
            // GetAddedExpLevel.
            Cfgrune_level cr = Cfgrune_level.GetByIdAndLevel(r.exp_group_id, eatRi.m_level);
            needLv = (uint)cr.exp;
            int addedLevel = Cfgrune_level.GetAddedExpLevel(r.exp_group_id, eatRi.m_level, (int)newExp);
            melt_sliderExp.value = (float)eatRi.m_exp / needLv;
            melt_sliderExpNext.value = (float)newExp / needLv;
            melt_lblExp.text = string.Format("{0}[00ff00]{1}[-]/{2}", eatRi.m_exp, isExpChange ? "(+" + (newExp - eatRi.m_exp) + ")" : "", needLv);
            UILabelTool.SetMaterial(melt_lblCost, -1, melt_cost, 0);
            melt_lblTips.text = string.Format(TextManager.GetText_S(TextDef.rune_chooseCast), melt_listSelectedUID.Count);
            // 被吃符文
            melt_transLeftRuneItem.FindChild("LblLv").GetComponent<UILabel>().text = "LV." + eatRi.m_level;
            melt_transLeftRuneItem.FindChild("LblName").GetComponent<UILabel>().text = "";
            UIResourPath.SetAllIcon(ResourceType.Rune, melt_transLeftRuneItem.FindChild("SpItem").GetComponent<UISprite>(), r.Icon.ToString());

            UISprite quailtyUI = melt_transLeftRuneItem.FindChild("SpQuality").GetComponent<UISprite>();
            if (r.quality == 0)
            {
                quailtyUI.spriteName = "";
            }
            else
            {
                UIResourPath.SetQualityBgGrid(quailtyUI, r.quality);
            }
            List<string[]> listAtt = new List<string[]>();
            // At or above the config value rune_maxsmelt, the level is shown with the max text and
            // no arrow. Below it, the arrow and the next level appear only when materials add exp.
            if (eatRi.m_level >= Cfgglobalsetup.GetInt("rune_maxsmelt"))
            {
                meltLevel.text = string.Format(TextManager.GetText_S(TextDef.rune_lvMax), eatRi.m_level);
                meltUpIcon.gameObject.SetActive(false);
                meltNextLevel.text = "";
            }
            else
            {
                meltLevel.text = eatRi.m_level.ToString();
                meltUpIcon.gameObject.SetActive(isExpChange);
                if (isExpChange)
                {
                    meltNextLevel.text = addedLevel.ToString();
                }
                else
                {
                    meltNextLevel.text = "";
                }
            }

            // Base and random properties become [name, value] rows. When materials are chosen,
            // each value also gets a green "▶" preview computed by GetTargetAtt from the current
            // level to addedLevel.
            if (eatRi.m_baseProps != null)
            {
                for (int i = 0; i < eatRi.m_baseProps.Count; i++)
                {
                    CfgbattlePropInfo c = CfgbattlePropInfo.Get(eatRi.m_baseProps[i].m_prop);
                    string strv = UIData.GetAttributrInfo(c.display, eatRi.m_baseProps[i].m_value,eatRi.m_baseProps[i].m_calcType == (byte)E_PropType.basePoint);
                    string strve = "";
                    if (isExpChange)
                    {
                        float val = Cfgrune_level.GetTargetAtt(r.exp_group_id, eatRi.m_level, addedLevel, eatRi.m_baseProps[i].m_value);
                        strve = "▶"+UIData.GetAttributrInfo(c.display, val,eatRi.m_baseProps[i].m_calcType == (byte)E_PropType.basePoint);
                    }
                    listAtt.Add(new string[] { c.desc, strv + "[00ff00]" + strve + "[-]" });
                }
            }
            if (eatRi.m_randProps != null)
            {
                for (int i = 0; i < eatRi.m_randProps.Count; i++)
                {
                    CfgbattlePropInfo c = CfgbattlePropInfo.Get(eatRi.m_randProps[i].m_prop.m_prop);
                    string strv = UIData.GetAttributrInfo(c.display, eatRi.m_randProps[i].m_prop.m_value,eatRi.m_randProps[i].m_prop.m_calcType == (byte)E_PropType.basePoint);
                    string strve = "";
                    if (isExpChange)
                    {
                        float val = Cfgrune_level.GetTargetAtt(r.exp_group_id, eatRi.m_level, addedLevel, eatRi.m_randProps[i].m_prop.m_value);
                        strve = "▶"+UIData.GetAttributrInfo(c.display, val,eatRi.m_randProps[i].m_prop.m_calcType == (byte)E_PropType.basePoint);
                    }
                    listAtt.Add(new string[] { c.desc, strv + "[00ff00]" + strve + "[-]" });
                }
            }
            // melt_list needs at least one child, which serves as the template cloned when there
            // are more rows than children; index always equals i. Leftover children are hidden and
            // the grid repositions the visible ones.
            int index = 0;
            for (int i = 0; i < listAtt.Count; i++)
            {
                if (i >= melt_list.childCount)
                {
                    GameObject go = MonoBehaviour.Instantiate(melt_list.GetChild(0).gameObject) as GameObject;
                    go.transform.parent = melt_list;
                    UnityUtils.Reset(go.transform);
                }
                melt_list.GetChild(i).gameObject.SetActive(true);
                SetAtt(melt_list.GetChild(index), listAtt[i][0], listAtt[i][1]);
                index++;
            }
            for (int i = index; i < melt_list.childCount; i++)
            {
                melt_list.GetChild(i).gameObject.SetActive(false);
            }
            melt_list.GetComponent<UIGrid>().Reposition();
            // Shows for example "3 / 10". Cells past the material count are hidden through
            // SetEatItemData with UID 0.
            meltNum.text = melt_listSelectedUID.Count + " / " + 10;
            for (int i = 0; i < 10; i++)
            {
                if (i < melt_listSelectedUID.Count)
                {
                    SetEatItemData(melt_listTransEatItem[i], melt_listSelectedUID[i]);
                }
                else
                {
                    SetEatItemData(melt_listTransEatItem[i], 0);
                }
            }
        }
        /// <summary>
        /// 计算熔炼结果
        /// </summary>
        /// <param name="ri"></param>
        /// <param name="r"></param>
        /// <param name="outExp"></param>
        /// <param name="outCost"></param>
        /// <returns></returns>
        private bool ComputeChange(RuneInfo ri, Cfgrune r, out uint outExp, out uint outCost)
        {
            // outExp starts from the target's own exp and adds each material's GetLevelExp.
            // outCost adds each material's level cost, counting 0 when Cfgrune_level has no row.
            // Example: target exp 30 and two materials worth 20 and 30, costing 100 and 150, give
            // 80 and 250. An empty list returns false, which UpdateMeltUI reads as no change.
            // Every material UID must still resolve in RuneManager.
            outExp = ri.m_exp;
            outCost = 0;
            if (melt_listSelectedUID.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < melt_listSelectedUID.Count; i++)
            {
                RuneInfo tmp = RuneManager.Instance.GetRuneInfo(melt_listSelectedUID[i]);
                Cfgrune tmpR = Cfgrune.Get((int)tmp.m_runeID);
                outExp += (uint)Cfgrune_level.GetLevelExp(tmpR.exp_group_id, tmp.m_level, (int)tmp.m_exp);
                Cfgrune_level crtmp = Cfgrune_level.GetByIdAndLevel(tmpR.exp_group_id, tmp.m_level);
                outCost += (uint)(crtmp == null ? 0 : crtmp.cost);
            }
            return true;
        }
        /// <summary>
        /// 卸下熔炼侧边栏符文
        /// </summary>
        private void melt_UnloadRune()
        {
            // When the pick is the target, the target is removed, its bag cell unlocked and the
            // material list cleared; the full bag redraw happens only if the list held materials.
            // When the pick is a material, only that UID leaves the list and its cell is marked
            // unused. A pick that is neither changes nothing.
            if (melt_currBagUID == melt_currUID)
            {
                RuneBagItem item = GetRuneBagItem(melt_currUID);
                if (item != null)
                {
                    item.SetLocked(false);
                }
                melt_currUID = 0;
                UpdateMeltUI();
                if (melt_listSelectedUID.Count > 0)
                {
                    melt_listSelectedUID.Clear();
                    UpdateBag();
                }
                else
                {
                    UpdateBagBtn();
                }
            }
            else if (melt_listSelectedUID.Contains(melt_currBagUID))
            {
                melt_listSelectedUID.Remove(melt_currBagUID);
                RuneBagItem item = GetRuneBagItem(melt_currBagUID);
                if (item != null)
                {
                    item.SetUsed(false);
                }
                UpdateMeltUI();
                UpdateBagBtn();
            }
        }
        /// <summary>
        /// 点击熔炼按钮
        /// </summary>
        /// <param name="go"></param>
        private void melt_BtnDoHandler(GameObject go)
        {
            // Checks run in this order: target chosen, target below rune_maxsmelt, at least one
            // material, enough gold. Each failure shows a prompt and sends nothing.
            if (melt_currUID == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_chooseRight), null, null);
                return;
            }
            RuneInfo eatRi = RuneManager.Instance.GetRuneInfo(melt_currUID);
            if (eatRi.m_level >= Cfgglobalsetup.GetInt("rune_maxsmelt"))
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_lvIsMax), null, null);
                return;
            }
            if (melt_listSelectedUID.Count == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_chooseMelt), null, null);
                return;
            }
            int goldCount = 0;
            if (LPersistentData.props != null)
            {
                goldCount = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold); ;
            }
            if (melt_cost > goldCount)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.J_2), null, null);
                return;
            }
            U2GS_RuneMelt r = new U2GS_RuneMelt();
            r.m_targetRuneUID = melt_currUID;
            // The field's list itself is assigned to the message, not a new list.
            r.m_materialUIDS = melt_listSelectedUID;
            Networker.Instance.SendMessage(r);
            // The effect always plays at the first material cell.
            VFXManager.Instance.PlayAt("ui/vfx_25_47", melt_listTransEatItem[0].position, LayerUtils.UITop);
        }
        /// <summary>
        /// 设置熔炼吃符文的数据
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="runeUID"></param>
        private void SetEatItemData(Transform trans, ulong runeUID)
        {
            // UID 0 hides the whole cell, unlike SetItemData, which keeps a cast slot visible and
            // blanks it.
            if (runeUID == 0)
            {
                trans.gameObject.SetActive(false);
                return;
            }
            trans.gameObject.SetActive(true);
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(runeUID);
            Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
            trans.FindChild("LblLv").GetComponent<UILabel>().text = "LV." + ri.m_level;
            UIResourPath.SetAllIcon(ResourceType.Rune, trans.FindChild("SpItem").GetComponent<UISprite>(), r.Icon.ToString());
            UISprite quailtyUI = trans.Find("SpQuality").GetComponent<UISprite>();
            if (r.quality == 0)
            {
                quailtyUI.spriteName = "";
            }
            else
            {
                UIResourPath.SetQualityBgGrid(quailtyUI, r.quality);
            }
        }
        /// <summary>
        /// 熔炼放入
        /// </summary>
        private void melt_BtnFRHandler()
        {
            // Without a target, the pick becomes the target and the material list is emptied. With
            // a target, a pick already in the list is ignored, a maxed target or a rune of another
            // type triggers a prompt, and any other pick is appended.
            if (melt_currBagUID == 0)
            {
                return;
            }
            if (melt_currUID == 0)
            {
                melt_currUID = melt_currBagUID;
                melt_listSelectedUID.Clear();
                UpdateBag();
                UpdateMeltUI();
                return;
            }
            if (melt_listSelectedUID.Contains(melt_currBagUID))
            {
                return;
            }
            RuneInfo eatRi = RuneManager.Instance.GetRuneInfo(melt_currUID);
            if (eatRi.m_level >= Cfgglobalsetup.GetInt("rune_maxsmelt"))
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_lvIsMax), null, null);
                return;
            }
            if (RuneManager.Instance.IsSameType(melt_currUID, melt_currBagUID))
            {
                melt_listSelectedUID.Add(melt_currBagUID);
                RuneBagItem item = GetRuneBagItem(melt_currBagUID);
                if (item != null)
                {
                    item.SetUsed(true);
                }
                // 超过10个则挤掉最早放入的
                if (melt_listSelectedUID.Count > 10)
                {
                    // Example: with 10 materials, adding an eleventh marks the first one's bag
                    // cell unused and removes it, leaving 10.
                    item = GetRuneBagItem(melt_listSelectedUID[0]);
                    if (item != null)
                    {
                        item.SetUsed(false);
                    }
                    melt_listSelectedUID.RemoveAt(0);
                }
                UpdateBagBtn();
                UpdateMeltUI();
                return;
            }
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_typeTips), null, null);
        }
        
        #endregion

        /// <summary>
        /// 打开符文界面
        /// </summary>
        /// <returns></returns>
        public static RunePanel Open()
        {
            // An existing RunePanel is reactivated, which also runs its OnEnable; the prefab is
            // opened only when none is found.
            RunePanel panel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<RunePanel>("UI/Panel/Rune/RunePanel", true, true);
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }

        private void OnClose(GameObject go)
        {
            UIManager.Instance.CloseScene(this, true);
        }

        /// <summary>
        /// Order matters: every Init step must find its widgets before UpdatePlayerUI and
        /// UpdateRedPoint use them. Mathf.Max sizes one cell pool for both bag tabs, so 24 player
        /// and 32 pet grids give 32 cells. Red points are drawn once directly, then the handler is
        /// registered with RedPointManager for both rune types.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            UIManager.Instance.OpenCamera(Common.CameraType.Camera3D);
            InitComponents();
            InitPlayerComponents();
            InitPetComponents();
            InitMeltComponents();
            InitCastComponents();
            StartCoroutine(InitItem(Mathf.Max(RuneManager.Instance.playerGridMax, RuneManager.Instance.petGridMax)));
            UpdatePlayerUI();
            InitTexBg();
            UpdateRedPoint(RedPointType.RunePlayer);
            Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, new RedPointType[] { RedPointType.RunePlayer, RedPointType.RunePet });
        }

        /// <summary>
        /// Undoes OnUIResLoaded: closes the 3D camera, frees the pet model and the role model, and
        /// unregisters the same handler with the same two types. Each manager is null-checked
        /// first.
        /// </summary>
        protected override void OnPreDestroy()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.CloseCamera(Common.CameraType.Camera3D);
            }
            if (pet_petSkin != null)
            {
                EntitySkinManager.Instance.UnLoad(pet_petSkin);
                pet_petSkin = null;
            }
            if (player_roleSkin != null)
            {
                player_roleSkin.Destroy();
                player_roleSkin = null;
            }
            if (Singleton<RedPointManager>.Instance != null)
            {
                Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, new RedPointType[] { RedPointType.RunePlayer, RedPointType.RunePet });
            }
        }

        /// <summary>
        /// 刷新红点
        /// </summary>
        /// <param name="type"></param>
        private void UpdateRedPoint(RedPointType type)
        {
            // The type argument is ignored and all four markers are recomputed; on each side, the
            // main tab marker and the bag tab marker share one state.
            goPlayerRedPoint.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { RedPointType.RunePlayer }));
            goPetRedPoint.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { RedPointType.RunePet }));
            goPlayerBagRedPoint.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { RedPointType.RunePlayer }));
            goPetBagRedPoint.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { RedPointType.RunePet }));
        }

        /// <summary>
        /// 初始化公共UI
        /// </summary>
        private void InitComponents()
        {
            // All four main tab toggles report to OnMainTabChange and both bag tab toggles report
            // to OnBagTabChange; those handlers read UIToggle.current to tell which toggle
            // changed.
            goBtnTJXQ = rootTransform.Find("BgBag/BtnTJXQ").gameObject;
            goBtnQBXX = rootTransform.Find("BgBag/BtnQBXX").gameObject;
            goBtnXX = rootTransform.Find("BgBag/BtnXX").gameObject;
            goBtnXQ = rootTransform.Find("BgBag/BtnXQ").gameObject;
            goBtnFR = rootTransform.Find("BgBag/BtnFR").gameObject;
            goBtnYJFR = rootTransform.Find("BgBag/BtnYJFR").gameObject;
            lblInfo = rootTransform.Find("BgBag/InfoBg/Label").GetComponent<UILabel>();
            textureBg = rootTransform.FindChild("Bg/TexBg").GetComponent<UITexture>();
            goPlayerRedPoint = rootTransform.Find("Tab/Player/SpRP").gameObject;
            goPetRedPoint = rootTransform.Find("Tab/Pet/SpRP").gameObject;
            goPlayerBagRedPoint = rootTransform.Find("BgBag/TabPlayer/SpRP").gameObject;
            goPetBagRedPoint = rootTransform.Find("BgBag/TabPet/SpRP").gameObject;
            UIEventListener.Get(rootTransform.Find("BtnClose").gameObject).onClick += OnClose;
            UIEventListener.Get(goBtnTJXQ).onClick += BtnTJXQHandler;
            UIEventListener.Get(goBtnQBXX).onClick += BtnQBXXHandler;
            UIEventListener.Get(goBtnXX).onClick += BtnXXHandler;
            UIEventListener.Get(goBtnXQ).onClick += BtnXQHandler;
            UIEventListener.Get(goBtnFR).onClick += BtnFRHandler;
            UIEventListener.Get(goBtnYJFR).onClick += BtnYJFRHandler;
            rootTransform.Find("Tab/Player").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnMainTabChange));
            rootTransform.Find("Tab/Pet").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnMainTabChange));
            rootTransform.Find("Tab/Melt").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnMainTabChange));
            rootTransform.Find("Tab/Cast").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnMainTabChange));
            rootTransform.Find("BgBag/TabPlayer").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnBagTabChange));
            rootTransform.Find("BgBag/TabPet").GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnBagTabChange));
            rootTransform.Find("Tab/Player/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.role);
            rootTransform.Find("Tab/Pet/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.goods_mount);
            rootTransform.Find("Tab/Melt/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.melt);
            rootTransform.Find("Tab/Cast/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.cast);
            rootTransform.Find("BgBag/TabPlayer/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.role_rune);
            rootTransform.Find("BgBag/TabPet/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.pet_rune);
            rootTransform.Find("BgBag/BtnTJXQ/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.recommend_fill);
            rootTransform.Find("BgBag/BtnQBXX/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.disboard_all);
            rootTransform.Find("BgBag/BtnXX/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.fashion_down);
            rootTransform.Find("BgBag/BtnXQ/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.diamond_inlay);
            rootTransform.Find("BgBag/BtnFR/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.put);
            rootTransform.Find("BgBag/BtnYJFR/Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.quick_put);
        }

        /// <summary>
        /// 分帧创建背包格子
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private IEnumerator InitItem(int count)
        {
            // Cells are laid out four per row, 90 units apart: x = i % 4 * 90 - 134 and y = -i / 4
            // * 90 + 110, so cell 5 lands at (-44, 20). The coroutine waits a frame after cell 0
            // and after every fourth cell, spreading creation over frames.
            Transform transParent = rootTransform.Find("BgBag/Grid");
            for (int i = 0; i < count; i++)
            {
                UnityEngine.Object o = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/Rune/RuneItem", null);
                GameObject go = UnityEngine.Object.Instantiate(o) as GameObject;
                listRuneBagItem.Add(go.AddComponent<RuneBagItem>());
                go.transform.parent = transParent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(i % 4 * 90 - 134, -i / 4 * 90 + 110, 0);
                UIEventListener ls = UIEventListener.Get(go);
                ls.onClick += OnClickItem;
                ls.parameter = i;
                listRuneBagItem[i].Clear();
                if (i % 4 == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            // hasInitItem is set, and the bag filled, only once the last cell exists.
            hasInitItem = true;
            UpdateBag();
        }

        /// <summary>
        /// 刷新背包
        /// </summary>
        private void UpdateBag()
        {
            // Buttons are refreshed even before the cells exist, so they match the current tab
            // while loading.
            UpdateBagBtn();
            if (!hasInitItem)
            {
                return;
            }
            // Cells past gridMax are hidden, cells past gridCurr are shown closed, cells past the
            // rune count are empty, and the rest are filled. Example: max 24, current 16 and 10
            // runes give filled cells 0-9, empty cells 10-15 and closed cells 16-23.
            int gridCurr = currBagTabIndex == 0 ? RuneManager.Instance.playerGridCurr : RuneManager.Instance.petGridCurr;
            int gridMax = currBagTabIndex == 0 ? RuneManager.Instance.playerGridMax : RuneManager.Instance.petGridMax;
            List<RuneInfo> runeList = RuneManager.Instance.GetRuneInfoList(currBagTabIndex, true);
            for (int i = 0; i < listRuneBagItem.Count; i++)
            {
                if (i >= gridMax)
                {
                    listRuneBagItem[i].gameObject.SetActive(false);
                    continue;
                }
                listRuneBagItem[i].gameObject.SetActive(true);
                if (i >= gridCurr)
                {
                    listRuneBagItem[i].SetClosed(true);
                }
                else if (i >= runeList.Count)
                {
                    listRuneBagItem[i].Clear();
                }
                else
                {
                    listRuneBagItem[i].SetData(runeList[i], this);
                }
            }
        }

        /// <summary>
        /// 刷新背包按钮，返回tips按钮类型 0无 1镶嵌 2卸下
        /// </summary>
        /// <returns></returns>
        private int UpdateBagBtn()
        {
            // Player and pet tabs always show TJXQ and QBXX, but only when the bag tab matches the
            // main tab. On the player tab, XX shows for a pick with nonzero m_pos and XQ for a bag
            // rune of type 0. On the pet tab, XX shows when m_pos equals the selected pet and XQ
            // for a bag rune of type 1. Melt shows YJFR only with a target and fewer than 10
            // materials, cast shows none of these buttons, and FR is always hidden.
            int tipsType = 0;
            bool showTJXQ = false;
            bool showQBXX = false;
            bool showXQ = false;
            bool showXX = false;
            bool showYJFR = false;
            switch (currMainTabIndex)
            {
                case 0:
                    showTJXQ = true;
                    showQBXX = true;
                    if (currBagTabIndex == 0)
                    {
                        RuneInfo ri = RuneManager.Instance.GetRuneInfo(player_currSelectedRuneUID);
                        if (ri != null)
                        {
                            if (ri.m_pos != 0)
                            {
                                showXX = true;
                                tipsType = 2;
                            }
                            else
                            {
                                Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                                if (r.Type == 0)
                                {
                                    showXQ = true;
                                    tipsType = 1;
                                }
                            }
                        }
                    }
                    break;
                case 1:
                    showTJXQ = true;
                    showQBXX = true;
                    if (currBagTabIndex == 1)
                    {
                        RuneInfo ri = RuneManager.Instance.GetRuneInfo(pet_currSelectedRuneUID);
                        if (ri != null)
                        {
                            if (ri.m_pos == pet_currSelectedPetId)
                            {
                                showXX = true;
                                tipsType = 2;
                            }
                            else if (ri.m_pos == 0)
                            {
                                Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                                if (r.Type == 1)
                                {
                                    showXQ = true;
                                    tipsType = 1;
                                }
                            }
                        }
                    }
                    break;
                case 2:
                    if (melt_currUID != 0 && melt_listSelectedUID.Count < 10)
                    {
                        showYJFR = true;
                    }
                    break;
            }
            goBtnTJXQ.SetActive(showTJXQ);
            goBtnQBXX.SetActive(showQBXX);
            goBtnXQ.SetActive(showXQ);
            goBtnXX.SetActive(showXX);
            goBtnFR.SetActive(false);
            goBtnYJFR.SetActive(showYJFR);
            // The background texture shows only on the player and pet tabs.
            textureBg.gameObject.SetActive(currMainTabIndex == 0 || currMainTabIndex == 1);
            return tipsType;
        }

        /// <summary>
        /// 刷新当前页签
        /// </summary>
        public void UpdateUI()
        {
            switch (currMainTabIndex)
            {
                case 0:
                    UpdatePlayerUI();
                    break;
                case 1:
                    UpdatePetRuneUI();
                    break;
                case 2:
                    UpdateMeltUI();
                    break;
                case 3:
                    UpdateCastUI();
                    break;
            }
            UpdateBag();
        }

        /// <summary>
        /// 点击背包格子
        /// </summary>
        /// <param name="go"></param>
        private void OnClickItem(GameObject go)
        {
            // Empty cells do nothing. Player and pet tabs only change their pick. Melt and cast
            // tabs toggle the clicked rune into or out of their slots and suppress the tip
            // buttons. UpdateBagBtn runs before the tips open, and its return value chooses the
            // tip mode.
            RuneBagItem item = go.GetComponent<RuneBagItem>();
            if (item.runeUID == 0)
            {
                return;
            }
            ShowRuneInfo(item.runeUID);
            bool showBtn = true;
            switch (currMainTabIndex)
            {
                case 0:
                    if (player_currSelectedRuneUID != item.runeUID)
                    {
                        player_currSelectedRuneUID = item.runeUID;
                        UpdatePlayerUI();
                    }
                    break;
                case 1:
                    if (pet_currSelectedRuneUID != item.runeUID)
                    {
                        pet_currSelectedRuneUID = item.runeUID;
                        UpdatePetRuneUI();
                    }
                    break;
                case 2:
                    if (melt_currBagUID != item.runeUID)
                    {
                        melt_currBagUID = item.runeUID;
                    }
                    // Clicking a chosen material removes it, and any rune other than the target is
                    // placed through BtnFRHandler. Clicking the target itself changes nothing.
                    if (melt_listSelectedUID.Contains(melt_currBagUID))
                    {
                        melt_UnloadRune();
                    }
                    else if (melt_currUID != melt_currBagUID)
                    {
                        BtnFRHandler(null);
                    }
                    showBtn = false;
                    break;
                case 3:
                    if (cast_currSelectedRuneUID != item.runeUID)
                    {
                        cast_currSelectedRuneUID = item.runeUID;
                    }
                    // Clicking the rune in the material slot removes it, and any rune not in the
                    // main slot goes into the selected slot. Clicking the main rune changes
                    // nothing.
                    if (cast_currSelectedRuneUID == cast_currSelectedRuneUID2)
                    {
                        cast_UnloadRune();
                    }
                    else if (cast_currSelectedRuneUID != cast_currSelectedRuneUID1)
                    {
                        BtnFRHandler(null);
                    }
                    showBtn = false;
                    break;
            }
            BaseTips.Instance.RuneTipsShow(go, RuneManager.Instance.GetRuneInfo(item.runeUID), true, showBtn, UpdateBagBtn());
            UpdateBag();
        }

        /// <summary>
        /// 推荐镶嵌
        /// </summary>
        /// <param name="go"></param>
        private void BtnTJXQHandler(GameObject go)
        {
            // Reached only from the player and pet tabs, the only tabs where UpdateBagBtn shows
            // this button. The target ID is 1 on the player tab and the selected pet ID otherwise,
            // and EmbedOffBeforeOn is called with the same target and UIDs before the message is
            // sent.
            List<RuneInfo> runeList = null;
            switch (currMainTabIndex)
            {
                case 0:
                    runeList = RuneManager.Instance.GetTJXQ(1);
                    break;
                case 1:
                    runeList = RuneManager.Instance.GetTJXQ(pet_currSelectedPetId);
                    break;
            }
            if (runeList.Count == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_noRecommend), null, null);
                return;
            }
            List<ulong> uids = new List<ulong>();
            for (int i = 0; i < runeList.Count; i++)
            {
                uids.Add(runeList[i].m_runeUID);
            }
            RuneEmbedOn msg = new RuneEmbedOn();
            msg.m_runeUIDs = uids;
            msg.m_targetID = (uint)(currMainTabIndex == 0 ? 1 : pet_currSelectedPetId);
            RuneManager.Instance.EmbedOffBeforeOn(msg.m_targetID, msg.m_runeUIDs);
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// 全部卸下
        /// </summary>
        /// <param name="go"></param>
        private void BtnQBXXHandler(GameObject go)
        {
            // Sends nothing when the lookup gives null or no UIDs.
            List<ulong> uids = null;
            switch (currMainTabIndex)
            {
                case 0:
                    uids = RuneManager.Instance.GetRuneUIDs(1);
                    break;
                case 1:
                    uids = RuneManager.Instance.GetRuneUIDs(pet_currSelectedPetId);
                    break;
            }
            if (uids != null && uids.Count > 0)
            {
                U2GS_RuneEmbedOff msg = new U2GS_RuneEmbedOff();
                msg.m_runeUIDs = uids;
                Networker.Instance.SendMessage(msg);
            }
        }

        /// <summary>
        /// 卸下
        /// </summary>
        /// <param name="go"></param>
        public void BtnXXHandler(GameObject go)
        {
            // On the player and pet tabs, an embed-off is sent only for a pick worn by the shown
            // target: m_pos 1 for the player, the pet ID for a pet. On the melt and cast tabs, the
            // pick is removed from their slots locally and no message is sent.
            switch (currMainTabIndex)
            {
                case 0:
                    if (player_currSelectedRuneUID != 0 && RuneManager.Instance.GetRuneInfo(player_currSelectedRuneUID).m_pos == 1)
                    {
                        U2GS_RuneEmbedOff msg = new U2GS_RuneEmbedOff();
                        msg.m_runeUIDs = new List<ulong>();
                        msg.m_runeUIDs.Add(player_currSelectedRuneUID);
                        Networker.Instance.SendMessage(msg);
                    }
                    break;
                case 1:
                    if (pet_currSelectedPetId != 0 && pet_currSelectedRuneUID != 0 && RuneManager.Instance.GetRuneInfo(pet_currSelectedRuneUID).m_pos == pet_currSelectedPetId)
                    {
                        U2GS_RuneEmbedOff msg = new U2GS_RuneEmbedOff();
                        msg.m_runeUIDs = new List<ulong>();
                        msg.m_runeUIDs.Add(pet_currSelectedRuneUID);
                        Networker.Instance.SendMessage(msg);
                    }
                    break;
                case 2:
                    melt_UnloadRune();
                    break;
                case 3:
                    cast_UnloadRune();
                    break;
            }
        }

        /// <summary>
        /// 镶嵌
        /// </summary>
        /// <param name="go"></param>
        public void BtnXQHandler(GameObject go)
        {
            // Sends a single rune with target 1 for the player or the selected pet ID, after
            // calling EmbedOffBeforeOn with the same arguments, as BtnTJXQHandler does for several
            // runes.
            switch (currMainTabIndex)
            {
                case 0:
                    if (player_currSelectedRuneUID != 0)
                    {
                        RuneEmbedOn msg = new RuneEmbedOn();
                        msg.m_runeUIDs = new List<ulong>();
                        msg.m_runeUIDs.Add(player_currSelectedRuneUID);
                        msg.m_targetID = 1;
                        RuneManager.Instance.EmbedOffBeforeOn(msg.m_targetID, msg.m_runeUIDs);
                        Networker.Instance.SendMessage(msg);
                    }
                    break;
                case 1:
                    if (pet_currSelectedPetId != 0 && pet_currSelectedRuneUID != 0)
                    {
                        RuneEmbedOn msg = new RuneEmbedOn();
                        msg.m_runeUIDs = new List<ulong>();
                        msg.m_runeUIDs.Add(pet_currSelectedRuneUID);
                        msg.m_targetID = pet_currSelectedPetId;
                        RuneManager.Instance.EmbedOffBeforeOn(msg.m_targetID, msg.m_runeUIDs);
                        Networker.Instance.SendMessage(msg);
                    }
                    break;
            }
        }

        /// <summary>
        /// 放入
        /// </summary>
        /// <param name="go"></param>
        private void BtnFRHandler(GameObject go)
        {
            // On the cast tab the pick must have random properties. A new main rune resets the
            // chosen row to 0 and drops the material if it is the same rune or of another type. A
            // material of another type than the main rune is refused, and a material equal to the
            // main rune empties the main slot. A pick already in the selected slot does nothing.
            if (currMainTabIndex == 2)
            {
                melt_BtnFRHandler();
                return;
            }
            if (currMainTabIndex != 3)
            {
                return;
            }
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(cast_currSelectedRuneUID);
            if (ri == null || ri.m_randProps == null)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_noRandProp), null, null);
                return;
            }
            if (cast_currSelectedPos == 0 && cast_currSelectedRuneUID1 != cast_currSelectedRuneUID)
            {
                cast_currCBIndex = 0;
                cast_currSelectedRuneUID1 = cast_currSelectedRuneUID;
                if (cast_currSelectedRuneUID1 == cast_currSelectedRuneUID2)
                {
                    cast_currSelectedRuneUID2 = 0;
                }
                if (cast_currSelectedRuneUID1 != 0 && cast_currSelectedRuneUID2 != 0 && !RuneManager.Instance.IsSameType(cast_currSelectedRuneUID1, cast_currSelectedRuneUID2))
                {
                    cast_currSelectedRuneUID2 = 0;
                }
                UpdateCastUI();
                UpdateBag();
                return;
            }
            if (cast_currSelectedPos == 1 && cast_currSelectedRuneUID2 != cast_currSelectedRuneUID)
            {
                if (cast_currSelectedRuneUID1 != 0 && !RuneManager.Instance.IsSameType(cast_currSelectedRuneUID1, cast_currSelectedRuneUID))
                {
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.rune_typeTips), null, null);
                    return;
                }
                cast_currSelectedRuneUID2 = cast_currSelectedRuneUID;
                if (cast_currSelectedRuneUID1 == cast_currSelectedRuneUID2)
                {
                    cast_currSelectedRuneUID1 = 0;
                }
                UpdateCastUI();
                UpdateBag();
            }
        }

        /// <summary>
        /// 根据符文id查找背包格子
        /// </summary>
        /// <param name="runeUID"></param>
        /// <returns></returns>
        private RuneBagItem GetRuneBagItem(ulong runeUID)
        {
            // Linear search over the pool; 0, or a UID that no cell holds, returns null.
            if (runeUID == 0)
            {
                return null;
            }
            for (int i = 0; i < listRuneBagItem.Count; i++)
            {
                if (listRuneBagItem[i].runeUID == runeUID)
                {
                    return listRuneBagItem[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 切换大页签
        /// </summary>
        private void OnMainTabChange()
        {
            // Toggles report both turning off and turning on; only the one turning on is handled.
            // Every switch restores the bag view from the pet grid view and clears the info label.
            // Player and Pet force the matching bag tab and clear their pick, while Melt and Cast
            // clear their page data. The final UpdateBag sees the new currMainTabIndex.
            if (!UIToggle.current.value)
            {
                return;
            }
            GameObject goBag = rootTransform.Find("BgBag").gameObject;
            goBag.SetActive(true);
            rootTransform.Find("Pages/Pet/SpGridBg").gameObject.SetActive(false);
            rootTransform.Find("Pages/Pet/Grid").gameObject.SetActive(false);
            goBtnQHQC.SetActive(true);
            goBtnFH.SetActive(false);
            lblInfo.text = "";
            switch (UIToggle.current.name)
            {
                case "Player":
                    currBagTabIndex = 0;
                    goBag.transform.Find("TabPlayer").GetComponent<UIToggle>().SetValue(true);
                    player_currSelectedRuneUID = 0;
                    UpdatePlayerUI();
                    currMainTabIndex = 0;
                    break;
                case "Pet":
                    currBagTabIndex = 1;
                    goBag.transform.Find("TabPet").GetComponent<UIToggle>().SetValue(true);
                    pet_currSelectedRuneUID = 0;
                    currMainTabIndex = 1;
                    UpdatePetUI();
                    UpdatePetRuneUI();
                    break;
                case "Melt":
                    ClearMeltUIData();
                    UpdateMeltUI();
                    currMainTabIndex = 2;
                    break;
                case "Cast":
                    ClearCastUIData();
                    UpdateCastUI();
                    currMainTabIndex = 3;
                    break;
            }
            UpdateBag();
        }

        /// <summary>
        /// 切换背包页签
        /// </summary>
        private void OnBagTabChange()
        {
            if (!UIToggle.current.value)
            {
                return;
            }
            switch (UIToggle.current.name)
            {
                case "TabPlayer":
                    currBagTabIndex = 0;
                    break;
                case "TabPet":
                    currBagTabIndex = 1;
                    break;
            }
            UpdateBag();
        }

        /// <summary>
        /// 显示符文信息
        /// </summary>
        /// <param name="uid"></param>
        private void ShowRuneInfo(ulong uid)
        {
            // The label shows level, name coloured by quality, and power. For an unembedded rune
            // on the player or pet tab, power is compared with the rune in the slot its Subtype
            // names on that target. For example, 520 against 480 appends a green "(+40)" and 450
            // against 480 a red "(-30)"; an empty slot or equal power appends nothing.
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(uid);
            Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
            int power = RuneManager.Instance.GetRuneInfoPower(ri);
            string info = string.Format("LV.{0}  [{1}]{2}[-]  {3}:{4}", ri.m_level, GoodsValue.GetRGBColor(r.quality), r.Name, TextManager.GetText_S(TextDef.common_FightingForce), power);
            if (ri.m_pos == 0 && (currMainTabIndex == 0 || currMainTabIndex == 1))
            {
                int targetId = currMainTabIndex == 0 ? 1 : pet_currSelectedPetId;
                RuneInfo equipped = RuneManager.Instance.GetRuneInfo((uint)targetId, r.Subtype);
                int diff = equipped == null ? 0 : power - RuneManager.Instance.GetRuneInfoPower(equipped);
                if (diff != 0)
                {
                    info = string.Format("{0}([{1}]{2}[-])", info, NGUIText.EncodeColor(diff > 0 ? Color.green : Color.red), diff > 0 ? "+" + diff : diff.ToString());
                }
            }
            lblInfo.text = info;
        }

        /// <summary>
        /// 设置属性item
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="desc"></param>
        /// <param name="value"></param>
        private void SetAtt(Transform trans, string desc, string value)
        {
            UILabel lblDesc = trans.FindChild("LblDesc").GetComponent<UILabel>();
            lblDesc.text = desc;
            UILabel lblValue = trans.FindChild("LblValue").GetComponent<UILabel>();
            lblValue.text = value;
        }

        /// <summary>
        /// 加载背景图
        /// </summary>
        private void InitTexBg()
        {
            // The callback can arrive after the panel is destroyed. Unity's null check on the
            // captured panel then fails and the texture is unloaded instead of kept; otherwise it
            // is added to m_dynaUsedTextures. Either way the captured reference is dropped
            // afterwards.
            RunePanel panel = this;
            TextureLoader.AsyncLoadTexture("Textures/UI/BG_Rune", (UnityEngine.Object retObject) =>
            {
                Texture2D tex = retObject as Texture2D;
                if (panel != null)
                {
                    if (panel.textureBg != null)
                    {
                        panel.textureBg.mainTexture = tex;
                    }
                    m_dynaUsedTextures.Add(tex);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
                panel = null;
            }, 0);
        }

        //------------数字类的所有变量前缀都为pet_--------------
        internal ushort pet_currSelectedPetId = 0; // 当前选中的宠物
        /// <summary>
        /// Set from the bag or from one of the five slots. It is reset when the pet tab opens and
        /// when switching to a pet that does not wear it.
        /// </summary>
        internal ulong pet_currSelectedRuneUID = 0; // 当前选中的符文
        private GameObject pet_goPetItemPrefab;
        private List<Transform> pet_listTransAtt = new List<Transform>(); // 属性item
        private Transform pet_transPetSkinRoot; // 宠物
        private EntitySkin pet_petSkin;
        /// <summary>
        /// UpdatePetSkin reloads only when the selection differs from this ID. Starting at 0, no
        /// model is loaded while no pet is selected.
        /// </summary>
        private ushort pet_lastPetSkinId;
        /// <summary>
        /// The slot parameters 0-4 are passed with the pet ID to GetRuneInfo as slot indexes.
        /// </summary>
        private List<Transform> pet_listTransLeftRuneItem = new List<Transform>(); //5个符文
        /// <summary>
        /// Maps each slot to the player level that unlocks it, read from rune_openlv_mount;
        /// UpdatePetRuneUI needs keys 0 to 4.
        /// </summary>
        private Dictionary<int, int> pet_dictOpen = null;
        private GameObject pet_goNoRuneTips;
        /// <summary>
        /// BtnQHQCHandler and BtnFHHandler swap which of goBtnQHQC and goBtnFH is visible.
        /// </summary>
        private GameObject goBtnQHQC;
        private GameObject goBtnFH;
        /// <summary>
        ///  初始化宠物属性
        /// </summary>
        private void InitPetComponents()
        {
            goBtnQHQC = rootTransform.Find("Pages/Pet/BtnQHQC").gameObject;
            goBtnQHQC.SetActive(true);
            goBtnFH = rootTransform.Find("Pages/Pet/BtnFH").gameObject;
            goBtnFH.SetActive(false);
            UIEventListener.Get(goBtnQHQC).onClick += BtnQHQCHandler;
            UIEventListener.Get(goBtnFH).onClick += BtnFHHandler;
            pet_goNoRuneTips = rootTransform.FindChild("Pages/Pet/LblNoRuneTips").gameObject;
            pet_goPetItemPrefab = rootTransform.FindChild("Pages/Pet/Grid/PetItem").gameObject;
            pet_transPetSkinRoot = rootTransform.FindChild("Pages/Pet/PetSkinRoot/Role");
            UIEventListener.Get(rootTransform.Find("Pages/Pet/PetSkinRoot/Drag").gameObject).onDrag = OnDragPetWhirl;
            for (int i = 0; i < 5; i++)
            {
                pet_listTransLeftRuneItem.Add(rootTransform.FindChild("Pages/Pet/LeftRuneItem" + i));
                UIEventListener le = UIEventListener.Get(pet_listTransLeftRuneItem[i].gameObject);
                le.onClick += OnClickPetRuneItem;
                le.parameter = i;
            }
            // At first only the hidden template attribute row exists; UpdatePetRuneUI clones it as
            // more rows are needed.
            pet_listTransAtt.Add(rootTransform.FindChild("Pages/Pet/SpAtt/Grid/AttItem"));
            pet_listTransAtt[0].gameObject.SetActive(false);
            InitPetDictOpen();
        }
        /// <summary>
        /// 构造宠物栏解锁的字典
        /// </summary>
        private void InitPetDictOpen()
        {
            // Builds the map once per panel. Config rows of the form [slot, level] with fewer than
            // two values are skipped, and a repeated slot makes Dictionary.Add throw.
            if (pet_dictOpen != null)
            {
                return;
            }
            pet_dictOpen = new Dictionary<int, int>();
            int[][] ary = Cfgglobalsetup.GetIntArray_2d("rune_openlv_mount");
            if (ary != null)
            {
                for (int i = 0, imax = ary.Length; i < imax; i++)
                {
                    if (ary[i].Length >= 2)
                    {
                        pet_dictOpen.Add(ary[i][0], ary[i][1]);
                    }
                }
            }
        }
        /// <summary>
        /// 宠物页签开启
        /// </summary>
        private void OnEnable()
        {
            // Unity runs this each time the panel becomes active, for example when Open
            // reactivates it, and the pet model's idle loop is restarted. Before any model is
            // loaded it does nothing.
            if (pet_petSkin != null && pet_petSkin.root != null)
            {
                Animation ani = pet_petSkin.root.GetComponent<Animation>();
                if (ani != null)
                {
                    ani.wrapMode = WrapMode.Loop;
                    ani.Play("idle");
                    ani.cullingType = AnimationCullingType.BasedOnRenderers;
                }
            }
        }
        /// <summary>
        /// 拖拽宠物旋转
        /// </summary>
        private void OnDragPetWhirl(GameObject go, Vector2 delta)
        {
            if (pet_petSkin != null && pet_petSkin.root != null)
            {
                // Turns the model about its vertical axis by the negative horizontal drag;
                // dragging 10 units right turns it by -10 degrees.
                pet_petSkin.root.transform.Rotate(0, -delta.x, 0);
            }
        }
        /// <summary>
        /// 宠物左侧展示符文栏栏加载
        /// </summary>
        /// <param name="go"></param>
        private void OnClickPetRuneItem(GameObject go)
        {
            // Empty slots do nothing. Clicking a different rune makes it the pick and redraws the
            // page. Tips then open in mode 1 for an unembedded pet-type rune and in mode 2
            // otherwise, the same codes UpdateBagBtn returns.
            UIEventListener le = UIEventListener.Get(go);
            RuneInfo ri = RuneManager.Instance.GetRuneInfo((uint)pet_currSelectedPetId, (int)le.parameter);
            if (ri == null)
            {
                return;
            }
            if (ri != null && ri.m_runeUID != pet_currSelectedRuneUID)
            {
                RuneBagItem item = GetRuneBagItem(pet_currSelectedRuneUID);
                if (item != null)
                {
                    item.SetSelected(false);
                }
                pet_currSelectedRuneUID = ri.m_runeUID;
                UpdateBagBtn();
                UpdatePetRuneUI();
                ShowRuneInfo(pet_currSelectedRuneUID);
            }
            bool isUninstall = false;
            if (ri.m_pos == 0)
            {
                Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                if (r.Type == 1)
                {
                    isUninstall = true;
                }
            }
            BaseTips.Instance.RuneTipsShow(go, ri, true, true, isUninstall ? 1 : 2);
        }
        /// <summary>
        /// 更新宠物界面,这个是顶部展示
        /// </summary>
        private void UpdatePetUI()
        {
            // The pets are copied into a new list, so sorting leaves the manager's list order
            // untouched. Pets with status 2 or more come first, then higher BattleValue first; for
            // example, active pets of 900 and 1200 come out as 1200, 900, followed by the inactive
            // ones.
            List<MAPNode> omaNodeList = new List<MAPNode>();
            omaNodeList.AddRange(MAndPManager.Instance.MAPetList);
            omaNodeList.Sort((MAPNode x, MAPNode y) =>
                {//没激活的往后排，如果都没激活或都激活了，则按战斗力从高到低排列
                    if ((int)(x.Status) >= 2 && (int)(y.Status) < 2)
                    {
                        return -1;
                    }
                    else if ((int)(y.Status) >= 2 && (int)(x.Status) < 2)
                    {
                        return 1;
                    }
                    return y.BattleValue - x.BattleValue;
                });
            // Only lit, non-special pets get a cell.
            int activeCount = 0;
            for (int i = 0; i < omaNodeList.Count; i++)
            {
                if (omaNodeList[i].IsLight && !omaNodeList[i].IsSpecial)
                {
                    activeCount++;
                }
            }
            Transform trans = rootTransform.FindChild("Pages/Pet/Grid");
            if (trans.childCount < activeCount)
            {
                // New cells are placed four per row, 90 units apart: cell 5 lands at (-45, 115).
                for (int i = trans.childCount; i < activeCount; i++)
                {
                    GameObject go = GameObject.Instantiate(pet_goPetItemPrefab) as GameObject;
                    go.transform.parent = trans;
                    go.transform.localScale = Vector3.one;
                    Vector3 pos = new Vector3(90 * (i % 4) - 135, -90 * (i / 4) + 205, 0);
                    go.transform.localPosition = pos;
                }
            }
            // 刷新出战宠物
            int omaIndex = 0;
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform tmp = trans.GetChild(i);
                if (i >= activeCount)
                {
                    tmp.gameObject.SetActive(false);
                    continue;
                }
                // Skips unlit and special pets so that cell i shows the i-th eligible pet; the
                // return covers the list running out. The first eligible pet becomes the selection
                // when none is set.
                while (omaIndex < omaNodeList.Count && (!omaNodeList[omaIndex].IsLight || omaNodeList[omaIndex].IsSpecial))
                {
                    omaIndex++;
                }
                if (omaIndex >= omaNodeList.Count || !omaNodeList[omaIndex].IsLight || omaNodeList[omaIndex].IsSpecial)
                {
                    return;
                }
                if (pet_currSelectedPetId == 0)
                {
                    pet_currSelectedPetId = omaNodeList[omaIndex].ID;
                }
                tmp.gameObject.SetActive(true);
                UISprite spItem = tmp.FindChild("SpIcon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, spItem, omaNodeList[omaIndex].Icon.ToString());
                UISprite quality = tmp.GetComponent<UISprite>();
                UIResourPath.SetQualityBgGrid(quality, omaNodeList[omaIndex].Quality);
                if (omaNodeList[omaIndex].Quality >= 1)
                {
                    UIResourPath.SetQualityBgGrid(quality, omaNodeList[omaIndex].Quality);
                }
                else
                {
                    quality.spriteName = "Grid";
                }
                GameObject spSelected = tmp.FindChild("SpSelected").gameObject;
                spSelected.SetActive(omaNodeList[omaIndex].ID == pet_currSelectedPetId);
                // 参数
                UIEventListener le = UIEventListener.Get(tmp.gameObject);
                le.parameter = omaNodeList[omaIndex].ID;
                // The handler is assigned with = rather than +=, so redrawing the grid does not
                // stack handlers on reused cells.
                le.onClick = OnClickPetItem;

                omaIndex++;
            }
        }

        /// <summary>
        /// 更新宠物符文神界面
        /// </summary>
        private void UpdatePetRuneUI()
        {
            // listProps gathers the properties of every equipped rune. When the pick is a pet-type
            // rune in the bag, currSelectedBaseProp gathers a preview: the pick's properties plus
            // every equipped rune except the one in the slot its Subtype names. Example: a pick of
            // Subtype 2 with slot 2 filled previews the pick plus slots 0, 1, 3 and 4; with slot 2
            // empty, all equipped runes are added. GetStrBaseProps turns both lists into
            // name/value strings.
            List<RuneBaseProp> listProps = new List<RuneBaseProp>();
            // 当前选中
            List<RuneBaseProp> currSelectedBaseProp = null;
            bool hasSamePosProp = false;
            RuneInfo cs = RuneManager.Instance.GetRuneInfo(pet_currSelectedRuneUID);
            Cfgrune cr = null;
            if (cs != null)
            {
                if (cs.m_pos == 0)
                {
                    cr = Cfgrune.Get((int)cs.m_runeID);
                    if (cr.Type == 1)
                    {
                        currSelectedBaseProp = new List<RuneBaseProp>();
                        RuneManager.CollectBaseProps(cs.m_baseProps, currSelectedBaseProp);
                        RuneManager.CollectBaseProps(cs.m_randProps, currSelectedBaseProp);

                        RuneInfo rr = RuneManager.Instance.GetRuneInfo((uint)pet_currSelectedPetId, cr.Subtype);
                        if (rr != null)
                        {
                            hasSamePosProp = true;
                        }
                    }
                }
            }
            int playerLevel = 0;
            if (LPersistentData.props != null)
            {
                playerLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            for (int i = 0; i < 5; i++)
            {
                Transform trans = pet_listTransLeftRuneItem[i];
                Transform spLocked = trans.FindChild("SpLocked");
                Transform spSelected = trans.FindChild("SpSelected");
                // The indexer needs a config row for every slot 0-4; a slot stays locked while the
                // player level is below its value.
                if (playerLevel < pet_dictOpen[i])
                {
                    spLocked.gameObject.SetActive(true);
                    spSelected.gameObject.SetActive(false);
                    UILabel lblLv = spLocked.FindChild("Label").GetComponent<UILabel>();
                    lblLv.text = string.Format(TextManager.GetText_S(TextDef.level_unlock), pet_dictOpen[i]);
                }
                else
                {
                    spLocked.gameObject.SetActive(false);
                    UISprite item = trans.FindChild("SpItem").GetComponent<UISprite>();
                    UILabel nameLabel = trans.FindChild("LblName").GetComponent<UILabel>();
                    UILabel lv = trans.FindChild("LblLv").GetComponent<UILabel>();
                    UISprite quality = trans.FindChild("SpQuality").GetComponent<UISprite>();
                    RuneInfo ri = RuneManager.Instance.GetRuneInfo((uint)pet_currSelectedPetId, i);
                    if (ri != null)
                    {
                        spSelected.gameObject.SetActive(ri.m_runeUID == pet_currSelectedRuneUID);
                        Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                        UIResourPath.SetAllIcon(ResourceType.Rune, item, r.Icon.ToString());
                        nameLabel.text = "";
                        lv.text = "LV." + ri.m_level;
                        UIResourPath.SetQualityBgGrid(quality, r.quality);
                        RuneManager.CollectBaseProps(ri.m_baseProps, listProps);
                        RuneManager.CollectBaseProps(ri.m_randProps, listProps);
                        if (currSelectedBaseProp != null && (!hasSamePosProp || cr == null || r.Subtype != cr.Subtype))
                        {
                            RuneManager.CollectBaseProps(ri.m_baseProps, currSelectedBaseProp);
                            RuneManager.CollectBaseProps(ri.m_randProps, currSelectedBaseProp);
                        }
                    }
                    else
                    {
                        spSelected.gameObject.SetActive(false);
                        // Empty unlocked slots show a placeholder sprite numbered from 11, so slot
                        // 0 uses "runebak_11".
                        UIResourPath.SetAllIcon(ResourceType.Public, item, "runebak_" + (i + 11));
                        nameLabel.text = "";
                        lv.text = "";
                        quality.spriteName = "";
                    }
                }
            }
            // Attribute rows are reused, and extra rows are cloned from the first one and stacked
            // 40 units down, so the row at pos 3 sits at y = -120. The no-rune tip shows only when
            // no rows were written.
            Dictionary<string, string> listAtt = RuneManager.GetStrBaseProps(listProps, currSelectedBaseProp);
            int pos = 0;
            foreach (string key in listAtt.Keys)
            {
                if (pos >= pet_listTransAtt.Count)
                {
                    GameObject go = MonoBehaviour.Instantiate(pet_listTransAtt[0].gameObject) as GameObject;
                    go.transform.parent = pet_listTransAtt[0].parent;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.down * 40 * pos;
                    pet_listTransAtt.Add(go.transform);
                }
                pet_listTransAtt[pos].gameObject.SetActive(true);
                SetAtt(pet_listTransAtt[pos], key, listAtt[key]);
                pos++;
            }
            pet_goNoRuneTips.SetActive(0 == pos);
            for (int i = pos; i < pet_listTransAtt.Count; i++)
            {
                pet_listTransAtt[i].gameObject.SetActive(false);
            }

            UpdatePetSkin();

        }
        /// <summary>
        /// 显示宠物模型
        /// </summary>
        private void UpdatePetSkin()
        {
            // Reloads only when the pet changes. The old skin is unloaded first, then a new one is
            // created on the UI role layer with the body model from Cfgpet.
            if (pet_currSelectedPetId == pet_lastPetSkinId)
            {
                return;
            }
            pet_lastPetSkinId = pet_currSelectedPetId;
            if (pet_petSkin != null)
            {
                EntitySkinManager.Instance.UnLoad(pet_petSkin);
                pet_petSkin = null;
            }
            MAPNode mt = MAndPManager.Instance.GetInfoByID(pet_lastPetSkinId);
            pet_petSkin = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>((int)pet_currSelectedPetId, LayerUtils.UIRole);
            Cfgpet pt = Cfgpet.Get((int)pet_currSelectedPetId);
            pet_petSkin.SetSkinPath(SkinComponentsType.Body, pt.modelPath);
            if (pet_petSkin != null && pet_petSkin.root != null)
            {
                // The scale is 45 × UIModelScale × 1.25, so a model scale of 1 gives 56.25. On
                // screens narrower than 3:2, such as 1024×768 where 1024 < 1152, the model is
                // shifted 0.5 to the left.
                float scale = 45 * mt.UIModelScale;
                pet_transPetSkinRoot.localScale = scale * Vector3.one * 1.25f;
                pet_transPetSkinRoot.localRotation = Quaternion.Euler(0, -155, 0);
                pet_petSkin.root.parent = pet_transPetSkinRoot;
                UnityUtils.Reset(pet_petSkin.root);
                if (ScreenTool.width < ScreenTool.height * 1.5f)
                {
                    pet_petSkin.root.localPosition += new Vector3(-0.5f, 0, 0);
                }
                pet_petSkin.Play("idle", WrapMode.Loop);
            }
        }
        /// <summary>
        /// 点击宠物头像
        /// </summary>
        private void OnClickPetItem(GameObject go)
        {
            // Switching pets drops a pick that is embedded on another pet, keeps a bag rune (m_pos
            // 0) or one worn by the new pet, and then redraws the pet list and the slots.
            UIEventListener le = go.GetComponent<UIEventListener>();
            ushort omaID = (ushort)le.parameter;
            if (omaID != pet_currSelectedPetId)
            {
                pet_currSelectedPetId = omaID;
                RuneInfo ri = RuneManager.Instance.GetRuneInfo(pet_currSelectedRuneUID);
                if (ri != null)
                {
                    if (ri.m_pos != 0 && ri.m_pos != omaID)
                    {
                        pet_currSelectedRuneUID = 0;
                        UpdateBagBtn();
                    }
                }
                UpdatePetUI();
                UpdatePetRuneUI();
            }
        }
        /// <summary>
        /// 切换到全部信息页
        /// </summary>
        /// <param name="go"></param>
        private void BtnQHQCHandler(GameObject go)
        {
            // Hides the bag, shows the pet grid and swaps QHQC for FH; BtnFHHandler reverses this
            // and also refreshes the bag.
            rootTransform.Find("BgBag").gameObject.SetActive(false);
            rootTransform.Find("Pages/Pet/SpGridBg").gameObject.SetActive(true);
            rootTransform.Find("Pages/Pet/Grid").gameObject.SetActive(true);
            goBtnQHQC.SetActive(false);
            goBtnFH.SetActive(true);
        }
        /// <summary>
        /// 切换到符文简化界面
        /// </summary>
        /// <param name="go"></param>
        private void BtnFHHandler(GameObject go)
        {
            rootTransform.Find("BgBag").gameObject.SetActive(true);
            rootTransform.Find("Pages/Pet/SpGridBg").gameObject.SetActive(false);
            rootTransform.Find("Pages/Pet/Grid").gameObject.SetActive(false);
            goBtnQHQC.SetActive(true);
            goBtnFH.SetActive(false);
            UpdateBag();
        }

        //------------数字类的所有变量前缀都为player_--------------
        internal ulong player_currSelectedRuneUID = 0; // 当前选中的符文
        /// <summary>
        /// Six slots whose parameters 0-5 are passed with target 1 to GetRuneInfo as slot indexes.
        /// </summary>
        private List<Transform> player_listTransLeftRuneItem = new List<Transform>(); // 左边的符文列表
        private List<Transform> player_listTransAtt = new List<Transform>(); // 属性item
        /// <summary>
        /// Keyed by slot, each row is kept whole as [slot, unlock type, value]; UpdatePlayerUI
        /// checks type 0 against the player level and type 1 against the VIP level.
        /// </summary>
        private Dictionary<int, int[]> player_dictOpen = null; // 左侧解锁
        private Transform player_transPlayerSkinRoot;
        private PlayerSkinUI player_roleSkin;
        /// <summary>
        /// Set on the first ShowRoleSkin call so that the role model is built at most once per
        /// panel.
        /// </summary>
        private bool player_hasShowRoleSkin = false;
        private GameObject player_goNoRuneTips;
        /// <summary>
        /// 初始化玩家数据
        /// </summary>
        private void InitPlayerComponents()
        {
            player_goNoRuneTips = rootTransform.FindChild("Pages/Player/LblNoRuneTips").gameObject;
            player_transPlayerSkinRoot = rootTransform.FindChild("Pages/Player/PlayerSkinRoot/Role");
            UIEventListener.Get(rootTransform.Find("Pages/Player/PlayerSkinRoot/Drag").gameObject).onDrag += OnDragPlayerWhirl;
            for (int i = 0; i < 6; i++)
            {
                player_listTransLeftRuneItem.Add(rootTransform.FindChild("Pages/Player/LeftRuneItem" + i));
                UIEventListener le = UIEventListener.Get(player_listTransLeftRuneItem[i].gameObject);
                le.onClick += OnClickPlayerRuneItem;
                le.parameter = i;
            }
            player_listTransAtt.Add(rootTransform.FindChild("Pages/Player/SpAtt/Grid/AttItem"));
            player_listTransAtt[0].gameObject.SetActive(false);
            InitDictOpen();
        }
        /// <summary>
        /// 构造左侧的解锁统一入口
        /// </summary>
        private void InitDictOpen()
        {
            // Builds the map once per panel. Each row needs at least three values for
            // UpdatePlayerUI, and a repeated slot makes Dictionary.Add throw.
            if (player_dictOpen != null)
            {
                return;
            }
            player_dictOpen = new Dictionary<int, int[]>();
            int[][] ary = Cfgglobalsetup.GetIntArray_2d("rune_openlv_player");
            if (ary != null)
            {
                for (int i = 0, imax = ary.Length; i < imax; i++)
                {
                    int[] tmp = ary[i];
                    player_dictOpen.Add(tmp[0], tmp);
                }
            }
        }

        /// <summary>
        /// 点击玩家左侧可装备列表
        /// </summary>
        /// <param name="go"></param>
        private void OnClickPlayerRuneItem(GameObject go)
        {
            UIEventListener le = UIEventListener.Get(go);

            // The player is target 1. Apart from that, this mirrors OnClickPetRuneItem, with rune
            // type 0 deciding tip mode 1.
            RuneInfo ri = RuneManager.Instance.GetRuneInfo(1, (int)le.parameter);
            if (ri == null)
            {
                return;
            }
            if (ri != null && ri.m_runeUID != player_currSelectedRuneUID)
            {
                RuneBagItem item = GetRuneBagItem(player_currSelectedRuneUID);
                if (item != null)
                {
                    item.SetSelected(false);
                }
                player_currSelectedRuneUID = ri.m_runeUID;
                UpdateBagBtn();
                UpdatePlayerUI();
                ShowRuneInfo(player_currSelectedRuneUID);
            }
            bool isUninstall = false;
            if (ri.m_pos == 0)
            {
                Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                if (r.Type == 0)
                {
                    isUninstall = true;
                }
            }
            BaseTips.Instance.RuneTipsShow(go, ri, true, true, isUninstall ? 1 : 2);
        }
        /// <summary>
        /// 更新符文镶嵌信息栏序号11-13
        /// </summary>
        private void UpdatePlayerUI()
        {
            // Level and VIP level stay 0 when properties are not loaded, which keeps locked every
            // slot with a positive unlock value.
            int playerLevel = 0;
            int playerVipLevel = 0;
            if (LPersistentData.props != null)
            {
                playerLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
                playerVipLevel = VipManager.Instance.VipLevel;
            }
            List<RuneBaseProp> listProps = new List<RuneBaseProp>();
            // 当前选中
            List<RuneBaseProp> currSelectedBaseProp = null;
            bool hasSamePosProp = false;
            // Uses the same preview scheme as UpdatePetRuneUI, with target 1 and rune type 0.
            RuneInfo cs = RuneManager.Instance.GetRuneInfo(player_currSelectedRuneUID);
            Cfgrune cr = null;
            if (cs != null)
            {
                if (cs.m_pos == 0)
                {
                    cr = Cfgrune.Get((int)cs.m_runeID);
                    if (cr.Type == 0)
                    {
                        currSelectedBaseProp = new List<RuneBaseProp>();
                        RuneManager.CollectBaseProps(cs.m_baseProps, currSelectedBaseProp);
                        RuneManager.CollectBaseProps(cs.m_randProps, currSelectedBaseProp);

                        RuneInfo rr = RuneManager.Instance.GetRuneInfo(1, cr.Subtype);
                        if (rr != null)
                        {
                            hasSamePosProp = true;
                        }
                    }
                }
            }
            for (int i = 0; i < 6; i++)
            {
                Transform trans = player_listTransLeftRuneItem[i];
                Transform spLocked = trans.FindChild("SpLocked");
                Transform spSelected = trans.FindChild("SpSelected");
                // Example: a row [2, 1, 3] keeps slot 2 locked with the VIP unlock text until the
                // VIP level reaches 3.
                int type = player_dictOpen[i][1];
                int level = player_dictOpen[i][2];
                if ((type == 0 && playerLevel < level) || (type == 1 && playerVipLevel < level))
                {
                    spLocked.gameObject.SetActive(true);
                    spSelected.gameObject.SetActive(false);
                    UILabel lblLv = spLocked.FindChild("Label").GetComponent<UILabel>();
                    lblLv.text = type == 0 ? string.Format(TextManager.GetText_S(TextDef.level_unlock), level) : string.Format(TextManager.GetText_S(TextDef.vip_unlock), level);
                }
                else
                {
                    spLocked.gameObject.SetActive(false);
                    UISprite item = trans.FindChild("SpItem").GetComponent<UISprite>();
                    UILabel nameLabel = trans.FindChild("LblName").GetComponent<UILabel>();
                    UILabel lv = trans.FindChild("LblLv").GetComponent<UILabel>();
                    UISprite quality = trans.FindChild("SpQuality").GetComponent<UISprite>();
                    RuneInfo ri = RuneManager.Instance.GetRuneInfo(1, i);
                    if (ri != null)
                    {
                        spSelected.gameObject.SetActive(ri.m_runeUID == player_currSelectedRuneUID);
                        Cfgrune r = Cfgrune.Get((int)ri.m_runeID);
                        UIResourPath.SetAllIcon(ResourceType.Rune, item, r.Icon.ToString());
                        nameLabel.text = "";
                        lv.text = "LV." + ri.m_level;
                        UIResourPath.SetQualityBgGrid(quality, r.quality);
                        RuneManager.CollectBaseProps(ri.m_baseProps, listProps);
                        RuneManager.CollectBaseProps(ri.m_randProps, listProps);
                        if (currSelectedBaseProp != null && (!hasSamePosProp || cr == null || r.Subtype != cr.Subtype))
                        {
                            RuneManager.CollectBaseProps(ri.m_baseProps, currSelectedBaseProp);
                            RuneManager.CollectBaseProps(ri.m_randProps, currSelectedBaseProp);
                        }
                    }
                    else
                    {
                        spSelected.gameObject.SetActive(false);
                        // The placeholder numbering starts at 1 here, so slot 0 uses "runebak_1".
                        UIResourPath.SetAllIcon(ResourceType.Public, item, "runebak_" + (i + 1));
                        nameLabel.text = "";
                        lv.text = "";
                        quality.spriteName = "";
                    }
                }
            }
            Dictionary<string, string> listAtt = RuneManager.GetStrBaseProps(listProps, currSelectedBaseProp);
            int pos = 0;
            foreach (string key in listAtt.Keys)
            {
                if (pos >= player_listTransAtt.Count)
                {
                    GameObject go = MonoBehaviour.Instantiate(player_listTransAtt[0].gameObject) as GameObject;
                    go.transform.parent = player_listTransAtt[0].parent;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.down * 40 * pos;
                    player_listTransAtt.Add(go.transform);
                }
                player_listTransAtt[pos].gameObject.SetActive(true);
                SetAtt(player_listTransAtt[pos], key, listAtt[key]);
                pos++;
            }
            player_goNoRuneTips.SetActive(0 == pos);
            for (int i = pos; i < player_listTransAtt.Count; i++)
            {
                player_listTransAtt[i].gameObject.SetActive(false);
            }

            ShowRoleSkin();

        }
        /// <summary>
        /// 显示玩家头像
        /// </summary>
        private void ShowRoleSkin()
        {
            // The flag is set before the property check, so a call made while properties are
            // missing ends the attempts for this panel.
            if (player_hasShowRoleSkin)
            {
                return;
            }
            player_hasShowRoleSkin = true;
            RolePropertyComponent roleInfo = LPersistentData.props;
            if (roleInfo == null)
            {
                return;
            }
            // Equipment IDs stay 0 for empty dress slots, and only indexes 0 and 3 are passed to
            // the model; dictEquips is only checked for null.
            int[] equips = new int[4];
            Career career = (Career)roleInfo.GetBaseProp<int>(RolebaseAttribute.Career);
            Race race = (Race)roleInfo.GetBaseProp<int>(RolebaseAttribute.Race);
            Sex sex = (Sex)roleInfo.GetBaseProp<int>(RolebaseAttribute.Sex);
            int headId = roleInfo.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
            {
                Dictionary<byte, GoodsInfoBase> dictEquips = BackpackInfoManager.Instance.GetBackpackInfoByType(ContainerType.Item_Location_Dress).m_goodsOfIndex;
                if (dictEquips != null)
                {
                    for (byte i = 0; i < 4; i++)//穿戴装备
                    {
                        GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(ContainerType.Item_Location_Dress, i);
                        if (goods != null)
                            equips[i] = (int)goods.m_id;
                    }
                }
            }
            player_roleSkin = new PlayerSkinUI((int)race, (int)sex, (int)career, headId, equips[0], equips[3], PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.WingLevel), 15, "");
            if (player_roleSkin.skin.root != null)
            {
                player_roleSkin.skin.root.parent = player_transPlayerSkinRoot;
                UnityUtils.Reset(player_roleSkin.skin.root);
                // The model starts hidden; UpdatePlayerRoleSkin shows it after a short delay.
                player_roleSkin.skin.root.localScale = Vector3.one * 90;
                player_roleSkin.skin.root.gameObject.SetActive(false);
                StartCoroutine(UpdatePlayerRoleSkin());
            }
        }
        /// <summary>
        /// 玩家资源加载
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdatePlayerRoleSkin()
        {
            // Waits until the end of the frame and then half a second, shows the model, and moves
            // it along its line from the 3D camera so it sits 8 units from the camera; a model 20
            // units straight ahead ends 8 units ahead. Narrow screens then add a local offset of
            // (-25, 10, 0).
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0.5f);
            if (player_roleSkin != null && player_roleSkin.skin.root != null)
            {
                player_roleSkin.skin.root.gameObject.SetActive(true);
                Vector3 oldpos = player_roleSkin.skin.root.position;
                Vector3 campos = UIManager.Instance.Camera3D.transform.position;
                Vector3 dir = (oldpos - campos).normalized;
                player_roleSkin.skin.root.position = campos + dir * 8;
                if (ScreenTool.width < ScreenTool.height * 1.5f)
                {
                    player_roleSkin.skin.root.localPosition += new Vector3(-25, 10, 0);
                }

            }
        }
        /// <summary>
        /// 拖拽玩家旋转
        /// </summary>
        /// <param name="go"></param>
        /// <param name="delta"></param>
        private void OnDragPlayerWhirl(GameObject go, Vector2 delta)
        {
            if (player_roleSkin != null && player_roleSkin.skin.root != null)
            {
                // Uses the same rotation as the pet model: the negative horizontal drag about the
                // vertical axis.
                player_roleSkin.skin.root.transform.Rotate(0, -delta.x, 0);
            }
        }
    }
}

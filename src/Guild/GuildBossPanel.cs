/*
 * Shows the guild boss levels as a three-slot swipeable art carousel and a set of level buttons.
 * For the selected level it fills in the boss description, the fastest-guild record, the award
 * items, the player damage ranking, the top guild clear times and the player's and guild's own
 * rows. The selected level is kept in index within 1..maxindex, and every change goes through
 * ChangeIndex. ChangeIndex requests that level's guild kill ranking, redraws everything from the
 * static cached messages and copies the level to GuildBossManganer. Enter asks for confirmation,
 * then requests entry to the in-progress level if there is one, else the selected one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Daily;
using Database;
using Locale;
using UnityEngine;
using Network;
using Network.Messages;
using Common;

namespace Guild
{
    public class GuildBossPanel : MaximizeBasePanel
    {
        public static int NpcID = 5434;
        

        /// <summary>
        /// Highest level the player may enter: buttons above it show a lock and the Enter button is
        /// disabled for them. It is also the level selected when the panel loads.
        /// </summary>
        public static int CurIndex = 1;
        /// <summary>
        /// Level currently under way, 0 for none. When nonzero, its button shows the ing marker,
        /// the confirmation text names it and the entry request uses it instead of the selected
        /// level.
        /// </summary>
        public static int in_progress_index = 0;


        /// <summary>
        /// Selected level, 1-based, kept within 1..maxindex by the clamps in ChangeIndex and the
        /// Update methods.
        /// </summary>
        private int index;

        private Transform RightTop;
        private Transform LeftBottom;
        private Transform RightBottom;
        private Transform LeftTop;

        private Transform PlayerNullHint;
        private Transform GuildNullHint;

        /// <summary>
        /// Set by the drag-over event and cleared by the next Drag call, so each drag-over allows
        /// at most one slide.
        /// </summary>
        private bool isDragOver;

        private GameObject artprefab;

        /// <summary>
        /// Cached server messages read by the Update methods. panelinfo is dereferenced without a
        /// null check and loading already redraws from these, so they must be set before the panel
        /// loads.
        /// </summary>
        public static GS2U_RequestGuildBossInfo_Sync panelinfo;
        public static GS2U_MyGuildBossRank myrankinfo;
        public static GS2U_MyGuildKillBossRank guildrankinfo;
        /// <summary>
        /// Default used only until OnUIResLoaded replaces it with the guild boss config row count.
        /// </summary>
        private int maxindex = 10;


        /// <summary>
        /// Reuses an existing panel and reactivates it, otherwise loads the prefab from the given
        /// resource path.
        /// </summary>
        public static GuildBossPanel Open()
        {
            GuildBossPanel panel = UIManager.Instance.FindUISceneByType<GuildBossPanel>(true);
            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<GuildBossPanel>
                ("UI/Panel/GuildBoss/GuildBossPanel");
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }
        
        protected override void OnUIResLoaded()
        {
            // maxindex must be read before InitChangeBtn and the clamps run, since they all depend
            // on it.
            maxindex = Cfgguild_boss.rowCount;
            base.OnUIResLoaded();

            RightTop = rootTransform.FindChild("PanelOffset/Righttop");
            LeftBottom = rootTransform.FindChild("PanelOffset/LeftBottom");
            RightBottom = rootTransform.FindChild("PanelOffset/RightBottom");
            LeftTop = rootTransform.FindChild("PanelOffset/Lefttop");

            PlayerNullHint = LeftTop.FindChild("ListPanel/PlayerNull");
            PlayerNullHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_14);
            GuildNullHint = LeftTop.FindChild("ListPanel/GuildNull");
            GuildNullHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_13);

            // Drag-over arms the swipe and the following Drag consumes it, so a swipe needs both
            // events on the art area.
            UIEventListener.Get(RightTop.FindChild("Art").gameObject).onDragOver += DragOver;

            UIEventListener.Get(RightTop.FindChild("Art").gameObject).onDrag += Drag;

            // The award panel opens for the level selected at click time, because the lambda reads
            // the field rather than a captured value.
            UIEventListener.Get(RightTop.FindChild("Des/AwardBtn").gameObject).onClick += (GameObject go) =>
            {
                GuildBossAwardPanel.Open(index);
            };


       



            // Confirm runs RequirEnter and cancel does nothing. The message names the in-progress
            // level when one exists, otherwise the selected one.
            UIEventListener.Get(RightBottom.FindChild("EnterBtn").gameObject).onClick += (GameObject go) =>
            {
                ButtonInformation button1_info = new ButtonInformation();
                button1_info.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                button1_info.buttonFunc = RequirEnter;

                ButtonInformation button2_info = new ButtonInformation();
                button2_info.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                button2_info.buttonFunc = null;


                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew,
                        in_progress_index == 0
                            ? string.Format(TextManager.GetText_S(TextDef.guildboss_strings_10), GetIndexString(index))
                            : string.Format(TextManager.GetText_S(TextDef.guildboss_strings_11),GetIndexString(in_progress_index)),
                         button1_info, button2_info, 0, MsgPriority.Low, true, true);
            };
            // The daily check sets the initial state; UpdateLeftBottom checks it again on every
            // index change, so the button stays off while the activity is not valid.
            if (!Singleton<DailyManager>.Instance.CheckValid(DailyType.GuildBoss))
            {
                RightBottom.FindChild("EnterBtn").GetComponent<BoxCollider>().enabled = false;
                RightBottom.FindChild("EnterBtn/bg").GetComponent<UISprite>().color = Color.gray;
            }
            // Both prefabs are templates cloned by NGUITools.AddChild. changeBtnprefab and index
            // must be set before InitChangeBtn so the matching toggle starts on. InitArt ends in
            // ChangeIndex, which performs the first full redraw.
            artprefab = RightTop.FindChild("Art/item").gameObject;
            changeBtnprefab = LeftBottom.FindChild("ChangeBtn/item").gameObject;
            index = CurIndex;
            InitChangeBtn(maxindex);
            InitArt(index);
            IntiStaticString();
        }

        /// <summary>
        /// Sends the entry request for the selected level, or for in_progress_index when that is
        /// nonzero; the level is cast to a byte for the message.
        /// </summary>
        void RequirEnter()
        {
            U2GS_RequestEnterGuildBoss u = new U2GS_RequestEnterGuildBoss();
            u.m_rquestBosslevel = (byte)index;
            if (in_progress_index != 0)
            {
                u.m_rquestBosslevel = (byte)in_progress_index;

            }
            Networker.Instance.SendMessage(u);

        }

        /// <summary>
        /// Returns the BossClass text of the config row for a level, clamping out-of-range levels
        /// first, so 0 gives level 1's text and maxindex+1 gives the last level's.
        /// </summary>
        string GetIndexString(int para)
        {
            if (para > maxindex)
            {
                para = maxindex;
            }
            if (para < 1)
            {
                para = 1;
            }
            Cfgguild_boss info = Cfgguild_boss.Get(para);
            return info.BossClass;
        }

        /// <summary>
        /// Every selection change goes through this method. It clamps the level, asks the server
        /// for the guild kill ranking of that level, redraws from the cached messages and then
        /// publishes the level to GuildBossManganer.
        /// </summary>
        void ChangeIndex()
        {
            if (index > maxindex)
            {
                index = maxindex;
            }
            if (index < 1)
            {
                index = 1;
            }
            U2GS_MyGuildKllBossRank msg = new U2GS_MyGuildKllBossRank();
            msg.m_guildLevel = (uint)index;
            Networker.Instance.SendMessage(msg);

            UpdateInfo();

            GuildBossManganer.Instance.index = index;
            

        }

        /// <summary>
        /// Each step reads the already clamped index. The overloads of UpdatemyRank are chosen by
        /// parameter type: guildrankinfo goes to the guild version and myrankinfo to the player
        /// version.
        /// </summary>
        void UpdateInfo()
        {
          
            
            UpdateRank(panelinfo);
            UpdateRightTopString();
            UpdateLeftBottom();
            UpdateAward();
            UpdatemyRank(guildrankinfo);
            UpdatemyRank(myrankinfo);
        }

        /// <summary>
        /// Creates the three carousel slots for levels para-1, para and para+1. The temporary x
        /// values -1, 0 and 1 are set before Reposition lays the slots out. Slide and SelectIndex
        /// later expect the two side slots to lie beyond +500 and -500.
        /// </summary>
        void InitArt(int para)
        {
            for (int i = -1; i < 2; i++)
            {
                GameObject c = NGUITools.AddChild(RightTop.FindChild("Art/List").gameObject, artprefab);
                c.transform.localPosition = new Vector3(i, 0, 0);
                InitOneArt(para + i, c);
                c.gameObject.SetActive(true);
            }
            RightTop.FindChild("Art/List").GetComponent<UIGrid>().Reposition();
            ChangeIndex();
        }

        /// <summary>
        /// A swipe counts only after a drag-over and a horizontal move of at least 4 units. A
        /// rightward drag steps to the lower level and a leftward one to the higher level, never
        /// past 1 or maxindex. The flag is cleared even for short moves, so a too-small first move
        /// cancels the swipe until the next drag-over.
        /// </summary>
        void Drag(GameObject go, Vector2 para)
        {
            if (isDragOver)
            {
                int dragDistance = (int)(Math.Abs(para.x));
                if (dragDistance >= 4)
                {
                    if (para.x > 0 && index > 1)
                    {
                        Slide(true);

                    }
                    if (para.x < 0 && index < maxindex)
                    {
                        Slide(false);
                    }

                   
                }
                isDragOver = false;
            }
            
        }

        /// <summary>
        /// Scrolls the carousel one step: the slot on the far side is destroyed and a new one is
        /// added on the other side at x 1001 or -1001 for the level beyond the new index. Example:
        /// at level 3 a right slide sets index 2, drops the slot beyond +500 and adds a slot for
        /// level 1 at -1001. DestroyImmediate removes the slot before Reposition runs and before
        /// later code indexes the first three children.
        /// </summary>
        void Slide(bool isright)
        {
            Transform list = RightTop.FindChild("Art/List");
            Transform left = null;
            Transform right = null;
            for (int i = 0; i < 3; i++)
            {
                Transform t = list.GetChild(i);
                if (t.localPosition.x > 500)
                {
                    right = t;
                }
                else if (t.localPosition.x < -500)
                {
                    left = t;
                }
            }
            if (isright)
            {
                index--;
                if (right != null)
                {
                    DestroyImmediate(right.gameObject);
                }
                GameObject c = NGUITools.AddChild(RightTop.FindChild("Art/List").gameObject, artprefab);
                c.transform.localPosition = new Vector3(-1001, 0, 0);
                InitOneArt(index - 1, c);
                c.gameObject.SetActive(true);
            }
            else
            {
                index++;
                if (left != null)
                {
                    DestroyImmediate(left.gameObject);
                }
                GameObject c = NGUITools.AddChild(RightTop.FindChild("Art/List").gameObject, artprefab);
                c.transform.localPosition = new Vector3(1001, 0, 0);
                InitOneArt(index + 1, c);
                c.gameObject.SetActive(true);
            }
            RightTop.FindChild("Art/List").GetComponent<UIGrid>().Reposition();
            ChangeIndex();
        }

        void DragOver(GameObject go)
        {
            
            isDragOver = true;
        }

        /// <summary>
        /// The label shows the unclamped number, so the slots beside level 1 and maxindex read 0
        /// and maxindex+1. The background texture comes from the clamped config row.
        /// </summary>
        void InitOneArt(int index, GameObject go)
        {
            go.transform.FindChild("GameObject").GetComponent<UILabel>().text = index.ToString();
            if (index > maxindex)
            {
                index = maxindex;
            }
            if (index < 1)
            {
                index = 1;
            }
            var info = Database.Cfgguild_boss.Get(index);
            AddTextrue(info.background, go.transform);
        }

        /// <summary>
        /// Fills the description block from the selected level's guild boss and monster config
        /// rows. The best guild is read from panelinfo.m_listFastrecord at position index-1 and
        /// falls back to three dashes when the list is missing or shorter than the level.
        /// </summary>
        void UpdateRightTopString()
        {
            if (index > maxindex)
            {
                index = maxindex;
            }
            if (index < 1)
            {
                index = 1;
            }
            var info = Database.Cfgguild_boss.Get(index);
            Database.Cfgmonster baseinfo = Database.Cfgmonster.Get(info.monsterID);
            RightTop.FindChild("Des/Name/Index").GetComponent<UILabel>().text = info.BossClass;
            RightTop.FindChild("Des/Name").GetComponent<UILabel>().text = baseinfo.ShowName;
            RightTop.FindChild("Des/time").GetComponent<UILabel>().text = 
                Cfgdailyinterface_index.Get(106).begintime;
            RightTop.FindChild("Des/des").GetComponent<UILabel>().text = info.boss_describe;
   
            RightTop.FindChild("Des/bestGuild").GetComponent<UILabel>().text =
                (panelinfo.m_listFastrecord != null && index <= panelinfo.m_listFastrecord.Count
                    ? panelinfo.m_listFastrecord[index-1].m_guildname
                    : "---");
            // Stores the level on the award button's listener; the click handler itself reads the
            // index field.
            UIEventListener.Get(RightTop.FindChild("Des/AwardBtn").gameObject).parameter = index;
        }

        /// <summary>
        /// Shows the player damage list only when the cached info is for the selected level;
        /// otherwise the hint is shown and the rows are removed. New rows are cloned from the
        /// ListPanel/item template, numbered from 1 and then placed by RankPanelGrid.
        /// </summary>
        void UpdateRank(GS2U_RequestGuildBossInfo_Sync info)
        {
            List<GuildHurtList> rank = info.m_listHurtList;
            if (info.m_hurtBosslevel != index)
            {
                PlayerNullHint.GetComponent<UILabel>().enabled = true;
                for (int i = 0; i < LeftTop.FindChild("ListPanel/PlayerList").childCount; i++)
                {
                    // Destroy is deferred to the end of the frame, so childCount stays fixed while
                    // this loop runs.
                    Destroy(LeftTop.FindChild("ListPanel/PlayerList").GetChild(i).gameObject);
                }
                return;
            }
            if (rank != null)
            {
                PlayerNullHint.GetComponent<UILabel>().enabled = false;
                for (int i = 0; i < rank.Count; i++)
                {
                    GameObject item = NGUITools.AddChild(LeftTop.FindChild("ListPanel/PlayerList").gameObject, LeftTop.FindChild("ListPanel/item").gameObject);
                    item.transform.FindChild("Rank").GetComponent<UILabel>().text = (i+1).ToString();
                    item.transform.FindChild("Name").GetComponent<UILabel>().text = rank[i].m_name;
                    item.transform.FindChild("Value").GetComponent<UILabel>().text = GetHurt(rank[i].m_hurt);
                    item.SetActive(true);
                }
                RankPanelGrid(LeftTop.FindChild("ListPanel/PlayerList"));

            }
            else
            {
                PlayerNullHint.GetComponent<UILabel>().enabled = true;
            }
          
          
        }
        /// <summary>
        /// Shared with GuildBossRankPanel. The damage value is truncated to an unsigned integer
        /// before UIData.GetStrNum formats it.
        /// </summary>
        public static string GetHurt(double value)
        {
            return UIData.GetStrNum((ulong)value, 4);
        }

        /// <summary>
        /// Formats a duration as minutes and seconds, e.g. 125 gives 2分5秒.
        /// </summary>
        string GetTimeString(ulong seconds)
        {
            return string.Format("{0}分{1}秒", (int)seconds / 60, (int)seconds%60);
        }
        /// <summary>
        /// Reads the static myrankinfo, not its parameter, and changes nothing unless that message
        /// exists with damage above zero. Each label shows a value only when panelinfo is for the
        /// selected level, otherwise a dash.
        /// </summary>
        public void UpdatemyRank(GS2U_MyGuildBossRank info)
        {
            if (myrankinfo != null && myrankinfo.m_myhurt > 0)
            {
                Transform player = LeftTop.FindChild("ListPanel/MyPlayerRank");
                player.FindChild("Rank").GetComponent<UILabel>().text = panelinfo.m_hurtBosslevel == index ?
                    string.Format(TextManager.GetText_S(TextDef.common_Arena_RankShow), myrankinfo.m_rank) : "-";
                player.FindChild("Value").GetComponent<UILabel>().text = panelinfo.m_hurtBosslevel == index ?
                   GetHurt(myrankinfo.m_myhurt) : "-";
                player.FindChild("Name").GetComponent<UILabel>().text = panelinfo.m_hurtBosslevel == index ?
                    PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name) : "-";
            }
        }
         /// <summary>
         /// Fills the top guild list by reusing existing rows, cloning extra ones from the template
         /// and hiding leftovers. For example, 4 entries over 6 rows fill rows 0-3 and hide rows 4
         /// and 5. The list comes from the parameter, while the guard and the own-guild row use the
         /// static guildrankinfo. That row shows rank, clear time and guild name only when its time
         /// is above zero.
         /// </summary>
         public void UpdatemyRank(GS2U_MyGuildKillBossRank info)
                {
                    if (guildrankinfo != null)
                    {
                        List<GuildFastrecord> rank = info.m_listTopTenGuildList;
                        if (rank != null)
                        {
                            GuildNullHint.GetComponent<UILabel>().enabled = false;
                            int i = 0;
                            for (; i < rank.Count; i++)
                            {
                                GameObject item;
                                if (i < LeftTop.FindChild("ListPanel/GuildList").childCount)
                                {
                                    item = LeftTop.FindChild("ListPanel/GuildList").GetChild(i).gameObject;
                                }
                                else
                                {
                                    item = NGUITools.AddChild(LeftTop.FindChild("ListPanel/GuildList").gameObject,
                                        LeftTop.FindChild("ListPanel/item").gameObject);
                                }
                                item.transform.FindChild("Rank").GetComponent<UILabel>().text = (i + 1).ToString();
                                item.transform.FindChild("Name").GetComponent<UILabel>().text = rank[i].m_guildname;
                                item.transform.FindChild("Value").GetComponent<UILabel>().text = GetTimeString(rank[i].m_useTime);
                                item.SetActive(true);


                            }
                            // Rows past the entry count are hidden rather than destroyed, so a
                            // later update can reuse them.
                            for (; i < LeftTop.FindChild("ListPanel/GuildList").childCount; i++)
                            {
                                LeftTop.FindChild("ListPanel/GuildList").GetChild(i).gameObject.SetActive(false);
                            }


                            RankPanelGrid(LeftTop.FindChild("ListPanel/GuildList"));
                        }
                        else
                        {
                            GuildNullHint.GetComponent<UILabel>().enabled = true;
                            for (int i = 0; i < LeftTop.FindChild("ListPanel/GuildList").childCount; i++)
                            {
                                Destroy(LeftTop.FindChild("ListPanel/GuildList").GetChild(i).gameObject);
                            }
                        }

                        Transform myGuild = LeftTop.FindChild("ListPanel/MyGuildRank");
                        myGuild.FindChild("Rank").GetComponent<UILabel>().text = guildrankinfo.m_ustime > 0
                            ? string.Format(TextManager.GetText_S(TextDef.common_Arena_RankShow), guildrankinfo.m_rank)
                            : "-";
                        myGuild.FindChild("Value").GetComponent<UILabel>().text = guildrankinfo.m_ustime > 0
                            ? GetTimeString(guildrankinfo.m_ustime)
                            : "-";
                        myGuild.FindChild("Name").GetComponent<UILabel>().text = guildrankinfo.m_ustime > 0
                            ? GuildManager.Instance.guildName
                            : "-";
                    }
                }

        /// <summary>
        /// Lays rows out top-down. The first three rows are 60 apart and show a medal sprite
        /// Rank_0_0 to Rank_0_2 instead of the number; later rows are 35 apart starting below 135.
        /// Example: rows 0 to 4 land at y 0, -60, -120, -170, -205.
        /// </summary>
        void RankPanelGrid(Transform list)
        {
            for (int i = 0; i < list.childCount; i++)
            {
                int height = i < 3 ? i * 60 : 135 + (i - 3 + 1) * 35;
                list.GetChild(i).localPosition = new Vector3(0, -height, 0);
                list.GetChild(i).FindChild("Rank").GetComponent<UILabel>().enabled = i >= 3 ? true : false;
                list.GetChild(i).FindChild("Rank/Sprite").gameObject.SetActive(i < 3);
                if (i < 3)
                {
                    list.GetChild(i).FindChild("Rank/Sprite").GetComponent<UISprite>().spriteName = "Rank_0_" + (i).ToString();
                }
            }
        }

        private GameObject changeBtnprefab; 
        /// <summary>
        /// Adds one button per level 1..maxindex in level order, which UpdateLeftBottom relies on
        /// when it picks child index-1.
        /// </summary>
        void InitChangeBtn(int maxindex)
        {

            for (int i = 0; i < maxindex; i++)
            {
                GameObject c = NGUITools.AddChild(LeftBottom.FindChild("ChangeBtn/list").gameObject, changeBtnprefab);
                c.transform.localPosition = new Vector3(i, 0, 0);
                InitOneChangeBtn(i+1, c.gameObject);
                c.gameObject.SetActive(true);
            }
            LeftBottom.FindChild("ChangeBtn/list").GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Stores the 1-based level as the listener parameter that SelectIndex reads. Levels above
        /// CurIndex hide their labels and show the lock, the in-progress level shows its ing
        /// marker, and the selected level's toggle starts on.
        /// </summary>
        void InitOneChangeBtn(int index, GameObject tran)
        {
            UIEventListener.Get(tran).parameter = index;
            UIEventListener.Get(tran).onClick += SelectIndex;
            if (index > maxindex)
            {
                index = maxindex;
            }
            if (index < 1)
            {
                index = 1;
            }
            string name = Database.Cfgguild_boss.Get(index).BossClass;
            tran.transform.FindChild("bg/label").GetComponent<UILabel>().text = name;
            tran.transform.FindChild("selected/label").GetComponent<UILabel>().text = name;
            if (index > CurIndex)
            {
                tran.transform.FindChild("bg/label").gameObject.SetActive(false);
                tran.transform.FindChild("selected/label").gameObject.SetActive(false);
                tran.transform.FindChild("ing/label").gameObject.SetActive(false);
                tran.transform.FindChild("lock").gameObject.SetActive(true);
            }
            if (index == in_progress_index)
            {
                tran.transform.FindChild("ing").gameObject.SetActive(true);
            }
            if (index == this.index)
            {
                tran.transform.GetComponent<UIToggle>().value = true;
            }
        }

        /// <summary>
        /// Clicking the level already selected does nothing. Otherwise the three carousel slots are
        /// refilled around the new level without being moved. This assumes the list holds exactly
        /// three children, with one beyond +500 and one beyond -500.
        /// </summary>
        void SelectIndex(GameObject go)
        {
            if ((int)UIEventListener.Get(go).parameter == index)
            {
                return;
            }
            index = (int)UIEventListener.Get(go).parameter;
            Transform list = RightTop.FindChild("Art/List");
            Transform left = null;
            Transform right = null;
            Transform middle = null;
            for (int i = 0; i < 3; i++)
            {
                Transform t = list.GetChild(i);
                if (t.localPosition.x > 500)
                {
                    right = t;
                }
                else if (t.localPosition.x < -500)
                {
                    left = t;
                }
                else
                {
                    middle = t;
                }
            }
            InitOneArt(this.index, middle.gameObject);
            InitOneArt(this.index + 1, right.gameObject);
            InitOneArt(this.index - 1, left.gameObject);
            ChangeIndex();
           
        }

        /// <summary>
        /// Turns on the selected level's toggle. It enables the Enter button only for levels up to
        /// CurIndex while the daily activity is valid; a disabled button has no collider and a gray
        /// background.
        /// </summary>
        void UpdateLeftBottom()
        {
            var list = LeftBottom.FindChild("ChangeBtn/list");
            // Requires index within 1..maxindex; every caller clamps first.
            list.GetChild(index -1 ).GetComponent<UIToggle>().value = true;
            if (index > CurIndex || !Singleton<DailyManager>.Instance.CheckValid(DailyType.GuildBoss))
            {
                RightBottom.FindChild("EnterBtn").GetComponent<BoxCollider>().enabled = false;
                RightBottom.FindChild("EnterBtn/bg").GetComponent<UISprite>().color = Color.gray;
            }
            else
            {
                RightBottom.FindChild("EnterBtn").GetComponent<BoxCollider>().enabled = true;
                RightBottom.FindChild("EnterBtn/bg").GetComponent<UISprite>().color = Color.white;
            }
        }
        /// <summary>
        /// Replaces the award row with the selected level's activityreward items, spaced 90 apart,
        /// so the third item sits at x 180. Items for which SetTipsItem returns null are skipped
        /// but still take up their slot.
        /// </summary>
        void UpdateAward()
        {
            if (index > maxindex)
            {
                index = maxindex;
            }
            if (index < 1)
            {
                index = 1;
            }
            var info = Cfgguild_boss.Get(index);
            int[] showitem = info.activityreward;
            Transform list = RightBottom.FindChild("award/list");
            for (int i = 0; i < list.childCount; i++)
            {
                Destroy(list.GetChild(i).gameObject);
            }


            for (int i = 0; i < showitem.Length; i++)
            {
                GameObject item = ItemSet.SetTipsItem(list.gameObject, showitem[i], 0);
                if (item != null)
                {
                    item.transform.localPosition = new Vector3(i*90, 0f, 0f);
                }
            }
            // RequirEnter reads the index field, not this parameter.
            UIEventListener.Get(RightBottom.FindChild("EnterBtn").gameObject).parameter = index;
        }

        /// <summary>
        /// Sets the labels whose text does not depend on the selected level.
        /// </summary>
        void IntiStaticString()
        {
            LeftTop.FindChild("hint").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_6);
            RightTop.FindChild("Des/bestGuild/title").GetComponent<UILabel>().text =
               TextManager.GetText_S(TextDef.guildboss_strings_7);
        }



        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
        }


        /// <summary>
        /// Loads a texture asynchronously. The callback can run after trans or the panel is gone,
        /// which is why trans and its UITexture are null-checked before use.
        /// </summary>
        private void AddTextrue(string path, Transform trans)
        {
            TextureLoader.AsyncLoadTexture(path, (retObject)=>
            {
                var t2d = retObject as Texture2D;
                if (t2d != null)
                {
                    //刷新ui需要判断ui界面是否已经销毁,销毁了就不需要刷新ui就直接释放texture
                    //目前是根据m_dynaUsedTextures判断，目前界面销毁会释放dynaUsedTypes这个容器
                    if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        m_dynaUsedTextures.Add(t2d);

                        if (trans != null)
                        {
                            var uit = trans.GetComponent<UITexture>();
                            if (uit != null)
                            {
                                uit.mainTexture = t2d;
                            }
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref t2d);
                    }
                }
            });
        }


    }
}

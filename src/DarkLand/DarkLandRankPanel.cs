/*
 * Shows player ranking lists in three tabs: two per-camp lists and a merged list of both. Open
 * finds or opens the scene, stores the ranking message and clears the cached merged list. It then
 * selects the tab for the local player's camp. Either it draws that list directly or it turns the
 * tab's toggle on, which raises OnChoiceType. Every tab goes through DisplayList, which reuses
 * rows by name, hides leftovers and refreshes the separate "My" row through DisplayOne. The merged
 * list is sorted by DarkLandRankComparer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace DarkLand
{
    public class DarkLandRankPanel : UIScene
    {
        /// <summary>
        /// List containers found in OnUIResLoaded: index 0 holds camp 1, index 1 holds camp 2 and
        /// index 2 holds the merged list.
        /// </summary>
        private Transform[] m_listAry = new Transform[3];
        /// <summary>
        /// Tab toggles whose indices match m_listAry; OnChoiceType maps a toggle back to its list
        /// by comparing against these entries.
        /// </summary>
        public UIToggle[] toggleAry = new UIToggle[3];
        
        /// <summary>
        /// Hidden template row, cloned for every list row; its labels' colors are also the default
        /// colors a row returns to when it is not highlighted.
        /// </summary>
        private Transform m_node;
        /// <summary>
        /// Ranking message from the last Open call; OnChoiceType returns without drawing while it
        /// is null.
        /// </summary>
        private Network.Messages.GS2U_DarknessRank RankInfo;
        private List<Network.Messages.DarknessPlayerRank> m_rankListAll = new List<Network.Messages.DarknessPlayerRank>();

        /// <summary>
        /// Rank info is assigned after the scene is found or opened, so a reopened panel shows the
        /// new data rather than the old.
        /// </summary>
        public static DarkLandRankPanel Open(Network.Messages.GS2U_DarknessRank rankInfo)
        {
            DarkLandRankPanel uiScene =
         Common.UIManager.Instance.FindUISceneByType<DarkLandRankPanel>(false);
            if (uiScene == null)
            {
                uiScene = Common.UIManager.Instance.OpenScene<DarkLandRankPanel>(@"UI/Panel/DarkLand/DarkLandRankPanel");

            }
            else
            {
                uiScene.gameObject.SetActive(true);
            }
            uiScene.RankInfo = rankInfo;
            // Clearing the cache forces the merged tab to rebuild from the new message the next
            // time it is chosen.
            uiScene.m_rankListAll.Clear();
            // Camp 1 is the default when the player's camp is unknown; any camp value other than 1
            // selects tab index 1 and the camp 2 list.
            byte camp = 1;
            Network.Messages.GS2U_DarknessCamp info = Singleton<DarkLandLogic>.Instance.MyDarkCamp;
            if (info != null)
            {
                camp = info.m_camp;
            }

            // In NGUI, setting a toggle that is already on to true raises no change event, so in
            // that case the list is drawn here; otherwise setting the value fires OnChoiceType,
            // which draws it.
            if (uiScene.toggleAry[camp == 1 ? 0:1].value)
            {
                uiScene.DisplayList(uiScene.m_listAry[camp == 1 ? 0:1], camp == 1 ? rankInfo.m_camp1 : rankInfo.m_camp2);
            }
            else
            {
                uiScene.toggleAry[camp == 1 ? 0:1].value = true;
            }

            return uiScene;

        }

        /// <summary>
        /// Binds the close button, hides the template and collects the three lists and toggles by
        /// index, so "List{i}" pairs with "Option/{i}". Only tabs 0 and 1 get camp-name labels
        /// here.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            UIEventListener.Get(rootTransform.Find(@"Anchor/ButtonClose").gameObject).onClick = OnClose;
            m_node = rootTransform.Find("Anchor/Content/Templet");
            m_node.gameObject.SetActive(false);

            for (int i = 0; i < 3; i++)
            {
                m_listAry[i] = rootTransform.Find(string.Format("Anchor/Content/List{0}", i));
                toggleAry[i] = rootTransform.Find(string.Format("Anchor/Option/{0}", i)).GetComponent<UIToggle>();
                // All three toggles share one handler, which uses UIToggle.current to tell which
                // tab changed.
                toggleAry[i].GetComponent<UIToggle>().onChange.Add(new EventDelegate(OnChoiceType));
            }

            rootTransform.Find("Anchor/Option/0/Checkmark/Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.darkLandCampName1);
            rootTransform.Find("Anchor/Option/0/Background/Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.darkLandCampName1);
            rootTransform.Find("Anchor/Option/1/Checkmark/Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.darkLandCampName2);
            rootTransform.Find("Anchor/Option/1/Background/Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.darkLandCampName2);
            
        }

        /// <summary>
        /// Destroys every row cloned into the three lists and drops the merged cache.
        /// </summary>
        protected override void OnPreDestroy()
        {
            for (int i = 0; i < m_listAry.Length; i++)
            {
                Transform trans = m_listAry[i];
                for (int n = trans.childCount - 1; n >= 0; n--)
                {
                    Destroy(trans.GetChild(n).gameObject);
                }
            }
            m_rankListAll.Clear();
            m_rankListAll = null;
        }

        private void OnClose(GameObject go)
        {
            Common.UIManager.Instance.CloseScene(this);
        }

        /// <summary>
        /// Runs both when a toggle turns on and when it turns off; only the toggle that became
        /// active redraws its list.
        /// </summary>
        private void OnChoiceType()
        {
            if (RankInfo == null)
            {
                return;
            }
            UIToggle toggle = UIToggle.current;
            if (toggle.value)
            {
                if (toggle == toggleAry[0])
                {
                    DisplayList(m_listAry[0], RankInfo.m_camp1);
                }
                else if (toggle == toggleAry[1])
                {
                    DisplayList(m_listAry[1], RankInfo.m_camp2);
                }
                else if (toggle == toggleAry[2])
                {
                    // The merged list is built once per Open and cached until the next Open.
                    if (m_rankListAll.Count == 0)
                    {
                        if (RankInfo.m_camp1 != null)
                        {
                            m_rankListAll.AddRange(RankInfo.m_camp1);
                        }
                        if (RankInfo.m_camp2 != null)
                        {
                            m_rankListAll.AddRange(RankInfo.m_camp2);
                        }
                        // For example, with camp 1 = [A 300] and camp 2 = [B 500], the merged and
                        // sorted list is [B, A].
                        m_rankListAll.Sort(new DarkLandRankComparer());
                    }
                    DisplayList(m_listAry[2], m_rankListAll);
                }
            }
        }

        /// <summary>
        /// Rows are reused by name ("0", "1", ...), so a redraw overwrites existing rows instead of
        /// creating new ones. Rows left over from a longer earlier list are hidden.
        /// </summary>
        private void DisplayList(Transform list, List<Network.Messages.DarknessPlayerRank> ary)
        {
            // Only the merged list shows its own position as the rank; the camp lists pass -1 so
            // DisplayOne shows the server's m_rank.
            bool isRank = list == m_listAry[2];
            // The local player's role ID is used to highlight that player's row and to fill the
            // "My" row.
            ulong roleId = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            Network.Messages.DarknessPlayerRank self = null;
            int myIndex = 0;
            int index = 0;
            float height = m_node.GetComponent<BoxCollider>().size.y;
            int center = (int)(list.GetComponent<UIPanel>().baseClipRegion.w / 2);
            int offset = (int)(height / 2);
            for (int i = 0; ary != null && i < ary.Count; i++)
            {
                Network.Messages.DarknessPlayerRank info = ary[i];
                // Rows are looked up by their position name, so row "2" is always the third entry.
                Transform node = list.Find(index.ToString());
                if (node == null)
                {
                    GameObject go = UnityEngine.GameObject.Instantiate(m_node.gameObject) as GameObject;
                    node = go.transform;
                    node.name = index.ToString();
                    node.parent = list;
                    node.localScale = Vector3.one;
                }
                // Position is only a placeholder; UIGrid.Reposition below lays out all active
                // rows.
                node.localPosition = Vector3.one;
                node.gameObject.SetActive(true);
                // In the merged list the third row (index 2) shows rank 3.
                DisplayOne(node, info, roleId == info.m_roleID, isRank ? index + 1 : -1);
                if (roleId == info.m_roleID)
                {
                    myIndex = index;
                    self = info;
                }
                ++index;
            }
            // After a 3-entry list replaces a 5-entry one, index is 3, so rows "3" and "4" are
            // hidden and the loop stops at the missing "5".
            for (Transform extra = list.Find(index.ToString()); extra != null; extra = list.Find((++index).ToString()))
            {
                extra.gameObject.SetActive(false);
            }
            list.GetComponent<UIGrid>().Reposition();
            // If the local player is not in the list, self stays null and every field of the "My"
            // row shows the placeholder text. That row is always drawn green.
            DisplayOne(rootTransform.Find("Anchor/Content/My"), self, true, isRank ? myIndex + 1 : -1);
        }

        /// <summary>
        /// Fills one row. An index of -1 means show info.m_rank, otherwise show the index. Null
        /// info puts the placeholder in every field. Each label is set either to green or back to
        /// the template color.
        /// </summary>
        private void DisplayOne(Transform node, Network.Messages.DarknessPlayerRank info, bool changeColor, int index)
        {
            
            const string DefaultValue = "---";
            Color color = Color.green;
            var Rank = node.Find("Rank").GetComponent<UILabel>();
            if (info == null)
            {
                Rank.text = DefaultValue;
            }
            else
            {
                Rank.text = index == -1 ? info.m_rank.ToString() : index.ToString();
            }
            if (changeColor)
            {
                Rank.color = color;
            }
            else
            {
                // The template color is restored explicitly because a reused row may have been
                // highlighted in an earlier draw.
                Rank.color = m_node.Find("Rank").GetComponent<UILabel>().color;
            }
            var Name = node.Find("Name").GetComponent<UILabel>();
            Name.text = info != null ? info.m_roleName : DefaultValue;
            if (changeColor)
            {
                Name.color = color;
            }
            else
            {
                Name.color = m_node.Find("Name").GetComponent<UILabel>().color;
            }
            var Level = node.Find("Level").GetComponent<UILabel>();
            Level.text = info != null ? info.m_roleLevel.ToString() : DefaultValue;
            if (changeColor)
            {
                Level.color = color;
            }
            else
            {
                Level.color = m_node.Find("Level").GetComponent<UILabel>().color;
            }
            var Value = node.Find("Value").GetComponent<UILabel>();
            Value.text = info != null ? info.m_integral.ToString() : DefaultValue;
            if (changeColor)
            {
                Value.color = color;
            }
            else
            {
                Value.color = m_node.Find("Value").GetComponent<UILabel>().color;
            }
            var Pos = node.Find("Pos").GetComponent<UILabel>();

            if (changeColor)
            {
                Pos.color = color;
            }
            else
            {
                Pos.color = m_node.Find("Pos").GetComponent<UILabel>().color;
            }
            // A null entry or an m_mapPos of 255 shows the placeholder. A value of 0 shows the
            // ready text, and any other value is formatted into the level text.
            if (info == null || info.m_mapPos == 255)
            {
                Pos.text = DefaultValue;
            }
            else
            {
                Pos.text = info.m_mapPos == 0 ? Locale.TextManager.GetText_S(Locale.TextDef.darkLandReady) : string.Format(Locale.TextManager.GetText_S(Locale.TextDef.darkLandLevel), info.m_mapPos);
            
            }
        }

        #region 比较器

        /// <summary>
        /// Sorts higher m_integral first; for example, Compare(x=500, y=300) returns 300 - 500 =
        /// -200, so x comes first. On equal m_integral, the entry with the larger m_rank comes
        /// first.
        /// </summary>
        private class DarkLandRankComparer : IComparer<Network.Messages.DarknessPlayerRank>
        {
            public int Compare(Network.Messages.DarknessPlayerRank x, Network.Messages.DarknessPlayerRank y)
            {
                if (x.m_integral == y.m_integral)
                {
                    return (int)(y.m_rank - x.m_rank);
                }
                else
                {
                    return (int)(y.m_integral - x.m_integral);
                }
            }
        }
        #endregion

    }

}

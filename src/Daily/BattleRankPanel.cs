/*
 * Builds the battlefield kill ranking from a list of BattleInfo entries and shows the player's own
 * position and kill count. Rows come from a template item: SetRankInfo fills the template and
 * copies it into the grid, and on later calls it refills the existing rows in place. FillRankItem
 * decides for each row between a medal icon for the top three and a plain number for everyone
 * else. OnUIResLoaded has to run first, because it looks up the template, the grid and the summary
 * labels. Clicking the background closes the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

namespace Daily
{
    public class BattleRankPanel : UIScene
    {
        string lpName;  // 角色名称
        UILabel m_name;  // 角色自己排名名称

        UILabel m_killCount;    // 角色自己击杀数量

        GameObject m_rankItemClone; // 战场玩家记录2 复制体

        UILabel m_itemPosLabel;     // 战场玩家记录3 排名文字
        UISprite m_itemPosIcon;     // 战场玩家记录4 排名图标

        UILabel m_itemName;         // 战场玩家记录5 玩家名字
        UILabel m_itemNum;          // 战场玩家记录6 击杀数量

        UIGrid m_rank;              // 战场玩家记录1 榜单位置
        /// <summary>
        /// Writes the position into m_name and the kill count into m_killCount.
        /// </summary>
        public void UpdateBattleInfo(int pos,int num)
        {
            m_killCount.text = num.ToString();
            m_name.text = pos.ToString();
        }
        public void SetRankInfo(List<BattleInfo> list)
        {
            //如果已经被创建过，那么在之后的时间里也就不需要进行创建了
            int childCount = m_rank.transform.childCount;
            // Example: 5 existing rows and 3 entries refill rows 0 to 2 and hide rows 3 and 4. 2
            // rows and 4 entries refill rows 0 and 1 and add clones for entries 2 and 3.
            if (childCount > 0)
            {
                // The refill path reuses existing rows, adds rows for a longer list and hides rows
                // beyond a shorter one.
                for (int i = 0; i < childCount || i < list.Count; i++)
                {
                    if (i >= list.Count)
                    {
                        m_rank.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    else if (i < childCount)
                    {
                        Transform item = m_rank.transform.GetChild(i);
                        FillRankItem(item, list[i]);
                        item.gameObject.SetActive(true);
                    }
                    else
                    {
                        // The template is filled before it is copied, so the clone carries this
                        // entry's text; the template itself keeps the last entry written to it.
                        FillRankItem(m_rankItemClone.transform, list[i]);
                        GameObject clone = NGUITools.AddChild(m_rank.gameObject, m_rankItemClone);
                        // Clones are named by rank position, but rows are later reached by child
                        // index, not by this name.
                        clone.name = list[i].m_rankPos.ToString();
                        clone.SetActive(true);
                    }
                }
                m_rank.repositionNow = true;
            }
            else
            {
                // With no rows yet, every entry gets a fresh clone of the just-filled template.
                for (int i = 0; i < list.Count; i++)
                {
                    FillRankItem(m_rankItemClone.transform, list[i]);
                    GameObject clone = NGUITools.AddChild(m_rank.gameObject, m_rankItemClone);
                    clone.name = list[i].m_rankPos.ToString();
                    clone.SetActive(true);
                }
            }
        }
        void FillRankItem(Transform go, BattleInfo bi)
        {
            UILabel PosLabel = go.FindChild("Pos/Label").GetComponent<UILabel>();                    // 战场玩家记录3 排名文字
            UILabel ItemName = go.FindChild("Name").GetComponent<UILabel>();                         // 战场玩家记录5 玩家名字
            UILabel ItemNum = go.FindChild("Value").GetComponent<UILabel>();                         // 战场玩家记录6 击杀数量
            UISprite PosIcon = go.FindChild("Pos/Icon").GetComponent<UISprite>();                    // 战场玩家记录4 排名图标

            // Positions 1 to 3 get a medal sprite and hide the number label; 4 and up show the
            // number and hide the icon. Example: position 5 sets the label to 5, leaves the icon's
            // sprite as it was and hides the icon.
            int pos = bi.m_rankPos;

            //设置三个排名图标位置
            if (pos == 1)
            {
                PosIcon.spriteName = "rank_rich";
            }
            else if (pos == 2)
            {
                PosIcon.spriteName = "rank_white";
            }
            else if (pos == 3)
            {
                PosIcon.spriteName = "rank_black";
            }
            else
            {
                PosLabel.text = pos.ToString();
            }

            PosIcon.gameObject.SetActive(pos <= 3);
            PosLabel.gameObject.SetActive(pos > 3);

            ItemName.text = bi.m_name;
            ItemNum.text = bi.m_killCount.ToString();
        }

        //临时缓存值
        protected override void OnUIResLoaded()
        {
            // Caches the template, the grid and the summary labels; SetRankInfo and
            // UpdateBattleInfo use these fields, so they need this to have run.
            m_rankItemClone = rootGameObject.transform.FindChild("Anchor/Rank/RankItemClone").gameObject;
            m_itemPosLabel = rootGameObject.transform.FindChild("Anchor/Rank/RankItemClone/Pos/Label").GetComponent<UILabel>();
            m_itemPosIcon = rootGameObject.transform.FindChild("Anchor/Rank/RankItemClone/Pos/Icon").GetComponent<UISprite>();
            m_itemName = rootGameObject.transform.FindChild("Anchor/Rank/RankItemClone/Name").GetComponent<UILabel>();
            m_itemNum = rootGameObject.transform.FindChild("Anchor/Rank/RankItemClone/Value").GetComponent<UILabel>();
            m_rank = rootGameObject.transform.FindChild("Anchor/Rank/List/Grid").GetComponent<UIGrid>();
            m_name = rootGameObject.transform.FindChild("Anchor/Info/Name").GetComponent<UILabel>();
            m_killCount = rootGameObject.transform.FindChild("Anchor/Info/KillCount").GetComponent<UILabel>();
            lpName = PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);
            UIEventListener.Get(rootGameObject.transform.FindChild("Anchor/Bg").gameObject).onClick += OnClick;
        }
        void OnClick(GameObject go)
        {
            Common.UIManager.Instance.CloseScene(this, true);
        }
    }
}

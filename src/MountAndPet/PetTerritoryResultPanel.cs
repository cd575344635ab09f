using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The result of a territory plunder (UI/Panel/MountAndPet/PetTerritoryResultPanel): won or
    /// lost and the rewards taken (GS2U_TerritoryPlunder_Ack), with the time left before the player
    /// leaves the battle map (UpdateTime, from the battle ticks).
    /// </summary>
    public class PetTerritoryResultPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/PetTerritoryResultPanel";

        private static GS2U_TerritoryPlunder_Ack s_result;
        private UILabel m_time;

        public GS2U_TerritoryPlunder_Ack result { get { return s_result; } }

        public static PetTerritoryResultPanel Open(GS2U_TerritoryPlunder_Ack msg)
        {
            s_result = msg;
            PetTerritoryResultPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryResultPanel>(false);
            if (panel != null)
            {
                if (panel.hasLoaded)
                    panel.ShowResult();
                return panel;
            }
            return UIManager.Instance.OpenScene<PetTerritoryResultPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            PetTerritoryResultPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryResultPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            m_time = rootTransform.Find("Anchor/Time").GetComponent<UILabel>();
            ShowResult();
        }

        private void ShowResult()
        {
            rootTransform.Find("Anchor/Win").gameObject.SetActive(s_result.m_isWin);
            rootTransform.Find("Anchor/Lose").gameObject.SetActive(!s_result.m_isWin);
            ShowRewards(rootTransform.Find("Anchor/Items").GetComponent<UIGrid>(), rootTransform.Find("Anchor/ItemTmp").gameObject,
                s_result.m_cfgReward, s_result.m_rewardCount1, s_result.m_rewardCount2);
        }

        /// <summary>Shows the seconds left.</summary>
        public void UpdateTime(uint seconds)
        {
            if (m_time != null)
                m_time.text = PetTerritoryPanel.TransTimeFormat(seconds);
        }

        /// <summary>
        /// The two reward slots of a territory under grid (made from tmp where missing, named by
        /// index): the item of each of the first two rows of the reward config cfgReward, with the
        /// server's counts, as the exploit result shows them.
        /// </summary>
        public static void ShowRewards(UIGrid grid, GameObject tmp, int cfgReward, uint count1, uint count2)
        {
            Cfgpet_territory_reward rewardCfg = Cfgpet_territory_reward.Get(cfgReward);
            uint[] counts = { count1, count2 };
            for (int i = 0; i < counts.Length; ++i)
            {
                Transform t = grid.transform.Find(i.ToString());
                if (t == null)
                {
                    t = NGUITools.AddChild(grid.gameObject, tmp).transform;
                    t.name = i.ToString();
                }
                Cfgitem item = rewardCfg == null || rewardCfg.reward.Length <= i ? null : Cfgitem.Get(rewardCfg.reward[i][0]);
                // A reward config without this slot's item leaves the slot hidden.
                t.gameObject.SetActive(item != null);
                if (item == null)
                    continue;
                UIResourPath.SetAllIcon(ResourceType.Item, t.Find("Icon").GetComponent<UISprite>(), item.iconPath.ToString());
                UIResourPath.SetQualityBgGrid(t.Find("QualityBg").GetComponent<UISprite>(), item.quality);
                t.Find("Num").GetComponent<UILabel>().text = "x" + counts[i];
            }
            grid.repositionNow = true;
        }
    }
}

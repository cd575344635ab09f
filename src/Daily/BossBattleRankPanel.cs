/*
 * Shows a live boss-battle damage ranking with a personal page and a guild page, reading the lists
 * from the rank result stored in DailyManager. The player's own damage and rank sit in static
 * fields that other code writes. The static Update methods copy those values into the open panel's
 * summary row, and the damage updates only do so when the value matches the current page. SetData
 * rebuilds the visible rows, finding them by name, from a template row named 0. The toggle buttons
 * switch the page and call SetData again, and a show button slides the panel in and out with a
 * position tween.
 */
using Common;
using PelnoTra;
using Locale;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace Daily
{
    public class BossBattleRankPanel : UIScene
    {
        public enum PageType
        {
            Personal,
            Family,
        }

        PageType m_curPage;

        Transform m_list;
        Transform m_node;

        UILabel m_myRankLabel;
        UILabel m_myName;
        UILabel m_myHurtLabel;
        bool showPanel;
        Transform showBtn;
        TweenPosition tp;

        /// <summary>
        /// The result panel also reads these for its own summary rows; being static, they keep
        /// their values while no panel is open.
        /// </summary>
        public static ulong m_myHurt;
        public static int m_myRank;
        public static ulong m_myFamilyHurt;
        public static int m_myFamilyRank;

        public static BossBattleRankPanel Open()
        {
            var ui = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (ui == null)
            {
                ui = UIManager.Instance.OpenScene<BossBattleRankPanel>("UI/Panel/Daily/BossBattleRankPanel", false, true);
            }
            else
            {
                ui.gameObject.SetActive(true);
            }
            return ui;
        }

        public static void Close()
        {
            var ui = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (ui != null)
            {
                UIManager.Instance.CloseScene(ui, true);
            }
        }

        /// <summary>
        /// Does nothing when the panel is closed or the guild page is showing, so the guild total
        /// is never overwritten with personal damage.
        /// </summary>
        public static void UpdateMyHurt()
        {
            var ui = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (ui != null && ui.m_curPage == PageType.Personal)
            {
                ui.m_myHurtLabel.text = UIData.FormatNum(m_myHurt, 2);
            }
        }

        public static void UpdateFamilyHurt()
        {
            var ui = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (ui != null && ui.m_curPage == PageType.Family)
            {
                ui.m_myHurtLabel.text = UIData.FormatNum(m_myFamilyHurt, 2);
            }
        }

        /// <summary>
        /// A rank of 0 or below shows the not-ranked text instead of a number. Example: with
        /// m_myRank 7, the personal page shows 7; on the guild page m_myFamilyRank is shown
        /// instead.
        /// </summary>
        public static void UpdateMyRank()
        {
            var ui = UIManager.Instance.FindUISceneByType<BossBattleRankPanel>(false);
            if (ui != null)
            {
                var rank = ui.m_curPage == PageType.Personal ? m_myRank : m_myFamilyRank;
                ui.m_myRankLabel.text = rank > 0 ? rank.ToString() : TextManager.GetText_S(TextDef.rank_noTop);
            }
        }

        protected override void OnUIResLoaded()
        {
            m_list = rootTransform.Find("Anchor/Offset/List");
            // The row named 0 is both the template for clones and the first visible row, since
            // SetData looks rows up by name and finds it for index 0.
            m_node = rootTransform.Find("Anchor/Offset/List/0");
            // Personal rows take this color from the template; guild rows use white.
            textBaseColor = m_node.Find("Name").GetComponent<UILabel>().color;

            m_myRankLabel = rootTransform.Find("Anchor/Offset/MyRank/Rank").GetComponent<UILabel>();
            m_myName = rootTransform.Find("Anchor/Offset/MyRank/Name").GetComponent<UILabel>();
            m_myHurtLabel = rootTransform.Find("Anchor/Offset/MyRank/Value").GetComponent<UILabel>();
            showBtn = rootTransform.Find("Anchor/Offset/showBtn/Btn");
            if(showBtn != null)
            {
                UIEventListener.Get(showBtn.gameObject).onClick = ClickShowBtn;
            }
            tp = rootTransform.Find("Anchor/Offset").GetComponent<TweenPosition>();
            m_curPage = PageType.Personal;
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/Toggles/Personal").gameObject).onClick += OnClick_Toggle;
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/Toggles/Family").gameObject).onClick += OnClick_Toggle;

            SetData();
        }

        /// <summary>
        /// showPanel starts false, so the first click plays the tween forward and turns the button
        /// 180 degrees about Z. The next click plays it back and restores 0.
        /// </summary>
        void ClickShowBtn(GameObject obj)
        {
            if(tp == null)
            {
                return;
            }
            if (showPanel)
            {
                tp.PlayReverse();
                showBtn.localRotation = Quaternion.Euler(showBtnOut);
            }
            else
            {
                tp.enabled = true;
                tp.PlayForward();
                showBtn.localRotation = Quaternion.Euler(showBtnIn);
            }
            showPanel = !showPanel;
        }

        protected override void OnPreDestroy()
        {
            DestroyRank();
        }

        /// <summary>
        /// Counts down and stops before index 0, so the first child stays while the clones are
        /// destroyed.
        /// </summary>
        void DestroyRank()
        {
            for (int i = m_list.childCount - 1; i > 0; i--)
            {
                Destroy(m_list.GetChild(i).gameObject);
            }
        }

        void OnClose(GameObject go)
        {
            UIManager.Instance.CloseScene(this, true);
        }
        /// <summary>
        /// The scroll position resets only on the first SetData that has data; later page switches
        /// and refreshes keep where the player scrolled.
        /// </summary>
        bool isNewOpen = true;
        public void SetData()
        {
            // Hidden first so the template row stays hidden when there is no data; with data it is
            // shown again as row 0.
            m_node.gameObject.SetActive(false);
            if (DailyManager.Instance.m_bossBattleRank == null)
            {
                for (int i = 0; i < m_list.childCount; ++i)
                {
                    m_list.GetChild(i).gameObject.SetActive(false);
                }

                return;
            }

            RolePropertyComponent property = LPersistentData.props;

            List<BossRankInfo> listRank = null;
            Color color = Color.white;
            if (m_curPage == PageType.Personal)
            {     
                listRank = DailyManager.Instance.m_bossBattleRank.m_rankList;
                color = textBaseColor;
                m_myRankLabel.text = m_myRank > 0 ? m_myRank.ToString() : TextManager.GetText_S(TextDef.rank_noTop) ;
                m_myName.text = property.GetBaseProp<string>(RolebaseAttribute.Name);
                m_myHurtLabel.text = UIData.FormatNum(m_myHurt, 2);
            }
            else if (m_curPage == PageType.Family)
            {
                // On the guild page the color variable stays white.
                listRank = DailyManager.Instance.m_bossBattleRank.m_guildrankList;                
                // A GuildID of 0 means no guild: rank and value are blanked, and the name shows
                // the no-guild text.
                if (property.GetBaseProp<int>(RolebaseAttribute.GuildID) != 0)
                {
                    m_myRankLabel.text = m_myFamilyRank > 0 ? m_myFamilyRank.ToString() : TextManager.GetText_S(TextDef.rank_noTop);
                    m_myName.text = property.GetBaseProp<string>(RolebaseAttribute.GuildName);
                    m_myHurtLabel.text = UIData.FormatNum(m_myFamilyHurt, 2);
                }
                else
                {
                    m_myRankLabel.text = "";
                    m_myName.text = TextManager.GetText_S(TextDef.rank_my_guild_is_null);
                    m_myHurtLabel.text = "";
                }
            }

            if (listRank == null)
            {
                for (int i = 0; i < m_list.childCount; ++i)
                {
                    m_list.GetChild(i).gameObject.SetActive(false);
                }

                return;
            }
            m_node.gameObject.SetActive(false);
            BoxCollider box = m_node.GetComponent<BoxCollider>();
            for (int i = 0; i < listRank.Count; ++i)
            {
                // The lookup is by name, so row i is reused across calls and pages. Clones are
                // added to the end of the list and named by index, so their child order matches
                // their names; the hide loop below depends on that.
                Transform go = m_list.Find(i.ToString());
                if (go == null)
                {
                    GameObject clone = Instantiate(m_node.gameObject, m_list) as GameObject;
                    go = clone.transform;
                    go.name = i.ToString();
                }
                UnityUtils.Reset(go);
                go.gameObject.SetActive(true);
                BossRankInfo bri = listRank[i];
                UILabel label = go.Find("Rank").GetComponent<UILabel>();
                label.text = (i + 1).ToString();
                label.color = color;
                label = go.Find("Name").GetComponent<UILabel>();
                label.text = bri.m_name;
                label.color = color;
                label = go.Find("Value").GetComponent<UILabel>();
                label.text = UIData.FormatNum(bri.m_hurt, 2);
                label.color = color;
            }

            // Hides rows past the new count. Example: 8 rows from the personal page and 3 guild
            // entries leave rows 3 to 7 hidden.
            for (int i = listRank.Count; i < m_list.childCount; ++i)
            {
                m_list.GetChild(i).gameObject.SetActive(false);
            }

            UIGrid grid = m_list.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            
            if (isNewOpen)
            {
                UIScrollView scrollView = m_list.GetComponent<UIScrollView>();
                if (scrollView != null)
                {
                    scrollView.ResetPosition();
                }
                isNewOpen = false;
            }
        }

        /// <summary>
        /// A click from a button with any other name keeps the current page but still refreshes.
        /// </summary>
        void OnClick_Toggle(GameObject go)
        {
            if (go.name.Equals("Personal"))
            {
                m_curPage = PageType.Personal;
            }
            else if (go.name.Equals("Family"))
            {
                m_curPage = PageType.Family;
            }

            SetData();
        }

        /// <summary>
        /// OnUIResLoaded replaces this with the template's Name color before SetData reads it.
        /// </summary>
        Color textBaseColor = Color.white;

        /// <summary>
        /// Z rotations for the show button: 0 when the panel is retracted, 180 when expanded.
        /// </summary>
        Vector3 showBtnOut = new Vector3(0, 0, 0);
        Vector3 showBtnIn = new Vector3(0, 0, 180);
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace Guild
{
    /// <summary>
    /// The guild member screen (UI/Panel/Guild/MyGuildMemberPanel), opened on its member page (1)
    /// or its wish page (2) from the guild screen or by talking to the guild steward NPC (NpcID).
    /// The member page asks for the guild's members and lists them (a row a member).
    /// The wish page opens the donation screen (the members' wishes), kept in donatePanel while
    /// open; its Wish button opens the list of pet fragments to wish for.
    /// </summary>
    public class MyGuildMemberPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/Guild/MyGuildMemberPanel";
        /// <summary>The guild steward NPC that opens this screen.</summary>
        public static int NpcID = 5430;

        public const int MemberPage = 1;
        public const int WishPage = 2;

        private static int s_page = MemberPage;

        /// <summary>The donation page opened from this screen, while it is open.</summary>
        public GuildDonatePanel donatePanel;

        public int page { get { return s_page; } }

        public static MyGuildMemberPanel Open(int page)
        {
            s_page = page == WishPage ? WishPage : MemberPage;
            MyGuildMemberPanel panel = UIManager.Instance.FindUISceneByType<MyGuildMemberPanel>(false);
            if (panel != null)
            {
                panel.ShowPage();
                return panel;
            }
            return UIManager.Instance.OpenScene<MyGuildMemberPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            MyGuildMemberPanel panel = UIManager.Instance.FindUISceneByType<MyGuildMemberPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        /// <summary>The name of a guild title (TGuildTitle value).</summary>
        public static string GetGuildTitle(int title)
        {
            switch ((TGuildTitle)title)
            {
                case TGuildTitle.tgPresident: return "President";
                case TGuildTitle.tgViceChairman: return "Vice Chairman";
                default: return "Member";
            }
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            UIEventListener.Get(rootTransform.Find("Anchor/Tabs/Member").gameObject).onClick = go => { s_page = MemberPage; ShowPage(); };
            UIEventListener.Get(rootTransform.Find("Anchor/Tabs/Wish").gameObject).onClick = go => { s_page = WishPage; ShowPage(); };
            UIEventListener.Get(rootTransform.Find("Anchor/WishPage/BtnWish").gameObject).onClick = go => OpenWishItems();
            ShowPage();
        }

        private void ShowPage()
        {
            rootTransform.Find("Anchor/MemberPage").gameObject.SetActive(s_page == MemberPage);
            rootTransform.Find("Anchor/WishPage").gameObject.SetActive(s_page == WishPage);
            if (s_page != WishPage)
            {
                if (donatePanel != null && !donatePanel.hasClosed)
                    UIManager.Instance.CloseScene(donatePanel, false);
                donatePanel = null;
                U2GS_RequestLookMemberList request = new U2GS_RequestLookMemberList();
                request.m_guildID = Singleton<GuildManager>.Instance.guildID;
                Network.Networker.Instance.SendMessage(request);
                return;
            }
            if (donatePanel == null)
                donatePanel = UIManager.Instance.OpenScene<GuildDonatePanel>("UI/Panel/GuildDonatePanel", true, false);
            Network.Networker.Instance.SendMessage(new Network.Messages.U2GS_GuildLoopTask_OpenUI_Request());
        }

        /// <summary>Shows the members the server sent: name, level and title, rows reused by index.</summary>
        public void UpdateMembers()
        {
            Transform grid = rootTransform.Find("Anchor/MemberPage");
            GameObject rowTemplate = rootTransform.Find("Anchor/Tmp").gameObject;
            List<GuildMemberInfo> members = Singleton<GuildManager>.Instance.memberList;
            for (int i = 0; i < members.Count; i++)
            {
                Transform row = grid.Find(i.ToString());
                if (row == null)
                {
                    row = NGUITools.AddChild(grid.gameObject, rowTemplate).transform;
                    row.name = i.ToString();
                }
                row.gameObject.SetActive(true);
                row.Find("name").GetComponent<UILabel>().text = members[i].m_roleName;
                row.Find("lv").GetComponent<UILabel>().text = members[i].m_level.ToString();
                row.Find("title").GetComponent<UILabel>().text = GetGuildTitle(members[i].m_guildTitle);
            }
            for (int i = members.Count; i < grid.childCount; i++)
                grid.GetChild(i).gameObject.SetActive(false);
            grid.GetComponent<UIGrid>().repositionNow = true;
        }

        /// <summary>The pet fragments the player may wish for (a list that hides itself when closed).</summary>
        private void OpenWishItems()
        {
            GuildWishItemPanel wish = UIManager.Instance.FindUISceneByType<GuildWishItemPanel>(true);
            if (wish == null)
            {
                UIManager.Instance.OpenScene<GuildWishItemPanel>("UI/Panel/GuildWishItemPanel", true, false);
                return;
            }
            wish.gameObject.SetActive(true);
            wish.UpdateUI();
        }

        protected override void OnPreDestroy()
        {
            if (donatePanel != null && !donatePanel.hasClosed)
                UIManager.Instance.CloseScene(donatePanel, false);
            donatePanel = null;
            base.OnPreDestroy();
        }
    }
}

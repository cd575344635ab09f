/*
 * Drives the mail page of the friends screen end to end against the test server through the shared
 * GameFixture. OpenMailBox enters the world, clears stray screens, has the server send two mail
 * headers and opens the mail page. Read then clicks a row and answers with a fixed detail of two
 * coins and three attachments. The three tests build on these in order: reading and claiming,
 * locking and deleting, and writing and sending. Every server exchange is checked by taking a Mark
 * of the server log before a click and searching the log from that mark for the client's request.
 */
using System.Collections.Generic;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mail jobs: the mail page of the friends screen, from the social button.</summary>
    [Collection("game")]
    public class MailTests
    {
        /// <summary>
        /// Path of the mail page's root; Box (the Inbox tab) and Write (the Write tab) extend it,
        /// so a renamed node in the screen's hierarchy only needs changing here.
        /// </summary>
        private const string Mail = "NewFriendsPanel/PanelOffset/Anchor/eamilPanel/mail(Clone)/Anchor/Offset/";
        private const string Box = Mail + "Get_Mail/Content/";
        private const string Write = Mail + "Write_Mail/Content/Right_Content/";
        /// <summary>
        /// The fixture shared by the "game" collection, so the tests here run one at a time against
        /// one game and one server.
        /// </summary>
        private readonly GameFixture m_game;

        public MailTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// Builds a mail header whose send time is 1000 plus the id, so a larger id always means a
        /// later mail. With ids 501 and 502 the times are 1501 and 1502, which is why 502 is
        /// expected first in the list.
        /// </summary>
        private static MailInfo Header(ulong id, string sender, string title, bool attach)
        {
            return new MailInfo { m_mailID = id, m_senderName = sender, m_mailTitle = title, m_mailSendTime = 1000 + (uint)id, m_ishaveAttach = attach };
        }

        /// <summary>The world with no stray screen or message box; the server sends two new mails,
        /// and the social button opens the friends screen on its mail page.</summary>
        private void OpenMailBox(ulong first, ulong second, bool fromMenu = false)
        {
            // Whatever a previous test left open is closed first: the friends screen, then up to
            // five message boxes, clicking Button2 where the box has one and Button otherwise,
            // with three frames after each click.
            m_game.EnterWorld();
            NewFriendsPanel.Close();
            for (int i = 0; i < 5 && m_game.Host.Find("MessageBoxPanel") != null; i++)
            {
                if (!m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button2")) m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                m_game.Host.Frames(3);
            }
            GS2U_MailInfo mails = new GS2U_MailInfo();
            // The first header has no sender name and carries an attachment, and the row for it is
            // expected to read System. The second comes from Pal with no attachment.
            mails.m_mailInfo.Add(Header(first, "", "Reward " + first, true));
            mails.m_mailInfo.Add(Header(second, "Pal", "Hello " + second, false));
            m_game.Server.Broadcast(mails);
            m_game.Host.Frames(5);
            if (fromMenu)
            {
                // The System menu's Mail opens the friends screen on its mail page too.
                m_game.Host.Seconds(1.6f);
                Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
                // The menu's Mail button may not be there at once, so RunUntil keeps trying the
                // click for up to 3 seconds.
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MainMenuPanel/Anchor/Grid/Mail"), 3), m_game.Host.DescribeScreens());
            }
            else Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat/Social"), m_game.Host.DescribeScreens());
            // The list is ready once the row named after the second id exists, since rows are
            // named by mail id.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/" + second) != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Reward " + first, m_game.Label(Box + "Left_Content/Grid/" + first + "/Title"));
            Assert.Equal("System", m_game.Label(Box + "Left_Content/Grid/" + first + "/Sender"));
            Assert.Equal("Pal", m_game.Label(Box + "Left_Content/Grid/" + second + "/Sender"));
            // Child 0 of the grid is the top row. The second header's send time is one higher, so
            // its row must come first.
            Assert.Equal(second.ToString(), m_game.Host.Find(Box + "Left_Content/Grid").transform.GetChild(0).name); // the newer mail first
        }

        /// <summary>Clicks a mail's row; the server answers with its content, two coins and three attachments:
        /// a piece of equipment (the Training Sword), a piece of furniture (two Oak Beds) and two runes (Force runes).</summary>
        private void Read(ulong id)
        {
            // Mark is used as a start index into ServerLog. Only requests logged after this point
            // count as answers to the click below.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Box + "Left_Content/Grid/" + id));
            Assert.True(m_game.WaitForClientMessage("U2GS_ReadMail_Request", mark), m_game.GameErrors);
            Assert.Contains("m_mailID=" + id, m_game.ServerLog.Substring(mark));
            GS2U_Mail mail = new GS2U_Mail();
            mail.m_mailDetail = new MailDetail { m_mailID = id, m_mailContent = "Thanks for playing", m_remainDay = 7 };
            // Three attachments with UIDs 1 to 3, in the order the summary names them. Together
            // with the two coins they make the five cells that Items counts after reading.
            mail.m_mailDetail.m_itemList = new List<MailItem> { new MailItem { m_itemUID = 1, m_itemID = 40101, m_itemNumber = 1 }, new MailItem { m_itemUID = 2, m_itemID = 24001, m_itemNumber = 2 }, new MailItem { m_itemUID = 3, m_itemID = 100001, m_itemNumber = 2 } };
            // Coin types 1 and 3 are drawn in cells named Coin1 and Coin3, which the claim test
            // reads as 100 and 5.
            mail.m_mailDetail.m_coinList = new List<MailCoin> { new MailCoin { m_coinType = 1, m_coinNum = 100 }, new MailCoin { m_coinType = 3, m_coinNum = 5 } };
            m_game.Server.Broadcast(mail);
            // The detail has been applied once the content label shows its text. Waiting on that
            // label keeps later checks from reading a half-built page.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Box + "Right_Content/Text") == "Thanks for playing", 5), m_game.GameErrors);
        }

        /// <summary>Goes to the Write tab and back to the Inbox, the mail read still shown (the list is built anew).</summary>
        private void WriteAndBack(string text)
        {
            Assert.True(m_game.Host.Click(Mail + "MailButton/Write_Mail"));
            // The Write tab is up once its Send button is active in the hierarchy.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Write + "Send_Button").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click(Mail + "MailButton/Get_Mail"));
            // Back on the Inbox tab, the active Lock button shows that a mail is shown again. The
            // text check after it confirms that it is the same mail.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Right_Content/Lock_Button").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            Assert.Equal(text, m_game.Label(Box + "Right_Content/Text"));
        }

        private bool Shows(string text)
        {
            // DescribeScreens returns a text dump of the open screens, so short-lived tips can be
            // found by their words. The check gives up after 5 seconds.
            return m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5);
        }

        private int Items()
        {
            // Counts the cells under Items, one per coin type and one per attachment.
            return m_game.Host.Find(Box + "Right_Content/Items").transform.childCount;
        }

        [Fact]
        public void ReadAMailAndClaimItsAttachments()
        {
            OpenMailBox(501, 502);
            // The list's pop-up shows the players' mails only, then all again.
            const string Pop = Box + "Left_List/Pop_Panel/";
            // The Show button opens the filter pop-up. Picking Player drops the system mail (501)
            // and keeps Pal's (502), and the button's value then reads Player.
            Assert.True(m_game.Host.Click(Pop + "Show_Button"));
            Assert.True(m_game.Host.Click(Pop + "Show_Select/Player"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/501") == null, 5), m_game.Host.DescribeScreens());
            Assert.NotNull(m_game.Host.Find(Box + "Left_Content/Grid/502"));
            Assert.Equal("Player", m_game.Label(Pop + "Show_Button/Num/Value"));
            Assert.True(m_game.Host.Click(Pop + "Show_Button"));
            Assert.True(m_game.Host.Click(Pop + "Show_Select/All"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/501") != null, 5), m_game.Host.DescribeScreens());
            Read(501);
            // 100 gold and 5 diamonds, then the sword, the beds and the runes.
            Assert.Equal(5, Items());
            UnityEngine.Transform box = m_game.Host.Find(Box + "Right_Content/Items").transform;
            // Finds the label named Num anywhere under a cell, inactive ones included, and returns
            // its text.
            System.Func<string, string> num = cell => System.Array.Find(box.Find(cell).GetComponentsInChildren<UILabel>(true), l => l.name == "Num").text;
            Assert.Equal("100", num("Coin1"));
            Assert.Equal("5", num("Coin3"));
            // Item2 holds the two beds, so its count reads 2.
            Assert.Equal("2", num("Item2"));
            Assert.True(Shows("Item3/Item(Clone)/Num \"2\""), m_game.Host.DescribeScreens());
            // Each attachment is drawn by its kind and tells its name on a tap.
            Assert.True(m_game.Host.Click(Box + "Right_Content/Items/Item1/" + box.Find("Item1").GetChild(0).name));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("EquipTips"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Training Sword", m_game.Label("EquipTips/Anchor/Offset/Top/Name"));
            Assert.True(m_game.Host.Click("EquipTips/Anchor/Offset/ButtonClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("EquipTips"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click(Box + "Right_Content/Items/Item2/" + box.Find("Item2").GetChild(0).name));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Oak Bed", m_game.Label("ItemTips/Anchor/Offset/Top/Name"));
            Assert.True(m_game.Host.Click("ItemTips/Anchor/Offset/ButtonClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ItemTips"), 5), m_game.Host.DescribeScreens());
            // The two runes fill one cell with one icon and a count of 2, not two cells.
            Assert.Equal(1, box.Find("Item3").childCount);
            Assert.True(m_game.Host.Click(Box + "Right_Content/Items/Item3/" + box.Find("Item3").GetChild(0).name));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RuneTips"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Force rune", m_game.Label("RuneTips/Top/Name"));
            Assert.True(m_game.Host.Click("RuneTips/ButtonClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("RuneTips"), 5), m_game.Host.DescribeScreens());
            // Reading the mail turns off its row's Unread marker.
            Assert.False(m_game.Host.Find(Box + "Left_Content/Grid/501/Unread").activeSelf);

            Assert.False(m_game.Host.Find(Box + "Right_Content/Reply_Button").activeInHierarchy); // a system mail has no one to reply to
            Assert.Equal("Take all", m_game.Label(Box + "Right_Content/Get_Button/Label"));
            Assert.Equal("Days left", m_game.Label(Box + "Right_Content/RemainDayName"));
            Assert.Equal("7", m_game.Label(Box + "Right_Content/RemainDay"));
            // After switching tabs and coming back, the same content and all five cells must still
            // be there.
            WriteAndBack("Thanks for playing");
            Assert.Equal(5, Items());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Box + "Right_Content/Get_Button"));
            // Take all sends one request for the mail. The server's answer for mail 501 then
            // empties the cells, and no message box may appear.
            Assert.True(m_game.WaitForClientMessage("U2GS_GetMailItem_Request", mark), m_game.GameErrors);
            m_game.Server.Command("GS2U_GetMailItemAll m_mailID=501");
            Assert.True(m_game.Host.RunUntil(() => Items() == 0, 5), m_game.GameErrors);
            Assert.Null(m_game.Host.Find("MessageBoxPanel"));
            // Two mails come while the box is open: the newer first, both above the mails held.
            GS2U_MailInfo more = new GS2U_MailInfo();
            // 503 and 504 get send times 1503 and 1504, newer than every mail already listed. They
            // are expected at rows 0 and 1, with 504 on top.
            more.m_mailInfo.Add(Header(503, "Pal", "Later 503", false));
            more.m_mailInfo.Add(Header(504, "", "Latest 504", true));
            m_game.Server.Broadcast(more);
            UnityEngine.Transform grid = m_game.Host.Find(Box + "Left_Content/Grid").transform;
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/504") != null, 5), m_game.GameErrors);
            // The order is read only after two more frames, once 504's row exists.
            m_game.Host.Frames(2);
            Assert.Equal("504", grid.GetChild(0).name);
            Assert.Equal("503", grid.GetChild(1).name);
            Assert.Equal("Latest 504", m_game.Label(Box + "Left_Content/Grid/504/Title"));
            NewFriendsPanel.Close();
        }

        [Fact]
        public void DeleteMails()
        {
            // Passing true opens the box through the System menu's Mail button instead of the
            // social button.
            OpenMailBox(511, 512, true);
            Read(511);
            // The Delete the screen labels, then "Delete read" once 512, with nothing to take, is read.
            Assert.Equal("Delete", m_game.Label(Box + "Right_Content/Mail_Content/Goods/Delete_Button/Label"));
            Assert.True(m_game.Host.Click(Box + "Right_Content/Mail_Content/Goods/Delete_Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Delete this mail?", 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            // Confirming the box sends the delete request. The row goes away only when the
            // server's GS2U_DeleteMail names 511.
            Assert.True(m_game.WaitForClientMessage("U2GS_GetDeleteMails", mark), m_game.GameErrors);
            m_game.Server.Broadcast(new GS2U_DeleteMail { m_mailIDs = new List<ulong> { 511 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/511") == null, 5), m_game.GameErrors);
            // Deleting the mail on display also hides its Take all button.
            Assert.False(m_game.Host.Find(Box + "Right_Content/Get_Button").activeInHierarchy); // the mail shown is gone, and its buttons
            Assert.True(m_game.Host.Click(Box + "Left_Content/Grid/512"));
            // Mail 512's detail has no item or coin list.
            m_game.Server.Broadcast(new GS2U_Mail { m_mailDetail = new MailDetail { m_mailID = 512, m_mailContent = "Hi", m_remainDay = 7 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Box + "Right_Content/Text") == "Hi", 5), m_game.GameErrors);
            // Locked, the mail says so; unlocked, "Delete read" offers it.
            const string Lock = Box + "Right_Content/Lock_Button";
            WriteAndBack("Hi");
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Lock));
            // Lock sends m_isLock=True. The Locked mark shows only after the server's
            // GS2U_LockMail comes back, and a second click sends m_isLock=False and waits for
            // GS2U_UnlockMail.
            Assert.True(m_game.WaitForClientMessage("U2GS_LockMail_Request m_mailID=512 m_isLock=True", mark), m_game.GameErrors);
            m_game.Server.Broadcast(new GS2U_LockMail { m_mailID = 512 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Lock + "/Locked").activeInHierarchy, 5), m_game.GameErrors);
            Assert.Equal("Locked", m_game.Label(Lock + "/Locked/Label"));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Lock));
            Assert.True(m_game.WaitForClientMessage("U2GS_LockMail_Request m_mailID=512 m_isLock=False", mark), m_game.GameErrors);
            m_game.Server.Broadcast(new GS2U_UnlockMail { m_mailID = 512 });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(Lock + "/Locked").activeInHierarchy, 5), m_game.GameErrors);
            // With 512 unlocked, DeleteAll_Button raises the same confirmation text as the single
            // delete.
            Assert.True(m_game.Host.Click(Box + "Right_Content/DeleteAll_Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Delete this mail?", 5), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_GetDeleteMails", mark), m_game.GameErrors);
            m_game.Server.Broadcast(new GS2U_DeleteMail { m_mailIDs = new List<ulong> { 512 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box + "Left_Content/Grid/512") == null, 5), m_game.GameErrors);
            Assert.Equal("", m_game.Label(Box + "Right_Content/Text")); // the deleted mail's content goes
            // Each of these must be inactive when no mail is shown. The button's name is passed as
            // the assertion message so a failure says which one.
            foreach (string button in new[] { "Get_Button", "Lock_Button", "Reply_Button", "Mail_Content/Goods/Delete_Button" })
                Assert.False(m_game.Host.Find(Box + "Right_Content/" + button).activeInHierarchy, button); // with no mail shown, no mail's buttons
            // The server deletes any mail left: the empty box offers no "Delete read".
            GS2U_DeleteMail rest = new GS2U_DeleteMail { m_mailIDs = new List<ulong>() };
            // Row names are mail ids, so the ids still listed are parsed from the rows. One delete
            // message for all of them empties the list, and then DeleteAll_Button is hidden too.
            foreach (UnityEngine.GameObject row in HomeTestHelpers.Rows(m_game, Box + "Left_Content/Grid")) rest.m_mailIDs.Add(ulong.Parse(row.name));
            m_game.Server.Broadcast(rest);
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, Box + "Left_Content/Grid").Count == 0, 5), m_game.GameErrors);
            Assert.False(m_game.Host.Find(Box + "Right_Content/DeleteAll_Button").activeInHierarchy);
            NewFriendsPanel.Close();
        }

        [Fact]
        public void WriteAndSendAMail()
        {
            OpenMailBox(521, 522);
            // Reply on the player's mail shows the write page, whose Send answers.
            Read(522);
            Assert.True(m_game.Host.Click(Box + "Right_Content/Reply_Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Write + "Send_Button").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            // A recipient with no body: Send is refused with a tip rather than a request.
            Assert.True(m_game.Host.Type(Write + "Describel/Name/Value", "Pal"));
            Assert.True(m_game.Host.Click(Write + "Send_Button"));
            Assert.True(Shows("Write something before sending."), m_game.Host.DescribeScreens());
            // The condition never holds, so this is a plain 5.1-second run of the game before the
            // tab click.
            m_game.Host.RunUntil(() => false, 5.1f);
            Assert.True(m_game.Host.Click(Mail + "MailButton/Get_Mail"));
            // The tabs read Inbox and Write; only the picked one is lit.
            Assert.Equal("Inbox Write", m_game.Label(Mail + "MailButton/Get_Mail/Label") + " " + m_game.Label(Mail + "MailButton/Write_Mail/Label"));
            Assert.True(m_game.Host.Find(Mail + "MailButton/Get_Mail/Checkmark").activeInHierarchy);
            Assert.False(m_game.Host.Find(Mail + "MailButton/Write_Mail/Checkmark").activeInHierarchy);
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Mail + "MailButton/Write_Mail"));
            // Opening the Write tab sends U2GS_Friend2Formal_Request.
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            Assert.True(m_game.Host.Find(Mail + "MailButton/Write_Mail/Checkmark").activeInHierarchy);
            Assert.False(m_game.Host.Find(Mail + "MailButton/Get_Mail/Checkmark").activeInHierarchy);
            Assert.Equal("To", m_game.Label(Write + "Describel/Name/Label"));
            Assert.Equal("Subject", m_game.Label(Write + "Describel/Theme/Label"));
            Assert.True(m_game.Host.Type(Write + "Describel/Name/Value", "Scribe"));
            Assert.True(m_game.Host.Type(Write + "Describel/Theme/Value", "Hi"));

            // The Insert button's Useful page puts a quick phrase into the mail.
            Assert.True(m_game.Host.Click(Write + "Insert_Button"));
            m_game.Host.Frames(2);
            const string Insert = Mail + "Write_Mail/Content/InsertPanel/Anchor/";
            Assert.True(m_game.Host.Click(Insert + "TypeGrid/Useful"), m_game.GameErrors);
            Assert.True(m_game.Host.Click(Insert + "CommonPanel/Mask/Child/001"));
            // Phrase 001 of the Useful page fills the body with "Thank you!".
            Assert.Equal("Thank you!", m_game.Host.Find(Write + "Mail_Content/Input").GetComponent<UIInput>().value);
            // Faces go in while their text fits the 80 characters a mail may hold, and no further.
            Assert.True(m_game.Host.Type(Write + "Mail_Content/Input", ""));
            Assert.True(m_game.Host.Click(Insert + "TypeGrid/Face"));
            for (int i = 0; i < 8; i++) Assert.True(m_game.Host.Click(Insert + "FacePanel/Mask/Child/#01#0"), m_game.GameErrors);
            string body = m_game.Host.Find(Write + "Mail_Content/Input").GetComponent<UIInput>().value;
            // After eight face clicks the body must be over 60 characters and under 80. The faces
            // that would pass the limit are not added, yet the clicks still succeed.
            Assert.True(body.Length < 80 && body.Length > 60, body);
            Assert.True(m_game.Host.Click(Insert + "Close"));
            Assert.True(m_game.Host.Type(Write + "Mail_Content/Input", "See you tonight"));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Write + "Send_Button"));
            // The request's logged text carries the recipient and the body typed last, which
            // replaced the faces.
            Assert.True(m_game.WaitForClientMessage("U2GS_SendMail", mark), m_game.Host.DescribeScreens() + m_game.GameErrors);
            string sent = m_game.ServerLog.Substring(mark);
            Assert.Contains("m_toRoleName=Scribe", sent);
            Assert.Contains("m_mailContent=See you tonight", sent);
            m_game.Server.Command("GS2U_SendMailAck m_isSuccess=true m_toRoleName=Scribe");
            Assert.True(Shows("Your mail was sent."), m_game.Host.DescribeScreens());
            // A successful send acknowledgement empties the recipient field.
            Assert.Equal("", m_game.Host.Find(Write + "Describel/Name/Value").GetComponent<UIInput>().value);
            NewFriendsPanel.Close();
        }
    }
}

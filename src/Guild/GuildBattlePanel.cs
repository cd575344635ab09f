/*
 * Shows the guild battle sign-up screen, or the matchup screen once our guild is entered. The
 * static Open stores the server's apply message and opens or reactivates the popup. OnUIResLoaded
 * wires the buttons and labels, then Init picks a view by whether our guild's ID appears in the
 * message's list. InitSignUpList builds that list into scroll rows and picks out the matched rival
 * along the way. SignUpCallBack takes a fresh message, removes the cloned rows and runs Init
 * again. The message lives in a static field, so Open has to run before the panel loads.
 */
using Common;
using U3D_Render.CommonView;
using System;
using System.Collections.Generic;
using Database;
using GcGameCommon;
using Goods;
using Network.Messages;
using Network;
using UnityEngine;
using Object = UnityEngine.Object;
namespace Guild
{
    public class GuildBattlePanel : UIScene
    {
        GuildManager mgr;

        /// <summary>
        /// Template row cloned for each list entry; it stays under the scroll and is skipped when
        /// rows are cleared.
        /// </summary>
        GameObject item;
        UIScrollView scroll;
        /// <summary>
        /// Scroll panel position and clip offset that ResetPanelPos restores as a pair.
        /// </summary>
        Vector3 panelPos = new Vector3(-87f, 153f, 0);
        Vector2 panelOffset = new Vector2(0f, -146f);

        GameObject signUpObj;
        GameObject battleObj;

        GameObject signUpBtn;
        GameObject battleBtn;

        UISprite myGuildIcon;
        UILabel myGuildName;
        UILabel myGuildFight;

        UISprite enemyGuildIcon;
        UILabel enemyGuildName;
        UILabel enemyGuildFight;

        UILabel signUpTips;

        /// <summary>
        /// Shared by Open, Init and SignUpCallBack; because it is static, it outlives the panel and
        /// is still there when the loaded UI first calls Init.
        /// </summary>
        static GS2U_GuildBattleApply info;

        public static int NpcID = 5433;

        public static GuildBattlePanel Open(GS2U_GuildBattleApply msg)
        {
            // Stored before the setting check, so even a refused open replaces the cached message.
            info = msg;
            // When this server setting reads false, the panel is not opened, a prompt is shown and
            // callers get null.
            if (!GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673652u))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc), null, null, 0, MsgPriority.Low, true, true);
                return null;
            }

            // A hidden instance that already exists is reactivated instead of loading the prefab
            // again.
            var panel = UIManager.Instance.FindUISceneByType<GuildBattlePanel>(false);
            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<GuildBattlePanel>("UI/Panel/Guild/GuildBattlePanel");
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }
        public override UISceneType sceneType { get { return UISceneType.PopUp; } }
        protected override void OnUIResLoaded()
        {
            EventSound.play(5);
            mgr = GuildManager.Instance;
            UIEventListener.Get(rootTransform.Find("Static/ButtonClose").gameObject).onClick = (_go) => { UIManager.Instance.CloseScene(this); };
            item = rootTransform.Find("List/List/Item").gameObject; 
            scroll = rootTransform.Find("List/List").GetComponent<UIScrollView>();
            signUpObj = rootTransform.Find("signUp").gameObject;
            signUpBtn = rootTransform.Find("signUp/signUpBtn").gameObject;
            if (signUpBtn)
            {
                UIEventListener.Get(signUpBtn).onClick = ClickSignUp;
            }
            battleObj = rootTransform.Find("battle").gameObject;
            battleBtn = rootTransform.Find("battle/battleBtn").gameObject;
            if (battleBtn)
            {
                UIEventListener.Get(battleBtn).onClick = ClickBattle;
            }
            myGuildIcon = rootTransform.Find("battle/myself/SpLogo").GetComponent<UISprite>();
            myGuildName = rootTransform.Find("battle/myself/name").GetComponent<UILabel>();
            myGuildFight = rootTransform.Find("battle/myself/fight").GetComponent<UILabel>();
            enemyGuildIcon = rootTransform.Find("battle/enemy/SpLogo").GetComponent<UISprite>();
            enemyGuildIcon.spriteName = "";
            enemyGuildName = rootTransform.Find("battle/enemy/name").GetComponent<UILabel>();
            enemyGuildFight = rootTransform.Find("battle/enemy/fight").GetComponent<UILabel>();
            signUpTips = rootTransform.Find("signUp/signUpBtn/tips").GetComponent<UILabel>();
            if (signUpTips)
            {
                signUpTips.text = Locale.TextManager.GetText_S(Locale.TextDef.guild_guildmoney) + Cfgglobalsetup.GetInt("guildbattleapplyres");
                // Red when the guild's resource, cast to long, is below the same configured
                // sign-up cost shown in the text; otherwise a light cyan.
                signUpTips.color = (long)mgr.resource < Cfgglobalsetup.GetInt("guildbattleapplyres") ? Color.red : new Color(0.3137f, 1f, 1f);
            }
            Init();
        }
        void Init()
        {
            // With no message, neither view is toggled and the prefab's own active states stay as
            // they are.
            if (info == null)
            {
                return;
            }
            GuildBattleInfo enemyInfo = null;
            // True means our guild is entered; enemyInfo is set only if the message's target ID
            // matches an entry in the list.
            if (InitSignUpList(ref enemyInfo))
            {
                InitMySelf();
                if (enemyInfo != null)
                {
                    InitEnemy(enemyInfo);
                }
                else
                {
                    // Our club is entered but has no matched rival yet, so the rival icon is
                    // blanked, along with its name and power labels.
                    enemyGuildIcon.spriteName = "";
                    enemyGuildName.text = "";
                    enemyGuildFight.text = "";
                }
                signUpObj.SetActive(false);
                battleObj.SetActive(true);
            }
            else
            {
                // Not entered, so the match-over flag that ClickBattle checks is cleared.
                mgr.isBattleMatchOver = false;
                signUpObj.SetActive(true);
                battleObj.SetActive(false);
            }

        }

        bool InitSignUpList(ref GuildBattleInfo enemyInfo)
        {
            // A null list counts as not entered; an empty list gives the same result after the
            // loop.
            if (info.m_list == null)
            {
                return false;
            }
            List<GuildBattleInfo> list = info.m_list;            
            Transform row = null;
            GuildBattleInfo tInfo = null;
            bool isReplyy = false;
            // Row spacing comes from the template's bg sprite height: a height of 60 puts row 0 at
            // y 0 and row 2 at y -120.
            UISprite sp = item.transform.Find("bg").GetComponent<UISprite>();
            for (int i = 0; i < list.Count; i++)
            {
                tInfo = list[i];
                if (tInfo.m_guildID == info.m_selfGuildID)
                {
                    isReplyy = true;
                }
                if (info.m_targetGuildID == tInfo.m_guildID)
                {
                    enemyInfo = tInfo;
                }
                // Every entry gets a row in message order, including our own guild and the rival.
                row = NGUITools.AddChild(scroll.gameObject, item).transform;
                row.gameObject.SetActive(true);
                row.localPosition = new Vector3(0, -sp.height * i, 0);//创建条目，并排列排号
                row.name = tInfo.m_guildID.ToString();
                row.Find("Lbl1").GetComponent<UILabel>().text = tInfo.m_guildName;
                row.Find("Lbl2").GetComponent<UILabel>().text = tInfo.m_leaderName;
                row.Find("Lbl3").GetComponent<UILabel>().text = tInfo.m_fightForce.ToString();
                row.Find("Lbl4").GetComponent<UILabel>().text = tInfo.m_guildLevel.ToString();
                // The stripe background shows on odd indexes only, so rows 1, 3 and 5 are shaded.
                row.Find("bg").gameObject.SetActive(!(i % 2 == 0));
            }

            return isReplyy;
        }

        void InitMySelf()
        {
            myGuildIcon.spriteName = "ArmySign_" + mgr.denoter;
            myGuildName.text = mgr.guildName;
            myGuildFight.text = mgr.fightForce.ToString();
        }

        void InitEnemy(GuildBattleInfo eInfo)
        {
            enemyGuildIcon.spriteName = "ArmySign_" + eInfo.m_denoter;
            enemyGuildName.text = eInfo.m_guildName;
            enemyGuildFight.text = eInfo.m_fightForce.ToString();
        }

        void ClickSignUp(GameObject obj)
        {
            // Only these two title values may send the entry request; any other title gets the
            // sign-up prompt.
            if (mgr.guildTitle == 9 || mgr.guildTitle == 3)
            {
                U2GS_EnterGuildBattle msg = new U2GS_EnterGuildBattle();
                Networker.Instance.SendMessage(msg);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guild_battle_signup), null, null, 0, MsgPriority.Low, true, true);
            }
        }

        void ClickBattle(GameObject obj)
        {
            // The prompt appears only when the manager reports matching finished and its stored
            // battle info has no target (ID 0 or less). In every other case, including null battle
            // info, the enter request is sent.
            if (mgr.isBattleMatchOver && mgr.guildBattleInfo != null && mgr.guildBattleInfo.m_targetGuildID <= 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guild_battle_string), null, null, 0, MsgPriority.Low, true, true);
            }
            else
            {
                U2GS_EnterGuildBattle msg = new U2GS_EnterGuildBattle();
                Networker.Instance.SendMessage(msg);
            }
        }

        void ResetPanelPos()
        {
            // Setting the position and clipOffset together returns the list to its start without
            // the contents appearing shifted.
            UIPanel sv = scroll.transform.GetComponent<UIPanel>();
            if (sv == null)
                return;
            sv.transform.localPosition = panelPos;
            sv.clipOffset = panelOffset;
        }

        public void SignUpCallBack(GS2U_GuildBattleApply msg)
        {
            if (msg == null) return;
            info = msg;
            // Destroy takes effect at the end of the frame, so child indexes stay stable while
            // this loop queues rows for removal; the template is kept for the rebuild.
            for (int i = 0; i < scroll.transform.childCount; i++)
            {
                if (scroll.transform.GetChild(i).gameObject != item)
                    Object.Destroy(scroll.transform.GetChild(i).gameObject);
            }
            Init();
        }
    }
}

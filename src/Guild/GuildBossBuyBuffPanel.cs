/*
 * Runs the guild boss buff purchase screen. Once its UI resources load, it reads the buff id from
 * element 1 of the "guildboss_buff" global setup array and fills in that buff's name, icon and
 * fixed labels. A click on the buy button sends a buy request for that buff. The static
 * CurBuffIndex is written by GuildBossManganer from rank messages, and Updateinfo turns it into
 * the shown level, the scaled description and the diamond price. Loading the panel and buying both
 * ask the server for a fresh rank list.
 */
using Database;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;

namespace Guild
{
    public class GuildBossBuyBuffPanel : MaximizeBasePanel
    {
        /// <summary>
        /// Global setup array for the guild boss buff; only element 1, the buff id, is read.
        /// </summary>
        int[] globalseupinfo;
        /// <summary>
        /// Config row of that buff, set in OnUIResLoaded; InitStatic and Updateinfo both read it.
        /// </summary>
        Database.Cfgbuff buffinfo;
        /// <summary>
        /// One above the bought buff level: the manager sets it to m_buffLevel + 1, so the shown
        /// level is CurBuffIndex - 1 while the price row is CurBuffIndex itself.
        /// </summary>
        public static int CurBuffIndex;

        Transform buff;
        Transform buybtn;
        /// <summary>
        /// Reuses a panel the UI manager already has, otherwise loads it from the prefab path, so
        /// repeated calls don't stack panels.
        /// </summary>
        public static GuildBossBuyBuffPanel Open()
        {
            GuildBossBuyBuffPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossBuyBuffPanel>(true);
            if (panel == null)
            {
                panel = Common.UIManager.Instance.OpenScene<GuildBossBuyBuffPanel>("UI/Panel/GuildBoss/GuildBossBuyBuffPanel", false, true);
            }
            return panel;
        }

        protected override void OnUIResLoaded()
        {
            this.buff = this.rootTransform.FindChild("buff");
            this.buybtn = this.rootTransform.FindChild("buyBtn");
            globalseupinfo = Cfgglobalsetup.GetIntArray("guildboss_buff");
            buffinfo = Cfgbuff.Get(globalseupinfo[1]);
            UIEventListener.Get(this.rootTransform.FindChild("Close").gameObject).onClick += this.Close;
            UIEventListener.Get(buybtn.gameObject).onClick += this.SendBuybuffMsg;
            // InitStatic reads buff and buffinfo, so it must run after both are assigned above.
            InitStatic();
            this.rootTransform.FindChild("hint").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_4);
            this.rootTransform.FindChild("buff/Des/title").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_3);

            // The level, description and price are left empty here; they are filled when a rank
            // message reaches Updateinfo.
            GuildBossManganer.Instance.Requestranklist();
        }

        private void SendBuybuffMsg(GameObject go)
        {
            U2GS_GuildBossBuyBuff updateMsg = new U2GS_GuildBossBuyBuff();
            // Reads the buff id from the config again rather than from buffinfo, then asks for a
            // rank list so the new level can be shown.
            updateMsg.m_buffID = (uint) Cfgglobalsetup.GetIntArray("guildboss_buff")[1];
            Networker.Instance.SendMessage(updateMsg);
            GuildBossManganer.Instance.Requestranklist();
        }

        void InitStatic()
        {
            this.buff.Find("Name").GetComponent<UILabel>().text = buffinfo.BuffName;
            this.buff.Find("Index/hint").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.guildboss_strings_2);
            UISprite sprite = this.buff.FindChild("icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, sprite, buffinfo.BuffICON.ToString());
        }
        /// <summary>
        /// Needs OnUIResLoaded to have run. Example: m_buffLevel 3 gives CurBuffIndex 4, so the
        /// level shows 3, both description slots get 3 × BuffParam1, and the price comes from
        /// Cfgprice row 4. At m_buffLevel 10 the index is 11: the level shows 10, the button's
        /// collider is turned off and greyed, and the index is clamped to 10, so the price and
        /// label use row 10.
        /// </summary>
        public void Updateinfo()
        {
            this.buff.FindChild("Index/value").GetComponent<UILabel>().text = (CurBuffIndex-1).ToString();
            this.buff.FindChild("Des/value").GetComponent<UILabel>().text = string.Format(buffinfo.BuffDescribe, (CurBuffIndex-1) * buffinfo.BuffParam1, (CurBuffIndex-1) * buffinfo.BuffParam1);
            // Checked after the level and description are written, so only the price and button
            // label see the clamped value.
            if (CurBuffIndex == 11)
            {
                this.buybtn.GetComponent<BoxCollider>().enabled = false;
                this.buybtn.FindChild("bg").GetComponent<UISprite>().color = Color.gray;
                CurBuffIndex = 10;
            }
            this.buybtn.FindChild("diamond").GetComponent<UILabel>().text = Cfgprice.Get(CurBuffIndex).guild_boss_buffprice.ToString();
            this.buybtn.FindChild("label").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.guildboss_strings_5),CurBuffIndex);
        }
        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
        }

        /// <summary>
        /// Looks the panel up again rather than using this, and does nothing if none is found.
        /// </summary>
        private void Close(GameObject go)
        {
            GuildBossBuyBuffPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildBossBuyBuffPanel>(false);
            if (panel != null)
            {
                Common.UIManager.Instance.CloseScene(panel);
            }
        }
    }
}

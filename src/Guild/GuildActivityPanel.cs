/*
 * Lets the player hand in snowman materials for the guild event, or says they have none. Open
 * stores the snowman id and its index in static fields before finding or opening the scene.
 * OnUIResLoaded wires the buttons and calls Init, which chooses between the submit view and the
 * no-material view from the player's material count. Submitting asks GuildManager to donate for
 * the current material stage and snowman.
 */
using UnityEngine;

using Common;
using Goods;
using Database;

using Locale;
using UICommon;
namespace Guild
{
    public class GuildActivityPanel : UIScene
    {
		#region field

        /// <summary>
        /// Static so Open can set them before the scene exists; SnowID and SnowIndex expose them.
        /// </summary>
        static uint snowID;
        static int snowIndex;

        GameObject submitPanel;
        GameObject noMaterialPanel;
        GameObject submitBtn;
        GameObject okBtn;
        UILabel desc;
        UISprite icon;
        #endregion
        GuildManager mgr;

		public static GuildActivityPanel Open(uint id)
        {
            snowID = id;
            snowIndex = Guild.GuildManager.Instance.GetSnowIndexByID(id);

            GuildActivityPanel dialog = UIManager.Instance.FindUISceneByType<GuildActivityPanel>(false);

            if (dialog == null)
            {
                dialog = UIManager.Instance.OpenScene<GuildActivityPanel>(
                    "UI/Panel/Guild/GuildActivity/GuildActivityPanel",
                    true, true);
            }
            else
            {
                dialog.gameObject.SetActive(true);
            }

            return dialog;
        }

        public static void Close()
        {
            GuildActivityPanel scenes = UIManager.Instance.FindUISceneByType<GuildActivityPanel>(false);
            if (scenes != null)
            {
                UIManager.Instance.CloseScene(scenes);
            }
        }
		#region property
		public uint SnowID
		{
			get { return snowID; }
		}

		public int SnowIndex
		{
			get { return snowIndex; }
		}
		#endregion

		protected override void OnUIResLoaded()
        {
            mgr = Guild.GuildManager.Instance;

            submitPanel = rootTransform.Find("submitPanel").gameObject;
            noMaterialPanel = rootTransform.Find("noMaterialPanel").gameObject;

            submitBtn = rootTransform.Find("submitPanel/submitBtn").gameObject;
            UIEventListener.Get(submitBtn).onClick = ClickSubmitBtn;

            okBtn = rootTransform.Find("noMaterialPanel/okBtn").gameObject;
            UIEventListener.Get(okBtn).onClick = ClickOkBtn;

            desc =  rootTransform.Find("submitPanel/desc").GetComponent<UILabel>();
            icon = rootTransform.Find("submitPanel/icon").GetComponent<UISprite>();

            Init();
        }

        void Init()
        {
            // Config row for the current material stage; without it Init returns and neither view
            // is switched.
            Cfgguildsnowman cfg = Cfgguildsnowman.Get(mgr.guildSnowMaterialProcess);
            if (cfg == null)
            {
                return;
            }
            uint value = 0;
            if (Guild.GuildManager.Instance.guildSnowmanResorceOnPlayer != null)
            {
                // Stages count from 1, so stage n reads array slot n-1.
                value = Guild.GuildManager.Instance.guildSnowmanResorceOnPlayer[mgr.guildSnowMaterialProcess - 1];
            }

            if (value > 0)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.icon.ToString());
                int[][] reward = cfg.reward;
				string totalReward  = "";
                int i;
                // Each reward row holds a wealth type and a per-unit amount. The text gives each
                // type's name with amount times owned, separated by commas and ending with an
                // exclamation mark; owned 2 with rows (a, 10) and (b, 5) gives the name of a with
                // 20, then the name of b with 10.
                for (i = 0; i < reward.Length; i++)
                {
                    totalReward += global::RoleDefine.GetNameOfWealthyType(reward[i][0]) + reward[i][1] * value;
                    totalReward += i == reward.Length-1?"！":"，";
                }

                desc.text = string.Format(TextManager.GetText_S(TextDef.guild_snowman1), value, totalReward);

                submitPanel.SetActive(true);
                noMaterialPanel.SetActive(false);
            }
            else
            {
                submitPanel.SetActive(false);
                noMaterialPanel.SetActive(true);
            }
        }

        private void ClickSubmitBtn(GameObject obj)
        {
            // A zero snowman id sends nothing.
            if (snowID != 0)
            {
                // The snowman index is sent one-based.
                Guild.GuildManager.Instance.RequestDonateSnowmanResorce((uint)mgr.guildSnowMaterialProcess, (uint)(SnowIndex + 1));
            }
        }

        private void ClickOkBtn(GameObject obj)
        {
            UIManager.Instance.CloseScene(this);
        }
		
		protected override void OnPreDestroy()
		{
		}	
	}
}

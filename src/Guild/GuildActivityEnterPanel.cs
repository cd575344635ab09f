/*
 * Shows a timed prompt to enter the guild snowman map. Its lifetime in seconds comes from the
 * "snowman_notice" setting, and mTime marks when it was opened or reopened. OnUpdate closes the
 * panel once that much time has passed. The enter button finds the snowman map, lets DailyManager
 * check its resources, and then sends the enter request.
 */
using UnityEngine;

using Common;
using Goods;
using Network.Messages;
using Daily;
using Database;

using Locale;
using UICommon;

namespace Guild
{
    public class GuildActivityEnterPanel : UIScene
    {
        GameObject enterBtn;
        float mTime;
        float count;
        public static int NpcID = 5432; 

        public static GuildActivityEnterPanel Open()
        {
            GuildActivityEnterPanel dialog = UIManager.Instance.FindUISceneByType<GuildActivityEnterPanel>(false);

            if (dialog == null)
            {
                dialog = UIManager.Instance.OpenScene<GuildActivityEnterPanel>(
                    "UI/Panel/Guild/GuildActivity/GuildActivityEnterPanel",
                    false, true);
            }
            else
            {
                dialog.gameObject.SetActive(true);
                // Restarts the lifetime when a hidden panel is shown again; a new panel sets mTime
                // in OnUIResLoaded.
                dialog.mTime = Time.time;
            }

            return dialog;
        }

        public static void Close()
        {
            GuildActivityEnterPanel scenes = UIManager.Instance.FindUISceneByType<GuildActivityEnterPanel>(false);
            if (scenes != null)
            {
                UIManager.Instance.CloseScene(scenes);
            }
        }

        protected override void OnUIResLoaded()
        {
            count = Cfgglobalsetup.GetInt("snowman_notice");
            mTime = Time.time;

            enterBtn = rootTransform.Find("Anchor/Offest/okBtn").gameObject;

            UIEventListener.Get(enterBtn).onClick = delegate(GameObject o)
            {
                int snowMapID = DailyManager.Instance.GetMapIdByType(DailyType.GuildSnowman);

                    // The enter message is sent from this callback, so it goes out only after the
                    // resource check for the map.
                    DailyManager.Instance.NeedUpdateResource(snowMapID, delegate
                {
                    U2GS_EnterCopyMap msg = new U2GS_EnterCopyMap();
                    // The map id is narrowed to ushort for the message.
                    msg.m_copyMapID = (ushort)snowMapID;

                    Network.Networker.Instance.SendMessage(msg);
                });
            };

        }

        /// <summary>
        /// This compares elapsed time since opening with the configured lifetime. The panel closes
        /// even if it was never clicked.
        /// </summary>
        public override void OnUpdate()
        {
            if (Time.time - mTime >= count)
            {
                Close();
            }
        }
    }

}

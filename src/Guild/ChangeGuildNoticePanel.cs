/*
 * Lets the player edit the guild notice, starting from the text GuildManager holds. Confirming
 * sends the keyword-filtered result to the server and closes the panel. While the player types,
 * OnLblDescChange holds the label to a fixed height and warns once the text reaches the input's
 * character limit.
 */
using UnityEngine;

using Common;
using Goods;
using Network.Messages;

using Locale;
using UICommon;

namespace Guild
{
    public class ChangeGuildNoticePanel : UIScene
    {
        private UIInput lblDesc = null;

        public static ChangeGuildNoticePanel Open()
        {
            ChangeGuildNoticePanel scene = UIManager.Instance.FindUISceneByType<ChangeGuildNoticePanel>(false);

            if (scene == null)
            {
                scene = UIManager.Instance.OpenScene<ChangeGuildNoticePanel>("UI/Panel/Guild/ChangeGuildNoticePanel", true, true);
            }
            else
            {
                scene.gameObject.SetActive(true);
            }

            return scene;
        }

        protected override void OnUIResLoaded()
        {
            lblDesc = rootTransform.Find("LblDesc").GetComponent<UIInput>();
            lblDesc.needStartReplace = false;
            lblDesc.value = Singleton<GuildManager>.Instance.notice;
            lblDesc.onChange.Add(new EventDelegate(OnLblDescChange));

            UIEventListener.Get(rootTransform.Find("BtnOk").gameObject).onClick = delegate(GameObject _go)
            {
                U2GS_ChangeNotice msg = new U2GS_ChangeNotice();
                // Keywords are replaced before sending, so the message carries the filtered notice
                // rather than the raw input.
                msg.m_guildNotice = Database.Cfgoffstringingame.ReplaceKeyWords(lblDesc.value);
                Network.Networker.Instance.SendMessage(msg);

                UIManager.Instance.CloseScene(this);
            };
            UIEventListener.Get(rootTransform.Find("BtnNo").gameObject).onClick = delegate(GameObject _go)
            {
                UIManager.Instance.CloseScene(this);
            };
        }

        private void OnLblDescChange()
        {
            // When the label grows above 90 units, the last carriage return and the last line feed
            // in the text are each removed. This takes back the newest line break when it was
            // typed at the end; text that wraps without line breaks is left as is.
            if (lblDesc.label.height > 90)
            {
                string value = lblDesc.value;

                int lclg = value.LastIndexOf((char)0x0D);
                if (lclg != -1)
                {
                    value = value.Remove(lclg, 1);
                }

                lclg = value.LastIndexOf((char)0x0A);
                if (lclg != -1)
                {
                    value = value.Remove(lclg, 1);
                }

                lblDesc.value = value;
            }

            // Only warns; the length itself is left to the input's own limit.
            if (lblDesc.value.Length >= lblDesc.characterLimit)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(
                    MsgType.SystemPrompt,
                    TextManager.GetText_S(TextDef.guild_string_1),
                    null, null, 0, MsgPriority.Low,
                    true, true
                );
            }
        }
    }
}

/*
 * Collects a guild name, a notice and an emblem choice, then sends a create request. OnUIResLoaded
 * shows the diamond cost, colored by whether the player can afford it. It also wires emblem
 * cycling over five sprites and checks the name and notice before sending. Name edits are stripped
 * of spaces and line breaks, and notice edits are held to a fixed label height. Sending does not
 * close the panel; the close button does.
 */
using UnityEngine;

using Common;
using Goods;
using Network.Messages;
using Database;

using Locale;
using UICommon;

namespace Guild
{
    public class CreateGuildPanel : UIScene
    {
        private string texturePath = "Textures/UI/BaseFrame_Rank" ;
        private UISprite spIcon = null;
        private UIInput lblName = null;
        private UIInput lblDesc = null;

        private UITexture tex1 = null;
        private UITexture tex2 = null;

        /// <summary>
        /// Emblem index, kept within 1 to 5 and used both in the sprite name "ArmySign_" plus the
        /// index and as the byte sent in the request.
        /// </summary>
        private int iconIndex = 1;

        public static CreateGuildPanel Open()
        {
            CreateGuildPanel scene = UIManager.Instance.FindUISceneByType<CreateGuildPanel>(false);

            if (scene == null)
            {
                scene = UIManager.Instance.OpenScene<CreateGuildPanel>("UI/Panel/Guild/CreateGuildPanel", true, true);
            }
            else
            {
                scene.gameObject.SetActive(true);
            }

            return scene;
        }

        private void InitBgPic()
        {
            CreateGuildPanel tPanel = this;

            TextureLoader.AsyncLoadTexture(texturePath, (UnityEngine.Object retObject) =>
            {
                Texture2D mTexture2D = retObject as Texture2D;
                if (tPanel != null)
                {
                    if (mTexture2D != null)
                    {
                        tex1.mainTexture = mTexture2D;
                        tex2.mainTexture = mTexture2D;
                    }

                    m_dynaUsedTextures.Add(mTexture2D);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref mTexture2D);
                }

                tPanel = null;
            });
        }
        protected override void OnUIResLoaded()
        {
            // The cost is the first entry of the configured array. The label gets one color tag
            // when the diamond balance covers the cost and another when it does not.
            int guildCost = global::Database.Cfgglobalsetup.GetIntArray("guild_createCost")[0];
            int curCost = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
            string istr = curCost >= guildCost ? "[7C5224FF]" : "[FF4E4EFF]";
            rootTransform.Find("BtnCreate/cost/value").GetComponent<UILabel>().text = istr + guildCost;

            tex1 = rootTransform.Find("BtnCreate/Texture1").GetComponent<UITexture>();
            tex2 = rootTransform.Find("BtnCreate/Texture2").GetComponent<UITexture>();

            spIcon = rootTransform.Find("Top/SpLogo").GetComponent<UISprite>();
            lblName = rootTransform.Find("Top/LblName").GetComponent<UIInput>();
            lblDesc = rootTransform.Find("Top/LblDesc").GetComponent<UIInput>();

            spIcon.spriteName = "ArmySign_" + iconIndex;
            lblName.onChange.Add(new EventDelegate(OnLblNameChange));
            lblDesc.onChange.Add(new EventDelegate(OnLblDescChange));

            UIEventListener.Get(rootTransform.Find("BtnNext").gameObject).onClick = delegate(GameObject _go)
            {
                // Wraps around: Next from 5 goes to 1, and Last from 1 goes to 5.
                iconIndex++;
                if (iconIndex > 5)
                {
                    iconIndex = 1;
                }
                spIcon.spriteName = "ArmySign_" + iconIndex;
            };
            UIEventListener.Get(rootTransform.Find("BtnLast").gameObject).onClick = delegate(GameObject _go)
            {
                iconIndex--;
                if (iconIndex < 1)
                {
                    iconIndex = 5;
                }
                spIcon.spriteName = "ArmySign_" + iconIndex;
            };
            UIEventListener.Get(rootTransform.Find("BtnCreate").gameObject).onClick = delegate(GameObject _go)
            {
                // An empty name stops the request with a prompt before any other check.
                if (string.IsNullOrEmpty(lblName.value))
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(
                        MsgType.SystemPrompt,
                        TextManager.GetText_S(TextDef.guild_entername),
                        null, null, 0, MsgPriority.Low,
                        true, true
                    );
                    return;
                }

                // The name is always checked for sensitive words; the notice only when it is not
                // empty, so an empty notice passes.
                if (Cfgoffstringingame.IsContainsSensitiveWord(lblName.value)
                    ||
                    (!string.IsNullOrEmpty(lblDesc.value) && Cfgoffstringingame.IsContainsSensitiveWord(lblDesc.value))
                    )
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(
                        MsgType.SystemPrompt,
                        TextManager.GetText_S(TextDef.guild_illegalname),
                        null, null, 0, MsgPriority.Low,
                        true, true
                    );
                    return;
                }

                U2GS_CreateGuild msg = new U2GS_CreateGuild();
                // Fits in a byte because the index stays within 1 to 5.
                msg.m_denoter = (byte)iconIndex;
                msg.m_guildName = lblName.value;
                msg.m_guildNotice = lblDesc.value;
                Network.Networker.Instance.SendMessage(msg);
            };
            UIEventListener.Get(rootTransform.Find("Static/ButtonClose").gameObject).onClick = delegate(GameObject _go)
            {
                UIManager.Instance.CloseScene(this);
            };
        }

        protected override void OnPreDestroy()
        {
            lblName.onChange.Clear();
        }

        private void OnLblNameChange()
        {
            // Removes spaces, carriage returns and line feeds so the name stays on one line with
            // no blanks.
            lblName.value = lblName.value.Replace(" ", "");
            lblName.value = lblName.value.Replace("\r", "");
            lblName.value = lblName.value.Replace("\n", "");
        }

        private void OnLblDescChange()
        {
            // Same height rule as the notice editor: above 90 units the last carriage return and
            // the last line feed are removed.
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
        }
    }
}

/*
 * Drives the voice-channel widget: a button that toggles a channel list with one entry per
 * TalkChannel value, a sprite for the current channel and a label for the current anchor.
 * OnUIResLoaded must run first, because it resolves the child objects and binds the click handlers
 * that the other methods use, and then mirrors YMTalkManager's current channel. Picking an entry
 * goes through UpdateChannel, which asks the manager to switch and redraws only when the switch is
 * accepted. An open list closes itself after a TimerUtil timeout whose id is kept so later closes
 * can cancel it.
 */
using Network;
using UnityEngine;

public class Main_YMTalkFunction : MonoBehaviour
{
    private GameObject chooseChannelBtn;
    private GameObject voiceBtn;
    private GameObject channelListRoot;

    private UISprite curChannelSpr;
    private UILabel curAnchorLbl;
    private int autoCloseTimerId;

    public void OnUIResLoaded()
    {
        InitComponent();
        BindListener();

        UpdateChannel(Singleton<YMTalkManager>.Instance.CurChannel);
    }

    public void OnPreDestroy()
    {

    }

    void OnDestroy()
    {
        // Cancels a pending auto-close so its callback does not run after this component is gone.
        TimerUtil.RemoveTimeOut(autoCloseTimerId);
    }

    void InitComponent()
    {
        chooseChannelBtn = transform.FindChild("Channel/ChooseChannelButton").gameObject;
        voiceBtn = transform.FindChild("VoiceButton").gameObject;
        channelListRoot = transform.FindChild("Channel/ChannelList").gameObject;
        curChannelSpr = transform.FindChild("VoiceButton/Sprite").GetComponent<UISprite>();
        curAnchorLbl = transform.FindChild("NowAnchor").GetComponent<UILabel>();
    }


    void BindListener()
    {
        UIEventListener.Get(chooseChannelBtn).onClick = VioceBtnOnClick;
        UIEventListener.Get(voiceBtn).onClick = VioceBtnOnClick;
        
        // The loop runs from 0 through Mute_Channel inclusive, so the list needs children named
        // "0" to "4", one for each of the five channels; a missing child makes FindChild return
        // null and the .gameObject access throws.
        for (int i = 0; i <= (int)YMTalkManager.TalkChannel.Mute_Channel; ++i)
        {
            string path = "Channel/ChannelList/" + i;
            UIEventListener.Get(transform.FindChild(path).gameObject).onClick = OnChooseChannel;
        }
    }

    void VioceBtnOnClick(GameObject go = null)
    {
        channelListRoot.SetActive(!channelListRoot.activeSelf);
        if (channelListRoot.activeSelf)
        {
            autoCloseTimerId = TimerUtil.SetTimeOut(20, () => {
                // The Unity null check on this covers a component that was destroyed before the
                // timeout fired.
                if (this != null && channelListRoot != null) {
                    channelListRoot.SetActive(false);
                }
            } );
        }
        else
        {
            TimerUtil.RemoveTimeOut(autoCloseTimerId);
        }
    }

    public void CloseListRoot()
    {
        if (channelListRoot.activeSelf)
        {
            channelListRoot.SetActive(false);
            TimerUtil.RemoveTimeOut(autoCloseTimerId);
        }
    }

    void TempGM()
    {
        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
        string send = "&setupAnchor " + props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        Singleton<ChatManager>.Instance.SendTextChat(ChatChannel.WORLD, send, 0, "");
    }

    void OnChooseChannel(GameObject go)
    {
        // The clicked child's name is its channel number; for example, child "3" parses to
        // Anchor_Channel.
        YMTalkManager.TalkChannel channel = (YMTalkManager.TalkChannel)int.Parse(go.name);
        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
        string channelName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(channel);
        // Choosing the channel that is already active only shows a prompt, with that channel's
        // sprite name filled into the localized text; no room is rejoined.
        if (Singleton<YMTalkManager>.Instance.CurChannel == channel)
        {
            string tipText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.voice_againenter), channelName);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, tipText, null, null, 0, MsgPriority.Low, true, true);
        }
        else
        {
            UpdateChannel(channel);
        }
        // The list is open whenever one of its entries is clicked, so this toggle hides it, and
        // the pending auto-close is cancelled.
        channelListRoot.SetActive(!channelListRoot.activeSelf);
        TimerUtil.RemoveTimeOut(autoCloseTimerId);

    }
    public void UpdateChannel(YMTalkManager.TalkChannel channel)
    {
        // The setter may refuse the switch (no guild, no team, or outside anchor hours) and then
        // keeps the previous channel, so the sprites below read CurChannel back instead of using
        // the argument.
        Singleton<YMTalkManager>.Instance.CurChannel = channel;
        switch (channel)
        {
            case YMTalkManager.TalkChannel.Command_Channel:
                {
                    curChannelSpr.spriteName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(Singleton<YMTalkManager>.Instance.CurChannel);
                    curAnchorLbl.text = "";
                    break;
                }
            case YMTalkManager.TalkChannel.Family_Channel:
                {
                    ulong guildId = Singleton<Guild.GuildManager>.Instance.guildID;
                    // Mirrors the manager's own guard: without a guild the switch was refused, so
                    // the display is left as it was.
                    if (guildId > 0)
                    {
                        curAnchorLbl.text = "";
                        curChannelSpr.spriteName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(Singleton<YMTalkManager>.Instance.CurChannel);
                    }
                    break;
                }
            case YMTalkManager.TalkChannel.Team_Channel:
                {
                    Network.Messages.GS2U_MyTeamInfo myTeamInfo = Singleton<NewTeamManager>.Instance.myTeamInfo;
                    if (myTeamInfo != null)
                    {
                        curAnchorLbl.text = "";
                        curChannelSpr.spriteName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(Singleton<YMTalkManager>.Instance.CurChannel);
                    }
                    break;
                }
            case YMTalkManager.TalkChannel.Anchor_Channel:
                {
                    // Non-null only while the game time lies inside a configured anchor section;
                    // the label then shows that section's anchor name.
                    YMTalkManager.AnchorSection curAnchor = Singleton<YMTalkManager>.Instance.GetValidAnchorSection();
                    if (curAnchor != null)
                    {
                        curChannelSpr.spriteName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(Singleton<YMTalkManager>.Instance.CurChannel);
                        curAnchorLbl.text = Singleton<YMTalkManager>.Instance.GetAnchorNameByIndex(curAnchor.AnchorIndex);
                    }
                    break;
                }
            case YMTalkManager.TalkChannel.Mute_Channel:
                {
                    curAnchorLbl.text = "";
                    curChannelSpr.spriteName = Singleton<YMTalkManager>.Instance.GetChannelStrByChannel(Singleton<YMTalkManager>.Instance.CurChannel);
                    break;
                }
        }
    }
}

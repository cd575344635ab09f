/// <summary>
/// Holds one text chat acknowledgement and one voice chat entry together.
/// </summary>
public class NewChatInfo
{
	public Network.Messages.GS2U_Friend2FormalChat_Ack strChat;

	public NewFriendChatPanel.NewChatAudio voiceChat;
}

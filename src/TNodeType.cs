/// <summary>
/// The kind of one node of a chat message (ChatInfo node m_type); HTMLUtilities names the drawn objects after these names.
/// </summary>
public enum TNodeType
{
    Text = 0,
    Private,
    Player,
    PlayerEx,
    Item,
    Equipment,
    Rune,
    Position,
    Audio,
    Team,
    TeamS,
    Guild,
    LoopTaskDonate,
    ChannelEx,
    CurColor,
    Image,
    QuickTeam,
    ColorText,
    QuickTeamS,
    ImageEx,
    TextEx,
    Word,
    Person,
    SubscriptionBtn,
    Expression,
    Voice,
    MapInfo,
    World,
}

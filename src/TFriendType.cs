/// <summary>
/// A friend list kind. The friend screen tabs carry the value of the page they open: 0 friends, 1 temporary, 2 blacklist, 3 nearby, 5 gift list (FriendsPanel).
/// </summary>
public enum TFriendType
{
    EFriendType_Friend = 0,
    EFriendType_Temp,
    EFriendType_Black,
    EFriendType_Nearby,
    EFriendType_Server,
    EFriendType_Friend_Gift,
    EFriendType_Friend_cross,
    EFriendType_Connection,
    Normal,
    EFriendType_None = -1,
}

/// <summary>
/// The content FriendsListDialog opens with, passed as its parameter: the league opens the plain
/// friend list, with no battle button (FriendDetailsPanel.OpenMode).
/// </summary>
public enum ContentDlgState
{
    FriendList = (int)FriendDetailsPanel.OpenMode.PREVENT_BATTLE,
}

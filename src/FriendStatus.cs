/// <summary>
/// A friend's presence as the chat server reports it. Lists sort by it highest first, so Online
/// friends come before busy ones and those before offline ones.
/// </summary>
public enum FriendStatus
{
    Offline = 0,
    Invisible = 1,
    InTournament = 2,
    InMultiplayer = 3,
    InBattle = 4,
    Online = 5,
}

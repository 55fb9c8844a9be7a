/// <summary>
/// Why friend points were earned; each reason has its own amount in FriendPointsManager.
/// </summary>
public enum FriendPointsReason
{
    ADDED_FRIEND,
    BATTLE_LEAGUE_HOST,
    BATTLE_LEAGUE_PARTICIPANT,
    SHARED_GIFT,
}

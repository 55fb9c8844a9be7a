/// <summary>
/// Lists reward kinds; UNKNOWN is zero, so it is the default value.
/// </summary>
public enum UniversalRewardType
{
    UNKNOWN,
    COINS,
    BLADE_UNLOCK,
    ARENA_UNLOCK,
    STORE_UNLOCK,
    LAUNCHER_UNLOCK,
}

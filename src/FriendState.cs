/// <summary>
/// Where a friendship stands. Lists order friends by this value, so incoming requests come first.
/// Friend and Friends name the same accepted state.
/// </summary>
public enum FriendState
{
    IncomingRequest = 0,
    Friends = 1,
    Friend = Friends,
    WaitingOnResponse = 2,
    Declined = 3,
    Removed = 4,
}

/// <summary>
/// Friend points earned but not yet shown to the player; FriendPointsManager adds them to the
/// total once the points dialog has shown them.
/// </summary>
public class PendingFriendPoints
{
    public PendingFriendPoints(int friendPoints, FriendPointsReason reason)
    {
        FriendPoints = friendPoints;
        Reason = reason;
    }

    public int FriendPoints { get; private set; }

    public FriendPointsReason Reason { get; private set; }
}

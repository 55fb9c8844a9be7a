/// <summary>
/// A game some host advertises on the local network, as the connection manager last heard it.
/// The manager keeps one instance per host while the host keeps advertising, so lists may
/// compare entries by reference.
/// </summary>
public class NetworkGameDesc
{
    // The short game id of the host's address: the code its player can read out to the other.
    public string mId;
    // The host player's network user name.
    public string mName;
    // The friend room the host opened (empty for an open or random game).
    public string mData;

    // Where to connect ("a.b.c.d:port") and what kind of game it is.
    public string mAddress;
    public bool mRandom;
    // Random per hosting session; random hosts that find each other keep the lowest one.
    public int mToken;
    // Real time (seconds) of the last advertisement heard.
    public float mLastSeen;
}

/// <summary>
/// Names three server kinds, master, game and name server, valued 0 to 2.
/// </summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

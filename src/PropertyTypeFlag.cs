using System;

[Flags]
public enum PropertyTypeFlag : byte
{
    None     = 0,
    Game     = 1,
    Actor    = 2,
    /// <summary>
    /// Equals 3; test for one flag with a bitwise AND or HasFlag, not equality.
    /// </summary>
    GameAndActor = Game | Actor
}


public enum ReceiverGroup : byte
{
    Others = 0,

    /// <summary>Send to all clients in a room.</summary>
    All = 1,

    /// <summary>Send only to the Master Client of a room.</summary>
    MasterClient = 2

}

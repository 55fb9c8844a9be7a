/*
 * Writes an arena id and a count-prefixed list of players, then reads them back in the same order.
 * Each player is saved and loaded through its own Save and Load.
 */
using System.Collections.Generic;
using System.IO;

public class LeagueArenaScoreboard
{
    public LeagueArenaScoreboard()
    {
        Players = new LeaguePlayer[0];
    }
    public int ArenaId { get; set; }

    public LeaguePlayer[] Players { get; set; }

    public void Save(BinaryWriter writer)
    {
        writer.Write(ArenaId);
        writer.Write(Players.Length);
        foreach (var item in Players)
        {
            item.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        ArenaId = reader.ReadInt32();
        var count = reader.ReadInt32();
        // A negative count from the stream is rejected before any player is read. A count of zero
        // yields an empty array.
        if (count < 0)
        {
            throw new InvalidDataException("Invalid player count: " + count);
        }
        var players = new List<LeaguePlayer>();
        for (var i = 0; i < count; ++i)
        {
            var player = new LeaguePlayer();
            player.Load(reader);
            players.Add(player);
        }
        // Players is replaced with a new array, not appended to.
        Players = players.ToArray();
    }
}

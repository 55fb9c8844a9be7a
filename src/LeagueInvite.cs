/*
 * Writes an invite as the player's profile followed by the league id string, and Load reads them
 * back in that same order.
 */
using System.IO;

public class LeagueInvite
{
    public LeagueInvite()
    {
        Player = new ProfileInfo();
        LeagueId = string.Empty;
    }

    public ProfileInfo Player { get; set; }

    public string LeagueId { get; set; }

    public void Save(BinaryWriter writer)
    {
        Player.Save(writer);
        writer.Write(LeagueId);
    }

    public void Load(BinaryReader reader)
    {
        Player.Load(reader);
        LeagueId = reader.ReadString();
    }
}

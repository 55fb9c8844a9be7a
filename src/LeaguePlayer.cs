/*
 * Saves and loads one player as active flag, profile, then score; Load must match this order
 * exactly.
 */
using System.IO;

public class LeaguePlayer
{
    public LeaguePlayer()
    {
        Player = new ProfileInfo();
    }

    public LeaguePlayer(ProfileInfo player, int score)
    {
        Player = player;
        Score = score;
    }

    public bool IsActive { get; set; }

    public ProfileInfo Player { get; set; }

    public int Score { get; set; }
    
    public void Save(BinaryWriter writer)
    {
        writer.Write(IsActive);
        Player.Save(writer);
        writer.Write(Score);
    }

    public void Load(BinaryReader reader)
    {
        IsActive = reader.ReadBoolean();
        // Reads into the existing Player object, so Player must be non-null here.
        Player.Load(reader);
        Score = reader.ReadInt32();
    }
}

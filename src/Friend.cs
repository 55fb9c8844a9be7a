using System.IO;

/// <summary>
/// One entry of the player's friends list: the friend's network user name ("packed name#suffix"),
/// the nickname the player gave them, their profile and where the friendship stands.
/// </summary>
public class Friend
{
    public Friend()
    {
        UserName = string.Empty;
        Nickname = string.Empty;
        Profile = new ProfileInfo();
        State = FriendState.WaitingOnResponse;
    }

    public string UserName { get; set; }

    public string Nickname { get; set; }

    public ProfileInfo Profile { get; set; }

    public FriendState State { get; set; }

    /// <summary>
    /// The readable name comes from the user name when it holds one, so a Friend made from a
    /// scanned code or a gift sender's name alone still reads right; otherwise from the profile.
    /// </summary>
    public string GetReadableName()
    {
        short tumbler1;
        short tumbler2;
        int suffix;
        if (TryParseUserName(UserName, out tumbler1, out tumbler2, out suffix))
        {
            return NameGeneratorUtility.GetFirstName(tumbler1) + NameGeneratorUtility.GetSecondName(tumbler2) + suffix;
        }

        if (Profile != null)
            return Profile.GetReadableName(true);

        return UserName ?? string.Empty;
    }

    /// <summary>
    /// Splits "packed#suffix", where packed holds the first name index in its low 16 bits and the
    /// second in its high 16 bits (the layout of ProfileInfo.BuildUserName).
    /// </summary>
    public static bool TryParseUserName(string userName, out short tumbler1, out short tumbler2, out int suffix)
    {
        tumbler1 = 0;
        tumbler2 = 0;
        suffix = 0;

        if (string.IsNullOrEmpty(userName))
            return false;

        int hash = userName.IndexOf('#');
        if (hash <= 0)
            return false;

        int packed;
        if (!int.TryParse(userName.Substring(0, hash), out packed))
            return false;
        if (!int.TryParse(userName.Substring(hash + 1), out suffix))
            return false;

        tumbler1 = (short)(packed & 0xFFFF);
        tumbler2 = (short)((packed >> 16) & 0xFFFF);
        return true;
    }

    public void Save(BinaryWriter writer)
    {
        // Load reads these back in the same order.
        writer.Write(UserName ?? string.Empty);
        writer.Write(Nickname ?? string.Empty);
        writer.Write((int)State);
        Profile.Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        UserName = reader.ReadString();
        Nickname = reader.ReadString();
        State = (FriendState)reader.ReadInt32();
        Profile = new ProfileInfo();
        Profile.Load(reader);
    }
}

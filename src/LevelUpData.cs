/// <summary>
/// Plain data pairing a part name with a level number.
/// </summary>
public class LevelUpData
{
    public string partName;
    public int level;

    public LevelUpData ()
    {
    }
}

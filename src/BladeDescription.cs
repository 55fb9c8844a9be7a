using System.IO;

/// <summary>
/// A blade as the player or an opponent uses it: the three part ids and the level of each part.
/// Id is the configuration (or unlock) id the blade came from, -1 for a built blade.
/// </summary>
public class BladeDescription
{
    public int Id = -1;
    public int UnlockCost;

    public BladePartId Top;
    public BladePartId Middle;
    public BladePartId Bottom;

    public int TopLevel;
    public int MiddleLevel;
    public int BottomLevel;

    public BladeDescription()
    {
        Top = new BladePartId();
        Middle = new BladePartId();
        Bottom = new BladePartId();
    }

    public BladeDescription(BladePartId top, BladePartId middle, BladePartId bottom, int topLevel, int middleLevel, int bottomLevel)
    {
        Top = top;
        Middle = middle;
        Bottom = bottom;
        TopLevel = topLevel;
        MiddleLevel = middleLevel;
        BottomLevel = bottomLevel;
    }

    /// <summary>
    /// Reads a description written by Save. A field that never held data gives an empty
    /// description.
    /// </summary>
    public BladeDescription(SaveLoadManager.SaveLoadField field)
    {
        Top = new BladePartId();
        Middle = new BladePartId();
        Bottom = new BladePartId();

        BinaryReader reader = field.BeginStreamRead();
        if (reader != null && reader.BaseStream.Length > 0)
        {
            Load(reader);
            reader.Close();
        }
    }

    public void Save(SaveLoadManager.SaveLoadField field)
    {
        BinaryWriter writer = field.BeginStreamWrite();
        Save(writer);
        field.EndStreamWrite(writer);
    }

    /// <summary>
    /// Layout: id, unlock cost, the three part ids, then the three levels.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(Id);
        writer.Write(UnlockCost);
        Top.Save(writer);
        Middle.Save(writer);
        Bottom.Save(writer);
        writer.Write(TopLevel);
        writer.Write(MiddleLevel);
        writer.Write(BottomLevel);
    }

    public void Load(BinaryReader reader)
    {
        Id = reader.ReadInt32();
        UnlockCost = reader.ReadInt32();
        Top = new BladePartId(reader);
        Middle = new BladePartId(reader);
        Bottom = new BladePartId(reader);
        TopLevel = reader.ReadInt32();
        MiddleLevel = reader.ReadInt32();
        BottomLevel = reader.ReadInt32();
    }

    /// <summary>
    /// The blade type of these parts at these levels. A configuration of the same parts with an
    /// override type wins.
    /// </summary>
    public Ability.AbilityType GetBladeType()
    {
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
        for (int i = 0; i < configurations.Length; i++)
        {
            if (configurations[i].OverrideBladeType != Ability.AbilityType.NONE &&
                configurations[i].GetTopPartId().ObjectName == Top.ObjectName &&
                configurations[i].GetMiddlePartId().ObjectName == Middle.ObjectName &&
                configurations[i].GetBottomPartId().ObjectName == Bottom.ObjectName)
            {
                return configurations[i].OverrideBladeType;
            }
        }

        BladeManager.BladeStats stats = new BladeManager.BladeStats();
        stats.SetStats(BladeManager.Instance.GetBladeTop(Top), TopLevel,
                       BladeManager.Instance.GetBladeMiddle(Middle), MiddleLevel,
                       BladeManager.Instance.GetBladeBottom(Bottom), BottomLevel);
        return stats.GetBladeType();
    }
}

/// <summary>
/// The player's profile and chosen blade, swapped by the two sides of a lounge (message id 1300).
/// mBladeId is 0 from the server and 1 from a client, so each side can tell the other's message
/// from its own looped-back one. The profile travels as its own base64 save data.
/// </summary>
public class PlayerInfoMessage : NetworkMessageBase
{
    public ProfileInfo mProfileInfo;
    public int mBladeId;
    public BladePartId mTopId;
    public BladePartId mMiddleId;
    public BladePartId mBottomId;
    public int mTopLevel;
    public int mMiddleLevel;
    public int mBottomLevel;

    public PlayerInfoMessage() { }

    public PlayerInfoMessage(ProfileInfo profile, int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId,
        int topLevel, int middleLevel, int bottomLevel)
    {
        mProfileInfo = profile;
        mBladeId = bladeId;
        mTopId = topId;
        mMiddleId = middleId;
        mBottomId = bottomId;
        mTopLevel = topLevel;
        mMiddleLevel = middleLevel;
        mBottomLevel = bottomLevel;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new PlayerInfoMessage();
    }

    /// <summary>
    /// Blade id and three levels as ints, the profile string (empty when there is none), then each
    /// part as name and variant byte (an empty name for a missing part).
    /// </summary>
    public override int GetDataSize()
    {
        return IntSize() * 4 + StringSize(ProfileData()) + PartSize(mTopId) + PartSize(mMiddleId) + PartSize(mBottomId);
    }

    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mBladeId, data, ref offset);
        WriteInt(mTopLevel, data, ref offset);
        WriteInt(mMiddleLevel, data, ref offset);
        WriteInt(mBottomLevel, data, ref offset);
        WriteString(ProfileData(), data, ref offset);
        WritePart(mTopId, data, ref offset);
        WritePart(mMiddleId, data, ref offset);
        WritePart(mBottomId, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset)
    {
        mBladeId = ReadInt(data, ref offset);
        mTopLevel = ReadInt(data, ref offset);
        mMiddleLevel = ReadInt(data, ref offset);
        mBottomLevel = ReadInt(data, ref offset);

        string profileData = ReadString(data, ref offset);
        mProfileInfo = null;
        if (profileData.Length > 0)
        {
            mProfileInfo = new ProfileInfo();
            mProfileInfo.SetBase64Data(profileData);
        }

        mTopId = ReadPart(data, ref offset, BladeManager.BladePartType.TOP);
        mMiddleId = ReadPart(data, ref offset, BladeManager.BladePartType.MIDDLE);
        mBottomId = ReadPart(data, ref offset, BladeManager.BladePartType.BOTTOM);
    }

    private string ProfileData()
    {
        return mProfileInfo != null ? mProfileInfo.GetBase64Data() : string.Empty;
    }

    private static int PartSize(BladePartId part)
    {
        return StringSize(part != null ? part.ObjectName : string.Empty) + ByteSize();
    }

    private static void WritePart(BladePartId part, byte[] data, ref int offset)
    {
        if (part != null)
        {
            WriteString(part.ObjectName, data, ref offset);
            // As in CreateBladeMessage the variant travels as one byte.
            WriteByte((byte)part.VariantId, data, ref offset);
        }
        else
        {
            WriteString(string.Empty, data, ref offset);
            WriteByte(0, data, ref offset);
        }
    }

    private static BladePartId ReadPart(byte[] data, ref int offset, BladeManager.BladePartType type)
    {
        string name = ReadString(data, ref offset);
        byte variant = ReadByte(data, ref offset);
        if (name.Length == 0)
        {
            return null;
        }
        return new BladePartId(name, variant, type);
    }
}

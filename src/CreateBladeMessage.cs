/*
 * Carries the makeup of a blade: an id, a level for each of the top, middle and bottom parts, and
 * a part identity for each. WriteData emits the id and the three levels as single bytes. Then, for
 * each part, it writes the name as a length-prefixed string followed by the variant as one byte.
 * ReadData consumes the same sequence and rebuilds each part with its fixed part type.
 */
using UnityEngine;

/// <summary>
/// Create blade message.
/// </summary>
public class CreateBladeMessage : NetworkMessageBase {
    public byte mBladeId;
    public byte mTopLevel;
    public byte mMiddleLevel;
    public byte mBottomLevel;

    public BladePartId mTopId;
    public BladePartId mMiddleId;
    public BladePartId mBottomId;

    public CreateBladeMessage() { }

    public CreateBladeMessage(int bladeId, BladeDescription description) 
        : this(bladeId, description.Top, description.Middle, description.Bottom,
            description.TopLevel, description.MiddleLevel, description.BottomLevel) { }

    public CreateBladeMessage(int bladeId, BladePartId topId, BladePartId middleId, BladePartId bottomId,
        int topLevel, int middleLevel, int bottomLevel) {

        // Casting to byte keeps only the low 8 bits, so ids and levels round-trip unchanged only
        // for 0 to 255; the variant ids in WriteData are cast the same way.
        mBladeId = (byte)bladeId;
        mTopId = topId;
        mMiddleId = middleId;
        mBottomId = bottomId;
        mTopLevel = (byte)topLevel;
        mMiddleLevel = (byte)middleLevel;
        mBottomLevel = (byte)bottomLevel;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new CreateBladeMessage();
    }

    /// <summary>
    /// Four fixed bytes, plus one length byte, the UTF-8 name bytes and one variant byte for each
    /// part. For example, names "ab", "c" and "" give 4 + 4 + 3 + 2 = 13.
    /// </summary>
    public override int GetDataSize() {
        return 4 + StringSize(mTopId.ObjectName) + ByteSize() + StringSize(mMiddleId.ObjectName) + ByteSize() 
            + StringSize(mBottomId.ObjectName) + ByteSize();
    }

    public override void WriteData(byte[] data, ref int offset) {
        WriteByte(mBladeId, data, ref offset);
        WriteByte(mTopLevel, data, ref offset);
        WriteByte(mMiddleLevel, data, ref offset);
        WriteByte(mBottomLevel, data, ref offset);
        WriteString(mTopId.ObjectName, data, ref offset);
        WriteByte((byte)mTopId.VariantId, data, ref offset);
        WriteString(mMiddleId.ObjectName, data, ref offset);
        WriteByte((byte)mMiddleId.VariantId, data, ref offset);
        WriteString(mBottomId.ObjectName, data, ref offset);
        WriteByte((byte)mBottomId.VariantId, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset) {
        mBladeId = ReadByte(data, ref offset);
        mTopLevel = ReadByte(data, ref offset);
        mMiddleLevel = ReadByte(data, ref offset);
        mBottomLevel = ReadByte(data, ref offset);
        // C# evaluates arguments left to right, so the name string is read before the variant
        // byte, matching the order WriteData wrote them.
        mTopId = new BladePartId(ReadString(data, ref offset), ReadByte(data, ref offset), BladeManager.BladePartType.TOP);
        mMiddleId = new BladePartId(ReadString(data, ref offset), ReadByte(data, ref offset), BladeManager.BladePartType.MIDDLE);
        mBottomId = new BladePartId(ReadString(data, ref offset), ReadByte(data, ref offset), BladeManager.BladePartType.BOTTOM);
    }
}

/// <summary>
/// Switch blade message.
/// </summary>
public class SwitchBladeMessage : NetworkMessageBase {
    public byte mBladeId;
    public byte mTopSwitch;
    public byte mMiddleSwitch;
    public byte mBottomSwitch;

    public SwitchBladeMessage() { }

    /// <summary>
    /// Each argument is cast to byte, keeping its low 8 bits, so values outside 0 to 255 do not
    /// survive.
    /// </summary>
    public SwitchBladeMessage(int bladeId, int topSwitch, int middleSwitch, int bottomSwitch) {
        mBladeId = (byte)bladeId;
        mTopSwitch = (byte)topSwitch;
        mMiddleSwitch = (byte)middleSwitch;
        mBottomSwitch = (byte)bottomSwitch;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new SwitchBladeMessage();
    }

    /// <summary>
    /// Four single bytes: the blade id, then the top, middle and bottom switch values, in the order
    /// WriteData and ReadData use.
    /// </summary>
    public override int GetDataSize() {
        return 4;
    }

    public override void WriteData(byte[] data, ref int offset) {
        WriteByte(mBladeId, data, ref offset);
        WriteByte(mTopSwitch, data, ref offset);
        WriteByte(mMiddleSwitch, data, ref offset);
        WriteByte(mBottomSwitch, data, ref offset);
    }

    /// <summary>
    /// Reads the bytes in exactly the order WriteData wrote them, advancing offset by four in all.
    /// </summary>
    public override void ReadData(byte[] data, ref int offset) {
        mBladeId = ReadByte(data, ref offset);
        mTopSwitch = ReadByte(data, ref offset);
        mMiddleSwitch = ReadByte(data, ref offset);
        mBottomSwitch = ReadByte(data, ref offset);
    }
}

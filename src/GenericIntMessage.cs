/// <summary>
/// One int, for messages that need no more (the NetworkedRandom seed, START_VFX).
/// </summary>
public class GenericIntMessage : NetworkMessageBase
{
    public int mValue;

    public GenericIntMessage() { }

    public GenericIntMessage(int value)
    {
        mValue = value;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new GenericIntMessage();
    }

    public override int GetDataSize()
    {
        return IntSize();
    }

    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mValue, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset)
    {
        mValue = ReadInt(data, ref offset);
    }
}

/// <summary>
/// One float, for messages that need no more (the spirit minigame score, SpiritFinished).
/// </summary>
public class GenericFloatMessage : NetworkMessageBase
{
    public float mValue;

    public GenericFloatMessage() { }

    public GenericFloatMessage(float value)
    {
        mValue = value;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new GenericFloatMessage();
    }

    public override int GetDataSize()
    {
        return FloatSize();
    }

    public override void WriteData(byte[] data, ref int offset)
    {
        WriteFloat(mValue, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset)
    {
        mValue = ReadFloat(data, ref offset);
    }
}

/*
 * Network message holding a state value and one parameter as two ints, written and read in that
 * order.
 */
using UnityEngine;

public class StateChangeMessage : NetworkMessageBase
{
    public int mState;
    public int mParameter;

    /// <summary>
    /// Blank instance that CreateMessageInstance builds and ReadData fills.
    /// </summary>
    public StateChangeMessage() { }

    public StateChangeMessage(int state, int parameter)
    {
        mState = state;
        mParameter = parameter;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new StateChangeMessage();
    }

    public override int GetDataSize()
    {
        return IntSize() * 2;
    }
    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mState, data, ref offset);
        WriteInt(mParameter, data, ref offset);
    }
    public override void ReadData(byte[] data, ref int offset)
    {
        mState = ReadInt(data, ref offset);
        mParameter = ReadInt(data, ref offset);
    }
}

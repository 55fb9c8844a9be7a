/*
 * Wraps one networked variable's value for a single frame: the variable id, a frame number, and
 * the variable's own payload. NetworkVariableManager maps ids to variables on both the sending and
 * the receiving end.
 */
using UnityEngine;


public class NetworkVariableMessage : NetworkMessageBase
{
    public int mVariableId;
    public int mFrameNum;
    public NetworkVariableBase mVariable = null;

    public NetworkVariableBase.BaseFrame mFrame;

    public NetworkVariableMessage() { }

    public NetworkVariableMessage(int variableId, int frameNum)
    {
        mVariableId = variableId;
        mFrameNum = frameNum;

        // The lookup may give null for an unknown id. In that case only the id is counted in the
        // size and written.
        mVariable = NetworkVariableManager.Instance.GetVariable(variableId);
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new NetworkVariableMessage();
    }
    public override int GetDataSize()
    {
        if (mVariable != null)
        {
            return IntSize() + IntSize() + mVariable.GetDataSize();
        }
        return IntSize();
    }
    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mVariableId, data, ref offset);
        if (mVariable != null)
        {
            // The frame number written comes from the newest frame, while the payload is written
            // for mFrameNum.
            WriteInt(mVariable.mNewestFrame.mFrameNumber, data, ref offset);
            mVariable.WriteData(data, ref offset, mFrameNum);
        }
    }
    public override void ReadData(byte[] data, ref int offset)
    {
        mVariableId = ReadInt(data, ref offset);
        mVariable = NetworkVariableManager.Instance.GetVariable(mVariableId);
        // For an unknown id, reading stops after the id and mFrame stays null.
        if(mVariable != null)
        {
            int frameNum = ReadInt(data,ref offset);
            // mFrame comes from the variable's free list when one is available, and it is not yet
            // linked into the history.
            mFrame = mVariable.ReadData(frameNum, data, ref offset);
        }
    }
}

/*
 * Network message carrying three ints: two for blades and one for a scenario, written and read in
 * the order mBlade0, mBlade1, mScenario.
 */
using UnityEngine;

public class StartAIScenarioMessage : NetworkMessageBase
{
    public int mBlade0;
    public int mBlade1;
    public int mScenario;

    public StartAIScenarioMessage() { }

    public StartAIScenarioMessage(int blade0, int blade1, int scenario)
    {
        mBlade0 = blade0;
        mBlade1 = blade1;
        mScenario = scenario;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new StartAIScenarioMessage();
    }

    public override int GetDataSize()
    {
        // Three ints, one for each field. This must stay in step with WriteData and ReadData when
        // fields change.
        return IntSize() * 3;
    }
    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mBlade0, data, ref offset);
        WriteInt(mBlade1, data, ref offset);
        WriteInt(mScenario, data, ref offset);
    }
    public override void ReadData(byte[] data, ref int offset)
    {
        mBlade0 = ReadInt(data, ref offset);
        mBlade1 = ReadInt(data, ref offset);
        mScenario = ReadInt(data, ref offset);
    }
}

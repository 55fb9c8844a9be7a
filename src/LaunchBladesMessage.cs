/*
 * Network message holding an angle and a power for the server's blade and the client's blade, sent
 * as four floats in a fixed order.
 */
using UnityEngine;

public class LaunchBladesMessage : NetworkMessageBase
{
    public float mServerBladeAngle;
    public float mServerBladePower;
    public float mClientBladeAngle;
    public float mClientBladePower;

    /// <summary>
    /// CreateMessageInstance uses this constructor to make a blank instance, which ReadData then
    /// fills.
    /// </summary>
    public LaunchBladesMessage() { }

    public LaunchBladesMessage(float serverBladeAngle, float serverBladePower, float clientBladeAngle, float clientBladePower)
    {
        mServerBladeAngle = serverBladeAngle;
        mServerBladePower = serverBladePower;
        mClientBladeAngle = clientBladeAngle;
        mClientBladePower = clientBladePower;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new LaunchBladesMessage();
    }
    public override int GetDataSize()
    {
        // One float for each field. If a field is added, this must stay in step with WriteData and
        // ReadData.
        return FloatSize() * 4;
    }
    public override void WriteData(byte[] data, ref int offset)
    {
        WriteFloat(mServerBladeAngle, data, ref offset);
        WriteFloat(mServerBladePower, data, ref offset);
        WriteFloat(mClientBladeAngle, data, ref offset);
        WriteFloat(mClientBladePower, data, ref offset);
    }
    /// <summary>
    /// Reads in the same order WriteData wrote, so swapping two lines on only one side swaps those
    /// values on arrival.
    /// </summary>
    public override void ReadData(byte[] data, ref int offset)
    {
        mServerBladeAngle = ReadFloat(data, ref offset);
        mServerBladePower = ReadFloat(data, ref offset);
        mClientBladeAngle = ReadFloat(data, ref offset);
        mClientBladePower = ReadFloat(data, ref offset);
    }
}

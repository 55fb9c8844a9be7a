/*
 * Sends the result of a hit between two blades over the network: an int for each blade, a normal
 * and a spirit damage value for each, and the world position of the hit. The base class sizes,
 * writes and reads the payload through the three overrides, so all three must list the same fields
 * in the same order.
 */
using UnityEngine;

public class BladeDamageMessage : NetworkMessageBase
{
    public int mBlade0;
    public int mBlade1;
    public float mBlade0Dmg;
    public float mBlade1Dmg;
    public float mBlade0SpiritDmg;
    public float mBlade1SpiritDmg;
    public Vector3 mHitPos;

    /// <summary>
    /// This is the form CreateMessageInstance builds before ReadData fills in the fields.
    /// </summary>
    public BladeDamageMessage() { }

    public BladeDamageMessage(int blade0, float blade0Dmg, float blade0SpiritDmg, int blade1, float blade1Dmg, float blade1SpiritDmg, Vector3 hitPos)
    {
        mBlade0 = blade0;
        mBlade1 = blade1;
        mBlade0Dmg = blade0Dmg;
        mBlade0SpiritDmg = blade0SpiritDmg;
        mBlade1Dmg = blade1Dmg;
        mBlade1SpiritDmg = blade1SpiritDmg;
        mHitPos = hitPos;
    }

    public override NetworkMessageBase CreateMessageInstance()
    {
        return new BladeDamageMessage();
    }

    public override int GetDataSize()
    {
        // Two ints for the blades, plus seven floats: the four damage values and the x, y and z of
        // mHitPos.
        return IntSize() * 2 + FloatSize() * 7;
    }
    /// <summary>
    /// The write order is not the constructor's parameter order. ReadData must read in exactly this
    /// order, or values shift into the wrong fields.
    /// </summary>
    public override void WriteData(byte[] data, ref int offset)
    {
        WriteInt(mBlade0, data, ref offset);
        WriteInt(mBlade1, data, ref offset);
        WriteFloat(mBlade0Dmg, data, ref offset);
        WriteFloat(mBlade0SpiritDmg, data, ref offset);
        WriteFloat(mBlade1Dmg, data, ref offset);
        WriteFloat(mBlade1SpiritDmg, data, ref offset);
        WriteFloat(mHitPos.x, data, ref offset);
        WriteFloat(mHitPos.y, data, ref offset);
        WriteFloat(mHitPos.z, data, ref offset);
    }
    public override void ReadData(byte[] data, ref int offset)
    {
        mBlade0 = ReadInt(data, ref offset);
        mBlade1 = ReadInt(data, ref offset);
        mBlade0Dmg = ReadFloat(data, ref offset);
        mBlade0SpiritDmg = ReadFloat(data, ref offset);
        mBlade1Dmg = ReadFloat(data, ref offset);
        mBlade1SpiritDmg = ReadFloat(data, ref offset);
        mHitPos.x = ReadFloat(data, ref offset);
        mHitPos.y = ReadFloat(data, ref offset);
        mHitPos.z = ReadFloat(data, ref offset);
    }
}

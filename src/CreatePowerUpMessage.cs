/*
 * Packs a power-up's position, velocity, type and id for the network. The two vectors go first at
 * twelve bytes each, then the type enum and the id as four-byte big-endian ints, and ReadData
 * takes them back in that same order.
 */
using UnityEngine;

/// <summary>
/// Create PowerUp message.
/// </summary>
public class CreatePowerUpMessage : NetworkMessageBase {
    public Vector3 mPos;
    public Vector3 mVel;
    public PowerUpManager.PowerUpType mType;
    public int mId;

    public CreatePowerUpMessage() { }

    public CreatePowerUpMessage(Vector3 pos, Vector3 vel, PowerUpManager.PowerUpType type, int id) {
        mPos = pos;
        mVel = vel;
        mType = type;
        mId = id;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new CreatePowerUpMessage();
    }

    /// <summary>
    /// Two ints and two vectors: 4 * 2 + 12 * 2 = 32 bytes, matching the four writes.
    /// </summary>
    public override int GetDataSize() {
        return IntSize() * 2 + Vector3Size() * 2;
    }

    public override void WriteData(byte[] data, ref int offset) {
        WriteVector3(mPos, data, ref offset);
        WriteVector3(mVel, data, ref offset);
        WriteInt((int)mType, data, ref offset);
        WriteInt(mId, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset) {
        mPos = ReadVector3(data, ref offset);
        mVel = ReadVector3(data, ref offset);
        mType = (PowerUpManager.PowerUpType)ReadInt(data, ref offset);
        mId = ReadInt(data, ref offset);
    }
}

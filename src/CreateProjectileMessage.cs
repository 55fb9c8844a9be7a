/*
 * Packs a projectile's launch state: target, spawn and hit effects, position, velocity, hit offset
 * and three float parameters. WriteData and ReadData walk the fields in one fixed order, which
 * differs from the constructor's parameter order, so changing either method means changing the
 * other and GetDataSize too.
 */
using UnityEngine;

/// <summary>
/// Create projectile message.
/// </summary>
public class CreateProjectileMessage : NetworkMessageBase {
    public int mTarget;

    public ProjectileManager.EffectId mEffect;
    public ProjectileManager.EffectId mHitEffect;

    public Vector3 mPos;
    public Vector3 mVel;
    public Vector3 mHitOffst;

    public float mHoming;
    public float mGravity;
    public float mRadius;

    public CreateProjectileMessage() { }

    public CreateProjectileMessage(Vector3 pos, Vector3 vel, float homing, float gravity, float radius, int target, 
        ProjectileManager.EffectId effect, ProjectileManager.EffectId hitEffect, Vector3 hitOffset) {

        mTarget = target;
        mEffect = effect;
        mHitEffect = hitEffect;
        mPos = pos;
        mVel = vel;
        mHitOffst = hitOffset;
        mHoming = homing;
        mGravity = gravity;
        mRadius = radius;
    }

    public override NetworkMessageBase CreateMessageInstance() {
        return new CreateProjectileMessage();
    }

    public override int GetDataSize() {
        // The 2 covers the two effect ids stored as one byte each, giving 2 + 4 + 36 + 12 = 54
        // bytes in all.
        return 2 + IntSize() + Vector3Size() * 3 + FloatSize() * 3;
    }

    public override void WriteData(byte[] data, ref int offset) {
        WriteInt(mTarget, data, ref offset);
        // Effect ids travel as one byte each, so only enum values 0 to 255 come back unchanged
        // when ReadData casts them back.
        WriteByte((byte)mEffect, data, ref offset);
        WriteByte((byte)mHitEffect, data, ref offset);
        WriteVector3(mPos, data, ref offset);
        WriteVector3(mVel, data, ref offset);
        WriteVector3(mHitOffst, data, ref offset);
        WriteFloat(mHoming, data, ref offset);
        WriteFloat(mGravity, data, ref offset);
        WriteFloat(mRadius, data, ref offset);
    }

    public override void ReadData(byte[] data, ref int offset) {
        mTarget = ReadInt(data, ref offset);
        mEffect = (ProjectileManager.EffectId)ReadByte(data, ref offset);
        mHitEffect = (ProjectileManager.EffectId)ReadByte(data, ref offset);
        mPos = ReadVector3(data, ref offset);
        mVel = ReadVector3(data, ref offset);
        mHitOffst = ReadVector3(data, ref offset);
        mHoming = ReadFloat(data, ref offset);
        mGravity = ReadFloat(data, ref offset);
        mRadius = ReadFloat(data, ref offset);
    }
}

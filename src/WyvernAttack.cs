/*
 * Plays a combat sequence in which blade1 spirals inward around blade2 at the center and fires
 * projectiles, as a state machine that Update steps. State 0 turns the spiral up to mHitRotation
 * degrees, fires every 60 degrees and removes the trail when it is done. State 1 keeps spiralling
 * without firing up to mEndRotation, after which Update returns false. HandleBladeCollision pushes
 * blade2 away from each contact point, and Stop clears the action states, the trail, the spirit
 * effects and blade2's driving-force override.
 */
using UnityEngine;

public class WyvernAttack : BaseAI 
{
    bool mAttackExecuted;
    float mETime;
    float mJumpTime = 0.02f;
    float mDist = 5f;
    float mHitRotation = 460f;
    float mEndRotation = 660f;
    float mDuration = 4f;
    int mState;
    float mRotation;
    float mFireProjectileDegrees;
    float mFireProjectileDegreeStep = 60f;
    bool mTrailKilled;

    // Public methods
    public WyvernAttack() {}

    public override bool IsCombatAI()
    {
        return true;
    }
    
    public override void Start(SelroTor blade1, SelroTor blade2)
	{
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
		mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        Vector3 pos = mBlade2.MoveComponent.Position();

        mTrailKilled = false;
        mETime = 0f;
        mRotation = 0f;
        // Update shrinks mDist at every step, so Start resets it here because the field
        // initializer runs only once.
        mDist = 5f;
        mState = 0;
        // The first shot comes at 30 degrees and then one every 60 degrees, giving eight shots (30
        // through 450) before state 0 ends at 460.
        mFireProjectileDegrees = mFireProjectileDegreeStep * 0.5f;
    }
	public override void Stop(bool earlyStop) 
	{
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        if (!mTrailKilled)
        {
            TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
            mTrailKilled = true;
        }
        this.KillSpiritEffects(false);
        // Releases the driving-force override that WyvernSetup turned on for blade2.
        mBlade2.MoveComponent.OverrideDrivingForce(false, 0f);
        mBlade1 = null;
        mBlade2 = null;
    }
    public override bool Update(float dTime) 
	{
        // Spiral around the center
        mETime += dTime;
        if (mState == 0)
        {
            if (mETime > mJumpTime)
            {
                mBlade1.EffectComponent.SetContactSparksActive(true);
                mBlade2.EffectComponent.SetContactSparksActive(true);
                // numJumps = 4 / 0.02 = 200 steps, which gives 460 / 200 = 2.3 degrees and 2 / 200
                // = 0.01 units of inward drift per step, so state 0 ends after about 200 steps
                // with mDist near 3.
                float numJumps = mDuration / mJumpTime;
                float rotation = mHitRotation / numJumps;
                float dist = 2f / numJumps;
                mRotation += rotation;
                mDist -= dist;

                // Rotates (0, 0, r) about y by -mRotation. r starts at exactly 5 because sin(PI)
                // is 0, then wobbles ±1.5 around mDist as the sine phase (5 - mDist) × 8 advances.
                Vector3 pos = new Quaternion { eulerAngles = new Vector3(0, -mRotation, 0)}
                    * new Vector3(0f, 0f, mDist + Mathf.Sin(Mathf.PI + (5f - mDist) * 8f) * 1.5f);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
                mETime -= mJumpTime;

                if (mRotation >= mFireProjectileDegrees)
                {
                    FileProjectile(pos);
                    mFireProjectileDegrees += mFireProjectileDegreeStep;
                }

                if (mRotation >= mHitRotation)
                {
                    mState = 1;
                    if (!mTrailKilled)
                    {
                        TrailManager.Instance.DestroyEmitter(mBlade1.CenterEmitter);
                        mTrailKilled = true;
                    }
                }
            }
        }
        else if (mState == 1)
        {
            if(mETime > mJumpTime)
            {
                float numJumps = mDuration / mJumpTime;
                float rotation = mHitRotation / numJumps;
                float dist = 2f / numJumps;
                mRotation += rotation;
                mDist -= dist;

                Vector3 pos = new Quaternion { eulerAngles = new Vector3(0, -mRotation, 0)}
                    * new Vector3(0f, 0f, mDist + Mathf.Sin(Mathf.PI + (5f - mDist) * 8f) * 1.5f);
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
                mETime -= mJumpTime;
                // State 1 covers 200 more degrees, about 87 steps at 2.3 each, which brings mDist
                // to roughly 2.1.
                if (mRotation >= mEndRotation)
                    mState = 2;
            }
        }
        return mState < 2;
    }
    public override bool ProximitySlowMotionActive()
    {
        return false;
    }

    void FileProjectile(Vector3 pos)
    {
        // Spawns the projectile only in single player or on the server.
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            // (-0.75z, 0, 0.75x) is perpendicular to pos in the ground plane, so the shot leaves
            // tangent to the spiral and starts 2.5% of that vector ahead of blade1.
            Vector3 direction = new Vector3(pos.z * -0.75f, 0f, pos.x * 0.75f);
            ProjectileManager.Instance.CreateProjectile(pos + direction * 0.025f,
                                                        direction,
                                                        0.06f,
                                                        0f,
                                                        0.25f,
                                                        mBlade2.Id,
                                                        ProjectileManager.EffectId.SoundShout,
                                                        ProjectileManager.EffectId.BlueExplode,
                                                        Vector3.zero);
        }
    }
    public override void HandleBladeCollision(Vector3 pos)
    {
        // Get away from the wind!
        Vector3 dir = mBlade2.MoveComponent.Position() - pos;
        // If pos coincides with blade2's position, Unity's Normalize yields a zero vector and no
        // push is applied.
        dir.Normalize();
        mBlade2.MoveComponent.AddImpactForce(dir * 1f, dir * 1f);
    }
}

/*
 * Runs a charge attack in which blade1 rushes blade2, and the first blade collision knocks blade2
 * backward into a timed tumble. Start sets the action states, lowers the defender's impact
 * resistance through a pushed control value and begins the charge. HandleBladeCollision holds both
 * blades in place and launches the defender. Update drives the tumble wobble and a time-based
 * camera and effects sequence. Stop undoes the overrides and pops the resistance value using the
 * id saved in Start.
 */
using UnityEngine;

public class HorusoodAttack : BaseAI
{
    /// <summary>
    /// Set by the first blade collision; it gates both the one-time knockback and the tumble wobble
    /// in Update.
    /// </summary>
    private bool mAttackExecuted;
    /// <summary>
    /// Seconds since Start, accumulated in Update and compared against the sequence thresholds.
    /// </summary>
    private float mETime;
    private int mState;
    /// <summary>
    /// Tumble progress from 0 to 1, advancing at half of real time, so the wobble lasts two
    /// seconds.
    /// </summary>
    private float mTumble;
    /// <summary>
    /// Handle from PushControlValue, which Stop needs to pop the same override.
    /// </summary>
    private int mDefenderImpactResistModifierId = -1;

	public override bool IsCombatAI()							{ return true; }

	public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;

		// attacker
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;

		// defender
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;

        mDefenderImpactResistModifierId = mBlade2.Attributes.ImpactResist.PushControlValue(0.25f, -1.0f);

        mBlade1.MoveComponent.OverrideDrivingForce(true, 6.5f);

        // charge in!
        Vector3 targetPos = mBlade2.MoveComponent.Position();
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(targetPos);

        mBlade1.EffectComponent.SetContactSparksActive(true);

        mETime = 0.0f;
        mState = 0;
    }

	public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;

        mBlade2.Attributes.ImpactResist.PopControlValue(mDefenderImpactResistModifierId);

        mBlade1.MoveComponent.OverrideDrivingForce(false, 0.0f);
        // Clears the tumble wobble in case the AI stops before mTumble reaches 1.
        mBlade2.StabilityComponent.OverrideWobble(false, 0.0f, 0.0f);

        KillSpiritEffects(false);

        mBlade1 = null;
        mBlade2 = null;
    }

    public override bool Update(float dTime)
    {
        if (mAttackExecuted)
        {
            mTumble += dTime * 0.5f;
            if (mTumble >= 1.0f)
            {
                mBlade2.StabilityComponent.OverrideWobble(false, 0.0f, 0.0f);
            }
            else
            {
			    // With t = mTumble, wobble equals (1 - cos 2πt)/2 and ampMod equals sin πt, so
			    // both start at 0, peak at t = 0.5 and fall back to 0 at t = 1; for example, one
			    // second after the hit the wobble is 115 with amplitude 0.5.
			    float wobble = 0.5f + 0.5f * Mathf.Sin(-0.5f * Mathf.PI + mTumble * Mathf.PI * 2.0f);
			    float ampMod = Mathf.Sin(Mathf.PI * mTumble);

                mBlade2.StabilityComponent.OverrideWobble(true, wobble * 115.0f, ampMod * 0.5f);
            }
        }

        mETime += dTime;

        if (mState == 0)
        {
            // Passes on the first update with a positive dTime, so the orbit camera is set one
            // frame after Start.
            if (mETime > 0.0f)
            {
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mBlade2.transform, null,
                    0.75f, new Vector3(180.0f, 3.0f, 0.5f), new Vector3(0.1f, 0.3f, 0.05f));

                mState = 1;
            }
        }
        else if (mState == 1)
        {
            // States 1 and 3 only wait. The timeline is state 2 at 0.5 s, the camera impact and
            // flash at 1.15 s, state 4 at 1.4 s, and defender sparks at 3.5 s, which ends the AI.
            if (mETime > 0.5f)
            {
                mState = 2;
            }
        }
        else if (mState == 2)
        {
            if (mETime > 1.15f)
            {
                CameraManager.Instance.PlayCameraImpact(true);
                UIManager.Instance.PlayScreenFlash(new Color(1.0f, 0.82f, 0.71f, 1.0f), 0.5f);

                mState = 3;
            }
        }
        else if (mState == 3)
        {
            if (mETime > 1.4f)
            {
                mState = 4;
            }
        }
        else if (mState == 4)
        {
            if (mETime > 3.5f)
            {
                mBlade2.EffectComponent.SetContactSparksActive(true);

                mState = 5;
            }
        }

        // Returns false only once state 5 is reached, which signals that the attack is finished.
        return !(mState == 5);
    }

    public override void HandleBladeCollision(Vector3 pos)
    {
        // Only the first collision acts; later contacts during the sequence are ignored.
        if (mAttackExecuted == false)
        {
            Vector3 targetPos = new Vector3(0.0f, 0.0f, 0.5f);
            MaintainPositionMovement maintainPos = (MaintainPositionMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainPos.SetTargetPos(targetPos);

            // Vector3 is a struct, so the attacker's target keeps z = 0.5 while the same local is
            // reused for the defender at z = -3.5.
            targetPos.z = -3.5f;
            maintainPos = (MaintainPositionMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainPos.SetTargetPos(targetPos);

            mBlade2.MoveComponent.Launch(mBlade2.MoveComponent.Position(), new Vector3(0.0f, 2.0f, -1.0f), 40.0f);

            // kick up cam
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, mBlade2.transform, null, 1.0f, new Vector3(1.5f, 0.5f, 0.0f), Vector3.zero);

            mTumble = 0.0f;
            // Starting the override at zero matches the value the Update curve begins from, so
            // there is no jump.
            mBlade2.StabilityComponent.OverrideWobble(true, mTumble, 0.0f);

            mAttackExecuted = true;
        }
    }

    public override bool ProximitySlowMotionActive() { return true; }

    // if we're server or single player, create projectiles
    private void FireSubProjectiles(int num)
    {
        if ((NetworkConnectionManager.Instance.IsMultiplayer() == false) || NetworkConnectionManager.Instance.IsServer())
        {
            Vector3 vel = new Vector3(0.0f, 0.807f, 0.607f);    // note: not quite normalized vel.
            float theta = Mathf.PI * 2.0f / num;
            float totalTheta = theta;

            FireSubProjectile(vel);

            for (int i = 1; i < num; ++i)
            {
                FireSubProjectile(RotateVectorAroundY(vel, totalTheta));

                totalTheta += theta;
            }
        }
    }

    private void FireSubProjectile(Vector3 vel)
    {
        ProjectileManager.Instance.CreateProjectile(mBlade2.transform.position + new Vector3(0.0f, 0.125f, 0.0f), vel * Random.Range(3.5f, 4.5f), 0.0f, 1.0f, 0.1f, -1,
            ProjectileManager.EffectId.MiniYellowFireBall, ProjectileManager.EffectId.NumEffectIds, Vector3.zero);
    }

    private Vector3 RotateVectorAroundY(Vector3 vec, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);

        return new Vector3((cos * vec.x) + (sin * vec.z), vec.y, (-sin * vec.x) + (cos * vec.z));
    }
}

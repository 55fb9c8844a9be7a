/*
 * Moves the attacker in three straight passes along the z axis. After 0.15 seconds it turns on
 * sparks and adds a slash effect to the defender. Each pass then teleports the attacker, onto the
 * ground, through 20 steps: from 9.5 toward -9.5, back, and forward again. The step that lands at
 * z 0, where LuinorSetup holds the defender, fires light, screen flash and camera impact. Update
 * returns false after the third pass.
 */
using UnityEngine;

public class LuinorAttack : BaseAI
{
    private bool mAttackExecuted = false;
    private float mETime = 0f;
    private int mState;

	int tickCount = 0;
	/// <summary>
	/// A pass takes one step per frame, so it lasts 20 frames once its 0.05 second wait is over.
	/// </summary>
	int totalTicks = 20;
 
	float chargeZStart = 9.5f;
	float chargeZEnd = -9.5f;

    public override bool IsCombatAI() { return true; }

    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mAttackExecuted = false;
        mBlade1 = blade1;
        mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        mBlade2 = blade2;
        mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
        tickCount = 0;
        mETime = 0f;
        mState = 0;
    }

    public override void Stop(bool earlyStop)
    {
        mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
        mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
        KillSpiritEffects(false);
        base.Stop(earlyStop);
    }

    public override bool Update(float dTime)
    {
        mETime += dTime;
        // Phase 1 uses the same mETime, already past 0.15, so its first step happens in this same
        // frame.
        if (mState == 0 && mETime > 0.15f)
        {
            mBlade1.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.SetContactSparksActive(true);
            mBlade2.EffectComponent.AddEffect("VFX/L_SlashAttack", false);
            mState = 1;
        }

        if (mState == 1 && mETime > 0.05f)
        {
			float totalDistance = chargeZStart - chargeZEnd;
			// Each step moves 19 / 20 = 0.95, so z runs 9.5, 8.55 and onward to -8.55. Step 10
			// gives exactly 0, the only step inside the ±0.1 window.
			float zOffset = chargeZStart - (totalDistance*(tickCount/(float)totalTicks));
			Vector3 pos = new Vector3(0f, 0f, zOffset);
			pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
			mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
			tickCount++;

			if(zOffset <= 0.1f && zOffset >= -0.1f)
			{
				CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f);
				UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), .35f);
				CameraManager.Instance.PlayCameraImpact();
			}

			// Resetting mETime makes the next pass wait 0.05 seconds before its first step.
			if(tickCount == totalTicks)
			{
				tickCount = 0;
				mETime = 0f;
				mState = 2;
			}
        }

		if(mState == 2 && mETime > 0.05f)
		{
			float totalDistance = chargeZEnd - chargeZStart;
			// This reverse pass runs from -9.5 up to 8.55 and crosses 0 again at step 10.
			float zOffset = chargeZEnd - (totalDistance*(tickCount/(float)totalTicks));
			Vector3 pos = new Vector3(0f, 0f, zOffset);
			pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
			mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
			tickCount++;

			if (zOffset <= 0.1f && zOffset >= -0.1f)
			{
				CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f);
				UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), .35f);
				CameraManager.Instance.PlayCameraImpact();
			}

			if (tickCount == totalTicks)
			{
				mETime = 0f;
				tickCount = 0;
				mState = 3;
			}
		}

		if(mState == 3 && mETime > 0.05f)
		{
			float totalDistance = chargeZStart - chargeZEnd;
			// The third pass repeats the first, from 9.5 down to -8.55.
			float zOffset = chargeZStart - (totalDistance*(tickCount/(float)totalTicks));
			Vector3 pos = new Vector3(0f, 0f, zOffset);
			pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
			mBlade1.MoveComponent.Teleport(pos, Vector3.zero, false);
			tickCount++;

			if (zOffset <= 0.1f && zOffset >= -0.1f)
			{
				CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f);
				UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0f, 0.7f, 1f), .35f);
				CameraManager.Instance.PlayCameraImpact();
			}

			if (tickCount == totalTicks)
			{
				mETime = 0f;
				tickCount = 0;
				mState = 4;
			}
		}

        // Phase 4 ends the attack.
        return mState < 4;
    }

    public override bool ProximitySlowMotionActive() { return false; }
}

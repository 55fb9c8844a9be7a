/*
 * Runs a timed Sphinx attack. Update steps a state machine that starts a fire-slash effect and
 * shakes the camera at intervals. It then charges blade 1 at blade 2 under a first-person camera.
 * The first collision parks the blades apart and flashes light, and from then on Update returns
 * false. Stop clears action states, the charge overrides and the effect.
 */
using UnityEngine;

public class SphinxAttack : BaseAI
{
	private bool mAttackExecuted;
	private Effect mAttack;
	private float mETime;
    private float mShakeTime;
	/// <summary>
	/// 0 before the effect, 1 while shaking, 2 waiting to charge, 3 charging; no step goes past 3.
	/// </summary>
	private int mState;

	public override bool IsCombatAI()
    {
		return true;
    }

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		this.mAttackExecuted = false;
        this.mBlade1 = blade1;
		this.mBlade1.ActiveActionState = SelroTor.ActionState.ATTACK;
        this.mBlade2 = blade2;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.VULNERABLE;
        this.mETime = 0f;
		this.mState = 0;
	}

    /// <summary>
    /// Undoes the rotation and driving-force overrides of the charge and stops the slash effect if
    /// one was started.
    /// </summary>
    public override void Stop(bool earlyStop)
	{
		this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade1.RenderEffectComponent.ActivateRotation(false, 0f);
		this.mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
		this.KillSpiritEffects(false);

        this.mBlade1 = null;
        this.mBlade2 = null;
		if (this.mAttack != null) {
			this.mAttack.Stop(true);
			this.mAttack = null;
		}
	}

	public override bool Update(float dTime)
	{
        this.mETime += dTime;

        //Play attack animation
        if (this.mState == 0 && this.mETime > 0.01f)
        {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0f, 0f, 0f);
            this.mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Sphinx_FireSlashes", Vector3.zero, rot);
            this.mState = 1;
        }

        float camShakeInterval = 0.25f;

        if (this.mState == 1)
        {
            // The switch to state 2 still lets the shake check below run on this same frame.
            if (this.mETime > 1.8f)
                this.mState = 2;
            // The counter grows by dTime until it passes 0.25 s, then an impact plays and it
            // resets. A firing frame adds nothing, so at 60 fps an impact lands about every 17
            // frames.
            if (this.mShakeTime > camShakeInterval)
            {
                CameraManager.Instance.PlayCameraImpact();
                this.mShakeTime = 0;
            }
            else
                this.mShakeTime += dTime;
        }

        // The charge starts 2.5 s after Start. Blade 2's position is read only once, so blade 1
        // aims where blade 2 stood at that moment.
        if (this.mState == 2 && this.mETime > 2.5f)
        {
            this.mBlade1.EffectComponent.SetContactSparksActive(true);
            this.mBlade2.EffectComponent.SetContactSparksActive(true);

            Vector3 bPos2 = this.mBlade2.MoveComponent.Position();
            this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(bPos2);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, this.mBlade1.transform, this.mBlade2.transform, 0.5f, new Vector3(1f, 0.5f, 0f), new Vector3(2f, 1f, 0f));
            this.mState = 3;
        }

		// The sequence keeps running until a collision has been handled.
		return !this.mAttackExecuted;
	}

    /// <summary>
    /// Only the first collision counts. It replaces the charge with holds: blade 1 just past the
    /// center, blade 2 2.75 units toward -z.
    /// </summary>
    public override void HandleBladeCollision(Vector3 pos)
	{
		if (!this.mAttackExecuted)
		{
            Vector3 tPos = new Vector3(0f, 0f, 0.25f);
            MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);

            tPos.z = -2.75f;
            maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);
           
            this.mETime = 0f;

            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.420f, 0f, 1f), 5f, 0.5f);
            this.mAttackExecuted = true;
        }
	}

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}

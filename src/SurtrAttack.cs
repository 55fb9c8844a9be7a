/*
 * Plays a Surtr attack effect and fires four camera impacts at set times, then charges blade 1 at
 * blade 2. A collision separates the blades, flashes light and the screen, and switches Update to
 * a 0.5 s shaking tail. After that tail Update returns false.
 */
using UnityEngine;

public class SurtrAttack : BaseAI 
{
	private bool mAttackExecuted;
	private Effect mAttack;
	private float mETime;
	/// <summary>
	/// Steps 0 to 4 are timed from Start, 6 waits for a collision, 7 is the tail after the hit and
	/// 8 means done.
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

    public override void Stop(bool earlyStop)
	{
		this.mBlade1.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade2.ActiveActionState = SelroTor.ActionState.NONE;
		this.mBlade1.RenderEffectComponent.ActivateRotation(false, 0f);
		this.mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);
        this.KillSpiritEffects(false);

        this.mBlade1 = null;
        this.mBlade2 = null;
    }

	public override bool Update(float dTime)
	{
        this.mETime += dTime;

        //Play attack animation
        if (this.mState == 0 && this.mETime > 0.01f)
        {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0f, 0f, 0f);
            this.mAttack = EffectManager.Instance.PlayEffect("VFX/BladeAttacks/FX_Surtr_Attack", new Vector3(0f, 0f, 0f), Quaternion.identity);
            this.mState = 1;
        }

        // Impacts land at 1.75, 2.2, 2.65 and 3.2 s. Each check reads the state set just above it,
        // so one long frame can pass several steps in a single call.
        if (this.mState == 1 && this.mETime > 1.75f)
        {
            CameraManager.Instance.PlayCameraImpact();
            this.mState = 2;
        }

        if (this.mState == 2 && this.mETime > 2.2f)
        {
            CameraManager.Instance.PlayCameraImpact();
            this.mState = 3;
        }

        if (this.mState == 3 && this.mETime > 2.65f)
        {
            CameraManager.Instance.PlayCameraImpact();
            this.mState = 4;
        }

        if (this.mState == 4 && this.mETime > 3.2f)
        {
            CameraManager.Instance.PlayCameraImpact();
            
            this.mBlade1.EffectComponent.SetContactSparksActive(true);
            this.mBlade2.EffectComponent.SetContactSparksActive(true);

            // Blade 2's position is read once, so the charge aims where it stood at 3.2 s.
            Vector3 bPos2 = this.mBlade2.MoveComponent.Position();
            this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(bPos2);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, this.mBlade1.transform, this.mBlade2.transform, 0.25f, new Vector3(5f, 2f, 0f), new Vector3(8f, 3f, 0f));
            this.mState = 6;
        }

        // Every frame in state 7 plays an impact. The collision reset mETime, so this tail lasts
        // about 0.5 s.
        if (this.mState == 7)
        {
            CameraManager.Instance.PlayCameraImpact(true);

            if (this.mETime > 0.5f)
            {
                this.mState = 8;
            }
        }

		// The sequence ends only when the tail after the collision reaches state 8.
		return this.mState < 8;
	}

	/// <summary>
	/// The flag is set first, so only one collision is handled. Any collision, even before the
	/// charge, jumps straight to state 7.
	/// </summary>
	public override void HandleBladeCollision(Vector3 pos)
	{
		if (!this.mAttackExecuted)
		{
            this.mAttackExecuted = true;
            Vector3 tPos = new Vector3(0f, 0f, 0.25f);
            MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);

            tPos.z = -2.75f;
            maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);

            CameraManager.Instance.PlayLightFlash(new Color(0.137f, 0.278f, 0.514f, 1f), 8f, 0.5f);
            UIManager.Instance.PlayScreenFlash(new Color(0.15f, 0, 0.7f, 1f), 0.35f);
            this.mETime = 0f;
            this.mState = 7;
        }
	}

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}

/*
 * Plays a trident effect, then 0.8 s after Start charges blade 1 at blade 2 under an orbit camera
 * on blade 2. The first collision sends the blades to offset points, drops the driving-force
 * override and flashes light. Update then waits 2 s before returning false.
 */
using UnityEngine;

public class TreptuneAttack : BaseAI 
{
	private bool mAttackExecuted;
	private float mETime;
	/// <summary>
	/// 0 before the effect, 1 waiting to charge, 2 charging until a hit, 3 waiting after the hit, 4
	/// done.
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
        if (this.mState == 0 && this.mETime > 0.05f)
        {
            Quaternion rot = new Quaternion();
            // The effect sits at the origin, tilted 23.08 degrees about the x axis; its handle is
            // used only inside this block.
            rot.eulerAngles = new Vector3(23.08f, 0f, 0f);
            Effect attack = EffectManager.Instance.PlayEffect("VFX/Trident_Attack", Vector3.zero, rot);
            this.mState = 1;
        }

        if (this.mState == 1 && this.mETime > 0.8f)
        {
            this.mBlade1.EffectComponent.SetContactSparksActive(true);
            this.mBlade2.EffectComponent.SetContactSparksActive(true);

            // Blade 2's position is read only once, when the charge starts.
            Vector3 bPos2 = this.mBlade2.MoveComponent.Position();
            this.mBlade1.MoveComponent.OverrideDrivingForce(true, 30f);
            this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CHARGE).SetTargetPos(bPos2);
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, this.mBlade2.transform, null, 2f, new Vector3(90, 9f, 1f), new Vector3(0.30f, 0.30f, 0.05f));
            
            this.mState = 2;
        }

        // The collision reset mETime, so this step waits 2 s after the hit.
        if (this.mState == 3 && this.mETime > 2f)
        {
            this.mState = 4;
        }

		// Returns false only in state 4, which is reached 2 s after the first collision.
		return this.mState != 4;
	}

	public override void HandleBladeCollision(Vector3 pos)
	{
		// Only the first collision is handled, and it sets state 3 from whatever state came
		// before.
		if (!this.mAttackExecuted)
		{
            // Blade 1 goes to (2.5, 0, 0.5) and blade 2 to (-2.5, 0, 2.75), so they end up
            // diagonally apart.
            Vector3 tPos = new Vector3(2.5f, 0f, 0.5f);
            MaintainPositionMovement maintainMove = (MaintainPositionMovement)this.mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);
            this.mBlade1.MoveComponent.OverrideDrivingForce(false, 0f);

            tPos.z = 2.75f;
            tPos.x = -2.5f;
            maintainMove = (MaintainPositionMovement)this.mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
            maintainMove.SetTargetPos(tPos);
            
            this.mETime = 0f;

            CameraManager.Instance.PlayLightFlash(new Color(0.063f, 0.420f, 0f, 1f), 5f, 0.5f);
            CameraManager.Instance.PlayCameraImpact();
            this.mAttackExecuted = true;
            this.mState = 3;
            this.mETime = 0f;
        }
	}

    public override bool ProximitySlowMotionActive()
    {
        return true;
    }
}

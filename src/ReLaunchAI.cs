/*
 * Relaunches the first blade from the arena edge as a SUPERCHARGE run at the second blade's
 * current position. The local player's blade gets a first-person camera, and the base update
 * drives the run for one second.
 */
using UnityEngine;

public class ReLaunchAI : BaseAI {
    float _time;

    public ReLaunchAI() { }

    public override void Start(SelroTor blade1, SelroTor blade2) {
        mBlade1 = blade1;
        mBlade2 = blade2;

        // Start right at the edge of the attack ring, then move towards the center
        Vector3 teleportPos = new Vector3(-10f, 0f, 0f);
        BaseMovement.ClampPositionToArena(ref teleportPos);

        // The initial velocity points back at the origin: from (-10,0,0) the normalized vector is
        // (-1,0,0), which is negated and scaled to (4,0,0).
        mBlade1.MoveComponent.Teleport(teleportPos, -teleportPos.normalized * 4f, true);

        BaseMovement mov = mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.SUPERCHARGE);
        (mov as ChargeMovement).SetForceModifier(6.5f);
        mov.SetTargetPos(mBlade2.transform.position);

        _time = 0f;

        if (BladeManager.Instance.GetLocalBlade() == blade1) {
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, mBlade1.transform, mBlade2.transform, 0f, new Vector3(2.5f, 1f, 0f), new Vector3(4f, 2f, 0f));
        }
    }

    public override bool Update(float dTime) {
        _time += dTime;

        // The first frame whose summed time passes 1 second returns false; earlier frames return
        // the base result.
        if (_time > 1f) {
            return false;
        }
        else {
            return base.Update(dTime);
        }
    }
}

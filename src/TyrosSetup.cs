/*
 * Stages a scene before the attack. Both blades are teleported and pinned in place, contact sparks
 * are switched off and spirit effects start. The arena goes dark and a transform camera sweeps to
 * a low side view. All of this happens in Start: Update ends the script at once, and Stop clears
 * spirit effects only when the script is cut short.
 */
using UnityEngine;

public class TyrosSetup : BaseAI
{
    public override void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        mBlade1.EffectComponent.SetContactSparksActive(false);
        mBlade2.EffectComponent.SetContactSparksActive(false);

        const float STARTING_DISTANCE = 7.0f;

        // Blade1 sits 7 units along +z and blade2 stays at the origin. Each MAINTAINPOSITION
        // target matches its teleport point, so neither blade drifts.
        Vector3 startPos = new Vector3(0, 0, STARTING_DISTANCE);
        mBlade1.MoveComponent.Teleport(startPos, Vector3.zero, true);
        mBlade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(startPos);
        mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION).SetTargetPos(Vector3.zero);

        PlaySpiritEffects();

        ArenaManager.Instance.DarkenArena();
        ArenaManager.Instance.TurnOffLights();
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0, new Vector3(-8, 8, 0), new Vector3(35, 90, 0));
        TransformCamera cam = CameraManager.Instance.GetActiveCamera() as TransformCamera;
        // Passing the current FOV keeps the zoom unchanged while position and rotation ease over
        // 1.75 seconds.
        cam.MoveCamera(new Vector3(-10, 2, 0), new Vector3(-5, 90, 0), cam.GetFOV(), 1.75f, TransformCamera.LerpType.EASEINOUT);

        FinishSpiritAnim();
    }
    public override bool Update(float dTime)
    {
        return false;
    }
    
    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}

/*
 * Runs pooled, networked projectiles. CreateProjectile only sends a create message.
 * HandleCreateProjectileMessage, registered in Initialize, takes a Projectile from the pool, sets
 * it up from the message and pushes it onto the active list. Update moves each active projectile,
 * tests it for ground and blade hits, and moves finished ones to a dying list; after just over one
 * second they go back to the unused list through ReturnProjectile. The three singly linked lists
 * share the mNext field. Initialize must run before any create message is handled, because the
 * handler needs the prefab and the mEffects table.
 */
using System;
using UnityEngine;

public class ProjectileManager
{
    /// <summary>
    /// Indexes the mEffects table. NumEffectIds sets the size of that table and also means "no
    /// effect" in mHitEffect and in create messages.
    /// </summary>
    public enum EffectId
    {
        GreenFireBall,
        GreenExplode,
        YellowFireBall,
        YellowExplode,
        MiniYellowFireBall,
        BlueFireBall,
        BlueExplode,
        SoundShout,
        SoundExplode,
        Tornado,
        WaterBall,
        WaterExplode,
        NumEffectIds
    }

    /// <summary>
    /// Per-projectile state that is reused from the pool. mNext links it into whichever of the
    /// active, dying or unused lists holds it at the moment.
    /// </summary>
    public class Projectile
    {
        public GameObject mGameObject = null;
        public Effect mEffect = null;
        /// <summary>
        /// NumEffectIds means nothing plays on impact.
        /// </summary>
        public EffectId mHitEffect = EffectId.NumEffectIds;
        public Vector3 mVel = Vector3.zero;
        public Vector3 mHitOffset = Vector3.zero;
        /// <summary>
        /// Blend weight used each step to turn the velocity toward the target. It is ignored at or
        /// below 0.0001, or when there is no target.
        /// </summary>
        public float mHomingStr = 0.0f;
        /// <summary>
        /// Multiplier on a downward acceleration of 9.8 units per second squared; 0 gives a
        /// straight flight.
        /// </summary>
        public float mGravity = 0.0f;
        public float mRadius = 0.25f;
        /// <summary>
        /// Id of the blade to hit. -1 means untargeted, and an untargeted projectile ends when it
        /// touches the ground instead of riding along it.
        /// </summary>
        public int mTargetId = -1;
        public Projectile mNext = null;
        /// <summary>
        /// Seconds spent on the dying list.
        /// </summary>
        public float mETime = 0.0f;
    }

    public static ProjectileManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ProjectileManager();
            }
            return s_Instance;
        }
    }

    public void Initialize()
    {
        // GetNewProjectile instantiates this prefab whenever the unused pool is empty.
        mProjectilePrefab = (GameObject)Resources.Load("VFX/ProjectilePrefab");

        // Binds s_MessageId to HandleCreateProjectileMessage, which is the only place in this
        // class where projectiles actually spawn.
        NetworkMessageManager.Instance.RegisterMessageHandler(
            s_MessageId,
            new CreateProjectileMessage(),
            HandleCreateProjectileMessage,
            null);

        // Holds one Effect prefab component per EffectId, indexed by the enum's integer value.
        mEffects = new Effect[(int)EffectId.NumEffectIds];
        mEffects[(int)EffectId.GreenFireBall] = ((GameObject)Resources.Load("VFX/Projectiles/GreenFireBall")).GetComponent < Effect>();
        mEffects[(int)EffectId.GreenExplode] = ((GameObject)Resources.Load("VFX/Projectiles/GreenExplode")).GetComponent<Effect>();
        mEffects[(int)EffectId.YellowFireBall] = ((GameObject)Resources.Load("VFX/Projectiles/YellowFireBall")).GetComponent<Effect>();
        mEffects[(int)EffectId.YellowExplode] = ((GameObject)Resources.Load("VFX/Projectiles/YellowExplode")).GetComponent<Effect>();
        mEffects[(int)EffectId.MiniYellowFireBall] = ((GameObject)Resources.Load("VFX/Projectiles/MiniYellowFireBall")).GetComponent<Effect>();
        mEffects[(int)EffectId.BlueFireBall] = ((GameObject)Resources.Load("VFX/Projectiles/BlueFireBall")).GetComponent<Effect>();
        mEffects[(int)EffectId.BlueExplode] = ((GameObject)Resources.Load("VFX/Projectiles/BlueExplode")).GetComponent<Effect>();
        mEffects[(int)EffectId.SoundShout] = ((GameObject)Resources.Load("VFX/Projectiles/SoundShout")).GetComponent<Effect>();
        mEffects[(int)EffectId.SoundExplode] = ((GameObject)Resources.Load("VFX/Projectiles/SoundExplode")).GetComponent<Effect>();
        mEffects[(int)EffectId.Tornado] = ((GameObject)Resources.Load("VFX/Materials/windTurbulance")).GetComponent<Effect>();
        mEffects[(int)EffectId.WaterBall] = ((GameObject)Resources.Load("VFX/Projectiles/WaterBall")).GetComponent<Effect>();
        mEffects[(int)EffectId.WaterExplode] = ((GameObject)Resources.Load("VFX/Projectiles/WaterExplode")).GetComponent<Effect>();
    }


    public void StartUpdate()
    {
    }

    public void EndUpdate()
    {
    }

    public void SetInterpolatedPos(float t)
    {
    }


    /// <summary>
    /// Runs two passes. The first unlinks each active projectile whose UpdateProjectile returns
    /// false and pushes it onto the dying list. The second ages the dying projectiles and sends
    /// those past one second back to the pool. In both passes prev trails curr, except after a head
    /// removal, when both point at the new head.
    /// </summary>
    public void Update(float dTime)
    {
        Projectile prev = mActiveProjectiles;
        Projectile curr = mActiveProjectiles;
        while (curr != null)
        {
            if (!UpdateProjectile(curr, dTime))
            {
                if (prev == curr)
                {
                    // Removing the head: prev stays equal to curr, so the next node is also
                    // treated as the head, and a run of several finished heads is handled the same
                    // way.
                    prev = mActiveProjectiles = mActiveProjectiles.mNext;
                    curr.mNext = mDyingProjectiles;
                    mDyingProjectiles = curr;
                    curr = prev;
                }
                else
                {
                    // Removing a middle node: it is bypassed from prev, and the walk resumes at
                    // prev's new successor without advancing prev.
                    prev.mNext = curr.mNext;
                    curr.mNext = mDyingProjectiles;
                    mDyingProjectiles = curr;
                    curr = prev.mNext;
                }
            }
            else
            {
                prev = curr;
                curr = curr.mNext;
            }
        }

        prev = mDyingProjectiles;
        curr = mDyingProjectiles;
        while (curr != null)
        {
            // Example: at 60 updates per second, where dTime is about 0.0167, a projectile leaves
            // this list on roughly the 61st update after it ended.
            curr.mETime += dTime;
            if (curr.mETime > 1)
            {
                if (prev == curr)
                {
                    // The new head is read before ReturnProjectile, because that call overwrites
                    // curr.mNext when it pushes curr onto the unused list.
                    prev = mDyingProjectiles = mDyingProjectiles.mNext;

                    ReturnProjectile(curr);

                    curr = prev;
                }
                else
                {
                    // Unlinked before ReturnProjectile for the same reason: afterwards curr.mNext
                    // points into the unused list.
                    prev.mNext = curr.mNext;

                    ReturnProjectile(curr);

                    curr = prev.mNext;
                }
            }
            else
            {
                prev = curr;
                curr = curr.mNext;
            }
        }
    }

    /// <summary>
    /// Checks only the active list, so projectiles that already hit and are dying do not count.
    /// Passing -1 asks whether any untargeted projectile is still in flight.
    /// </summary>
    public bool DoesProjectileWithTargetExist(int target)
    {
        Projectile curr = mActiveProjectiles;
        while (curr != null)
        {
            if (curr.mTargetId == target)
            {
                return true;
            }
            curr = curr.mNext;
        }

        return false;
    }

    /// <summary>
    /// Spawns nothing directly. The parameters travel in a network message, and the projectile
    /// appears when HandleCreateProjectileMessage processes that message.
    /// </summary>
    public void CreateProjectile(
        Vector3 pos,
        Vector3 vel,
        float homing,
        float gravity,
        float radius,
        int target,
        EffectId effect,
        EffectId hitEffect,
        Vector3 hitOffset)
    {
        NetworkMessageManager.Instance.SendMessage(
            s_MessageId,
            new CreateProjectileMessage(pos, vel, homing, gravity, radius, target, effect, hitEffect, hitOffset),
            true);
    }

    ////////////////////////////////////////////////////////////////////
    private void HandleCreateProjectileMessage(NetworkMessageBase message)
    {
        CreateProjectileMessage createProjectileMessage = (CreateProjectileMessage)message;

        // A pooled projectile keeps the values from its last flight, so the flight fields are
        // overwritten here and mETime restarts the dying timer at zero. mEffect is already null at
        // this point because ReturnProjectile clears it.
        Projectile newProjectile = GetNewProjectile();
        newProjectile.mGameObject.transform.position = createProjectileMessage.mPos;
        newProjectile.mGameObject.SetActive(true);
        newProjectile.mVel = createProjectileMessage.mVel;
        newProjectile.mHitOffset = createProjectileMessage.mHitOffst;
        newProjectile.mGravity = createProjectileMessage.mGravity;
        newProjectile.mHomingStr = createProjectileMessage.mHoming;
        newProjectile.mRadius = createProjectileMessage.mRadius;
        newProjectile.mTargetId = createProjectileMessage.mTarget;
        newProjectile.mHitEffect = createProjectileMessage.mHitEffect;
        newProjectile.mETime = 0.0f;

        // The flight effect is parented to the projectile object at zero local offset, so it moves
        // with it.
        if (createProjectileMessage.mEffect != EffectId.NumEffectIds)
        {
            newProjectile.mEffect = EffectManager.Instance.PlayEffect(
                mEffects[(int)createProjectileMessage.mEffect],
                Vector3.zero,
                Quaternion.identity,
                newProjectile.mGameObject.transform);
        }

        // Pushed at the head, so the newest projectile is updated first.
        newProjectile.mNext = mActiveProjectiles;
        mActiveProjectiles = newProjectile;
    }

    ////////////////////////////////////////////////////////////////////
    private Projectile GetNewProjectile()
    {
        // Reuses the head of the unused list, or builds a new Projectile with its own prefab
        // instance when the pool is empty. Nothing in this class destroys pooled objects.
        Projectile retVal = null;

        if (mUnusedProjectiles != null)
        {
            retVal = mUnusedProjectiles;
            mUnusedProjectiles = mUnusedProjectiles.mNext;
        }
        else
        {
            retVal = new Projectile();
            retVal.mGameObject = GameObject.Instantiate(mProjectilePrefab);
        }

        return retVal;
    }

    ////////////////////////////////////////////////////////////////////
    private void ReturnProjectile(Projectile projectile)
    {
        // The effect was only stopped at impact. It is killed here, after the dying delay.
        if (projectile.mEffect != null)
        {
            projectile.mEffect.Kill();
            projectile.mEffect = null;
        }

        projectile.mGameObject.SetActive(false);
        projectile.mNext = mUnusedProjectiles;
        mUnusedProjectiles = projectile;
    }

    ////////////////////////////////////////////////////////////////////
    private bool UpdateProjectile(Projectile projectile, float dTime)
    {
        // Returns false when the projectile ends, true to keep it flying. Position advances by the
        // current velocity first, so the hit tests use the new position; homing and gravity change
        // the velocity only for the next step.
        Vector3 projectilePos = projectile.mGameObject.transform.position;
        projectilePos += projectile.mVel * dTime;

        // collided with ground
        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(projectilePos);
        // A targeted projectile is lifted back to rest on the ground by its radius and keeps
        // flying. Only untargeted projectiles end here.
        if (projectilePos.y - projectile.mRadius < groundY)
        {
            projectilePos.y = groundY + projectile.mRadius;

            if (projectile.mTargetId == -1)
            {
                if (projectile.mHitEffect != EffectId.NumEffectIds)
                {
                    EffectManager.Instance.PlayEffect(
                        mEffects[(int)projectile.mHitEffect],
                        projectilePos + projectile.mHitOffset,
                        Quaternion.identity);
                }

                if (projectile.mEffect != null)
                {
                    // Stopped rather than killed: the Effect stays until ReturnProjectile runs
                    // after the dying delay.
                    projectile.mEffect.Stop();
                }
                
                return false;
            }
        }

        // see if we hit a selrotor
        Vector3 distVec = Vector3.zero;
        float distSq = 999999.9f;
        if (projectile.mTargetId >= 0)
        {
            SelroTor blade = BladeManager.Instance.GetBladeById(projectile.mTargetId);
            distVec = blade.transform.position - projectilePos;
            distSq = distVec.magnitude;
            // Compares the plain distance between centres with the sum of both radii.
            if (distSq < projectile.mRadius + blade.ModelComponent.Radius)
            {
                // Example: the blade is at (0,0,0) with radius 1 and the projectile is at
                // (3,0.5,0). distVec is (-3,-0.5,0), with length about 3.04. Made unit length and
                // scaled by minus the radius, it puts hitPos at about (0.99,0.16,0), and then y
                // becomes 0.5. That is a point on the blade's rim facing the projectile.
                distVec *= 1.0f / distSq;

                Vector3 hitPos = blade.transform.position + distVec * -blade.ModelComponent.Radius;
                hitPos.y = projectilePos.y;

                projectile.mGameObject.transform.position = hitPos;

                // The impact is reported to the blade returned by GetOtherBlade, not to the target
                // blade.
                SelroTor playerBlade = BladeManager.Instance.GetOtherBlade(blade);

                playerBlade.HandleSpiritImpact(hitPos);

                AIBrain.Instance.HandleBladeCollision(hitPos);

                if (projectile.mHitEffect != EffectId.NumEffectIds)
                {
                    EffectManager.Instance.PlayEffect(
                        mEffects[(int)projectile.mHitEffect],
                        hitPos + projectile.mHitOffset,
                        Quaternion.identity);
                }

                if (projectile.mEffect != null)
                {
                    projectile.mEffect.Stop();
                }

                return false;
            }
        }

        // update position and facing
        projectile.mGameObject.transform.position = projectilePos;

        Quaternion facing = new Quaternion();
        // Facing follows the velocity used in this step, before homing and gravity change it.
        facing.SetLookRotation(projectile.mVel.normalized);
        projectile.mGameObject.transform.rotation = facing;

        //homing
        if (projectile.mHomingStr > 0.0001f && projectile.mTargetId >= 0)
        {
            // Homing changes only the direction: the speed is saved, the direction is blended, and
            // the speed is restored. Example: speed 10, heading (1,0,0), direction to target
            // (0,0,1) and strength 0.5 give (0.5,0,0.5). Normalized, that is (0.707,0,0.707), and
            // times 10 it is the new velocity.
            float mag = projectile.mVel.magnitude;
            if (mag > EPSILON)
            {
                float oneOverMag = 1.0f / mag;
                projectile.mVel *= oneOverMag;
            }
            // distVec still holds the vector from the projectile to the target, set by the blade
            // hit test above.
            distVec.Normalize();
            projectile.mVel = (1.0f - projectile.mHomingStr) * projectile.mVel + projectile.mHomingStr * distVec;
            projectile.mVel.Normalize();
            projectile.mVel *= mag;
        }

        // gravity
        projectile.mVel.y += -9.8f * dTime * projectile.mGravity;

        return true;
    }

    /// <summary>
    /// Network id under which create messages are both sent and handled.
    /// </summary>
    private const int s_MessageId = 800;
    private const float EPSILON = 0.001f;

    private static ProjectileManager s_Instance = null;

    private Effect[] mEffects = null;
    private Projectile mActiveProjectiles = null;
    private Projectile mDyingProjectiles = null;
    private Projectile mUnusedProjectiles = null;
    private GameObject mProjectilePrefab = null;
}

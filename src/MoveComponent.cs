/*
 * Moves a blade each update by combining a driving force from the active movement behaviour, drag,
 * one-shot impacts, gravity with bounces and a horizontal speed cap. Position and velocity are
 * shared through two networked variables. Update reads the previous frame's networked values, runs
 * Simulate, writes the results back for the current frame, then places the transform from a
 * corrected networked position. Launch, Pin, Teleport and impacts write state directly, and push
 * immediate sends when this side holds authority. A path set by FollowPath replaces the physics
 * until it ends, and GetPredictedPosition reruns Simulate on local copies of the motion state.
 */
using UnityEngine;


public class MoveComponent {
    /// <summary>
    /// Used both as the horizontal speed above which mEffectVelocity is refreshed and as the upward
    /// bounce speed below which the blade settles on the ground.
    /// </summary>
    private const float k_bouceVelCuttoff = 0.1f;
    /// <summary>
    /// Cap on horizontal speed in ClampVelocity; it is not applied while the driving force is
    /// overridden.
    /// </summary>
    private const float k_maxSpeed = 10f;
    private const float k_evadeChargeRate = 1f;
    private const float k_gravity = 6f;

    private SelroTor mBlade;
    private BaseMovement[] mMovements;
    private BaseMovement mActiveMovement;
    private PathMovement mPath;
    private float mPathTime;
    private GameObject mPathVisualizer;

    private Vector3 mForce;
    private Vector3 mVelocity;
    private Vector3 mEffectVelocity;
    private float mYVelocity;
    private bool mOnGround;
    private int mBounceCount;
    /// <summary>
    /// Each Simulate step adds -velocity times this value to the force.
    /// </summary>
    private float mDrag = 0.95f;
    /// <summary>
    /// Blend weight in AddDrivingForce: 1 replaces the current force direction with the new
    /// direction, and 0 keeps the current one.
    /// </summary>
    private float mGrip = 1.0f;
    private float mGravity = k_gravity;
    private float mElasticity = 0.5f;   // >0
    private Vector3 mImpactForce = Vector3.zero;
    private Vector3 mImpactVelocity = Vector3.zero;
    private bool mUseOverrideDrivingForce;
    private float mOverrideDrivingForce;
    /// <summary>
    /// Fraction of driving speed removed. It starts at 1, so there is no driving speed before the
    /// first Update. Update resets it to 0, so SetBrake lasts for one update only.
    /// </summary>
    private float mBrake = 1.0f;

    private bool mImpactHappened;
    private Vector3 mRealPos = Vector3.zero;

    /// <summary>
    /// Registered under the blade id plus a fixed offset that differs between position and
    /// velocity, so each blade's pair gets its own ids.
    /// </summary>
    private NetworkVaiableVector3 mNetworkedPos;
    private NetworkVaiableVector3 mNetworkedVel;

    private enum EvadeState {
        INACTIVE,
        CHARGING,
        STARTINGSLOWMOTION,
    }

    public MoveComponent() {
    }

    public void Initialize(SelroTor blade, bool isLocal)
    {
        mBlade = blade;
        // The passed isLocal is replaced: this side counts as local when it is the server or the
        // game is not multiplayer. That value decides the skip time (1 instead of 0.75) and is
        // passed along at registration.
        isLocal = NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer();
        float skipTime = 0.75f;
        if(isLocal) {
            skipTime = 1f;
        }
        mNetworkedPos = new NetworkVaiableVector3(skipTime);
        mNetworkedPos.SetFrequency(5);
        NetworkVariableManager.Instance.RegisterNetworkVariable(mNetworkedPos, blade.Id + 23453, isLocal);
        mNetworkedVel = new NetworkVaiableVector3(skipTime);
        mNetworkedVel.SetFrequency(5);
        NetworkVariableManager.Instance.RegisterNetworkVariable(mNetworkedVel, blade.Id + 54647, isLocal);

        // One behaviour instance per movement type slot, each bound to the blade. CHARGE and
        // FULL_SPEED_CHARGE use the same class with the arguments 1.4 and 4.0.
        mMovements = new BaseMovement[(int)BaseMovement.MovementType.NUMTYPES];
        mMovements[(int)BaseMovement.MovementType.RANDOM] = new RandomMovement();
        mMovements[(int)BaseMovement.MovementType.RANDOM].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.CHARGE] = new ChargeMovement(1.4f, true);
        mMovements[(int)BaseMovement.MovementType.CHARGE].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.CIRCLE] = new CircleMovement();
        mMovements[(int)BaseMovement.MovementType.CIRCLE].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.MAINTAIN_POSITION] = new MaintainPositionMovement();
        mMovements[(int)BaseMovement.MovementType.MAINTAIN_POSITION].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.JUKE] = new JukeMovement();
        mMovements[(int)BaseMovement.MovementType.JUKE].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.ELIPSE] = new ElipseMovement();
        mMovements[(int)BaseMovement.MovementType.ELIPSE].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.RANDOM_SEEKER] = new RandomSeekerMovement();
        mMovements[(int)BaseMovement.MovementType.RANDOM_SEEKER].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.VULNERABLE] = new VulnerableMovement();
        mMovements[(int)BaseMovement.MovementType.VULNERABLE].Initialize(mBlade);
        mMovements[(int)BaseMovement.MovementType.FULL_SPEED_CHARGE] = new ChargeMovement(4.0f, true);
        mMovements[(int)BaseMovement.MovementType.FULL_SPEED_CHARGE].Initialize(mBlade);

        Reset();
    }

    /// <summary>
    /// Zeroes forces, velocities, pending impact and position, and marks the blade airborne. It
    /// leaves the networked variables, the path, the active movement and the tuning values
    /// untouched.
    /// </summary>
    public void Reset() {
        mForce = Vector3.zero;
        mVelocity = Vector3.zero;
        mYVelocity = 0.0f;

        mImpactForce = Vector3.zero;
        mImpactVelocity = Vector3.zero;
        mRealPos = Vector3.zero;

        mImpactHappened = false;
        mOnGround = false;
        mBounceCount = 0;
    }

    /// <summary>
    /// Any value at or beyond NUMTYPES clears the active movement. Start runs on every call, even
    /// when the same type is chosen again.
    /// </summary>
    public BaseMovement SetMovmement(BaseMovement.MovementType type) {
        if(type < BaseMovement.MovementType.NUMTYPES) {
            mActiveMovement = mMovements[(int)type];
            mActiveMovement.Start();
        } else {
            mActiveMovement = null;
        }
        return mActiveMovement;
    }

    /// <summary>
    /// Reverse lookup by reference; returns NUMTYPES when no movement is active.
    /// </summary>
    public BaseMovement.MovementType GetMovementType() {
        for(int i = 0; i < (int)BaseMovement.MovementType.NUMTYPES; ++i) {
            if(mActiveMovement == mMovements[i]) return (BaseMovement.MovementType)i;
        }
        return BaseMovement.MovementType.NUMTYPES;
    }

    public Vector3 Position() {
        return mRealPos;
    }

    public void SetPosition(Vector3 pos) {
        mRealPos = pos;
        // With authority, an immediate send is requested before the value is recorded for the
        // current frame.
        if(mNetworkedVel.mAuthority) {
            mNetworkedPos.ForceSend();
        }
        mNetworkedPos.SetValue(pos, NetworkConnectionManager.Instance.FrameNumber());
    }

    /// <summary>
    /// Example: dir (1,2,0) with force 10 gives mForce (10,20,0), vertical speed 1, and horizontal
    /// velocity (0.5,0,0) after the y part is removed and the speed is capped.
    /// </summary>
    public void Launch(Vector3 pos, Vector3 dir, float force) {
        mBlade.SetPosition(pos);
        mRealPos = pos;
        mNetworkedPos.SetValue(pos, NetworkConnectionManager.Instance.FrameNumber());
        mOnGround = false;
        mBounceCount = 0;
        mForce = dir * force;
        mYVelocity = dir.y * force * 0.05f;
        dir.y = 0.0f;
        mVelocity = ClampVelocity(dir * force * 0.05f);
        mNetworkedVel.SetValue(mVelocity, NetworkConnectionManager.Instance.FrameNumber());
    }

    /// <summary>
    /// Marks the blade grounded, so the next Simulate snaps it to ground height and zeroes its
    /// vertical speed.
    /// </summary>
    public void Pin(Vector3 pos) {
        mBlade.SetPosition(pos);
        mRealPos = pos;
        mNetworkedPos.SetValue(pos, NetworkConnectionManager.Instance.FrameNumber());
        mOnGround = true;
        mBounceCount = 0;
        mForce = Vector3.zero;
        mVelocity = Vector3.zero;
        mNetworkedVel.SetValue(Vector3.zero, NetworkConnectionManager.Instance.FrameNumber());
    }

    public void AddDrivingForce(Vector3 dir) {
        AddDrivingForce(dir, ref mForce);
    }

    /// <summary>
    /// Queues the impact for the next Simulate step. Forces add up until then, while the last
    /// velocity given wins.
    /// </summary>
    public void AddImpactForce(Vector3 newVel, Vector3 force) {
        if(mNetworkedVel.mAuthority) {
            mNetworkedPos.SendNewest();
            mNetworkedVel.SendNewest();
            mNetworkedVel.ForceSend();
            mNetworkedPos.ForceSend();
        }
        mImpactVelocity = newVel;
        mImpactForce += force;
        mImpactHappened = true;
    }

    /// <summary>
    /// The path starts from the blade's current transform and velocity. Any previous visualizer is
    /// destroyed first, so only one exists at a time.
    /// </summary>
    public void FollowPath(PathMovement path) {
        mPath = path;
        mPath.Initialize(new PathMovement.Frame(mBlade.transform.position, mVelocity));
        mPathTime = 0.0f;

        if(mPathVisualizer != null) {
            GameObject.Destroy(mPathVisualizer);
        }
        mPathVisualizer = new GameObject("Path Visualizer");
        PathVisualizer visualizer = mPathVisualizer.AddComponent<PathVisualizer>();
        visualizer.Path = mPath;
    }

    public void Update(float dTime) {

        Vector3 prevVelocity = mVelocity;
        Vector3 prevStartPos = mBlade.transform.position;

        if(mActiveMovement != null) {
            // The driving force is added to mForce before Simulate, which consumes it and clears
            // it.
            Vector3 drivingForce = mActiveMovement.Update(dTime);
            AddDrivingForce(drivingForce);
        }

        // Reads last frame's networked values, so updates received from the network replace the
        // local position and velocity before simulating.
        mRealPos = mNetworkedPos.GetValue(NetworkConnectionManager.Instance.FrameNumber() - 1);
        mVelocity = mNetworkedVel.GetValue(NetworkConnectionManager.Instance.FrameNumber() - 1);

        Simulate(dTime, 
                ref mRealPos,
                ref mVelocity,
                ref mYVelocity,
                ref mForce,
                ref mImpactVelocity,
                ref mImpactForce,
                ref mImpactHappened,
                ref mOnGround
        );
        mNetworkedPos.SetValue(mRealPos, NetworkConnectionManager.Instance.FrameNumber());
        mNetworkedVel.SetValue(mVelocity, NetworkConnectionManager.Instance.FrameNumber());

        // Refreshed only when an x or z speed reaches 0.1 either way. A nearly stopped blade
        // therefore keeps its last meaningful heading.
        if(mVelocity.x >= k_bouceVelCuttoff | mVelocity.x <= -k_bouceVelCuttoff ||
            mVelocity.z >= k_bouceVelCuttoff | mVelocity.z <= -k_bouceVelCuttoff) {
            mEffectVelocity = mVelocity;
        }

        mBlade.transform.position = mNetworkedPos.GetCorrectedValue(prevStartPos, NetworkConnectionManager.Instance.FrameNumber());
        mBrake = 0.0f;
    }

    public Vector3 GetVelocity() {
        return mVelocity;
    }

    public Vector3 GetEffectVelocity() {
        return mEffectVelocity;
    }

    /// <summary>
    /// Steps in fixed-delta increments and drops any remainder. With time 0.05 and a fixed step of
    /// 0.02, it runs two steps; a time below one step returns the current position. The driving
    /// direction stays fixed at the current force direction.
    /// </summary>
    public Vector3 GetPredictedPosition(float time) {
        Vector3 impactForce = mImpactForce;
        Vector3 impactVelocity = mImpactVelocity;
        Vector3 force = mForce;
        Vector3 vel = mVelocity;
        float yVel = mYVelocity;
        Vector3 pos = mRealPos;
        bool onGround = mOnGround;
        bool impactHappened = mImpactHappened;
        Vector3 dir = mForce.normalized;

        while(time >= Time.fixedDeltaTime) {
            Simulate(Time.fixedDeltaTime, ref pos, ref vel, ref yVel, ref force, ref impactVelocity, ref impactForce, ref impactHappened, ref onGround);
            AddDrivingForce(dir, ref force);
            time -= Time.fixedDeltaTime;
        }

        return pos;
    }

    public float GetDrivingForceSpeedModifier() {
        if(mUseOverrideDrivingForce) {
            return mOverrideDrivingForce;
        }
        // Example: agility 1 gives a factor of 1.25, and stability 0.8 squares to 0.64. The
        // product with the multiplier and the rotation speed is floored at the tuned minimum, then
        // scaled by the brake and the movement's modifier.
        float stability = mBlade.StabilityComponent.GetStabilityValue();
        stability *= stability;

        float agility = 0.75f + ((float)mBlade.Attributes.Agility * 0.5f);
        float speed = GameTuningValues.Instance.BladeSpeedMultiplier * agility *
                        mBlade.SpinComponent.GetRotationSpeedValue() * stability;
        speed = Mathf.Max(speed, GameTuningValues.Instance.BladeSpeedMinimum);
        return speed * (1.0f - mBrake) * mActiveMovement.GetForceModifier();
    }

    /// <summary>
    /// While enabled, the given value replaces the whole speed computation, including the brake,
    /// and the speed cap is lifted.
    /// </summary>
    public void OverrideDrivingForce(bool enable, float force = 0f) {
        mOverrideDrivingForce = force;
        mUseOverrideDrivingForce = enable;
    }

    public void OverrideElasticity(float value) {
        mElasticity = value;
    }

    public void SetBrake(float brakeAmount) {
        mBrake = brakeAmount;
    }

    /// <summary>
    /// The transform goes to ground height plus 0.02, while mRealPos keeps the given y. The values
    /// are written at the previous frame because Update reads frame minus one, so the next update
    /// starts from the teleport.
    /// </summary>
    public void Teleport(Vector3 pos, Vector3 vel = default(Vector3), bool cleanTrail = false) {
        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.02f;

        mEffectVelocity = pos - mRealPos;
        mEffectVelocity.y = 0.0f;
        mBlade.transform.position = new Vector3(pos.x, groundY, pos.z);
        mRealPos = pos;
        mVelocity = vel;
        mYVelocity = 0.0f;
        if(mNetworkedVel.mAuthority) {
            mNetworkedPos.SendNewest();
            mNetworkedVel.SendNewest();
            mNetworkedVel.ForceSend();
            mNetworkedPos.ForceSend();
        }
        mNetworkedPos.SetValue(pos, NetworkConnectionManager.Instance.FrameNumber() - 1);
        mNetworkedVel.SetValue(vel, NetworkConnectionManager.Instance.FrameNumber() - 1);
        if(cleanTrail) {
            mBlade.EffectComponent.CleanTrail();
        }
    }

    /// <summary>
    /// Like Teleport, but the transform y is never below ground height and the blade is marked
    /// airborne, so gravity applies.
    /// </summary>
    public void TeleportOffGround(Vector3 pos, Vector3 vel, bool cleanTrail = false) {
        mOnGround = false;
        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.02f;

        mEffectVelocity = pos - mRealPos;
        mEffectVelocity.y = 0.0f;
        mBlade.transform.position = new Vector3(pos.x, Mathf.Max(groundY, pos.y), pos.z);
        mRealPos = pos;
        mVelocity = vel;
        mYVelocity = 0.0f;
        if(mNetworkedVel.mAuthority) {
            mNetworkedPos.SendNewest();
            mNetworkedVel.SendNewest();
            mNetworkedVel.ForceSend();
            mNetworkedPos.ForceSend();
        }
        mNetworkedPos.SetValue(pos, NetworkConnectionManager.Instance.FrameNumber() - 1);
        mNetworkedVel.SetValue(vel, NetworkConnectionManager.Instance.FrameNumber() - 1);
        if(cleanTrail) {
            mBlade.EffectComponent.CleanTrail();
        }
    }

    public void EnableGravity(bool enable) {
        if(enable) {
            mGravity = k_gravity;
        } else {
            mGravity = 0.0f;
        }
    }

    public void HandleImpact() {
    }

    public bool IsOnGround() {
        return mOnGround;
    }
    public int BouncedCount() {
        return mBounceCount;
    }

    /// <summary>
    /// With an existing force, its horizontal direction is blended toward dir by mGrip and
    /// renormalized. The magnitude grows by the speed modifier and the old y force is kept.
    /// Example: with grip 1 and a force of magnitude 3 plus a speed of 2, the result is dir times
    /// 5. A near-zero force just gains dir times the speed.
    /// </summary>
    private void AddDrivingForce(Vector3 dir, ref Vector3 force) {
        float forceMag = force.magnitude;
        if(forceMag > 0.001f) {
            float yForce = force.y;
            float invMag = 1.0f / forceMag;
            Vector3 newForceDir = new Vector3(force.x * invMag, 0, force.z * invMag);
            newForceDir = (newForceDir * (1.0f - mGrip)) + (dir * mGrip);
            newForceDir.Normalize();
            force = newForceDir * (forceMag + GetDrivingForceSpeedModifier());
            force.y = yForce;
        } else {
            force = force + (dir * GetDrivingForceSpeedModifier());
        }
    }
    public void Simulate(float dTime,
                        ref Vector3 pos,
                        ref Vector3 vel, 
                        ref float yVel,
                        ref Vector3 force,
                        ref Vector3 inpactVelocity,
                        ref Vector3 impactForce,
                        ref bool impactHappened,
                        ref bool onGround) {
        // While a path is active, the frame comes from the path and the method returns early.
        // Drag, impacts, gravity and force clearing are all skipped.
        if (mPath != null) {
            mPathTime += dTime;
            if (mPathTime >= mPath.TotalTime) {
                mPath = null;
            } else {
                PathMovement.Frame frame = mPath.GetFrame(mPathTime);
                pos = frame.position;
                pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.02f;
                vel = frame.velocity;

                return;
            }
        }

        force += vel * -mDrag;

        // Avoids dividing by a tiny step. The impact stays pending until a larger step arrives.
        if(dTime > 0.001f) {
            if (impactHappened) {
                // Scaling by 1/dTime makes the impact act as an impulse over one step: a force of
                // (2,0,0) with dTime 0.02 becomes 100 and adds 2 to the velocity.
                force += impactForce * (1.0f / dTime);
                vel = mImpactVelocity;
                inpactVelocity = Vector3.zero;
                impactForce = Vector3.zero;
                impactHappened = false;
            }
        }

        // The position moves with the velocity before this step's force is applied.
        pos += vel * dTime;
        BaseMovement.ClampPositionToArena(ref pos);

        pos.y += (yVel * dTime);
        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(pos) + 0.02f;
        if (onGround) {
            pos.y = groundY;
            yVel = 0.0f;
        } else {
            yVel -= mGravity * dTime;

            // Reflects the vertical speed and the position about the ground. Example: vertical
            // speed -1 with elasticity 0.5 gives 0.5, and y -0.04 under ground 0 becomes 0.04. The
            // blade settles once the reflected speed is below 0.1 or more than six bounces have
            // occurred.
            if (pos.y < groundY && yVel <= 0) {
                yVel *= -mElasticity;

                if (yVel < k_bouceVelCuttoff || mBounceCount > 6) {
                    onGround = true;
                    yVel = 0;
                    pos.y = groundY;
                } else {
                    pos.y = groundY + (groundY - pos.y);
                    mBlade.EffectComponent.AddEffect("VFX/Materials/impactPerfectLaunch", false);
                    ++mBounceCount;
                }
            }
        }


        vel += force * dTime;
        // Clamping also removes y, because vertical motion is tracked separately in yVel.
        vel = ClampVelocity(vel);

        // A dying blade loses half its velocity per step and stops below 0.01.
        if (mBlade.IsDying) {
            vel *= 0.5f;
            if (vel.magnitude < 0.01f) {
                vel = Vector3.zero;
            }
        }

        // Forces last one step, so driving forces must be added again before each step.
        force = Vector3.zero;
    }

    private Vector3 ClampVelocity(Vector3 vel) {
        vel.y = 0.0f;
        float speed = vel.magnitude;
        if(mUseOverrideDrivingForce == false && speed > k_maxSpeed) {
            vel = vel.normalized * k_maxSpeed;
        }
        return vel;
    }
}

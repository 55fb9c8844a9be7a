/*
 * Runs one particle emitter: it spawns particles over time and in bursts, applies the
 * description's emit and update ops, steps their motion with optional attractor or spring forces,
 * and rebuilds a billboard mesh each frame. Initialize must be called after EmitterTransform is
 * set, and then UpdateEmitter once per frame with the frame's delta time. UpdateEmitter ages and
 * moves existing particles first, then emits new ones while the emitter's own lifetime lasts, then
 * builds the mesh. Particle data lives in a shared VFXParticleContainer's parallel arrays, and the
 * optional arrays (force, color, size, lifetime, emitters) are checked for null before most uses.
 * When the description's emit type is Emitters, each particle starts a child emitter through
 * VFXEffectManager, and the child stays alive while this emitter owns it.
 */
using UnityEngine;

/*! \cond PRIVATE */


public class VFXEmitter
{
    /// <summary>
    /// Selects how UpdateParticles changes particle forces: None adds nothing, Attractor adds a
    /// constant-magnitude pull toward a point, and Spring replaces the force with a damped spring
    /// toward that point.
    /// </summary>
    public enum VFXParticleForceType
    {
        None,
        Attractor,
        Spring

    }

    /// <summary>
    /// A per-particle record with a singly linked mNext; the simulation in this class reads and
    /// writes particle data through the container's arrays instead, and only the mParticles field
    /// is of this type.
    /// </summary>
    public class VFXParticle
    {
        public Vector3 mPos;
        public Vector3 mVel;
        public Vector3 mForce;
        public Color mColor;

        public float mLife;
        public float mLifetime;
        public float mSize;

        public VFXEmitter mEmitter;

        public VFXParticle mNext;
    }

    /// <summary>
    /// All real setup happens in Initialize, which also reads EmitterTransform, so that property
    /// must be assigned before Initialize runs.
    /// </summary>
    public VFXEmitter()
    {
    }

    public string EmitterName
    {
        get { return mName; }
        set { mName = value; }
    }

    /// <summary>
    /// Must be set before Initialize, which reads this transform's game object position and
    /// rotation; every emit and update step also moves or reads that game object.
    /// </summary>
    public VFXTransform EmitterTransform
    {
        get { return mTransform; }
        set { mTransform = value; }
    }

    /// <summary>
    /// Needed by BuildMesh for particle emitters, and its mLayer is passed to every child emitter
    /// started when the emit type is Emitters.
    /// </summary>
    public VFXMesh EmitterMesh
    {
        get { return mMesh; }
        set { mMesh = value; }
    }

    public VFXEmitter Next
    {
        get { return mNext; }
        set { mNext = value; }
    }

    /// <summary>
    /// Read-only here; Initialize assigns it and also passes it to any attractor built from the
    /// update ops.
    /// </summary>
    public int Id
    {
        get { return mId; }
    }

    public VFXEmitterDesc EmitterDesc
    {
        get { return mEmitterDesc; }
        set { mEmitterDesc = value; }
    }


    /// <summary>
    /// Initialize overwrites this with null or with an attractor built from the update ops; a value
    /// set afterwards is picked up on the next frame because the attractor is read again in each
    /// emit and update pass.
    /// </summary>
    public VFXAttractor Attractor
    {
        get { return mAttractor; }
        set { mAttractor = value; }
    }

    // Initialize this emitter with the description, id, whether it's active, finished delegate
    // and its delay
    public void Initialize(VFXEmitterDesc desc, int id, float delay, VFXFinishedDelegate finishedDelegate, System.Object delegateArg )
    {
        // Resets the timers, burst counter and attractor, so calling Initialize again restarts the
        // emitter's timing from zero.
        mEmitterDesc = desc;
        mId = id;
        mDelay = delay;

        mFinishedDelegate = finishedDelegate;
        mDelegateArg = delegateArg;

        mEmitTime = 0.0f;
        mLife = 0.0f;
        // A negative lifetime means the emitter never stops emitting on its own; IsEmitting and
        // UpdateEmitter both treat it that way.
        mLifeTime =  desc.LifeTime;

        // Emit time
        if ( mEmitterDesc.EmitRate <= 0.00001f )
        {
            // A rate at or near zero makes the interval so large that the emission loop in
            // EmitParticles never fires in practice, which leaves bursts as the only source of
            // particles.
            mTimePerEmit = 10000000000.0f;
            mEmitTime = 0.0f;
        }
        else
        {
            mTimePerEmit = 1.0f / (mEmitterDesc.EmitRate);
            // Starting the accumulator at a full interval makes the first active frame emit at
            // once: at rate 20 the interval is 0.05 s, so after a 0.016 s frame the accumulator is
            // 0.066, which is at least 0.05, and one particle comes out.
            mEmitTime = mTimePerEmit;
        }

        mNumParticles = 0;
        // The burst is copied here and used up entirely on the first frame that emits, so each
        // Initialize gives at most one burst.
        mBurstParticleCount = mEmitterDesc.BurstParticleCount;
        mParticles = null;

        mParticleContainer = VFXEffectManager.Instance.GetParticleContainer(desc);

        mAttractor = null;

        // These defaults of 1 apply when the emit ops have no Life or Size op; they are used only
        // when the container has no per-particle lifetime or size array.
        mConstantParticleLifeTime = 1.0f;
        mConstantParticleSize = 1.0f;

        // Seeds the interpolation start point so the first emitted particles spread between this
        // pose and the pose at the first update.
        mLastEmitPosition = mTransform.mGameObject.transform.position;
        mLastEmitRotation = mTransform.mGameObject.transform.rotation;

        // If several Life or Size ops exist, the last one in the array decides the constant.
        for( int i=0; i < mEmitterDesc.EmitOps.Length; i++ )
        {
            if ( mEmitterDesc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Life )
            {
                mConstantParticleLifeTime = mEmitterDesc.EmitOps[i].mArg0;
            }
            else if ( mEmitterDesc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Size )
            {
                mConstantParticleSize = mEmitterDesc.EmitOps[i].mArg0;
            }
        }

        // The last Attractor or BlackHole update op wins. The offset comes from mArg1 to mArg3 and
        // the strength from mArg0; the third argument is -1 for Attractor and the square of mArg4
        // for BlackHole, and later code switches to Spring only when the attractor's mDamping is
        // above 0.01.
        for( int i=0; i < mEmitterDesc.UpdateOps.Length; i++ )
        {
            if ( mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.Attractor )
            {
                mAttractor = new VFXAttractor( new Vector3(mEmitterDesc.UpdateOps[i].mArg1, mEmitterDesc.UpdateOps[i].mArg2, mEmitterDesc.UpdateOps[i].mArg3 ),
                                               mEmitterDesc.UpdateOps[i].mArg0,
                                               -1.0f, id );
            }
            else if ( mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.BlackHole )
            {
                mAttractor = new VFXAttractor( new Vector3(mEmitterDesc.UpdateOps[i].mArg1, mEmitterDesc.UpdateOps[i].mArg2, mEmitterDesc.UpdateOps[i].mArg3 ),
                                               mEmitterDesc.UpdateOps[i].mArg0,
                                               mEmitterDesc.UpdateOps[i].mArg4 * mEmitterDesc.UpdateOps[i].mArg4, id );
            }
        }
    }

    // Update on Emitter
    public void UpdateEmitter( float dtime )
    {
        // See if we're still delayed
        if ( mDelay > 0.0f )
        {
            // Record the current last position and rotation, these are the emitter's position
            // when "off" - so they are used when there's a delay to the emitter so that when
            // we emit a particle and move the emitter position and rotation to reflect position
            // from the last frame we actually get them in the right place
            mLastEmitPosition = mTransform.mGameObject.transform.position;
            mLastEmitRotation = mTransform.mGameObject.transform.rotation;

            // While the delay is positive, nothing is aged or emitted; only the pose is tracked.
            mDelay -= dtime;

            // If we're done with delay after this, make sure we update the particles
            if ( mDelay <= 0.0f )
            {
                // Uses only the part of the frame that falls after the delay: with mDelay 0.01 and
                // dtime 0.016, mDelay becomes -0.006, so the particles advance by 0.006 s.
                dtime = -1.0f*mDelay;
            }
        }

        // Only do the emitting stuff if we're not in a delay at the moment
        if ( mDelay <= 0.0f )
        {
            // mLife counts only the time after the delay, so the emitter's lifetime starts when
            // emission starts.
            mLife += dtime;

            // Existing particles are aged and moved before new ones are added, so new particles
            // are not given a full-frame step; EmitParticles steps each new one only by the part
            // of the frame left after its emission.
            UpdateParticles(0, dtime);

            // The same test as IsEmitting: emit while the lifetime is endless or not yet used up.
            if ( mLifeTime < 0.0f || mLife < mLifeTime )
            {
                EmitParticles(dtime);
            }

            // The mesh is rebuilt on every active frame, even after emission stops, so the
            // remaining particles keep drawing until they die.
            BuildMesh();
        }
    }


    public bool IsAlive()
    {
        // The emitter counts as alive while it has particles, still has a delay pending, or is
        // owned by a parent emitter; mOwner is set by the parent that started it and cleared only
        // once this emitter has no particles left.
        return mParticles != null || mParticleContainer.mNumParticles != 0 || mDelay > 0.0f || mOwner != null;
    }

    public bool IsEmitting()
    {
        // A negative lifetime means endless emission.
        return mLifeTime < 0.0f || mLife < mLifeTime;
    }

    public void Kill( bool immediate )
    {
        // Clearing the delay and capping the lifetime at the current life makes IsEmitting false
        // at once, so no new particles are emitted after this call.
        mDelay = 0.0f;
        mLifeTime = mLife;

        // Child-emitter particles are ended right away whether or not immediate is set; plain
        // particles are cut short only when immediate is true.
        if ( immediate || mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
        {
            if ( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
            {
                for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                {
                    // Setting life equal to lifetime meets the >= test in UpdateParticles, so each
                    // particle goes to RemoveParticle on the next frame, and that stops its child
                    // emitter.
                    mParticleContainer.mLife[i] = ( mParticleContainer.mLifetime != null ) ? mParticleContainer.mLifetime[i] : mConstantParticleLifeTime;
                }
            }
            else
            {
                // A fade-out time of 0 (no FadeOut op) makes every particle's life equal its
                // lifetime, which removes all of them on the next update.
                float fadeOutTime = 0.0f;

                // Find fade out time if there is one
                for( int i=0; i < mEmitterDesc.UpdateOps.Length; i++ )
                {
                    if ( mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.FadeOut )
                    {
                        fadeOutTime = mEmitterDesc.UpdateOps[i].mArg0;
                    }
                }

                for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                {
                    float lifetime = ( mParticleContainer.mLifetime != null ) ? mParticleContainer.mLifetime[i] : mConstantParticleLifeTime;
                    // Only particles with more remaining life than the fade time are shortened:
                    // with lifetime 2, life 0.5 and fade 0.3, life becomes 1.7, so the particle
                    // fades over its final 0.3 s instead of vanishing.
                    if ( (lifetime - mParticleContainer.mLife[i]) > fadeOutTime )
                    {
                        mParticleContainer.mLife[i] = lifetime - fadeOutTime;
                    }
                }
            }
        }
        else
        {
            // A non-immediate kill of a particle emitter only stops emission; existing particles
            // live out their normal lifetimes.
            mDelay = 0.0f;
            mLifeTime = mLife;
        }
    }

    public void Finish()
    {
        if ( mFinishedDelegate != null )
        {
            // The delegate gets back the argument stored by Initialize; Finish does nothing when
            // no delegate was given.
            mFinishedDelegate(mDelegateArg);
        }
    }

    // Internal function to emit particles
    private void EmitParticles( float dtime )
    {
        // The force settings are worked out once per call with the same steps as the frame update,
        // so particles born within the frame feel the same attractor or spring as the others.
        VFXParticleForceType forceType = VFXParticleForceType.None;
        Vector3 attractorPos = Vector3.zero;
        float attractorStr = 0.0f;

        float damping = 0.0f;

        if ( mAttractor != null )
        {
            if ( mEmitterDesc.EmitSpace == VFXSpace.World )
            {
                // TransformPoint applies the emitter's position, rotation and scale to the
                // attractor offset.
                attractorPos = mTransform.mGameObject.transform.TransformPoint(mAttractor.mPos);
            }
            else
            {
                // In local space the attractor offset is used as is, matching particle positions
                // kept in the emitter's own space.
                attractorPos = mAttractor.mPos;
            }

            attractorStr = mAttractor.mStrength;
            forceType = VFXParticleForceType.Attractor;

            // A damping above 0.01 turns the attractor into a damped spring; otherwise it is a
            // constant-strength pull.
            if ( mAttractor.mDamping > 0.01 )
            {
                damping = mAttractor.mDamping;
                forceType = VFXParticleForceType.Spring;
            }
        }

        // Records the particle count before the burst so the emit ops can be applied once to just
        // the burst particles.
        int firstNewParticle = mParticleContainer.mNumParticles;

        // Time since last emit
        float emitTime = -mEmitTime;

        // Update emitter time and position
        mEmitTime += dtime;

        // See if we have a burst this frame
        while( mBurstParticleCount > 0 )
        {
            // Every burst particle is placed at the emitter's current pose in this one frame, and
            // the loop empties the counter, so later frames never burst again.
            mParticleContainer.AddParticle( GetNewParticlePosition(mTransform.mGameObject.transform) );
            int index = mParticleContainer.mLastParticle;

            // Velocity depends on the spawn position for the Normal, InvNormal, Tangent and
            // InvTangent types, so the position is chosen first.
            mParticleContainer.mVel[index] = GetNewParticleVelocity(mParticleContainer.mPos[index], mTransform.mGameObject.transform);

            // Each optional array is given a base value before the emit ops run: no force, the
            // description's emit color, and size 1.
            if ( mParticleContainer.mForce != null )
                mParticleContainer.mForce[index] = Vector3.zero;

            if ( mParticleContainer.mColor != null )
                mParticleContainer.mColor[index] = mEmitterDesc.EmitColor;

            if ( mParticleContainer.mSize != null )
                mParticleContainer.mSize[index] = 1.0f;

            if ( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
            {
                // For the Emitters type each particle starts its own child emitter, which is given
                // this emitter's game object; the child's effect comes from the description's
                // MaterialName.
                mParticleContainer.mEmitters[index] = VFXEffectManager.Instance.PlayEmitterEffect(mEmitterDesc.MaterialName,
                                                                                                  VFXEffectManager.Instance.GetInternalEmitterId(),
                                                                                                  mMesh.mLayer,
                                                                                                  mTransform.mGameObject,
                                                                                                  0.0f, null, null);
                if ( mParticleContainer.mEmitters[index] != null )
                {
                    // Owning the child keeps it alive until RemoveParticle releases it, after all
                    // of the child's particles are gone.
                    mParticleContainer.mEmitters[index].mOwner = this;
                }
            }

            mNumParticles++;
            mBurstParticleCount--;
        }

        // Emit ops run once over the whole burst range with dtime 0, so only their one-time
        // settings take effect.
        if ( mParticleContainer.mNumParticles > firstNewParticle )
        {
            // Apply emitter ops to all of the new particles
            ApplyOpsToParticles( firstNewParticle, mParticleContainer.mLastParticle, mEmitterDesc.EmitOps, 0.0f );
        }

        Vector3 emitPos = mTransform.mGameObject.transform.position;
        Quaternion emitRot = mTransform.mGameObject.transform.rotation;
        // deltaD is the reciprocal of the frame time, which turns an offset within the frame into
        // a 0–1 interpolation factor; for very short frames it stays 1.
        float deltaD = 1.0f;

        if ( dtime > 0.0001f )
        {
            deltaD = 1.0f / dtime;
        }

        // Generate particles
        while( mEmitTime >= mTimePerEmit )
        {
            // Move object back to where it is at this emit time
            emitTime += mTimePerEmit;
            // emitTime is the offset into this frame at which each particle is due. At 10 per
            // second (interval 0.1), with 0.07 s already accumulated and dtime 0.05, emitTime
            // starts at -0.07 and becomes 0.03 after adding one interval, so the emitter is placed
            // 0.6 of the way from last frame's pose, and mEmitTime goes from 0.12 to 0.02.
            mTransform.mGameObject.transform.position = Vector3.Lerp( mLastEmitPosition, emitPos, emitTime*deltaD );
            // Rotation is interpolated the same way, so shapes and velocities that use the
            // transform come out oriented as they were at that instant.
            mTransform.mGameObject.transform.rotation = Quaternion.Slerp( mLastEmitRotation, emitRot, emitTime*deltaD );

            // Emit a particle
            mParticleContainer.AddParticle( GetNewParticlePosition(mTransform.mGameObject.transform) );
            int index = mParticleContainer.mLastParticle;

            mParticleContainer.mVel[index] = GetNewParticleVelocity(mParticleContainer.mPos[index], mTransform.mGameObject.transform);

            if ( mParticleContainer.mForce != null )
                mParticleContainer.mForce[index] = Vector3.zero;

            if ( mParticleContainer.mColor != null )
                mParticleContainer.mColor[index] = mEmitterDesc.EmitColor;

            if ( mParticleContainer.mSize != null )
                mParticleContainer.mSize[index] = 1.0f;

            if ( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
            {
                mParticleContainer.mEmitters[index] = VFXEffectManager.Instance.PlayEmitterEffect(mEmitterDesc.MaterialName,
                                                                                 VFXEffectManager.Instance.GetInternalEmitterId(),
                                                                                 mMesh.mLayer,
                                                                                 mTransform.mGameObject,
                                                                                 0.0f, null, null);
                if ( mParticleContainer.mEmitters[index] != null )
                {
                    mParticleContainer.mEmitters[index].mOwner = this;
                }
            }

            // Apply emitter ops
            ApplyOpsToParticles( index, index, mEmitterDesc.EmitOps, 0.0f );

            // Update life
            mParticleContainer.mLife[index] = mEmitTime - mTimePerEmit;

            // Update update ops subframe
            ApplyOpsToParticles( index, index, mEmitterDesc.UpdateOps, mEmitTime - mTimePerEmit );

            // The new particle's life is set to the time left in the frame after it was emitted
            // (0.12 - 0.1 = 0.02 in the example above), and its update ops and motion are stepped
            // by that same amount, so particles born earlier in the frame have moved further.
            UpdateParticles( mParticleContainer.mPos, mParticleContainer.mVel, mParticleContainer.mForce, mParticleContainer.mEmitters, index, index, mEmitTime - mTimePerEmit, forceType, attractorPos, attractorStr, damping );

            // Subtract emit time
            mEmitTime -= mTimePerEmit;

            // Each leftover interval stays in mEmitTime and carries over to the next frame, so
            // emission stays at the set rate across uneven frame times.
            mNumParticles++;
        }

        // Set emitter to its current position to stop us drifting during the update
        mTransform.mGameObject.transform.position = emitPos;
        // Restores the frame's real pose after the loop moved the object back in time, and stores
        // it as the start point for next frame's interpolation.
        mTransform.mGameObject.transform.rotation = emitRot;
        mLastEmitPosition = emitPos;
        mLastEmitRotation = emitRot;
    }

    // Get new particle position
    private Vector3 GetNewParticlePosition( Transform transform )
    {
        // World-space shapes return world positions; local-space shapes return positions relative
        // to the emitter.
        switch( mEmitterDesc.EmitShape )
        {
            case VFXEmitterDesc.VFXEmitShape.Point:
            {
                // Return the local/world position depending on EmitterLocal
                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                     // A point emitter spawns exactly at the emitter, which is the origin in local
                     // space.
                     return transform.position;
                }

                return Vector3.zero;
            }

            // Uniform inside a box centered on the emitter whose full sizes along x, y and z are
            // EmitShapeArg0, EmitShapeArg1 and EmitShapeArg2.
            case VFXEmitterDesc.VFXEmitShape.Box:
            {
                // Emit a random particle inside a box
                Vector3 newPoint = new Vector3 ( Random.Range(mEmitterDesc.EmitShapeArg0*-0.5f, mEmitterDesc.EmitShapeArg0*0.5f),
                                                 Random.Range(mEmitterDesc.EmitShapeArg1*-0.5f, mEmitterDesc.EmitShapeArg1*0.5f),
                                                 Random.Range(mEmitterDesc.EmitShapeArg2*-0.5f, mEmitterDesc.EmitShapeArg2*0.5f) );

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    // TransformPoint applies the emitter's position, rotation and scale, so the
                    // box turns and scales with the object.
                    return transform.TransformPoint(newPoint);
                }

                return newPoint;
            }

            case VFXEmitterDesc.VFXEmitShape.Circle:
            {
                // Emit a random particle inside a circle
                float magnitude = 0.0f;
                Vector3 newPoint = new Vector3();

                // Rejection sampling: points in the square are kept only when they fall inside the
                // unit disc in the XZ plane, which happens about 78.5% of the time; points at the
                // very center are rejected as well.
                do
                {
                    newPoint.x = Random.value*2.0f - 1.0f;
                    newPoint.z = Random.value*2.0f - 1.0f;
                    magnitude = newPoint.x*newPoint.x + newPoint.z*newPoint.z;
                }
                while( magnitude > 1.0f || magnitude <= 0.000001f );

                newPoint.y = 0.0f;
                // EmitShapeArg0 acts as the radius.
                newPoint *= mEmitterDesc.EmitShapeArg0;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    return transform.TransformPoint(newPoint);
                }

                return newPoint;
            }

            case VFXEmitterDesc.VFXEmitShape.CircleSurface:
            {
                // Emit a random particle on the circumference of a circle
                float magnitude = 0.0f;
                Vector3 newPoint = new Vector3();

                do
                {
                    newPoint.x = Random.value*2.0f - 1.0f;
                    newPoint.z = Random.value*2.0f - 1.0f;
                    magnitude = newPoint.x*newPoint.x + newPoint.z*newPoint.z;
                }
                while( magnitude > 1.0f || magnitude <= 0.000001f );

                newPoint.y = 0.0f;

                // Dividing by the length pushes the point out onto the unit circle, giving a
                // uniform angle; the earlier check that rejects near-zero points keeps this
                // division finite.
                magnitude = 1.0f / Mathf.Sqrt( magnitude );

                newPoint.x *= magnitude;
                newPoint.z *= magnitude;

                newPoint *= mEmitterDesc.EmitShapeArg0;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    return transform.TransformPoint(newPoint);
                }

                return newPoint;
            }

            // The sphere cases use the same rejection sampling in three dimensions, keeping about
            // 52% of tries.
            case VFXEmitterDesc.VFXEmitShape.Sphere:
            {
                // Emit a random particle inside a sphere
                float magnitude = 0.0f;
                Vector3 newPoint;

                do
                {
                    newPoint.x = Random.value*2.0f - 1.0f;
                    newPoint.y = Random.value*2.0f - 1.0f;
                    newPoint.z = Random.value*2.0f - 1.0f;
                    magnitude = newPoint.x*newPoint.x + newPoint.y*newPoint.y + newPoint.z*newPoint.z;
                }
                while( magnitude > 1.0f || magnitude <= 0.000001f );

                newPoint *= mEmitterDesc.EmitShapeArg0;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    // Unlike the box and circles, world-space sphere points are only translated by
                    // the emitter position, so the emitter's rotation and scale have no effect.
                    return newPoint + transform.position;
                }

                return newPoint;
            }

            case VFXEmitterDesc.VFXEmitShape.SphereSurface:
            {
                // Emit a random particle on the surface of a sphere
                float magnitude = 0.0f;
                Vector3 newPoint;

                do
                {
                    newPoint.x = Random.value*2.0f - 1.0f;
                    newPoint.y = Random.value*2.0f - 1.0f;
                    newPoint.z = Random.value*2.0f - 1.0f;
                    magnitude = newPoint.x*newPoint.x + newPoint.y*newPoint.y + newPoint.z*newPoint.z;
                }
                while( magnitude > 1.0f || magnitude <= 0.000001f );

                // Normalizing a uniform point from inside the ball gives a uniform direction,
                // which is then scaled to the radius EmitShapeArg0.
                magnitude = 1.0f / Mathf.Sqrt( magnitude );
                newPoint.x *= magnitude;
                newPoint.y *= magnitude;
                newPoint.z *= magnitude;

                newPoint *= mEmitterDesc.EmitShapeArg0;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    return newPoint + transform.position;
                }

                return newPoint;
            }
        }

        // Should never got here!
        return Vector3.zero;
    }

    // Get new particle velocity
    private Vector3 GetNewParticleVelocity( Vector3 pos, Transform transform )
    {
        // Velocity types other than Zero return a unit direction, or a very short vector in the
        // edge cases below; the Speed and RandomSpeed ops then scale it.
        switch( mEmitterDesc.EmitVelocityType )
        {
            case VFXEmitterDesc.VFXEmitVelType.Zero:
                return Vector3.zero;

            case VFXEmitterDesc.VFXEmitVelType.Random:
            {
                Vector3 newVel = new Vector3();

                // Random directions are not transformed by the emitter, since any rotation of a
                // random direction is just as random.
                newVel.x = Random.Range( -1.0f, 1.0f );
                newVel.y = Random.Range( -1.0f, 1.0f );
                newVel.z = Random.Range( -1.0f, 1.0f );

                newVel.Normalize();

                return newVel;
            }

            case VFXEmitterDesc.VFXEmitVelType.RandomRange:
            {
                Vector3 newVel = new Vector3();

                // Each axis is drawn from its own range, then the result is normalized, so the
                // ranges set the direction only, not the speed.
                newVel.x = Random.Range( mEmitterDesc.EmitVelArg0, mEmitterDesc.EmitVelArg1 );
                newVel.y = Random.Range( mEmitterDesc.EmitVelArg2, mEmitterDesc.EmitVelArg3 );
                newVel.z = Random.Range( mEmitterDesc.EmitVelArg4, mEmitterDesc.EmitVelArg5 );

                newVel.Normalize();

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    // TransformVector applies rotation and scale but not position, so a scaled
                    // emitter also scales the speed.
                    return transform.TransformVector( newVel );
                }

                return newVel;
            }

            case VFXEmitterDesc.VFXEmitVelType.Normal:
            {
                Vector3 normVel;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    // Radial direction from the emitter center to the spawn point.
                    normVel = pos - transform.position;
                }
                else
                {
                    normVel = pos;
                }

                float magnitude = normVel.x*normVel.x + normVel.y*normVel.y + normVel.z*normVel.z;

                // Within 0.01 units of the center (squared 0.0001) the offset is returned without
                // normalizing, so a particle spawned at the center, as with Point, gets almost no
                // speed.
                if ( magnitude > 0.0001f )
                {
                    magnitude = 1.0f / Mathf.Sqrt( magnitude );

                    normVel.x *= magnitude;
                    normVel.y *= magnitude;
                    normVel.z *= magnitude;
                }

                return normVel;
            }

            case VFXEmitterDesc.VFXEmitVelType.InvNormal:
            {
                Vector3 normVel;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    normVel = transform.position - pos;
                }
                else
                {
                    normVel = -pos;
                }

                float magnitude = normVel.x*normVel.x + normVel.y*normVel.y + normVel.z*normVel.z;

                if ( magnitude > 0.0001f )
                {
                    magnitude = 1.0f / Mathf.Sqrt( magnitude );

                    normVel.x *= magnitude;
                    normVel.y *= magnitude;
                    normVel.z *= magnitude;
                }

                return normVel;
            }

            case VFXEmitterDesc.VFXEmitVelType.Tangent:
            {
                // Up is used when the spawn point is at the center. Otherwise the tangent is the
                // radial direction crossed with up: for a point on +X, (1,0,0) × (0,1,0) gives
                // (0,0,1), a horizontal direction around the vertical axis.
                Vector3 tangentVel = Vector3.up;
                Vector3 normVel;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    normVel = pos - transform.position;
                }
                else
                {
                    normVel = pos;
                }

                float magnitude = normVel.x*normVel.x + normVel.y*normVel.y + normVel.z*normVel.z;

                if ( magnitude > 0.0001f )
                {
                    // If the radial direction points straight up or down, the cross product is
                    // near zero and is returned unnormalized.
                    tangentVel = Vector3.Cross( normVel, Vector3.up );

                    magnitude = tangentVel.x*tangentVel.x + tangentVel.y*tangentVel.y + tangentVel.z*tangentVel.z;

                    if ( magnitude > 0.0001f )
                    {
                        magnitude = 1.0f / Mathf.Sqrt( magnitude );

                        tangentVel.x *= magnitude;
                        tangentVel.y *= magnitude;
                        tangentVel.z *= magnitude;
                    }
                }

                return tangentVel;
            }

            case VFXEmitterDesc.VFXEmitVelType.InvTangent:
            {
                Vector3 tangentVel = Vector3.up;
                Vector3 normVel;

                if ( mEmitterDesc.EmitSpace == VFXSpace.World )
                {
                    normVel = pos - transform.position;
                }
                else
                {
                    normVel = pos;
                }

                float magnitude = normVel.x*normVel.x + normVel.y*normVel.y + normVel.z*normVel.z;

                if ( magnitude > 0.0001f )
                {
                    // Swapping the order of the cross product reverses the direction: a point on
                    // +X gets (0,0,-1).
                    tangentVel = Vector3.Cross( Vector3.up, normVel );

                    magnitude = tangentVel.x*tangentVel.x + tangentVel.y*tangentVel.y + tangentVel.z*tangentVel.z;

                    if ( magnitude > 0.0001f )
                    {
                        magnitude = 1.0f / Mathf.Sqrt( magnitude );

                        tangentVel.x *= magnitude;
                        tangentVel.y *= magnitude;
                        tangentVel.z *= magnitude;
                    }
                }

                return tangentVel;
            }
        }

        return Vector3.zero;
    }

    // Update particles
    private void UpdateParticles( int start, float dtime )
    {
        // The force settings are read again each frame, so changes to the attractor or to the
        // emitter's transform take effect right away.
        VFXParticleForceType forceType = VFXParticleForceType.None;
        Vector3 attractorPos = Vector3.zero;
        float attractorStr = 0.0f;
        float damping = 0.0f;

        if ( mAttractor != null )
        {
            if ( mEmitterDesc.EmitSpace == VFXSpace.World )
            {
                attractorPos = mTransform.mGameObject.transform.TransformPoint(mAttractor.mPos);
            }
            else
            {
                attractorPos = mAttractor.mPos;
            }

            attractorStr = mAttractor.mStrength;
            forceType = VFXParticleForceType.Attractor;

            if ( mAttractor.mDamping > 0.01 )
            {
                damping = mAttractor.mDamping;
                forceType = VFXParticleForceType.Spring;
            }
        }

        // Each particle's own lifetime is used when the container keeps a lifetime array;
        // otherwise every particle shares the constant from the Life emit op.
        if ( mParticleContainer.mLifetime != null )
        {
            // Update life and remove dead particles
            for( int i=start; i < mParticleContainer.mNumParticles; i++ )
            {
                mParticleContainer.mLife[i] += dtime;

                if ( mParticleContainer.mLife[i] >= mParticleContainer.mLifetime[i] )
                {
                    // The test is >=, so setting life equal to lifetime, as Kill does, is enough
                    // to cause removal.
                    RemoveParticle( i );
                }
            }
        }
        else
        {
            // Use constant particle life when there is no variable
            for( int i=start; i < mParticleContainer.mNumParticles; i++ )
            {
                mParticleContainer.mLife[i] += dtime;

                if ( mParticleContainer.mLife[i] >= mConstantParticleLifeTime )
                {
                    RemoveParticle( i );
                }
            }
        }

        // Update ops run on every particle from 0 up to and including mLastParticle, always
        // starting at 0 whatever the start argument is.
        ApplyOpsToParticles( 0, mParticleContainer.mLastParticle, mEmitterDesc.UpdateOps, dtime );

        // Motion is stepped for every particle after the ops, so forces added by ops such as
        // Gravity are used in this same step.
        UpdateParticles( mParticleContainer.mPos, mParticleContainer.mVel, mParticleContainer.mForce, mParticleContainer.mEmitters, 0, mParticleContainer.mLastParticle, dtime, forceType, attractorPos, attractorStr, damping );
    }

    // Remove dead particles
    private void RemoveParticle( int index )
    {
        // Plain particles are removed at once. A particle that carries a child emitter is removed
        // only after the child has no particles left.
        if ( mParticleContainer.mEmitters != null )
        {
            if ( mParticleContainer.mEmitters[index] != null  )
            {
                // If the emitter is still like but the particle that created it has died then
                // kill off the emitter - but don't remove the particle until it's dead, not
                // all emitters die straight away
                if ( mParticleContainer.mEmitters[index].IsEmitting() )
                {
                    // Kill(false) ends the child's emission but lets its existing particles
                    // finish; the parent particle stays past its lifetime until then.
                    mParticleContainer.mEmitters[index].Kill(false);
                }

                // If it's dead we can remove it - but if not the particle will get checked again
                // next frame
                if ( mParticleContainer.mEmitters[index].mNumParticles == 0 )
                {
                    // Clearing the owner lets the child's IsAlive turn false once it is also out
                    // of particles and has no delay.
                    mParticleContainer.mEmitters[index].mOwner = null;
                    mParticleContainer.mEmitters[index] = null;
                    mParticleContainer.RemoveParticle(index);
                    mNumParticles--;
                }
            }
            else
            {
                // If no emitter then remove the particle
                mParticleContainer.RemoveParticle(index);
                // The particle has no child emitter, so it is removed at once.
                mNumParticles--;
            }
        }
        else
        {
            // If no container lists then remove the particles
            mParticleContainer.RemoveParticle(index);
            // Without an emitters array there is nothing to wait for.
            mNumParticles--;
        }
    }


    // Apply ops
    private void ApplyOpsToParticles( int start, int end, VFXEmitterDesc.VFXOp[] ops, float dtime )
    {
        // Ops run in array order, so a later op works on what earlier ones produced, for example
        // Speed scaling a velocity that RandomVelocity has just added to.
        if ( ops != null )
        {
            for( int i=0; i < ops.Length; i++ )
            {
                switch ( ops[i].mType )
                {
                    case VFXEmitterDesc.VFXOpType.Size:
                        if ( mParticleContainer.mSize != null )
                            ApplySize( mParticleContainer.mSize, start, end, ops[i].mArg0 );
                        break;

                    case VFXEmitterDesc.VFXOpType.Color:
                        ApplyColor( mParticleContainer.mColor, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3 );
                        break;
                    case VFXEmitterDesc.VFXOpType.Life:
                        // Life is read only once, in Initialize, as the constant lifetime, so it
                        // does nothing here.
                        break;

                    case VFXEmitterDesc.VFXOpType.Speed:
                        // Speed multiplies the velocity; the velocity types give unit directions,
                        // so a Speed of 5 gives speed 5.
                        ApplySpeed( mParticleContainer.mVel, start, end, ops[i].mArg0 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomOffset:
                        ApplyRandomOffset( mParticleContainer.mPos, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3, ops[i].mArg4, ops[i].mArg5 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomLife:
                        ApplyRandomLifetime( mParticleContainer.mLifetime, start, end, ops[i].mArg0, ops[i].mArg1 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomSpeed:
                        ApplyRandomSpeed( mParticleContainer.mVel, start, end, ops[i].mArg0, ops[i].mArg1 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomVelocity:
                        ApplyRandomVelocity( mParticleContainer.mVel, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3, ops[i].mArg4, ops[i].mArg5 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomSize:
                        ApplyRandomSize( mParticleContainer.mSize, start, end, ops[i].mArg0, ops[i].mArg1 );
                        break;

                    case VFXEmitterDesc.VFXOpType.RandomForce:
                        ApplyRandomForce( mParticleContainer.mForce, start, end, ops[i].mArg0 );
                        break;

                    case VFXEmitterDesc.VFXOpType.IncreaseSize:
                        ApplyIncreaseSize( mParticleContainer.mSize, start, end, ops[i].mArg0, dtime );
                        break;

                    case VFXEmitterDesc.VFXOpType.DecreaseSize:
                        ApplyDecreaseSize( mParticleContainer.mSize, mParticleContainer.mLife, start, end, ops[i].mArg0, dtime );
                        break;

                    case VFXEmitterDesc.VFXOpType.Gravity:
                        ApplyGravity( mParticleContainer.mForce, start, end, ops[i].mArg0 );
                        break;

                    case VFXEmitterDesc.VFXOpType.FadeIn:
                        ApplyFadeIn( mParticleContainer.mColor, mParticleContainer.mLife, start, end, ops[i].mArg0 );
                        break;

                    case VFXEmitterDesc.VFXOpType.FadeOut:
                        // Uses the per-particle lifetimes when the container has them, otherwise
                        // the constant lifetime.
                        if ( mParticleContainer.mLifetime != null )
                        {
                            ApplyFadeOut( mParticleContainer.mColor, mParticleContainer.mLife, mParticleContainer.mLifetime, start, end, ops[i].mArg0 );
                        }
                        else
                        {
                            ApplyFadeOut( mParticleContainer.mColor, mParticleContainer.mLife, mConstantParticleLifeTime, start, end, ops[i].mArg0 );
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each of these helpers works on the inclusive index range start through end.
    /// </summary>
    private void ApplySize( float[] sizes, int start, int end, float size )
    {
        for( int i=start; i <= end; i++ )
        {
            sizes[i] = size;
        }
    }

    /// <summary>
    /// All four channels are overwritten, so a Color op placed after FadeIn or FadeOut undoes their
    /// alpha.
    /// </summary>
    private void ApplyColor( Color[] colors, int start, int end, float r, float g, float b, float a )
    {
        for( int i=start; i <= end; i++ )
        {
            colors[i].r = r;
            colors[i].g = g;
            colors[i].b = b;
            colors[i].a = a;
        }
    }

    private void ApplyLifetime( float[] lifeTimes, int start, int end, float life )
    {
        for( int i=start; i <= end; i++ )
        {
            lifeTimes[i] = life;
        }
    }

    /// <summary>
    /// Multiplies rather than sets, so as an update op it compounds every frame.
    /// </summary>
    private void ApplySpeed( Vector3[] velocities, int start, int end, float speed )
    {
        for( int i=start; i <= end; i++ )
        {
            velocities[i] *= speed;
        }
    }

    /// <summary>
    /// In world space the offset is rotated and scaled by the emitter via TransformVector but not
    /// moved by its position, since it is added to a position that is already in world space.
    /// </summary>
    private void ApplyRandomOffset( Vector3[] positions, int start, int end, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax )
    {
        if ( mEmitterDesc.EmitSpace == VFXSpace.World )
        {
            Vector3 offset;

            for( int i=start; i <= end; i++ )
            {
                offset.x = Random.Range(xMin, xMax);
                offset.y = Random.Range(yMin, yMax);
                offset.z = Random.Range(zMin, zMax);

                positions[i] += mTransform.mGameObject.transform.TransformVector(offset);
            }
        }
        else
        {
            Vector3 offset;

            for( int i=start; i <= end; i++ )
            {
                offset.x = Random.Range(xMin, xMax);
                offset.y = Random.Range(yMin, yMax);
                offset.z = Random.Range(zMin, zMax);

                positions[i] += offset;
            }
        }
    }

    /// <summary>
    /// Draws a uniform lifetime in [min, max] for each particle; the container's lifetime array
    /// must exist.
    /// </summary>
    private void ApplyRandomLifetime( float[] lifeTimes, int start, int end, float min, float max )
    {
        for( int i=start; i <= end; i++ )
        {
            lifeTimes[i] = Random.Range( min, max );
        }
    }

    /// <summary>
    /// Scales each velocity by its own random factor, so particles leave at different speeds.
    /// </summary>
    private void ApplyRandomSpeed( Vector3[] velocities, int start, int end, float min, float max )
    {
        for( int i=start; i <= end; i++ )
        {
            velocities[i] *= Random.Range( min, max );
        }
    }

    /// <summary>
    /// Adds a unit-length random direction to the existing velocity instead of replacing it.
    /// </summary>
    private void ApplyRandomVelocity( Vector3[] velocities, int start, int end, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax )
    {
        if ( mEmitterDesc.EmitSpace == VFXSpace.World )
        {
            Vector3 newVelocity;

            for( int i=start; i <= end; i++ )
            {
                newVelocity.x = Random.Range(xMin, xMax);
                newVelocity.y = Random.Range(yMin, yMax);
                newVelocity.z = Random.Range(zMin, zMax);

                newVelocity.Normalize();

                velocities[i] += mTransform.mGameObject.transform.TransformVector(newVelocity);
            }
        }
        else
        {
            Vector3 newVelocity;

            for( int i=start; i <= end; i++ )
            {
                newVelocity.x = Random.Range(xMin, xMax);
                newVelocity.y = Random.Range(yMin, yMax);
                newVelocity.z = Random.Range(zMin, zMax);

                newVelocity.Normalize();

                velocities[i] += newVelocity;
            }
        }
    }

    private void ApplyRandomSize( float[] sizes, int start, int end, float min, float max )
    {
        for( int i=start; i <= end; i++ )
        {
            sizes[i] = Random.Range( min, max );
        }
    }

    /// <summary>
    /// Adds a force of the given strength in a random direction; forces are cleared after each
    /// motion step, so an emit op pushes only on the first step while an update op pushes every
    /// frame.
    /// </summary>
    private void ApplyRandomForce( Vector3[] forces, int start, int end, float strength )
    {
        Vector3 newForce;

        for( int i=start; i <= end; i++ )
        {
            newForce.x = Random.Range( -1.0f, 1.0f );
            newForce.y = Random.Range( -1.0f, 1.0f );
            newForce.z = Random.Range( -1.0f, 1.0f );

            newForce.Normalize();

            forces[i] += newForce * strength;
        }
    }

    /// <summary>
    /// Adds strength to the y force, so a negative value pulls particles down; it acts as an
    /// acceleration because forces are multiplied by dtime in the motion step.
    /// </summary>
    private void ApplyGravity( Vector3[] forces, int start, int end, float strength )
    {
        for( int i=start; i <= end; i++ )
        {
            forces[i].y += strength;
        }
    }

    /// <summary>
    /// Grows size by rate units per second.
    /// </summary>
    private void ApplyIncreaseSize( float[] sizes, int start, int end, float rate, float dtime )
    {
        for( int i=start; i <= end; i++ )
        {
            sizes[i] += rate*dtime;
        }
    }

    /// <summary>
    /// Shrinks size by rate units per second; once it would drop below zero, the size is held at
    /// zero and life is set very large so the next lifetime check removes the particle.
    /// </summary>
    private void ApplyDecreaseSize( float[] sizes, float[] life, int start, int end, float rate, float dtime )
    {
        for( int i=start; i <= end; i++ )
        {
            sizes[i] -= rate*dtime;

            if ( sizes[i] < 0.0f )
            {
                sizes[i] = 0.0f;
                life[i] = 1000000000.0f;
            }
        }
    }

    /// <summary>
    /// Alpha ramps up with age while life is below fadeTime: with fadeTime 0.5 and life 0.2, alpha
    /// is 0.4. After that, alpha is no longer touched.
    /// </summary>
    private void ApplyFadeIn( Color[] colors, float[] life, int start, int end, float fadeTime )
    {
        float fadeMul = 1.0f / fadeTime;

        for( int i=start; i <= end; i++ )
        {
            if ( life[i] < fadeTime )
            {
                colors[i].a = life[i] * fadeMul;
            }
        }
    }

    /// <summary>
    /// Alpha ramps down over the last fadeTime seconds: with lifetime 2, life 1.8 and fadeTime 0.5,
    /// 0.2 s remain and alpha is 0.4.
    /// </summary>
    private void ApplyFadeOut( Color[] colors, float[] life, float[] lifetime, int start, int end, float fadeTime )
    {
        float fadeMul = 1.0f / fadeTime;

        for( int i=start; i <= end; i++ )
        {
            float pLife = lifetime[i] - life[i];

            if ( pLife < fadeTime )
            {
                colors[i].a = pLife * fadeMul;
            }
        }
    }

    /// <summary>
    /// The same fade as the array form, with one shared lifetime for every particle.
    /// </summary>
    private void ApplyFadeOut( Color[] colors, float[] life, float lifetime, int start, int end, float fadeTime )
    {
        float fadeMul = 1.0f / fadeTime;

        for( int i=start; i <= end; i++ )
        {
            float pLife = lifetime - life[i];

            if ( pLife < fadeTime )
            {
                colors[i].a = pLife * fadeMul;
            }
        }
    }

    // Update particle positions and velocities
    private void UpdateParticles( Vector3[] positions, Vector3[] velocities, Vector3[] forces, VFXEmitter[] emitters, int start, int end, float dtime, VFXParticleForceType forceType, Vector3 attractorPos, float attractorStr, float damping )
    {
        // Update position
        for( int i=start; i <= end; i++ )
        {
            // Positions move with the velocity from before this frame's forces are applied, an
            // explicit Euler step.
            positions[i] += velocities[i] * dtime;
        }

        // Run any forces on the particles
        switch( forceType )
        {
            case VFXParticleForceType.Attractor:
                for( int i=start; i <= end; i++ )
                {
                    // The pull has the same strength at any distance, because only the unit
                    // direction toward the attractor is used.
                    Vector3 pos = attractorPos - positions[i];
                    float distance = pos.x*pos.x + pos.y*pos.y + pos.z*pos.z;

                    // Skips particles within 0.01 units of the attractor, where the direction is
                    // undefined.
                    if ( distance >= 0.0001f )
                    {
                        float invDistance = 1.0f / Mathf.Sqrt( distance );

                        pos.x *= invDistance;
                        pos.y *= invDistance;
                        pos.z *= invDistance;

                        // Added on top of any forces the ops put in this frame.
                        forces[i] += pos*attractorStr;
                    }
                }
                break;

            case VFXParticleForceType.Spring:
                for( int i=start; i <= end; i++ )
                {
                    // 'a' in this case is acceleration not displacement along
                    // the line, which makes this calculation much simpler!
                    Vector3 pos = attractorPos - positions[i];

                    // Replaces this frame's force entirely, dropping any gravity or random force.
                    // With strength 4, displacement (1,0,0), damping 0.5 and velocity (2,0,0), the
                    // force is (4,0,0) - (1,0,0) = (3,0,0).
                    forces[i] = attractorStr*pos - damping*velocities[i];
                }
                break;
        }

        // Update velocities
        for( int i=start; i <= end; i++ )
        {
            // Forces are cleared after use, so every force op must add its force again each frame
            // to keep acting.
            velocities[i] += forces[i] * dtime;
            forces[i].x = 0.0f;
            forces[i].y = 0.0f;
            forces[i].z = 0.0f;
        }

        if ( emitters != null )
        {
            for( int i=start; i <= end; i++ )
            {
                // Each child emitter's game object follows its particle by taking the particle
                // position as its localPosition.
                if ( emitters[i] != null )
                    emitters[i].EmitterTransform.mGameObject.transform.localPosition = positions[i];
            }
        }
    }

    // Build a mesh for the VFX
    private void BuildMesh()
    {
        // Only the Particles emit type draws here; for the Emitters type the child emitters do the
        // drawing.
        if ( mNumParticles > 0 && mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Particles )
        {
            // mNumParticles, the emitter's own count of emitted minus removed particles, sets the
            // mesh size.
            mMesh.PrepareMesh( mNumParticles, true );

            // Handle velocity stretching
            if ( mEmitterDesc.VelStretch > 0.0001f )
            {
                // Per-particle size and color are used when those arrays exist; otherwise the
                // constant size from the Size emit op and the description's EmitColor are used.
                if ( mParticleContainer.mSize != null )
                {
                    if ( mParticleContainer.mColor != null )
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mParticleContainer.mSize[i], mEmitterDesc.VelStretch, mParticleContainer.mColor[i] );
                        }
                    }
                    else
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mParticleContainer.mSize[i], mEmitterDesc.VelStretch, mEmitterDesc.EmitColor );
                        }
                    }
                }
                else
                {
                    if ( mParticleContainer.mColor != null )
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mConstantParticleSize, mEmitterDesc.VelStretch, mParticleContainer.mColor[i] );
                        }
                    }
                    else
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mConstantParticleSize, mEmitterDesc.VelStretch, mEmitterDesc.EmitColor );
                        }
                    }
                }
            }
            else
            {
                if ( mParticleContainer.mSize != null )
                {
                    if ( mParticleContainer.mColor != null )
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mSize[i], mParticleContainer.mColor[i] );
                        }
                    }
                    else
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mSize[i], mEmitterDesc.EmitColor );
                        }
                    }
                }
                else
                {
                    if ( mParticleContainer.mColor != null )
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mConstantParticleSize, mParticleContainer.mColor[i] );
                        }
                    }
                    else
                    {
                        for( int i=0; i < mParticleContainer.mNumParticles; i++ )
                        {
                            mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mConstantParticleSize, mEmitterDesc.EmitColor );
                        }
                    }
                }
            }

            // The mesh is finalized only after every particle's polygon has been added.
            mMesh.FinalizeMesh();
        }
    }

    // Particles for this emitter
    private float mLife;
    /// <summary>
    /// How long the emitter may keep emitting; negative means forever, and Kill sets it to mLife.
    /// </summary>
    private float mLifeTime;
    /// <summary>
    /// Time accumulated toward the next emission; after each frame it keeps the leftover below one
    /// interval.
    /// </summary>
    private float mEmitTime;
    /// <summary>
    /// Set to null by Initialize; IsAlive counts it as a live particle source while it is not null.
    /// </summary>
    private VFXParticle mParticles;

    /// <summary>
    /// Shared storage for this emitter's particle arrays, obtained from VFXEffectManager for the
    /// description.
    /// </summary>
    private VFXParticleContainer mParticleContainer;

    /// <summary>
    /// The value behind the Next property.
    /// </summary>
    private VFXEmitter mNext;

    private string mName;

    // Particle count
    private int mNumParticles;

    // Mesh
    private VFXMesh mMesh;

    // Delay
    private float mDelay;

    // Transform
    private VFXTransform mTransform;

    // Id
    private int mId;

    // Finished delegate
    private VFXFinishedDelegate mFinishedDelegate;
    /// <summary>
    /// Passed unchanged to the finished delegate by Finish.
    /// </summary>
    private System.Object mDelegateArg;

    // Emitter description
    private VFXEmitterDesc mEmitterDesc;

    // Owner particle emitter
    private VFXEmitter mOwner;

    // Burst particle count
    private int mBurstParticleCount;

    // Particle emitter time between particles
    private float mTimePerEmit = 1.0f;

    // Variable constant settings
    private float mConstantParticleLifeTime = 1.0f;
    /// <summary>
    /// Used for every particle when the container has no size array; set from the last Size emit
    /// op.
    /// </summary>
    private float mConstantParticleSize = 1.0f;

    // Attractor
    private VFXAttractor mAttractor;

    // Last emitter position
    private Quaternion mLastEmitRotation;
    /// <summary>
    /// Pose at the end of the previous frame, or the current pose while delayed; it is the start
    /// point that EmitParticles interpolates from.
    /// </summary>
    private Vector3 mLastEmitPosition;
}

/*! \endcond */

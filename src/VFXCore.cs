/*
 * Keeps particle state as parallel arrays indexed by particle. Position, life, velocity and force
 * always exist, while the colour, lifetime, size and emitter arrays are allocated only when their
 * bit is set in the field mask given to Initialize, which must run before particles are added.
 * Live particles stay packed at the front: adding writes at the count, and removing moves the last
 * particle into the freed slot, so order is not kept. VFXTransform and VFXAttractor are nodes of
 * singly linked lists through their next fields.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class VFXTransform
{
    public GameObject mGameObject;
    public VFXTransform mNext;
}
public class VFXAttractor
{
    public Vector3 mPos = Vector3.zero;
    public float mStrength = 1;
    public float mDamping = 0.5f;
    public int mId;
    public VFXAttractor mNext;

    public VFXAttractor(){}
    public VFXAttractor(Vector3 pos, float strength, float damping, int id)
    {
        mPos = pos;
        mStrength = strength;
        mId = id;
        mDamping = damping;
    }
}

public class VFXParticleContainer
{
    public enum ParticleFields
    {
        /// <summary>
        /// Each value is a separate bit so fields combine with OR, e.g. Color | Size is 5.
        /// </summary>
        Color = 1, // 1 == 1 << 0
        LifeTime = 2, // 2 == 1 << 1
        Size = 4, // 4 == 1 << 2
        Emitters = 8, // 8 == 1 << 3
    };

    public Vector3[] mPos;
    public Vector3[] mVel;
    public Vector3[] mForce;
    public Color[] mColor;
    public float[] mLife;
    public float[] mLifetime;
    public float[] mSize;
    public VFXEmitter[] mEmitters;
    public int mNumParticles;
    /// <summary>
    /// Index of the last live particle, kept one below mNumParticles, so -1 when empty.
    /// </summary>
    public int mLastParticle;

    public int mFieldMask;

    public void Initialize(int maxNumParticles, int fieldMask)
    {
        mFieldMask = fieldMask;
        mNumParticles = 0;
        mLastParticle = -1;
        mPos = new Vector3[maxNumParticles];
        mLife = new float[maxNumParticles];
        mVel = new Vector3[maxNumParticles];
        mForce = new Vector3[maxNumParticles];
        if((fieldMask & (int)ParticleFields.Color) != 0)
        {
            mColor = new Color[maxNumParticles];
        }
        else
        {
            mColor = null;
        }
        if((fieldMask & (int)ParticleFields.LifeTime)!= 0)
        {
            mLifetime = new float[maxNumParticles];
        }
        else
        {
            mLifetime = null;
        }
        if((fieldMask & (int)ParticleFields.Size) != 0)
        {
            mSize = new float[maxNumParticles];
        }
        else
        {
            mSize = null;
        }
        if((fieldMask & (int)ParticleFields.Emitters) != 0)
        {
            mEmitters = new VFXEmitter[maxNumParticles];
        }
        else
        {
            mEmitters = null;
        }
    }
    public void RemoveParticle(int index)
    {
        // The last particle overwrites the removed slot; when index is already the last, only the
        // counters shrink.
        if(index < mLastParticle)
        {
            mPos[index] = mPos[mLastParticle];
            mLife[index] = mLife[mLastParticle];
            mVel[index] = mVel[mLastParticle];
            mForce[index] = mForce[mLastParticle];
            if((mFieldMask & (int)ParticleFields.Color) != 0)
            {
                mColor[index] = mColor[mLastParticle];
            }
            if((mFieldMask & (int)ParticleFields.LifeTime) != 0)
            {
                mLifetime[index] = mLifetime[mLastParticle];
            }
            if((mFieldMask & (int)ParticleFields.Size) != 0)
            {
                mSize[index] = mSize[mLastParticle];
            }
            if((mFieldMask & (int)ParticleFields.Emitters) != 0)
            {
                mEmitters[index] = mEmitters[mLastParticle];
            }
        }
        mLastParticle--;
        mNumParticles--;
    }
    public void AddParticle(Vector3 pos)
    {
        // A full container ignores the call, e.g. capacity 100 holding 100 particles drops the new
        // one.
        if(mPos.Length <= mNumParticles || mLife.Length <= mNumParticles)
        {
            return;
        }
        mPos[mNumParticles] = pos;
        // Only life is reset; velocity, force and the optional fields keep what the slot last
        // held.
        mLife[mNumParticles] = 0;
        mNumParticles++;
        mLastParticle++;
    }
}

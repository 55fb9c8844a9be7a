using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;

[Serializable]
public class VFXEmitterDesc : ScriptableObject
{
    [Serializable]
    public class VFXOp
    {
        [SerializeField]
        public float mArg0;
        [SerializeField]
        public float mArg1;
        [SerializeField]
        public float mArg2;
        [SerializeField]
        public float mArg3;
        [SerializeField]
        public float mArg4;
        [SerializeField]
        public float mArg5;
        [SerializeField]
        public VFXOpType mType = VFXOpType.RandomLife;
    }
    public enum VFXEmitterType
    {
        Particles = 10,
        Emitters = 20,
    }
    public enum VFXOpType
    {
        //Particle properties
        Size = 10,
        Color = 20,
        Life = 30,
        Speed = 40,

        //Random props
        //Vec3
        RandomOffset = 110,
        //Float
        RandomLife = 120,
        RandomSpeed = 130,
        //Vec2
        RandomVelocity = 140,
        RandomSize = 150,
        //Vec 3
        RandomForce = 160,

        //one shot update
        IncreaseSize = 210,
        DecreaseSize = 220,
        Attractor = 310,
        BlackHole = 320,
        Gravity = 330,

        FadeIn = 560,
        FadeOut = 570,
    }
    public enum VFXEmitShape
    {
        Point = 10,
        Box = 20,
        Circle = 40,
        CircleSurface = 50,
        Sphere = 60,
        SphereSurface = 70,
    }
    public enum VFXEmitVelType
    {
        Zero = 10,
        Random = 20,
        RandomRange = 30,
        Normal = 40,
        InvNormal = 50,
        Tangent = 60,
        InvTangent = 70,
    }
    public enum VFXBlendType
    {
        Blend = 0,
        Additive = 1,
    }
    [SerializeField]
    private string mMaterialName;
    [SerializeField]
    private VFXSpace mEmitSpace = VFXSpace.World;
    [SerializeField]
    private float mLifetime = -1;
    [SerializeField]
    private float mEmitRate;

    [SerializeField]
    private float mVelStretch;
    [SerializeField]
    private VFXOp[] mEmitOps;
    [SerializeField]
    private VFXOp[] mUpdateOps;

    [SerializeField]
    private VFXEmitterType mEmitType = VFXEmitterType.Particles;

    [SerializeField]
    private int mBurstParticleCount;

    [SerializeField]
    private VFXEmitShape mEmitShape = VFXEmitShape.Point;
    [SerializeField]
    private float mEmitShapeArg0;
    [SerializeField]
    private float mEmitShapeArg1;
    [SerializeField]
    private float mEmitShapeArg2;
    [SerializeField]
    private VFXEmitVelType mEmitVelType = VFXEmitVelType.Zero;
    [SerializeField]
    private float mEmitVelArg0;
    [SerializeField]
    private float mEmitVelArg1;
    [SerializeField]
    private float mEmitVelArg2;
    [SerializeField]
    private float mEmitVelArg3;
    [SerializeField]
    private float mEmitVelArg4;
    [SerializeField]
    private float mEmitVelArg5;
    [SerializeField]
    private Color mEmitColor = Color.white;
    [SerializeField]
    private VFXBlendType mBlendType;

    private int mMaxNumParticles;
    private int mParticleFieldMask;

    public string MaterialName
    {
        get { return mMaterialName;}
        set { mMaterialName = value; }
    }


    public VFXSpace EmitSpace
    {
        get { return mEmitSpace;}
        set { mEmitSpace = value; }
    }
    public VFXEmitterType EmitType 
    {
        get { return mEmitType;}
        set { mEmitType = value; }
    }
    public VFXEmitShape EmitShape 
    {
        get { return mEmitShape;}
        set { mEmitShape = value; }
    }
    public VFXEmitVelType EmitVelocityType 
    {
        get { return mEmitVelType;}
        set { mEmitVelType = value; }
    }
    public Color EmitColor 
    {
        get { return mEmitColor;}
        set { mEmitColor = value; }
    }

    public float LifeTime
    {
        get { return mLifetime;}
        set { mLifetime = value; }
    }


    public float EmitRate 
    {
        get { return mEmitRate;}
        set { mEmitRate = value; }
    }

    public float VelStretch 
    {
        get { return mVelStretch;}
        set { mVelStretch = value; }
    }

    public VFXOp[] EmitOps
    {
        get { return mEmitOps;}
        set { mEmitOps = value; }
    }
    public VFXOp[] UpdateOps
    {
        get { return mUpdateOps;}
        set { mUpdateOps = value; }
    }

    public int BurstParticleCount 
    {
        get {return mBurstParticleCount;  }
        set { mBurstParticleCount = value;}
    }
    public float EmitShapeArg0 
    {
        get {return mEmitShapeArg0;  }
        set { mEmitShapeArg0 = value;}

    }


    public float EmitShapeArg1 
    {
        get {return mEmitShapeArg1;  }
        set { mEmitShapeArg1 = value;}

    }

    public float EmitShapeArg2 
    {
        get {return mEmitShapeArg2;  }
        set { mEmitShapeArg2 = value;}

    }

    public float EmitVelArg0
    {
        get {return mEmitVelArg0;  }
        set { mEmitVelArg0 = value;}
    }

    public float EmitVelArg1
    {
        get {return mEmitVelArg1;  }
        set { mEmitVelArg1 = value;}
    }

    public float EmitVelArg2
    {
        get {return mEmitVelArg2;  }
        set { mEmitVelArg2 = value;}
    }


    public float EmitVelArg3
    {
        get {return mEmitVelArg3;  }
        set { mEmitVelArg3 = value;}
    }

    public float EmitVelArg4
    {
        get {return mEmitVelArg4;  }
        set { mEmitVelArg4 = value;}
    }

    public float EmitVelArg5
    {
        get {return mEmitVelArg5;  }
        set { mEmitVelArg5 = value;}
    }

    public int MaxNumParticles 
    {
        get { return mMaxNumParticles; }
    }

    public int ParticleFieldMask
    {
        get { return mParticleFieldMask; }
    }

    public VFXBlendType BlendType 
    {
        get {return mBlendType; }
        set {mBlendType = value; }
    }

    string mName;
    
    public string DescName
    {
        get { return mName;}
        set {mName = value;}
    }

    public void Copy(VFXEmitterDesc source)
    {
        mMaterialName = (string)source.mMaterialName.Clone();
        mEmitSpace = source.mEmitSpace;
        mLifetime = source.mLifetime;
        mEmitRate = source.mEmitRate;
        mVelStretch = source.mVelStretch;
        mEmitOps = (VFXOp[])source.mEmitOps.Clone();
        mUpdateOps = (VFXOp[])source.mUpdateOps.Clone();

        mEmitType = source.mEmitType;
        mBurstParticleCount = source.mBurstParticleCount;
        mEmitShape = source.mEmitShape;
        mEmitShapeArg0 = source.EmitShapeArg0;
        mEmitShapeArg1 = source.EmitShapeArg1;
        mEmitShapeArg2 = source.EmitShapeArg2;
        mEmitVelType = source.mEmitVelType;
        mEmitVelArg0 = source.mEmitVelArg0;
        mEmitVelArg1 = source.mEmitVelArg1;
        mEmitVelArg2 = source.mEmitVelArg2;
        mEmitVelArg3 = source.mEmitVelArg3;
        mEmitVelArg4 = source.mEmitVelArg4;
        mEmitVelArg5 = source.mEmitVelArg5;
        mEmitColor = source.mEmitColor;
        mBlendType = source.mBlendType;
    }

    public void CalculateMaxParticleCountAndFieldMask()
    {
        float maxLife = 0;
        mParticleFieldMask = 0;
        for(int phase = 0; phase < 2; ++phase)
        {
            VFXOp[] ops = mEmitOps;
            if(phase == 1)
            {
                ops = mUpdateOps;
            }
            if(ops != null)
            {
                for(int i = 0; i < ops.Length; ++i)
                {
                    switch(ops[i].mType)
                    {
                    case VFXOpType.Size:
                        if(phase == 1)
                        {
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        }
                        break;
                    case VFXOpType.Color:
                        if(phase == 1)
                        {
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        }
                        break;
                    case VFXOpType.Life:
                        maxLife = Mathf.Max(maxLife, ops[i].mArg0);
                        if(phase == 1)
                        {
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;
                        }
                        break;
                    case VFXOpType.Speed:
                        break;

                    //Random props
                    //Vec3
                    case VFXOpType.RandomOffset:
                        break;
                    //Float
                    case VFXOpType.RandomLife:
                        maxLife = Mathf.Max(maxLife, ops[i].mArg1);
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;
                        break;
                    case VFXOpType.RandomSpeed:
                        break;
                    //Vec2
                    case VFXOpType.RandomVelocity:
                        break;
                    case VFXOpType.RandomSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;
                    //Vec3
                    case VFXOpType.RandomForce:
                        break;

                    case VFXOpType.IncreaseSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;
                    case VFXOpType.DecreaseSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;
                    case VFXOpType.Attractor:
                        break;
                    case VFXOpType.BlackHole:
                        break;
                    case VFXOpType.FadeIn:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        break;
                    case VFXOpType.FadeOut:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        break;
                    default:
                        break;
                    }
                }
            }
        }
        if(mEmitType == VFXEmitterType.Emitters)
        {
            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Emitters;
        }

        mMaxNumParticles = mBurstParticleCount + (int)((maxLife + 0.1f) * mEmitRate + 1.0f);

    }
}

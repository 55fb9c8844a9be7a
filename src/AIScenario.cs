/*
 * Runs a two-phase AI script for a pair of blades: an optional setup AI followed by an optional
 * execute AI, each fetched from AIBrain.Instance and given its own duration. Start picks the first
 * phase whose type is not NUMTYPES. Update counts that phase down and moves from setup to execute,
 * and tells both blades through HandleAIScenarioFinished when the scenario ends. Collisions and
 * slow-motion queries go to whichever AI is current. Stop ends the current AI early and clears the
 * blade references, so Start must run again before the scenario is reused.
 */
using UnityEngine;

public class AIScenario
{
    /// <summary>
    /// NUMSCENARIOS is declared last, so its value equals the number of scenarios before it.
    /// </summary>
    public enum AIScenarioType
    {
        LAUNCH,
        ATTACKATTACK,
        ATTACKCLASH,
        ATTACKDEFEND,
        ATTACKEVADE,
        ATTACKVULNERABLE,
        WANDER,
        SPECIALCIRCLEATTACK,
        VICTORYDANCE,
        CHARGEATTACK,
        BLADEBURST,
        GRAPPLE,
        TRIPLECHARGE,
        MULTIBASH,
        KERBEUS,
        RAGNARUK,
        VALKYRIE,
        SPRIGGAN,
        DEATHSCYTHER,
        WYVERN,
        HORUSOOD,
        NEPTUNE,
        ODIN,
        UNICORN,
        XCALIUS,
        YEGDRION,
        JORMUNTOR,
        MINOBOROS,
        TREPTUNE,
        EVIPERO,
        BETROMOTH,
        ANUBION,
        CAYNOX,
        FENGRIFF,
        GAIANON,
        IFRITOR,
        LUINOR,
        QUETZIKO,
        ZEUTRON,
        ALTER_COGNITE,
        DRAIN_FAFNIR,
        KINETIC_SATOMB,
        PHANTAZUS,
        ORPHEUS,
        BLAST_JINNIUS,
        MAXIMUM_GARUDA,
        DIOMEDES,
        HYRUS,
        TYROS,
        XCALIUS_S3,
        LEGENDARY_SPRYZEN,
        DRACIEL,
        DRAGOON,
        DRANZER,
        ISTROS,
        SURTR,
        NOCTEMIS,
        DRIGER,
        KHALAZAR,
        REGULUS,
        BAKUL,
        ACHILLES,
        ORICHALCUM,
        AMATERIOS,
        FORNEUS,
        RELAUNCH,
        SALAMANDER,
        HERCULES,
        SPHINX,
        TYPHON,
        PHOENIX,
        CYCLOPS,
        LEOPARD,
        DULLAHAN,
        OGRE,
        KRAKEN,
        HADES,
        BALOR,
        RUDR,
        ENGAARD,
        MORRIGNA,
        GARGOYLE,
        AETHER,
        AIR_KNIGHT,
        NUMSCENARIOS
    }


    /// <summary>
    /// Passing BaseAI.AIType.NUMTYPES for setup or execute leaves that phase out; durations use the
    /// same units as the dTime given to Update.
    /// </summary>
    public AIScenario(AIScenarioType scenario, BaseAI.AIType setup, float setupDuration, BaseAI.AIType execute, float executeDuration)
    {
        Type = scenario;
        mSetup = setup;
        mExecute = execute;
        mState = 0;
        mCurrentAI = null;
        mSetupDuration = setupDuration;
        mExecuteDuration = executeDuration;
    }

    private BaseAI.AIType mSetup;
    private BaseAI.AIType mExecute;
    public AIScenarioType Type
    {
        get; private set;
    }

    public void Start(SelroTor blade1, SelroTor blade2)
    {
        mState = 0;
        mBlade1 = blade1;
        mBlade2 = blade2;
        mCurrentAI = null;
        // mState holds the phase: 0 idle, 1 setup, 2 execute. If both types are NUMTYPES, no AI
        // starts and Update keeps returning true.
        if (mSetup != BaseAI.AIType.NUMTYPES)
        {
            mCurrentAI = AIBrain.Instance.GetAI(mSetup);
            mCurrentAI.Start(mBlade1, mBlade2);
            mTime = mSetupDuration;
            mState = 1;
        }
        else if (mExecute != BaseAI.AIType.NUMTYPES)
        {
            mCurrentAI = AIBrain.Instance.GetAI(mExecute);
            mCurrentAI.Start(mBlade1, mBlade2);
            mTime = mExecuteDuration;
            mState = 2;
        }
    }

    public void Stop()
    {
        // The blades are notified only when an AI is current, so stopping a scenario that started
        // no AI sends nothing.
        if (mCurrentAI != null)
        {
            mCurrentAI.Stop(true);
            mBlade1.HandleAIScenarioFinished(Type);
            mBlade2.HandleAIScenarioFinished(Type);
        }
        mBlade1 = null;
        mBlade2 = null;
    }

    /// <summary>
    /// Returns true while the scenario should keep running. A phase ends when its AI's Update
    /// returns false or its timer reaches zero. For example, with a setup duration of 1.0 and dTime
    /// of 0.4, the timer goes 1.0, 0.6, 0.2, -0.2, so setup ends on the third call.
    /// </summary>
    public bool Update(float dTime)
    {
        bool keepRunning = false;
        if (mCurrentAI != null && mState > 0)
        {
            mTime -= dTime;
            if (mCurrentAI.Update(dTime) == false || mTime <= 0)
            {
                keepRunning = true;
                // Setup with an execute phase behind it switches AIs and keeps running. Otherwise
                // the blades are notified and false is returned, while mCurrentAI and mState stay
                // as they were.
                if (mState == 1 && mExecute != BaseAI.AIType.NUMTYPES)
                {
                    mCurrentAI.Stop(false);
                    mCurrentAI = AIBrain.Instance.GetAI(mExecute);
                    mCurrentAI.Start(mBlade1, mBlade2);
                    mTime = mExecuteDuration;
                    keepRunning = false;
                    mState = 2;
                }
                else
                {
                    mBlade1.HandleAIScenarioFinished(Type);
                    mBlade2.HandleAIScenarioFinished(Type);
                }
            }
        }
        return !keepRunning;
    }

    public void HandleBladeCollision(Vector3 pos)
    {
        if (mCurrentAI != null)
        {
            mCurrentAI.HandleBladeCollision(pos);
        }
    }

    public bool ProximitySlowMotionActive()
    {
        if (mCurrentAI != null)
        {
            return mCurrentAI.ProximitySlowMotionActive();
        }
        return false;
    }

    /// <summary>
    /// True once the execute phase has begun, including when the scenario had no setup phase.
    /// </summary>
    public bool IsSetupDone()
    {
        return mState >= 2;
    }

    private float mSetupDuration = 1.0f;
    private float mExecuteDuration = 1.0f;
    private BaseAI mCurrentAI;
    public SelroTor mBlade1;
    public SelroTor mBlade2;

    private int mState;
    private float mTime;
}

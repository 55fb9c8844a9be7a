/*
 * Runs batches of matches between two blades with no player input. It steps the game managers by
 * hand at a fixed 0.02-second tick and tallies wins, bursts and round times. Simulate arms a batch
 * only when the simulator is idle, and Update then calls RunSimulation either until the batch
 * finishes or a set number of times per frame. Each round alternates between one SIMULATING step,
 * which enters the launch state, and SIMULATINGROUND steps, which tick every system until the
 * results state. When the count runs out, the blades and camera are cleared, the game returns to
 * the blade selector and the done delegate receives the results.
 */
using UnityEngine;
using System;

public class BattleSimulator
{
    int mSimulationCount;
    int mNumSimulationsToRun;
    /// <summary>
    /// A value of -1 runs the whole batch inside one Update call. Any other value caps how many
    /// RunSimulation calls happen per frame.
    /// </summary>
    int mUpdatesPerFrame = -1;

    public class SimulationResults
    {
        public int mNumSimulations;
        public int mBlade0NumWins;
        public int mBlade0NumBursts;
        public int mBlade1NumWins;
        public int mBlade1NumBursts;

        public float mTotalTime;
        /// <summary>
        /// Starts at 10000, so any first round shorter than that replaces it.
        /// </summary>
        public float mShortestMatch = 10000;
        public float mLongestMatch;
        /// <summary>
        /// Filled only when the batch finishes, as total time divided by the number of counted
        /// matches.
        /// </summary>
        public float mAveTime;
    }

    /// <summary>
    /// A blade built for a simulation (BladeCustomizer.BuildBlade); it stands in for its SelroTor.
    /// </summary>
    public class SimulationBlade
    {
        public SelroTor mBlade;
        public SimulationBlade(SelroTor blade) { mBlade = blade; }
        /// <summary>
        /// Lets a SimulationBlade be passed wherever a SelroTor is expected. A null wrapper
        /// converts to null.
        /// </summary>
        public static implicit operator SelroTor(SimulationBlade blade) { return blade == null ? null : blade.mBlade; }
    }

    public delegate void SimulationDoneDelegate(SimulationResults results);
    SimulationDoneDelegate mDoneDelegate;

    public enum SimulationState
    {
        INACTIVE,
        SIMULATING,
        SIMULATINGROUND,
    }

    /// <summary>
    /// INACTIVE means idle. SIMULATING means the next step starts a round. SIMULATINGROUND means
    /// the next step ticks the running round.
    /// </summary>
    SimulationState mState = SimulationState.INACTIVE;
    SimulationResults mResults;

    #region Singleton
    static BattleSimulator s_Instance;
    public static BattleSimulator Instance { get { if (s_Instance == null) s_Instance = new BattleSimulator(); return s_Instance; } }
    #endregion

    public void Initialize()
    {
    }

    public void Update()
    {
        if (mState != SimulationState.INACTIVE)
        {
            // For example, with updatesPerFrame 5, a batch needing 1000 steps spreads over 200
            // frames, while -1 runs it all in this frame.
            if (mUpdatesPerFrame == -1)
            {
                while (mState != SimulationState.INACTIVE)
                {
                    RunSimulation();
                }
            }
            else
            {
                for (int i = 0; i < mUpdatesPerFrame && mState != SimulationState.INACTIVE; i++)
                {
                    RunSimulation();
                }
            }
        }
    }

    public bool IsActive()
    {
        return mState != SimulationState.INACTIVE;
    }

    public void Simulate(SimulationDoneDelegate doneDelegate, SelroTor blade0, SelroTor blade1, int numTimes, int updatesPerFrame)
    {
        // Calls made while a batch runs are ignored, so the earlier delegate, results and count
        // stay in place.
        if (mState == SimulationState.INACTIVE)
        {
            mDoneDelegate = doneDelegate;
            mResults = new SimulationResults();

            BladeManager.Instance.SetLocalBlade(blade0);
            BladeManager.Instance.SetRemoteBlade(blade1);

            mSimulationCount = numTimes;
            mUpdatesPerFrame = updatesPerFrame;
            MatchManager.Instance.NewMatch();

            mState = SimulationState.SIMULATING;
        }
    }

    void RunSimulation()
    {
        if (mState == SimulationState.SIMULATING)
        {
            // One 0.02 tick right after the switch makes the launch state begin before the round
            // ticking starts.
            GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH);
            GameStateManager.Instance.Update(0.02f);

            mState = SimulationState.SIMULATINGROUND;
        }
        else
        {
            // Each step ticks the systems in this fixed order with the fixed 0.02 step, whatever
            // the real frame time.
            BladeManager.Instance.StartUpdate();
            CameraManager.Instance.StartUpdate();
            ProjectileManager.Instance.StartUpdate();

            TimingManager.Instance.Update(0.02f);
            NetworkConnectionManager.Instance.Update(0.02f);
            GameStateManager.Instance.Update(0.02f);
            AIBrain.Instance.Update(0.02f);

            BladeManager.Instance.Update(0.02f);
            BladeCollider.Instance.Update(0.02f);

            ProjectileManager.Instance.Update(0.02f);

            TrailManager.Instance.Update(0.02f);

            BladeManager.Instance.EndUpdate();
            ProjectileManager.Instance.EndUpdate();

            PlatformCore.UpdateCore(0.02f);

            CameraManager.Instance.Update(0.02f);

            NetworkVariableManager.Instance.CleanOldFrames();

            // The round is checked only once the state reaches RESULTS. Before that, each step
            // just keeps ticking.
            if (GameStateManager.Instance.GetCurrentState().Type == BaseState.StateType.RESULTS)
            {
                // This match is supposed to be over
                // Count wins/losses
                if (MatchManager.Instance.MatchIsOver())
                {
                    // Winner 1 counts for blade0 and winner 2 for blade1. Any other winner value
                    // adds no win but still counts as a match along with its time.
                    if (MatchManager.Instance.GetMatchWinner() == 1)
                    {
                        mResults.mBlade0NumWins++;

                        if (MatchManager.Instance.GetBurst())
                        {
                            mResults.mBlade0NumBursts++;
                        }
                    }
                    else if (MatchManager.Instance.GetMatchWinner() == 2)
                    {
                        mResults.mBlade1NumWins++;
                        if (MatchManager.Instance.GetBurst())
                        {
                            mResults.mBlade1NumBursts++;
                        }
                    }

                    mResults.mNumSimulations++;

                    float roundTime = MatchManager.Instance.GetRoundTime();
                    mResults.mTotalTime += roundTime;

                    if (roundTime < mResults.mShortestMatch)
                    {
                        mResults.mShortestMatch = roundTime;
                    }

                    if (roundTime > mResults.mLongestMatch)
                    {
                        mResults.mLongestMatch = roundTime;
                    }

                    AIBrain.Instance.StopMatch();

                    // For example, numTimes 3 counts down 3→2→1→0, so three matches are recorded
                    // before the batch finishes.
                    mSimulationCount--;

                    if (mSimulationCount > 0)
                    {
                        MatchManager.Instance.NewMatch();
                    }
                    else
                    {
                        // Done with simulations
                        BladeManager.Instance.ClearBlades();
                        CameraManager.Instance.KillCamera();

                        // For example, rounds of 10, 20 and 30 seconds give a total of 60 and an
                        // average of 20.
                        mResults.mAveTime = mResults.mTotalTime / mResults.mNumSimulations;
                        GameStateManager.Instance.SwitchToState(BaseState.StateType.BLADESELECTOR);
                        GameStateManager.Instance.Update(0.02f);

                        // The delegate runs before mResults is cleared and the state returns to
                        // INACTIVE. Inside it, IsActive still returns true and any Simulate call
                        // is ignored.
                        mDoneDelegate(mResults);

                        mResults = null;

                        mState = SimulationState.INACTIVE;
                    }
                }
                else
                {
                    // RESULTS was reached but the match is not over. The next step relaunches a
                    // round without recording anything, and the count is unchanged.
                    mState = SimulationState.SIMULATING;
                }
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game state machine. Lazily created singleton; Main calls Update every frame. It owns one
/// object per StateType (created on first use), ends the current state and starts the next on
/// SwitchToState, and remembers the state before the current one for GoBack.
/// </summary>
public class GameStateManager
{
    private static GameStateManager s_Instance;

    private Dictionary<BaseState.StateType, BaseState> mStates = new Dictionary<BaseState.StateType, BaseState>();
    private BaseState mCurrentState;
    private BaseState.StateType mCurrentStateType = BaseState.StateType.NONE;
    private BaseState.StateType mPreviousState = BaseState.StateType.NONE;

    /// <summary>
    /// The client's side of SwitchToState: the host's switches sent as GAME_STATE are followed here.
    /// </summary>
    private GameStateManager()
    {
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.GAME_STATE, new StateChangeMessage(), HandleGameStateMessage);
    }

    public static GameStateManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new GameStateManager();

            return s_Instance;
        }
    }

    /// <summary>
    /// The type of the state that was current before the current one; NONE before the second
    /// switch.
    /// </summary>
    public BaseState.StateType PreviousState
    {
        get { return mPreviousState; }
    }

    /// <summary>
    /// The current state, null before the first switch.
    /// </summary>
    public BaseState GetCurrentState()
    {
        return mCurrentState;
    }

    /// <summary>
    /// Switches state. A host starting a multiplayer battle (BATTLEINTRO) tells the other player
    /// (not itself: the message is not looped back), whose battle menu or head to head screen then
    /// follows into the host's arena. The intro, launch, battle and results of each round then run
    /// on both sides (the host decides the round, see BattleState); only the host leaves the round
    /// results (BattleResultsDialog), and the client follows that switch (the next round's LAUNCH).
    /// </summary>
    public void SwitchToState(BaseState.StateType state, int parameter = -1)
    {
        if (NetworkConnectionManager.Instance.IsMultiplayer() && NetworkConnectionManager.Instance.IsServer())
        {
            if (state == BaseState.StateType.BATTLEINTRO)
            {
                NetworkMessageManager.Instance.SendMessage((int)NetworkMessageType.MODE_CHANGE,
                    new StateChangeMessage((int)state, ArenaManager.Instance.GetCurrentArenaId()), false);
            }
            else if (mCurrentStateType == BaseState.StateType.RESULTS)
            {
                NetworkMessageManager.Instance.SendMessage(NetworkMessageType.GAME_STATE, new StateChangeMessage((int)state, parameter), false);
            }
        }

        SwitchToStateNonNetworked(state, parameter);
    }

    private void HandleGameStateMessage(NetworkMessageBase message)
    {
        StateChangeMessage stateMessage = (StateChangeMessage)message;
        SwitchToStateNonNetworked((BaseState.StateType)stateMessage.mState, stateMessage.mParameter);
    }

    /// <summary>
    /// Switches state on this machine only: ends the current state, then starts the new one with
    /// parameter.
    /// </summary>
    public void SwitchToStateNonNetworked(BaseState.StateType state, int parameter = -1)
    {
        BaseState nextState = GetState(state);
        if (nextState == null)
        {
            Debug.LogError("GameStateManager: no state for " + state);
            return;
        }

        BaseState oldState = mCurrentState;
        if (oldState != null)
        {
            oldState.EndState();
            mPreviousState = mCurrentStateType;
        }

        mCurrentState = nextState;
        mCurrentStateType = state;

        if (BattleSimulator.Instance.IsActive())
            nextState.SimulateStartState(parameter);
        else
            nextState.StartState(parameter);
    }

    /// <summary>
    /// Returns to the previous state (INTRO when there is none).
    /// </summary>
    public void GoBack(int parameter = -1)
    {
        BaseState.StateType target = mPreviousState;
        if (target == BaseState.StateType.NONE || target == mCurrentStateType)
            target = BaseState.StateType.INTRO;

        SwitchToState(target, parameter);
    }

    public void Update(float dTime)
    {
        if (mCurrentState == null)
            return;

        if (BattleSimulator.Instance.IsActive())
            mCurrentState.SimulateUpdate(dTime);
        else
            mCurrentState.Update(dTime);
    }

    private BaseState GetState(BaseState.StateType type)
    {
        BaseState state;
        if (!mStates.TryGetValue(type, out state))
        {
            state = CreateState(type);
            if (state == null)
                return null;

            state.Type = type;
            mStates.Add(type, state);
        }
        return state;
    }

    /// <summary>
    /// The state class serving each StateType.
    /// </summary>
    private static BaseState CreateState(BaseState.StateType type)
    {
        switch (type)
        {
            case BaseState.StateType.INTRO: return new IntroState();
            case BaseState.StateType.ACHIEVEMENTS: return new AchievementsState();
            case BaseState.StateType.AVATARTRACKRESULTS: return new DialogState("AvatarTrackResultsDialog");
            case BaseState.StateType.BATTLE: return new BattleState();
            case BaseState.StateType.BATTLEINTRO: return new BattleIntro();
            case BaseState.StateType.BATTLE_LEAGUE: return new BattleLeagueState();
            case BaseState.StateType.BATTLE_MENU: return new BattleMenuState();
            case BaseState.StateType.BATTLE_TRACKS: return new DialogState("BattleTracksDialog");
            case BaseState.StateType.BLADESELECTOR: return new DialogState("BladeSelectorDialog");
            case BaseState.StateType.CHOOSEBLADE: return new ChooseBladesState();
            case BaseState.StateType.CHOOSEOPPONENT: return new ChooseOpponentState();
            case BaseState.StateType.LAUNCH: return new LaunchState();
            case BaseState.StateType.PLAYER_PROFILE: return new PlayerProfileState();
            case BaseState.StateType.RC: return new RCState();
            case BaseState.StateType.RC_CONNECT: return new RCConnectState();
            case BaseState.StateType.RC_SELECT: return new RCSelectState();
            case BaseState.StateType.RESULTS: return new BattleResultsState();
            case BaseState.StateType.SCAN: return new ScanState();
            case BaseState.StateType.SELECT_BLADE: return new BladeSelectState();
            case BaseState.StateType.SINGLEPLAYERSETUP: return new SinglePlayerSetupState();
            case BaseState.StateType.STORE: return new StoreState();
            case BaseState.StateType.TOURNAMENTMENU: return new TournamentMenuState();
            case BaseState.StateType.TOURNAMENTPROGRESS: return new TournamentProgressState();
            case BaseState.StateType.TOURNAMENTRESULTS: return new TournamentResultsState();
            case BaseState.StateType.TRAINING: return new TrainingState();
            case BaseState.StateType.VIDEOS: return new VideosState();
        }
        return null;
    }
}

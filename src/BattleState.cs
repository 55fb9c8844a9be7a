using UnityEngine;

/// <summary>
/// The fight of one round (StateType.BATTLE), entered from LaunchState once both blades are
/// launched. AIBrain moves the blades and BladeCollider makes them hit each other; this state
/// keeps the round clock and ends the round when a blade bursts, spins out (no hit points left)
/// or the 90 s run out (the blade with more hit points wins). The winner is handed to
/// MatchManager, the winner's burst or victory dance plays, then the state moves on to RESULTS.
/// In a multiplayer match only the host judges the round; the client records the result it sends.
/// Parameter: 0 a battle, 2 the tutorial battle, -99 an instant battle, 1 and 4 a scan's demo
/// launch (whose round ends in the scan unlock dialog instead of RESULTS).
/// </summary>
public class BattleState : BaseState
{
    /// <summary>
    /// Time from the round's end to RESULTS, long enough for the burst to play out.
    /// </summary>
    private const float k_RoundOverDelay = 4.0f;

    private int mParameter;
    private bool mRoundOver;
    private float mRoundOverTime;
    private bool mLeaving;

    public override void StartState(int parameter)
    {
        Begin(parameter);

        CameraManager.Instance.SetToBattleDefault();
    }

    public override void SimulateStartState(int parameter)
    {
        Begin(parameter);

        // RESULTS reads the active camera; a finished simulation batch may have killed it.
        if (CameraManager.Instance.GetActiveCamera() == null)
        {
            CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.0f, new Vector3(3.0f, 1.2f, 0.0f), new Vector3(9.0f, 4.5f, 0.0f));
        }
    }

    public override void EndState()
    {
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.ACTIVATE_ABILITY);
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.SpiritFinished);
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.BladeDamage);
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.StartAI);
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.SLINGSHOCK);
        NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageType.ROUND_RESULT);

        if (IsScanning())
        {
            DialogManager.Instance.Hide("ScanArenaUnlockDialog");
        }
    }

    public override void Update(float dTime)
    {
        UpdateRound(dTime);

        if (mRoundOver && !mLeaving)
        {
            mRoundOverTime += dTime;
            if (mRoundOverTime >= k_RoundOverDelay)
            {
                mLeaving = true;
                if (IsScanning())
                {
                    DialogManager.Instance.Show("ScanArenaUnlockDialog", null, mParameter);
                }
                else
                {
                    NextState(StateType.RESULTS, GetResultsParameter());
                }
            }
        }
    }

    /// <summary>
    /// Headless: the round is fought the same way, and RESULTS follows as soon as it is decided.
    /// </summary>
    public override void SimulateUpdate(float dTime)
    {
        UpdateRound(dTime);

        if (mRoundOver && !mLeaving)
        {
            mLeaving = true;
            GameStateManager.Instance.SwitchToState(StateType.RESULTS, GetResultsParameter());
        }
    }

    public bool IsInTutorial()
    {
        return mParameter == 2;
    }

    public bool IsScanning()
    {
        return mParameter == 1 || mParameter == 4;
    }

    public bool IsRoundOver()
    {
        return mRoundOver;
    }

    private void Begin(int parameter)
    {
        mParameter = parameter;
        mRoundOver = false;
        mRoundOverTime = 0.0f;
        mLeaving = false;

        BladeCollider.Instance.Reset();

        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.ACTIVATE_ABILITY, new ActivateAbilityMessage(), HandleActivateAbilityMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.SpiritFinished, new GenericFloatMessage(), HandleSpiritFinishedMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.BladeDamage, new BladeDamageMessage(), HandleBladeDamageMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.StartAI, new StartAIScenarioMessage(), HandleStartAIScenarioMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.SLINGSHOCK, new SlingShockMessage(), HandleSlingShockMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageType.ROUND_RESULT, new StateChangeMessage(), HandleRoundResultMessage, null);
    }

    private void UpdateRound(float dTime)
    {
        if (mRoundOver)
        {
            return;
        }

        MatchManager.Instance.UpdateRoundTime(dTime);

        SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
        SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();
        if (localBlade == null || remoteBlade == null)
        {
            return;
        }

        // In a multiplayer match the host judges the round and sends its result (HandleRoundResultMessage).
        if (NetworkConnectionManager.Instance.IsMultiplayer() && !NetworkConnectionManager.Instance.IsServer())
        {
            return;
        }

        int winner = 0;
        bool timeUp = false;
        if (localBlade.IsDying || remoteBlade.IsDying)
        {
            if (localBlade.IsDying && remoteBlade.IsDying)
            {
                winner = CompareBlades(localBlade, remoteBlade);
            }
            else
            {
                winner = localBlade.IsDying ? 2 : 1;
            }
        }
        else if (MatchManager.Instance.IsRoundTimeUp())
        {
            winner = CompareBlades(localBlade, remoteBlade);
            timeUp = true;
        }

        if (winner == 0)
        {
            return;
        }

        SelroTor winnerBlade = winner == 1 ? localBlade : remoteBlade;
        SelroTor loserBlade = winner == 1 ? remoteBlade : localBlade;
        bool burst = loserBlade.IsExploding;

        if (timeUp)
        {
            // Out of time: the loser spins out.
            loserBlade.Attributes.SetHitPoints(0.0f);
        }

        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            NetworkMessageManager.Instance.SendMessage(NetworkMessageType.ROUND_RESULT, new StateChangeMessage(winnerBlade.Id, burst ? 1 : 0), false);
        }
        EndRound(winner, winnerBlade, loserBlade, burst);
    }

    private void EndRound(int winner, SelroTor winnerBlade, SelroTor loserBlade, bool burst)
    {
        MatchManager.Instance.SetRoundResult(winner, burst);
        mRoundOver = true;
        mRoundOverTime = 0.0f;

        // The tutorial battle is over: the blade room moves on to its Continue page.
        if (IsInTutorial())
        {
            PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.FirstBattle);
            PlayerSaveDataManager.Instance.SavePlayerData();
        }

        AIBrain.Instance.StartRoundOver(winnerBlade, loserBlade, burst);
    }

    /// <summary>
    /// The client's round result, as the host judged it: the winning blade's id and whether by
    /// burst. A loser still standing (the time ran out) spins out.
    /// </summary>
    private void HandleRoundResultMessage(NetworkMessageBase message)
    {
        StateChangeMessage resultMessage = (StateChangeMessage)message;
        SelroTor winnerBlade = BladeManager.Instance.GetBladeById(resultMessage.mState);
        SelroTor loserBlade = BladeManager.Instance.GetOtherBlade(winnerBlade);
        if (winnerBlade == null || loserBlade == null || mRoundOver)
        {
            return;
        }

        if (!loserBlade.IsDying)
        {
            loserBlade.Attributes.SetHitPoints(0.0f);
        }
        EndRound(winnerBlade == BladeManager.Instance.GetLocalBlade() ? 1 : 2, winnerBlade, loserBlade, resultMessage.mParameter == 1);
    }

    /// <summary>
    /// The better of two blades still standing (or both down): a blade that is not bursting beats
    /// one that is, then more hit points, then more stability, then a networked coin toss.
    /// </summary>
    private static int CompareBlades(SelroTor localBlade, SelroTor remoteBlade)
    {
        if (localBlade.IsExploding != remoteBlade.IsExploding)
        {
            return localBlade.IsExploding ? 2 : 1;
        }

        float localHitPoints = localBlade.Attributes.GetHitPoints();
        float remoteHitPoints = remoteBlade.Attributes.GetHitPoints();
        if (!Mathf.Approximately(localHitPoints, remoteHitPoints))
        {
            return localHitPoints > remoteHitPoints ? 1 : 2;
        }

        float localStability = localBlade.StabilityComponent.GetStabilityValue();
        float remoteStability = remoteBlade.StabilityComponent.GetStabilityValue();
        if (!Mathf.Approximately(localStability, remoteStability))
        {
            return localStability > remoteStability ? 1 : 2;
        }

        return NetworkedRandom.Instance.Value() < 0.5f ? 1 : 2;
    }

    /// <summary>
    /// BattleResultsState takes 1 for a training battle.
    /// </summary>
    private int GetResultsParameter()
    {
        return BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.TRAINING ? 1 : 0;
    }

    /// <summary>
    /// A player (or the tutorial) fired a blade ability, a spirit or a part switch (SST).
    /// </summary>
    private void HandleActivateAbilityMessage(NetworkMessageBase message)
    {
        ActivateAbilityMessage abilityMessage = (ActivateAbilityMessage)message;
        SelroTor blade = BladeManager.Instance.GetBladeById(abilityMessage.mBladeId);
        if (blade == null || mRoundOver || blade.GetState() != SelroTor.SelroTorState.ACTIVE)
        {
            return;
        }

        Ability.AbilityType abilityType = (Ability.AbilityType)abilityMessage.mAbility;
        ActivateAbilityMessage.ABILITYTYPE type = (ActivateAbilityMessage.ABILITYTYPE)abilityMessage.mAbilityType;
        switch (type)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SPIRIT:
                if (blade.GetSpiritAbility() != null && !blade.IsSpiritActive())
                {
                    blade.ActivateSpiritAbility();
                }
                break;
            case ActivateAbilityMessage.ABILITYTYPE.ABILITY:
                blade.ActivateAbility(abilityType);
                blade.AbilityUsed();
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY:
                blade.ActivateSSTAbility(abilityType, type);
                blade.LayerAbilityUsed();
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY:
                blade.ActivateSSTAbility(abilityType, type);
                blade.DriverAbilityUsed();
                break;
        }
    }

    /// <summary>
    /// The spirit mini-game's score, which scales the spirit attack's damage, reaches the blade
    /// whose spirit is running.
    /// </summary>
    private void HandleSpiritFinishedMessage(NetworkMessageBase message)
    {
        GenericFloatMessage scoreMessage = (GenericFloatMessage)message;
        SetSpiritScore(BladeManager.Instance.GetLocalBlade(), scoreMessage.mValue);
        SetSpiritScore(BladeManager.Instance.GetRemoteBlade(), scoreMessage.mValue);
    }

    private static void SetSpiritScore(SelroTor blade, float score)
    {
        if (blade != null && blade.GetSpiritAbility() != null && blade.GetSpiritAbility().state == SpiritAbility.State.Initializing)
        {
            blade.GetSpiritAbility().SetMinigameScore(score);
        }
    }

    /// <summary>
    /// Damage sent by a spirit attack (or the debug instant win): each blade named takes its
    /// damage and spirit damage.
    /// </summary>
    private void HandleBladeDamageMessage(NetworkMessageBase message)
    {
        BladeDamageMessage damageMessage = (BladeDamageMessage)message;

        SelroTor blade0 = BladeManager.Instance.GetBladeById(damageMessage.mBlade0);
        if (blade0 != null && (damageMessage.mBlade0Dmg > 0.0f || damageMessage.mBlade0SpiritDmg > 0.0f))
        {
            blade0.Attributes.HandleDamage(damageMessage.mBlade0Dmg, damageMessage.mBlade0SpiritDmg);
        }

        SelroTor blade1 = BladeManager.Instance.GetBladeById(damageMessage.mBlade1);
        if (blade1 != null && (damageMessage.mBlade1Dmg > 0.0f || damageMessage.mBlade1SpiritDmg > 0.0f))
        {
            blade1.Attributes.HandleDamage(damageMessage.mBlade1Dmg, damageMessage.mBlade1SpiritDmg);
        }
    }

    /// <summary>
    /// Runs the scenario the message names for its two blades (the sling shock arena sends the relaunch).
    /// </summary>
    private void HandleStartAIScenarioMessage(NetworkMessageBase message)
    {
        StartAIScenarioMessage scenarioMessage = (StartAIScenarioMessage)message;
        if (mRoundOver)
        {
            return;
        }

        SelroTor blade0 = BladeManager.Instance.GetBladeById(scenarioMessage.mBlade0);
        SelroTor blade1 = BladeManager.Instance.GetBladeById(scenarioMessage.mBlade1);
        AIBrain.Instance.RunAIScenario((AIScenario.AIScenarioType)scenarioMessage.mScenario, blade0, blade1);
    }

    /// <summary>
    /// A player fired the sling shock: the arena plays its sequence, which ends in the relaunch.
    /// Without a sling shock arena the relaunch runs at once.
    /// </summary>
    private void HandleSlingShockMessage(NetworkMessageBase message)
    {
        SlingShockMessage slingShockMessage = (SlingShockMessage)message;
        SelroTor blade = BladeManager.Instance.GetBladeById(slingShockMessage.mPlayerId);
        if (blade == null || mRoundOver)
        {
            return;
        }

        blade.SlingShockUsed();

        SlingShockArena arena = null;
        if (ArenaManager.Instance.ArenaRoot != null)
        {
            arena = ArenaManager.Instance.ArenaRoot.GetComponentInChildren<SlingShockArena>();
        }

        if (arena != null)
        {
            arena.StartSequence(blade);
        }
        else
        {
            AIBrain.Instance.RunAIScenario(AIScenario.AIScenarioType.RELAUNCH, blade, BladeManager.Instance.GetOtherBlade(blade));
        }
    }
}

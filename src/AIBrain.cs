/*
 * Runs the automated fight between the two blades as a lazily created singleton. Entry calls
 * (StartMatch, StartVictoryLap, StartRoundOver, RunAIScenario) record the blades and flags, and
 * they start at most one AIScenario at a time. Starting a new scenario always stops the previous
 * one first. Update is called once per step: it advances the current scenario and clears it when
 * the scenario reports it is done. Then, unless the round is over, it fires charged abilities for
 * blades without a player and ticks the encounter timers. When a timer expires, ChooseEncounter
 * picks the next attack scenario. Scenario and AI objects are created on first request and cached
 * by enum index, so every run of a type reuses the same instance.
 */
using UnityEngine;

/// <summary>
/// Runs the fight between the two blades: one AIScenario at a time (a setup phase, then an
/// execute phase of BaseAI moves). Between encounters the blades wander; when a blade's
/// encounter timer runs out it attacks, and the attack chosen follows the blade types and the
/// defender's health. An opponent driven by the AI also fires its blade ability once charged.
/// </summary>
public class AIBrain
{
    /// <summary>
    /// Phase lengths handed to the AIScenario constructor. They are in the same units as the dTime
    /// passed to Update. Ordinary encounters get a setup phase of k_SetupDuration and an execute
    /// phase of k_AttackDuration. Named special attacks get k_SpecialSetupDuration and
    /// k_SpecialAttackDuration instead.
    /// </summary>
    private const float k_LaunchDuration = 2.5f;
    private const float k_SetupDuration = 1.0f;
    private const float k_AttackDuration = 4.0f;
    private const float k_WanderDuration = 2.0f;
    private const float k_SpecialSetupDuration = 6.0f;
    private const float k_SpecialAttackDuration = 12.0f;
    /// <summary>
    /// Far longer than any other phase, so the victory dance keeps running until another scenario
    /// or StopMatch replaces it.
    /// </summary>
    private const float k_VictoryDanceDuration = 1000.0f;

    /// <summary>
    /// Used only by GetLevelDiffDamageModifier. Each level of difference moves the scale by 0.05,
    /// and the result is clamped to 0.5 to 1.5, so the bounds are reached at a difference of -10
    /// and +10 levels.
    /// </summary>
    private const float k_LevelDamageStep = 0.05f;
    private const float k_MinLevelDamageModifier = 0.5f;
    private const float k_MaxLevelDamageModifier = 1.5f;

    /// <summary>
    /// Cache of AI objects indexed by (int)AIType, filled on demand by GetAI. Index NUMTYPES lies
    /// outside this array. CreateScenario uses NUMTYPES as the marker for "no setup AI", so that
    /// value must never reach GetAI.
    /// </summary>
    private BaseAI[] mAIs = new BaseAI[(int)BaseAI.AIType.NUMTYPES];
    /// <summary>
    /// Cache of scenarios indexed by (int)AIScenarioType, filled on demand by GetScenario.
    /// RunAIScenario rejects NUMSCENARIOS before indexing, since that index would be out of range.
    /// </summary>
    private AIScenario[] mScenarios = new AIScenario[(int)AIScenario.AIScenarioType.NUMSCENARIOS];

    /// <summary>
    /// The single running scenario, or null when none runs. Every replacement goes through
    /// StopScenario, so the previous scenario's Stop is called before another one starts.
    /// </summary>
    private AIScenario mCurrentScenario;
    /// <summary>
    /// Captured from BladeManager by StartMatch and StartVictoryLap and cleared by StopMatch.
    /// Update, UpdateEncounters and UpdateAbilities read the blades through these fields, not
    /// through BladeManager.
    /// </summary>
    private SelroTor mLocalBlade;
    private SelroTor mRemoteBlade;
    /// <summary>
    /// True only when both blades were found at start. While false, Update does nothing at all,
    /// including advancing a scenario started by StartRoundOver or RunAIScenario.
    /// </summary>
    private bool mMatchRunning;
    /// <summary>
    /// Once set, Update still advances the current scenario but starts no encounters and fires no
    /// abilities. IsSpiritAbiltyUsable also reports false.
    /// </summary>
    private bool mRoundOver;

    #region Singleton
    static AIBrain s_Instance;
    /// <summary>
    /// Created on first access. There is no other constructor call, so all callers share this one
    /// instance and its cached scenarios.
    /// </summary>
    public static AIBrain Instance { get { if (s_Instance == null) s_Instance = new AIBrain(); return s_Instance; } }
    #endregion

    /// <summary>
    /// Starts the fight between the local and the remote blade with the launch scenario.
    /// </summary>
    public void StartMatch()
    {
        // Ends any scenario left from an earlier match before the blade fields are replaced, so
        // its Stop still sees the blades it was started with.
        StopScenario();

        mLocalBlade = BladeManager.Instance.GetLocalBlade();
        mRemoteBlade = BladeManager.Instance.GetRemoteBlade();
        // If either blade is missing the match is not running. No scenario is started and Update
        // will return immediately until a later start finds both blades.
        mMatchRunning = mLocalBlade != null && mRemoteBlade != null;
        mRoundOver = false;

        if (mMatchRunning)
        {
            // Restarts both encounter timers so the first attack is timed from the launch, not
            // from the previous match.
            mLocalBlade.EncounterComponent.Reset();
            mRemoteBlade.EncounterComponent.Reset();

            // The local blade is passed as blade1, the acting blade of the launch scenario.
            RunAIScenario(AIScenario.AIScenarioType.LAUNCH, mLocalBlade, mRemoteBlade);
        }
    }

    public void StopMatch()
    {
        StopScenario();

        mMatchRunning = false;
        mRoundOver = false;
        mLocalBlade = null;
        mRemoteBlade = null;
    }

    /// <summary>
    /// The local blade circles the remote one with no fight (after a scan launch).
    /// </summary>
    public void StartVictoryLap()
    {
        StopScenario();

        mLocalBlade = BladeManager.Instance.GetLocalBlade();
        mRemoteBlade = BladeManager.Instance.GetRemoteBlade();
        mMatchRunning = mLocalBlade != null && mRemoteBlade != null;
        // Marks the round as over from the start, so Update only plays the dance. No encounter
        // timers tick and no abilities fire during the lap.
        mRoundOver = true;

        if (mMatchRunning)
        {
            RunAIScenario(AIScenario.AIScenarioType.VICTORYDANCE, mLocalBlade, mRemoteBlade);
        }
    }

    /// <summary>
    /// The round is decided: no more encounters; the winner bursts the loser or dances round it.
    /// </summary>
    public void StartRoundOver(SelroTor winner, SelroTor loser, bool burst)
    {
        // Set before the null check, so encounters and abilities stop even when no winner or loser
        // is given. The started scenario is only advanced by Update if mMatchRunning is still
        // true.
        mRoundOver = true;
        if (winner != null && loser != null)
        {
            // The winner is passed as blade1 so it acts on the loser. A burst plays BLADEBURST;
            // otherwise VICTORYDANCE plays. Either replaces whatever scenario was running.
            RunAIScenario(burst ? AIScenario.AIScenarioType.BLADEBURST : AIScenario.AIScenarioType.VICTORYDANCE, winner, loser);
        }
    }

    public bool IsMatchRunning()
    {
        return mMatchRunning;
    }

    public bool IsScenarioRunning()
    {
        return mCurrentScenario != null;
    }

    /// <summary>
    /// NUMSCENARIOS while none runs.
    /// </summary>
    public AIScenario.AIScenarioType GetCurrentScenarioType()
    {
        // NUMSCENARIOS serves as the "none" value because it is never a valid running scenario, as
        // RunAIScenario refuses it.
        return mCurrentScenario != null ? mCurrentScenario.Type : AIScenario.AIScenarioType.NUMSCENARIOS;
    }

    /// <summary>
    /// Stops whatever runs and starts the scenario with blade1 as the acting blade.
    /// </summary>
    public void RunAIScenario(AIScenario.AIScenarioType type, SelroTor blade1, SelroTor blade2)
    {
        // Stops the current scenario even when the request below is rejected. A call with a null
        // blade therefore still ends what was running and leaves no scenario.
        StopScenario();

        if (blade1 == null || blade2 == null || type == AIScenario.AIScenarioType.NUMSCENARIOS)
        {
            return;
        }

        // The same cached AIScenario object is used for every run of this type. Start is called on
        // it each time with the new pair of blades.
        mCurrentScenario = GetScenario(type);
        mCurrentScenario.Start(blade1, blade2);
    }

    public void Update(float dTime)
    {
        // Nothing runs outside a match. This also covers the case after StopMatch cleared the
        // blades.
        if (!mMatchRunning || mLocalBlade == null || mRemoteBlade == null)
        {
            return;
        }

        if (mCurrentScenario != null)
        {
            // A local copy is kept because scenario.Update may itself start another scenario
            // through RunAIScenario. In that case mCurrentScenario already holds the new one, and
            // the finished one was already stopped by StopScenario inside that call. The identity
            // check therefore neither clears the new scenario nor calls Stop twice on the old one.
            AIScenario scenario = mCurrentScenario;
            if (!scenario.Update(dTime) && scenario == mCurrentScenario)
            {
                // The scenario has told its blades; its AI still gets Stop for its clean-up.
                mCurrentScenario = null;
                scenario.Stop();
            }
        }

        // The scenario above is still advanced after the round ends, which is how the burst or
        // victory dance plays out. Only the encounter and ability logic below is skipped.
        if (mRoundOver)
        {
            return;
        }

        // Encounters and abilities need both blades in the ACTIVE state. While either blade is in
        // any other state, the timers do not tick.
        if (mLocalBlade.GetState() != SelroTor.SelroTorState.ACTIVE || mRemoteBlade.GetState() != SelroTor.SelroTorState.ACTIVE)
        {
            return;
        }

        // Abilities are fired before the encounter step. An encounter chosen in the same step will
        // see the charges already spent.
        UpdateAbilities();
        UpdateEncounters(dTime);
    }

    /// <summary>
    /// Collisions matter only to a running scenario. With none running, the position is ignored.
    /// </summary>
    public void HandleBladeCollision(Vector3 pos)
    {
        if (mCurrentScenario != null)
        {
            mCurrentScenario.HandleBladeCollision(pos);
        }
    }

    /// <summary>
    /// False when no scenario runs. Otherwise the running scenario decides.
    /// </summary>
    public bool ProximitySlowMotionActive()
    {
        return mCurrentScenario != null && mCurrentScenario.ProximitySlowMotionActive();
    }

    /// <summary>
    /// Abilities and spirits may be fired while the fight runs normally: both blades active, no
    /// spirit or part switch in progress, and no special attack under way.
    /// </summary>
    public bool IsSpiritAbiltyUsable()
    {
        // Outside a running match, after the round is decided, or without both blades, no ability
        // may be used.
        if (!mMatchRunning || mRoundOver || mLocalBlade == null || mRemoteBlade == null)
        {
            return false;
        }
        if (mLocalBlade.GetState() != SelroTor.SelroTorState.ACTIVE || mRemoteBlade.GetState() != SelroTor.SelroTorState.ACTIVE)
        {
            return false;
        }
        // A spirit already active on either blade blocks new abilities and spirits.
        if (mLocalBlade.IsSpiritActive() || mRemoteBlade.IsSpiritActive())
        {
            return false;
        }
        // Only the plain scenarios listed in IsBasicScenario allow abilities. A special attack,
        // launch, relaunch, burst or victory dance blocks them until it ends and the current
        // scenario becomes null or basic again.
        return mCurrentScenario == null || IsBasicScenario(mCurrentScenario.Type);
    }

    /// <summary>
    /// Midpoint of the two fighting blades, on the ground and inside the arena.
    /// </summary>
    public Vector3 GetAttackLocationBetweenBlades()
    {
        // Prefers the blades of the running scenario, then the match fields, then BladeManager's
        // current blades. The call therefore still works before StartMatch or after StopMatch.
        // Vector3.zero is returned only if no pair can be found.
        SelroTor blade1 = mCurrentScenario != null && mCurrentScenario.mBlade1 != null ? mCurrentScenario.mBlade1 : mLocalBlade;
        SelroTor blade2 = mCurrentScenario != null && mCurrentScenario.mBlade2 != null ? mCurrentScenario.mBlade2 : mRemoteBlade;
        if (blade1 == null) blade1 = BladeManager.Instance.GetLocalBlade();
        if (blade2 == null) blade2 = BladeManager.Instance.GetRemoteBlade();
        if (blade1 == null || blade2 == null)
        {
            return Vector3.zero;
        }

        // Example: blades at (2, 0.5, 0) and (-4, 1.5, 2) give the midpoint (-1, 1, 1). After the
        // height is flattened this becomes (-1, 0, 1), which is then pulled inside the arena if it
        // lies outside.
        Vector3 pos = (blade1.MoveComponent.Position() + blade2.MoveComponent.Position()) * 0.5f;
        pos.y = 0.0f;
        BaseMovement.ClampPositionToArena(ref pos);
        return pos;
    }

    /// <summary>
    /// Damage scale for a hit by this blade from the difference of the two blades' part levels:
    /// each level above the other blade adds 5 %, each level below takes 5 % (within 0.5 to 1.5).
    /// Multiplayer matches are not scaled.
    /// </summary>
    public float GetLevelDiffDamageModifier(SelroTor attacker)
    {
        // A null attacker or a multiplayer match always gets the neutral scale 1.
        if (attacker == null || NetworkConnectionManager.Instance.IsMultiplayer())
        {
            return 1.0f;
        }

        // The defender is whichever blade BladeManager pairs with the attacker. Without one the
        // scale stays neutral.
        SelroTor defender = BladeManager.Instance.GetOtherBlade(attacker);
        if (defender == null)
        {
            return 1.0f;
        }

        // Example: attacker parts at levels 3 + 2 + 4 = 9 against a defender at 6 give a diff of 3
        // and a scale of 1.15. A diff of -12 gives 0.4, which is clamped to 0.5. A diff of 11
        // gives 1.55, which is clamped to 1.5.
        int diff = GetBladeLevel(attacker) - GetBladeLevel(defender);
        return Mathf.Clamp(1.0f + diff * k_LevelDamageStep, k_MinLevelDamageModifier, k_MaxLevelDamageModifier);
    }

    public BaseAI GetAI(BaseAI.AIType type)
    {
        // The enum value is used directly as the array index, so the type must be below NUMTYPES.
        // The first request for a type creates its AI, and later requests return that same object,
        // shared by every scenario using the type.
        int index = (int)type;
        if (mAIs[index] == null)
        {
            mAIs[index] = CreateAI(type);
        }
        return mAIs[index];
    }

    private AIScenario GetScenario(AIScenario.AIScenarioType type)
    {
        // Same lazy pattern as GetAI. Each scenario type is built once by CreateScenario and then
        // reused.
        int index = (int)type;
        if (mScenarios[index] == null)
        {
            mScenarios[index] = CreateScenario(type);
        }
        return mScenarios[index];
    }

    private void StopScenario()
    {
        if (mCurrentScenario != null)
        {
            // The field is cleared before Stop is called, so any call back into AIBrain from Stop
            // sees no current scenario and cannot stop this one a second time.
            AIScenario scenario = mCurrentScenario;
            mCurrentScenario = null;
            scenario.Stop();
        }
    }

    /// <summary>
    /// Encounter timers run while the blades wander. The blade whose timer runs out first attacks
    /// (a coin toss when both do on the same step).
    /// </summary>
    private void UpdateEncounters(float dTime)
    {
        // Encounter timers only tick while wandering or while no scenario runs. During an attack
        // or special scenario they pause, so the next attack is timed from the end of the current
        // one.
        if (mCurrentScenario != null && mCurrentScenario.Type != AIScenario.AIScenarioType.WANDER)
        {
            return;
        }

        // Both timers are updated in separate statements, so each blade's timer advances every
        // step even when the other one has already fired.
        bool localAttacks = mLocalBlade.EncounterComponent.Update(dTime);
        bool remoteAttacks = mRemoteBlade.EncounterComponent.Update(dTime);

        if (!localAttacks && !remoteAttacks)
        {
            // With no timer expired, a wander is started only if nothing runs. An already running
            // WANDER is left alone, so it is not restarted every step.
            if (mCurrentScenario == null)
            {
                RunAIScenario(AIScenario.AIScenarioType.WANDER, mLocalBlade, mRemoteBlade);
            }
            return;
        }

        SelroTor attacker;
        if (localAttacks && remoteAttacks)
        {
            // Both timers expired on the same step: a roll below 0.5 gives the attack to the local
            // blade, otherwise to the remote one.
            attacker = NetworkedRandom.Instance.Value() < 0.5f ? mLocalBlade : mRemoteBlade;
        }
        else
        {
            attacker = localAttacks ? mLocalBlade : mRemoteBlade;
        }
        // The defender is always the other of the two match blades.
        SelroTor defender = attacker == mLocalBlade ? mRemoteBlade : mLocalBlade;

        // RunAIScenario stops the running wander before the encounter starts, with the attacker as
        // blade1.
        RunAIScenario(ChooseEncounter(attacker, defender), attacker, defender);
    }

    /// <summary>
    /// A weakened defender is attacked while vulnerable. Otherwise the defender's type decides: an
    /// attack blade meets the attack head on (duel or clash), a defence blade defends, a stamina
    /// blade evades; an attack blade sometimes charges instead.
    /// </summary>
    private AIScenario.AIScenarioType ChooseEncounter(SelroTor attacker, SelroTor defender)
    {
        // An Attack response from EncounterComponent means the defender is weakened. This case
        // wins over blade types and skips the random roll entirely.
        if (EncounterComponent.GetResponse(attacker, defender) == EncounterComponent.EncounterResponse.Attack)
        {
            return AIScenario.AIScenarioType.ATTACKVULNERABLE;
        }

        // One roll serves both choices below. Example: an ATTACK attacker against an ATTACK
        // defender charges for a roll below 0.2, duels for a roll from 0.2 up to 0.6, and clashes
        // for 0.6 and above. A non-ATTACK attacker in the same case duels for any roll below 0.6.
        float roll = NetworkedRandom.Instance.Value();
        if (attacker.GetBladeType() == Ability.AbilityType.ATTACK && roll < 0.2f)
        {
            return AIScenario.AIScenarioType.CHARGEATTACK;
        }

        switch (defender.GetBladeType())
        {
            case Ability.AbilityType.DEFEND:
                return AIScenario.AIScenarioType.ATTACKDEFEND;
            case Ability.AbilityType.STAMINA:
                return AIScenario.AIScenarioType.ATTACKEVADE;
            // Any defender type other than DEFEND or STAMINA lands here, ATTACK included.
            default:
                return roll < 0.6f ? AIScenario.AIScenarioType.ATTACKATTACK : AIScenario.AIScenarioType.ATTACKCLASH;
        }
    }

    /// <summary>
    /// Blades with no player behind them (the opponent in single player, both blades in the
    /// simulator or the attract battle) fire their blade ability as soon as it is charged.
    /// </summary>
    private void UpdateAbilities()
    {
        // In multiplayer no blade fires automatically. Abilities also wait until
        // IsSpiritAbiltyUsable allows them.
        if (NetworkConnectionManager.Instance.IsMultiplayer() || !IsSpiritAbiltyUsable())
        {
            return;
        }

        // Only the battle simulator or the intro state leaves the local blade without a player.
        // Otherwise only the remote opponent fires on its own.
        bool noPlayer = BattleSimulator.Instance.IsActive() || GameStateManager.Instance.GetCurrentState() is IntroState;
        if (noPlayer)
        {
            UseAbilityWhenCharged(mLocalBlade);
        }
        // The remote blade fires on a full charge in every non-multiplayer case that reaches this
        // point.
        UseAbilityWhenCharged(mRemoteBlade);
    }

    private void UseAbilityWhenCharged(SelroTor blade)
    {
        // A charge of 1.0 or more counts as full. Below that, nothing happens this step and the
        // check repeats on the next Update.
        if (blade.Attributes.GetAbilityCharge() >= 1.0f)
        {
            // The blade's own type selects the ability it activates, and AbilityUsed is then
            // reported on the same blade.
            blade.ActivateAbility(blade.GetBladeType());
            blade.AbilityUsed();
        }
    }

    /// <summary>
    /// The wander and the ordinary encounter scenarios chosen by ChooseEncounter. Only these let
    /// IsSpiritAbiltyUsable return true while a scenario runs.
    /// </summary>
    private static bool IsBasicScenario(AIScenario.AIScenarioType type)
    {
        switch (type)
        {
            case AIScenario.AIScenarioType.WANDER:
            case AIScenario.AIScenarioType.ATTACKATTACK:
            case AIScenario.AIScenarioType.ATTACKCLASH:
            case AIScenario.AIScenarioType.ATTACKDEFEND:
            case AIScenario.AIScenarioType.ATTACKEVADE:
            case AIScenario.AIScenarioType.ATTACKVULNERABLE:
            case AIScenario.AIScenarioType.CHARGEATTACK:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Sums the levels of the parts that are present. A missing part adds 0, so a blade with no
    /// parts has level 0.
    /// </summary>
    private static int GetBladeLevel(SelroTor blade)
    {
        int level = 0;
        if (blade.Top != null) level += blade.Top.Level;
        if (blade.Middle != null) level += blade.Middle.Level;
        if (blade.Bottom != null) level += blade.Bottom.Level;
        return level;
    }

    /// <summary>
    /// Maps each scenario type to its two AI types and phase lengths. Arguments follow the order
    /// (type, setup AI, setup duration, execute AI, execute duration). A setup AI of NUMTYPES with
    /// duration 0 marks a scenario without a setup phase, as for launch, wander, victory dance,
    /// burst and relaunch.
    /// </summary>
    private static AIScenario CreateScenario(AIScenario.AIScenarioType type)
    {
        switch (type)
        {
            case AIScenario.AIScenarioType.LAUNCH: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.LAUNCH, k_LaunchDuration);
            case AIScenario.AIScenarioType.ATTACKATTACK: return new AIScenario(type, BaseAI.AIType.SETUPATTACKATTACK, k_SetupDuration, BaseAI.AIType.DUELATTACK, k_AttackDuration);
            case AIScenario.AIScenarioType.ATTACKCLASH: return new AIScenario(type, BaseAI.AIType.SETUPATTACKATTACK, k_SetupDuration, BaseAI.AIType.DUELATTACKCLASH, k_AttackDuration);
            case AIScenario.AIScenarioType.ATTACKDEFEND: return new AIScenario(type, BaseAI.AIType.SETUPATTACKDEFENDER, k_SetupDuration, BaseAI.AIType.ATTACKDEFENDER, k_AttackDuration);
            case AIScenario.AIScenarioType.ATTACKEVADE: return new AIScenario(type, BaseAI.AIType.SETUPATTACKEVADER, k_SetupDuration, BaseAI.AIType.ATTACKEVADER, k_AttackDuration);
            case AIScenario.AIScenarioType.ATTACKVULNERABLE: return new AIScenario(type, BaseAI.AIType.SETUPATTACKVULNERABLE, k_SetupDuration, BaseAI.AIType.ATTACKVULNERABLE, k_AttackDuration);
            case AIScenario.AIScenarioType.WANDER: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.WANDER, k_WanderDuration);
            // The special circle attack reuses the ordinary attack-attack setup but runs its clash
            // for the long special duration.
            case AIScenario.AIScenarioType.SPECIALCIRCLEATTACK: return new AIScenario(type, BaseAI.AIType.SETUPATTACKATTACK, k_SetupDuration, BaseAI.AIType.CIRCLEATTACKCLASH, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.VICTORYDANCE: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.VICTORYDANCE, k_VictoryDanceDuration);
            case AIScenario.AIScenarioType.CHARGEATTACK: return new AIScenario(type, BaseAI.AIType.SETUPCHARGEATTACK, k_SetupDuration, BaseAI.AIType.CHARGEATTACK, k_AttackDuration);
            case AIScenario.AIScenarioType.BLADEBURST: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.BLADEBURST, k_SpecialAttackDuration);
            // GRAPPLE and MULTIBASH reuse ordinary setup AIs, and TRIPLECHARGE uses the instant
            // center charge setup. Each of them executes for the special duration with the short
            // 1.0 setup.
            case AIScenario.AIScenarioType.GRAPPLE: return new AIScenario(type, BaseAI.AIType.SETUPATTACKATTACK, k_SetupDuration, BaseAI.AIType.GRAPPLE, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.TRIPLECHARGE: return new AIScenario(type, BaseAI.AIType.SETUPINSTANTCENTERCHARGE, k_SetupDuration, BaseAI.AIType.TRIPLEIMAGE, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.MULTIBASH: return new AIScenario(type, BaseAI.AIType.SETUPCHARGEATTACK, k_SetupDuration, BaseAI.AIType.DUELATTACKCLASH, k_SpecialAttackDuration);
            // From here on, each named special pairs its own setup AI and attack AI. All of them
            // use the 6.0 setup and 12.0 attack durations.
            case AIScenario.AIScenarioType.KERBEUS: return new AIScenario(type, BaseAI.AIType.KERBEUSSETUP, k_SpecialSetupDuration, BaseAI.AIType.KERBEUSATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.RAGNARUK: return new AIScenario(type, BaseAI.AIType.RAGNARUKSETUP, k_SpecialSetupDuration, BaseAI.AIType.RAGNARUKATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.VALKYRIE: return new AIScenario(type, BaseAI.AIType.VALKYRIESETUP, k_SpecialSetupDuration, BaseAI.AIType.VALKYRIEATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.SPRIGGAN: return new AIScenario(type, BaseAI.AIType.SPRIGGANSETUP, k_SpecialSetupDuration, BaseAI.AIType.SPRIGGANATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DEATHSCYTHER: return new AIScenario(type, BaseAI.AIType.DEATHSCYTHERSETUP, k_SpecialSetupDuration, BaseAI.AIType.DEATHSCYTHERATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.WYVERN: return new AIScenario(type, BaseAI.AIType.WYVERNSETUP, k_SpecialSetupDuration, BaseAI.AIType.WYVERNATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.HORUSOOD: return new AIScenario(type, BaseAI.AIType.HORUSOODSETUP, k_SpecialSetupDuration, BaseAI.AIType.HORUSOODATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.NEPTUNE: return new AIScenario(type, BaseAI.AIType.NEPTUNESETUP, k_SpecialSetupDuration, BaseAI.AIType.NEPTUNEATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ODIN: return new AIScenario(type, BaseAI.AIType.ODINSETUP, k_SpecialSetupDuration, BaseAI.AIType.ODINATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.UNICORN: return new AIScenario(type, BaseAI.AIType.UNICORNSETUP, k_SpecialSetupDuration, BaseAI.AIType.UNICORNATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.XCALIUS: return new AIScenario(type, BaseAI.AIType.XCALIUSSETUP, k_SpecialSetupDuration, BaseAI.AIType.XCALIUSATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.YEGDRION: return new AIScenario(type, BaseAI.AIType.YEGDRIONSETUP, k_SpecialSetupDuration, BaseAI.AIType.YEGDRIONATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.JORMUNTOR: return new AIScenario(type, BaseAI.AIType.JORMUNTORSETUP, k_SpecialSetupDuration, BaseAI.AIType.JORMUNTORATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.MINOBOROS: return new AIScenario(type, BaseAI.AIType.MINOBOROSSETUP, k_SpecialSetupDuration, BaseAI.AIType.MINOBOROSATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.TREPTUNE: return new AIScenario(type, BaseAI.AIType.TREPTUNESETUP, k_SpecialSetupDuration, BaseAI.AIType.TREPTUNEATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.EVIPERO: return new AIScenario(type, BaseAI.AIType.EVIPEROSETUP, k_SpecialSetupDuration, BaseAI.AIType.EVIPEROATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.BETROMOTH: return new AIScenario(type, BaseAI.AIType.BETROMOTHSETUP, k_SpecialSetupDuration, BaseAI.AIType.BETROMOTHATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ANUBION: return new AIScenario(type, BaseAI.AIType.ANUBIONSETUP, k_SpecialSetupDuration, BaseAI.AIType.ANUBIONATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.CAYNOX: return new AIScenario(type, BaseAI.AIType.CAYNOXSETUP, k_SpecialSetupDuration, BaseAI.AIType.CAYNOXATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.FENGRIFF: return new AIScenario(type, BaseAI.AIType.FENGRIFFSETUP, k_SpecialSetupDuration, BaseAI.AIType.FENGRIFFATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.GAIANON: return new AIScenario(type, BaseAI.AIType.GAIANONSETUP, k_SpecialSetupDuration, BaseAI.AIType.GAIANONATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.IFRITOR: return new AIScenario(type, BaseAI.AIType.IFRITORSETUP, k_SpecialSetupDuration, BaseAI.AIType.IFRITORATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.LUINOR: return new AIScenario(type, BaseAI.AIType.LUINORSETUP, k_SpecialSetupDuration, BaseAI.AIType.LUINORATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.QUETZIKO: return new AIScenario(type, BaseAI.AIType.QUETZIKOSETUP, k_SpecialSetupDuration, BaseAI.AIType.QUETZIKOATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ZEUTRON: return new AIScenario(type, BaseAI.AIType.ZEUTRONSETUP, k_SpecialSetupDuration, BaseAI.AIType.ZEUTRONATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ALTER_COGNITE: return new AIScenario(type, BaseAI.AIType.ALTER_COGNITE_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ALTER_COGNITE_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DRAIN_FAFNIR: return new AIScenario(type, BaseAI.AIType.DRAIN_FAFNIR_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DRAIN_FAFNIR_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.KINETIC_SATOMB: return new AIScenario(type, BaseAI.AIType.KINETIC_SATOMB_SETUP, k_SpecialSetupDuration, BaseAI.AIType.KINETIC_SATOMB_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.PHANTAZUS: return new AIScenario(type, BaseAI.AIType.PHANTAZUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.PHANTAZUS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ORPHEUS: return new AIScenario(type, BaseAI.AIType.ORPHEUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ORPHEUS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.BLAST_JINNIUS: return new AIScenario(type, BaseAI.AIType.BLAST_JINNIUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.BLAST_JINNIUS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.MAXIMUM_GARUDA: return new AIScenario(type, BaseAI.AIType.MAXIMUM_GARUDA_SETUP, k_SpecialSetupDuration, BaseAI.AIType.MAXIMUM_GARUDA_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DIOMEDES: return new AIScenario(type, BaseAI.AIType.DIOMEDES_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DIOMEDES_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.HYRUS: return new AIScenario(type, BaseAI.AIType.HYRUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.HYRUS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.TYROS: return new AIScenario(type, BaseAI.AIType.TYROS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.TYROS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.XCALIUS_S3: return new AIScenario(type, BaseAI.AIType.XCALIUS_S3_SETUP, k_SpecialSetupDuration, BaseAI.AIType.XCALIUS_S3_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.LEGENDARY_SPRYZEN: return new AIScenario(type, BaseAI.AIType.LEGENDARY_SPRYZEN_SETUP, k_SpecialSetupDuration, BaseAI.AIType.LEGENDARY_SPRYZEN_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DRACIEL: return new AIScenario(type, BaseAI.AIType.DRACIEL_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DRACIEL_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DRAGOON: return new AIScenario(type, BaseAI.AIType.DRAGOON_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DRAGOON_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DRANZER: return new AIScenario(type, BaseAI.AIType.DRANZER_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DRANZER_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ISTROS: return new AIScenario(type, BaseAI.AIType.ISTROS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ISTROS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.SURTR: return new AIScenario(type, BaseAI.AIType.SURTR_SETUP, k_SpecialSetupDuration, BaseAI.AIType.SURTR_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.NOCTEMIS: return new AIScenario(type, BaseAI.AIType.NOCTEMIS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.NOCTEMIS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DRIGER: return new AIScenario(type, BaseAI.AIType.DRIGER_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DRIGER_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.KHALAZAR: return new AIScenario(type, BaseAI.AIType.KHALAZAR_SETUP, k_SpecialSetupDuration, BaseAI.AIType.KHALAZAR_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.REGULUS: return new AIScenario(type, BaseAI.AIType.REGULUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.REGULUS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.BAKUL: return new AIScenario(type, BaseAI.AIType.BAKUL_SETUP, k_SpecialSetupDuration, BaseAI.AIType.BAKUL_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ACHILLES: return new AIScenario(type, BaseAI.AIType.ACHILLES_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ACHILLES_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ORICHALCUM: return new AIScenario(type, BaseAI.AIType.ORICHALCUM_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ORICHALCUM_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.AMATERIOS: return new AIScenario(type, BaseAI.AIType.AMATERIOS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.AMATERIOS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.FORNEUS: return new AIScenario(type, BaseAI.AIType.FORNEUS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.FORNEUS_ATTACK, k_SpecialAttackDuration);
            // RELAUNCH has no setup phase and runs for the wander duration, not an attack
            // duration.
            case AIScenario.AIScenarioType.RELAUNCH: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.RELAUNCH, k_WanderDuration);
            case AIScenario.AIScenarioType.SALAMANDER: return new AIScenario(type, BaseAI.AIType.SALAMANDER_SETUP, k_SpecialSetupDuration, BaseAI.AIType.SALAMANDER_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.HERCULES: return new AIScenario(type, BaseAI.AIType.HERCULES_SETUP, k_SpecialSetupDuration, BaseAI.AIType.HERCULES_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.SPHINX: return new AIScenario(type, BaseAI.AIType.SPHINX_SETUP, k_SpecialSetupDuration, BaseAI.AIType.SPHINX_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.TYPHON: return new AIScenario(type, BaseAI.AIType.TYPHON_SETUP, k_SpecialSetupDuration, BaseAI.AIType.TYPHON_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.PHOENIX: return new AIScenario(type, BaseAI.AIType.PHOENIX_SETUP, k_SpecialSetupDuration, BaseAI.AIType.PHOENIX_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.CYCLOPS: return new AIScenario(type, BaseAI.AIType.CYCLOPS_SETUP, k_SpecialSetupDuration, BaseAI.AIType.CYCLOPS_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.LEOPARD: return new AIScenario(type, BaseAI.AIType.LEOPARD_SETUP, k_SpecialSetupDuration, BaseAI.AIType.LEOPARD_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.DULLAHAN: return new AIScenario(type, BaseAI.AIType.DULLAHAN_SETUP, k_SpecialSetupDuration, BaseAI.AIType.DULLAHAN_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.OGRE: return new AIScenario(type, BaseAI.AIType.OGRE_SETUP, k_SpecialSetupDuration, BaseAI.AIType.OGRE_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.KRAKEN: return new AIScenario(type, BaseAI.AIType.KRAKEN_SETUP, k_SpecialSetupDuration, BaseAI.AIType.KRAKEN_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.HADES: return new AIScenario(type, BaseAI.AIType.HADES_SETUP, k_SpecialSetupDuration, BaseAI.AIType.HADES_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.BALOR: return new AIScenario(type, BaseAI.AIType.BALOR_SETUP, k_SpecialSetupDuration, BaseAI.AIType.BALOR_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.RUDR: return new AIScenario(type, BaseAI.AIType.RUDR_SETUP, k_SpecialSetupDuration, BaseAI.AIType.RUDR_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.ENGAARD: return new AIScenario(type, BaseAI.AIType.ENGAARD_SETUP, k_SpecialSetupDuration, BaseAI.AIType.ENGAARD_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.MORRIGNA: return new AIScenario(type, BaseAI.AIType.MORRIGNA_SETUP, k_SpecialSetupDuration, BaseAI.AIType.MORRIGNA_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.GARGOYLE: return new AIScenario(type, BaseAI.AIType.GARGOYLE_SETUP, k_SpecialSetupDuration, BaseAI.AIType.GARGOYLE_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.AETHER: return new AIScenario(type, BaseAI.AIType.AETHER_SETUP, k_SpecialSetupDuration, BaseAI.AIType.AETHER_ATTACK, k_SpecialAttackDuration);
            case AIScenario.AIScenarioType.AIR_KNIGHT: return new AIScenario(type, BaseAI.AIType.AIR_KNIGHT_SETUP, k_SpecialSetupDuration, BaseAI.AIType.AIR_KNIGHT_ATTACK, k_SpecialAttackDuration);
            // Any type not listed above is built as a plain wander scenario under its own type,
            // with no setup phase.
            default: return new AIScenario(type, BaseAI.AIType.NUMTYPES, 0.0f, BaseAI.AIType.WANDER, k_WanderDuration);
        }
    }

    /// <summary>
    /// Builds a new AI object for a type. GetAI calls this once per type and caches the result.
    /// </summary>
    private static BaseAI CreateAI(BaseAI.AIType type)
    {
        switch (type)
        {
            // The basic movement AIs used by launch, wander and the ordinary encounters.
            case BaseAI.AIType.LAUNCH: return new LaunchAI();
            case BaseAI.AIType.WANDER: return new WanderAI();
            case BaseAI.AIType.DUELATTACK: return new DuelAttackAI();
            case BaseAI.AIType.DUELATTACKCLASH: return new DuelAttackClashAI();
            case BaseAI.AIType.ATTACKDEFENDER: return new AttackDefenderAI();
            case BaseAI.AIType.ATTACKEVADER: return new AttackEvaderAI();
            case BaseAI.AIType.ATTACKVULNERABLE: return new AttackVulnerableAI();
            // Setup AIs for the ordinary encounters, run before their matching attack AIs.
            case BaseAI.AIType.SETUPATTACKATTACK: return new SetupAttackAttackAI();
            case BaseAI.AIType.SETUPATTACKDEFENDER: return new SetupAttackDefendAI();
            case BaseAI.AIType.SETUPATTACKEVADER: return new SetupAttackEvadeAI();
            case BaseAI.AIType.SETUPATTACKVULNERABLE: return new SetupAttackVulnerableAI();
            case BaseAI.AIType.SETUPCHARGEATTACK: return new SetupChargeAttackAI();
            case BaseAI.AIType.SETUPINSTANTCENTERCHARGE: return new SetupInstantCenterCharge();
            // Named setup and attack AIs for the special scenarios, each referenced by one
            // CreateScenario entry.
            case BaseAI.AIType.KERBEUSSETUP: return new KerbeusSetup();
            case BaseAI.AIType.RAGNARUKSETUP: return new RagnarukSetup();
            case BaseAI.AIType.VALKYRIESETUP: return new ValkyrieSetup();
            case BaseAI.AIType.SPRIGGANSETUP: return new SprigganSetup();
            case BaseAI.AIType.DEATHSCYTHERSETUP: return new DeathScytherSetup();
            case BaseAI.AIType.WYVERNSETUP: return new WyvernSetup();
            case BaseAI.AIType.HORUSOODSETUP: return new HorusoodSetup();
            case BaseAI.AIType.NEPTUNESETUP: return new NeptuneSetup();
            case BaseAI.AIType.ODINSETUP: return new OdinSetup();
            case BaseAI.AIType.UNICORNSETUP: return new UnicornSetup();
            case BaseAI.AIType.XCALIUSSETUP: return new XcaliusSetup();
            case BaseAI.AIType.YEGDRIONSETUP: return new YegdrionSetup();
            case BaseAI.AIType.JORMUNTORSETUP: return new JormuntorSetup();
            case BaseAI.AIType.MINOBOROSSETUP: return new MinoborosSetup();
            case BaseAI.AIType.TREPTUNESETUP: return new TreptuneSetup();
            case BaseAI.AIType.EVIPEROSETUP: return new EviperoSetup();
            case BaseAI.AIType.BETROMOTHSETUP: return new BetromothSetup();
            case BaseAI.AIType.CIRCLEATTACKCLASH: return new CircleAttackClashAI();
            case BaseAI.AIType.CHARGEATTACK: return new ChargeAttackAI();
            case BaseAI.AIType.GRAPPLE: return new GrappleAI();
            case BaseAI.AIType.TRIPLEIMAGE: return new CenterChargeTripleImage();
            case BaseAI.AIType.KERBEUSATTACK: return new KerbeusAttack();
            case BaseAI.AIType.RAGNARUKATTACK: return new RagnarukAttack();
            case BaseAI.AIType.VALKYRIEATTACK: return new ValkyrieAttack();
            case BaseAI.AIType.SPRIGGANATTACK: return new SprigganAttack();
            case BaseAI.AIType.DEATHSCYTHERATTACK: return new DeathScytherAttack();
            case BaseAI.AIType.WYVERNATTACK: return new WyvernAttack();
            case BaseAI.AIType.HORUSOODATTACK: return new HorusoodAttack();
            case BaseAI.AIType.NEPTUNEATTACK: return new NeptuneAttack();
            case BaseAI.AIType.ODINATTACK: return new OdinAttack();
            case BaseAI.AIType.UNICORNATTACK: return new UnicornAttack();
            case BaseAI.AIType.XCALIUSATTACK: return new XcaliusAttack();
            case BaseAI.AIType.YEGDRIONATTACK: return new YegdrionAttack();
            case BaseAI.AIType.JORMUNTORATTACK: return new JormuntorAttack();
            case BaseAI.AIType.MINOBOROSATTACK: return new MinoborosAttack();
            case BaseAI.AIType.TREPTUNEATTACK: return new TreptuneAttack();
            case BaseAI.AIType.EVIPEROATTACK: return new EviperoAttack();
            case BaseAI.AIType.BETROMOTHATTACK: return new BetromothAttack();
            // AIs for the end of a round, started through StartRoundOver or StartVictoryLap.
            case BaseAI.AIType.VICTORYDANCE: return new VictoryDanceAI();
            case BaseAI.AIType.BLADEBURST: return new BladeBurstAI();
            case BaseAI.AIType.ANUBIONSETUP: return new AnubionSetup();
            case BaseAI.AIType.CAYNOXSETUP: return new CaynoxSetup();
            case BaseAI.AIType.FENGRIFFSETUP: return new FengriffSetup();
            case BaseAI.AIType.GAIANONSETUP: return new GaianonSetup();
            case BaseAI.AIType.IFRITORSETUP: return new IfritorSetup();
            case BaseAI.AIType.LUINORSETUP: return new LuinorSetup();
            case BaseAI.AIType.QUETZIKOSETUP: return new QuetzikoSetup();
            case BaseAI.AIType.ZEUTRONSETUP: return new ZeutronSetup();
            case BaseAI.AIType.ANUBIONATTACK: return new AnubionAttack();
            case BaseAI.AIType.CAYNOXATTACK: return new CaynoxAttack();
            case BaseAI.AIType.FENGRIFFATTACK: return new FengriffAttack();
            case BaseAI.AIType.GAIANONATTACK: return new GaianonAttack();
            case BaseAI.AIType.IFRITORATTACK: return new IfritorAttack();
            case BaseAI.AIType.LUINORATTACK: return new LuinorAttack();
            case BaseAI.AIType.QUETZIKOATTACK: return new QuetzikoAttack();
            case BaseAI.AIType.ZEUTRONATTACK: return new ZeutronAttack();
            case BaseAI.AIType.ALTER_COGNITE_SETUP: return new AlterCogniteSetup();
            case BaseAI.AIType.DRAIN_FAFNIR_SETUP: return new DrainFafnirSetup();
            case BaseAI.AIType.KINETIC_SATOMB_SETUP: return new KineticSatombSetup();
            case BaseAI.AIType.PHANTAZUS_SETUP: return new PhantazusSetup();
            case BaseAI.AIType.ORPHEUS_SETUP: return new OrpheusSetup();
            case BaseAI.AIType.ALTER_COGNITE_ATTACK: return new AlterCogniteAttack();
            case BaseAI.AIType.DRAIN_FAFNIR_ATTACK: return new DrainFafnirAttack();
            case BaseAI.AIType.KINETIC_SATOMB_ATTACK: return new KineticSatombAttack();
            case BaseAI.AIType.PHANTAZUS_ATTACK: return new PhantazusAttack();
            case BaseAI.AIType.ORPHEUS_ATTACK: return new OrpheusAttack();
            case BaseAI.AIType.BLAST_JINNIUS_SETUP: return new BlastJinniusSetup();
            case BaseAI.AIType.MAXIMUM_GARUDA_SETUP: return new MaximumGarudaSetup();
            case BaseAI.AIType.DIOMEDES_SETUP: return new DiomedesSetup();
            case BaseAI.AIType.HYRUS_SETUP: return new HyrusSetup();
            case BaseAI.AIType.TYROS_SETUP: return new TyrosSetup();
            case BaseAI.AIType.XCALIUS_S3_SETUP: return new XcaliusS3Setup();
            case BaseAI.AIType.LEGENDARY_SPRYZEN_SETUP: return new LegendarySpryzenSetup();
            case BaseAI.AIType.BLAST_JINNIUS_ATTACK: return new BlastJinniusAttack();
            case BaseAI.AIType.MAXIMUM_GARUDA_ATTACK: return new MaximumGarudaAttack();
            case BaseAI.AIType.DIOMEDES_ATTACK: return new DiomedesAttack();
            case BaseAI.AIType.HYRUS_ATTACK: return new HyrusAttack();
            case BaseAI.AIType.TYROS_ATTACK: return new TyrosAttack();
            case BaseAI.AIType.XCALIUS_S3_ATTACK: return new XcaliusS3Attack();
            case BaseAI.AIType.LEGENDARY_SPRYZEN_ATTACK: return new LegendarySpryzenAttack();
            case BaseAI.AIType.DRACIEL_ATTACK: return new DracielAttack();
            case BaseAI.AIType.DRAGOON_ATTACK: return new DragoonAttack();
            case BaseAI.AIType.DRANZER_ATTACK: return new DranzerAttack();
            case BaseAI.AIType.ISTROS_ATTACK: return new IstrosAttack();
            case BaseAI.AIType.SURTR_ATTACK: return new SurtrAttack();
            case BaseAI.AIType.DRACIEL_SETUP: return new DracielSetup();
            case BaseAI.AIType.DRAGOON_SETUP: return new DragoonSetup();
            case BaseAI.AIType.DRANZER_SETUP: return new DranzerSetup();
            case BaseAI.AIType.ISTROS_SETUP: return new IstrosSetup();
            case BaseAI.AIType.SURTR_SETUP: return new SurtrSetup();
            case BaseAI.AIType.NOCTEMIS_ATTACK: return new NoctemisAttack();
            case BaseAI.AIType.NOCTEMIS_SETUP: return new NoctemisSetup();
            case BaseAI.AIType.DRIGER_ATTACK: return new DrigerAttack();
            case BaseAI.AIType.KHALAZAR_ATTACK: return new KhalazarAttack();
            case BaseAI.AIType.REGULUS_ATTACK: return new RegulusAttack();
            case BaseAI.AIType.DRIGER_SETUP: return new DrigerSetup();
            case BaseAI.AIType.KHALAZAR_SETUP: return new KhalazarSetup();
            case BaseAI.AIType.REGULUS_SETUP: return new RegulusSetup();
            case BaseAI.AIType.BAKUL_ATTACK: return new BakulAttack();
            case BaseAI.AIType.ACHILLES_ATTACK: return new AchillesAttack();
            case BaseAI.AIType.ORICHALCUM_ATTACK: return new OrichalcumAttack();
            case BaseAI.AIType.AMATERIOS_ATTACK: return new AmateriosAttack();
            case BaseAI.AIType.FORNEUS_ATTACK: return new ForneusAttack();
            case BaseAI.AIType.BAKUL_SETUP: return new BakulSetup();
            case BaseAI.AIType.ACHILLES_SETUP: return new AchillesSetup();
            case BaseAI.AIType.ORICHALCUM_SETUP: return new OrichalcumSetup();
            case BaseAI.AIType.AMATERIOS_SETUP: return new AmateriosSetup();
            case BaseAI.AIType.FORNEUS_SETUP: return new ForneusSetup();
            // The relaunch AI, used by the RELAUNCH scenario's only phase.
            case BaseAI.AIType.RELAUNCH: return new ReLaunchAI();
            case BaseAI.AIType.SALAMANDER_ATTACK: return new SalamanderAttack();
            case BaseAI.AIType.HERCULES_ATTACK: return new HerculesAttack();
            case BaseAI.AIType.SPHINX_ATTACK: return new SphinxAttack();
            case BaseAI.AIType.TYPHON_ATTACK: return new TyphonAttack();
            case BaseAI.AIType.PHOENIX_ATTACK: return new PhoenixAttack();
            case BaseAI.AIType.CYCLOPS_ATTACK: return new CyclopsAttack();
            case BaseAI.AIType.LEOPARD_ATTACK: return new LeopardAttack();
            case BaseAI.AIType.DULLAHAN_ATTACK: return new DullahanAttack();
            case BaseAI.AIType.SALAMANDER_SETUP: return new SalamanderSetup();
            case BaseAI.AIType.HERCULES_SETUP: return new HerculesSetup();
            case BaseAI.AIType.SPHINX_SETUP: return new SphinxSetup();
            case BaseAI.AIType.TYPHON_SETUP: return new TyphonSetup();
            case BaseAI.AIType.PHOENIX_SETUP: return new PhoenixSetup();
            case BaseAI.AIType.CYCLOPS_SETUP: return new CyclopsSetup();
            case BaseAI.AIType.LEOPARD_SETUP: return new LeopardSetup();
            case BaseAI.AIType.DULLAHAN_SETUP: return new DullahanSetup();
            case BaseAI.AIType.OGRE_ATTACK: return new OgreAttack();
            case BaseAI.AIType.KRAKEN_ATTACK: return new KrakenAttack();
            case BaseAI.AIType.OGRE_SETUP: return new OgreSetup();
            case BaseAI.AIType.KRAKEN_SETUP: return new KrakenSetup();
            case BaseAI.AIType.HADES_ATTACK: return new HadesAttack();
            case BaseAI.AIType.HADES_SETUP: return new HadesSetup();
            case BaseAI.AIType.BALOR_SETUP: return new BalorSetup();
            case BaseAI.AIType.BALOR_ATTACK: return new BalorAttack();
            case BaseAI.AIType.RUDR_SETUP: return new RudrSetup();
            case BaseAI.AIType.RUDR_ATTACK: return new RudrAttack();
            case BaseAI.AIType.ENGAARD_SETUP: return new EngaardSetup();
            case BaseAI.AIType.ENGAARD_ATTACK: return new EngaardAttack();
            case BaseAI.AIType.MORRIGNA_SETUP: return new MorrignaSetup();
            case BaseAI.AIType.MORRIGNA_ATTACK: return new MorrignaAttack();
            case BaseAI.AIType.GARGOYLE_SETUP: return new GargoyleSetup();
            case BaseAI.AIType.GARGOYLE_ATTACK: return new GargoyleAttack();
            case BaseAI.AIType.AETHER_SETUP: return new AetherSetup();
            case BaseAI.AIType.AETHER_ATTACK: return new AetherAttack();
            case BaseAI.AIType.AIR_KNIGHT_SETUP: return new AirKnightSetup();
            case BaseAI.AIType.AIR_KNIGHT_ATTACK: return new AirKnightAttack();
            // Any type without its own class gets a plain BaseAI instance, which is then cached
            // like the others.
            default: return new BaseAI();
        }
    }
}

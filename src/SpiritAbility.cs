/*
 * Runs a special attack as a small state machine. Use records the user, switches to a follow
 * camera, slows time, starts the start cue and launches PlaySpirit, which spawns the spirit effect
 * and, after a delay, the minigame. When the minigame raises Done, MinigameDone reports the score,
 * swaps the audio cues and, on the server or in single-player, starts the AI attack scenario.
 * FinishSpiritAnim moves the state to Finishing, Update advances it to WaitingForScenario, and it
 * returns to NotActive once HandleAIScenarioFinished has flagged the matching scenario.
 */
using UnityEngine;
using System.Collections;

public class SpiritAbility : Ability
{
    public float HitDamage = 0.3f;
    /// <summary>
    /// NUMSCENARIOS is the "none configured" value: MinigameDone then runs ATTACKVULNERABLE, and
    /// HandleAIScenarioFinished waits for that type instead.
    /// </summary>
    public AIScenario.AIScenarioType AttackScenario = AIScenario.AIScenarioType.NUMSCENARIOS;

    public Spirit SpiritAnimation;
    public Effect EmergeEffect;
    public Effect ActiveEffect;
    public Effect HitEffect;
    public Minigame Minigame;
    /// <summary>
    /// Multiplies the base minimum damage to produce the maximum damage sent in ApplyDamage.
    /// </summary>
    public float HitSpiritDamage;
    public float UIScaleOffset;
    public Vector2 UIPositionOffset;
    public bool FlipX;

    private const float FADE_TIME = 0.5f;
    private const float INITIAL_DELAY = 1.3f;
    private const string ASSETS_ROOT = "Assets/Resources/";

    /// <summary>
    /// Moves NotActive -&gt; Initializing (Use) -&gt; Finishing (FinishSpiritAnim) -&gt;
    /// WaitingForScenario (next Update) -&gt; NotActive (after the scenario finishes).
    /// </summary>
    public SpiritAbility.State state = State.NotActive;
    private float minigameScore = 0.0f;
    /// <summary>
    /// -1 means no start cue is playing; MinigameDone stops the cue and resets it.
    /// </summary>
    private int mSpiritStartSoundId = -1;

    private SelroTor currentUser;
    private bool isLocal;
    private TimingManager.Token slowMotionToken;
    private Effect mActiveEffect;
    private Spirit spiritInstance;
    private Minigame minigameInstance;
    private bool scenarioFinished;

    public enum State
    {
        NotActive = 0,
        Initializing = 1,
        Finishing = 2,
        WaitingForScenario = 3,
    }

    // Awake
    private void Awake()
    {
       
    }

    /// <summary>
    /// The stored score scales both damage values in ApplyDamage, so a score of 0 produces zero
    /// damage.
    /// </summary>
    public void SetMinigameScore(float value) {
        this.minigameScore = value;
    }

    // Use
    public override void Use(SelroTor user)
    {
        state = State.Initializing;
        scenarioFinished = false;

        currentUser = user;

        // Decides which minigame PlaySpirit creates and whether MinigameDone sends the score.
        isLocal = BladeManager.Instance.GetLocalBlade() == currentUser;
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, user.transform, null, 1.0f, new Vector3(0.8f, 0.6f, 0), Vector3.zero);
        // The token is kept so FinishSpiritAnim and Cleanup can dispose it.
        slowMotionToken = TimingManager.Instance.ModifyTime(0.05f);
        mSpiritStartSoundId = AudioManager.Instance.PlayCue("Audio/Cues/SpiritStart", 0, true);
        user.EffectComponent.PauseSound(true);

        StartCoroutine(PlaySpirit());
    }

    // IsInUse
    public override bool IsInUse() {
        // Returns true whatever the state; IsActive is the method that checks state.
        return true;
    }

    public void HandleAIScenarioFinished(AIScenario.AIScenarioType type) {
        if (state == State.Finishing || state == State.WaitingForScenario) {
            // && binds tighter than ||, so this matches the configured scenario, or
            // ATTACKVULNERABLE when none is configured.
            if (type == this.AttackScenario || AttackScenario == AIScenario.AIScenarioType.NUMSCENARIOS && type == AIScenario.AIScenarioType.ATTACKVULNERABLE) {
            	scenarioFinished = true;
            }
        }
    }

    public bool IsActive() {
        return (state != State.NotActive);
    }

    public void HandleImpact(Vector3 pos) {
        if (state != SpiritAbility.State.NotActive && HitEffect != null) {
            EffectManager.Instance.PlayEffect(HitEffect, pos, null, null, null);
        
            // Damage is computed only in single-player or on the server; other clients only play
            // the hit effect.
            bool doDamage = !NetworkConnectionManager.Instance.IsMultiplayer() ||
                NetworkConnectionManager.Instance.IsServer();
            if (doDamage) {
                this.ApplyDamage(pos);
            }
        }
    }

    public void PlaySpiritAttackEffects()
    {
        currentUser.StabilityComponent.OverrideWobble(true, 0.0f, 0.0f);

        // The null check stops a second active effect being stacked on repeated calls, while the
        // emerge effect is added on every call.
        if (ActiveEffect != null && mActiveEffect == null) {
            this.mActiveEffect = currentUser.EffectComponent.AddEffect(this.ActiveEffect, false);
        }

        if (EmergeEffect != null) {
            currentUser.EffectComponent.AddEffect(this.EmergeEffect, false);
        }
    }

    public void KillSpiritAttackEffects(bool immediateStop) {
        currentUser.StabilityComponent.OverrideWobble(false, 0.0f, 0.0f);

        if (this.mActiveEffect != null) {
            this.mActiveEffect.Stop(immediateStop);
            this.mActiveEffect = null;
        }
    }

    public void FinishSpiritAnim() {
        // Once in Finishing, further calls do nothing, so the minigame is not destroyed twice in
        // that state.
        if (state != SpiritAbility.State.Finishing) {
            Destroy(minigameInstance.gameObject);
            spiritInstance.TriggerAttack();
            slowMotionToken.Dispose();
            state = State.Finishing;
        }
    }

    public void Cleanup() {
        if (minigameInstance != null && minigameInstance.gameObject != null) {
            minigameInstance.Done += MinigameDone;
            Destroy(minigameInstance.gameObject);
        }
        currentUser = null;

        // ReferenceEquals bypasses Unity's overloaded null check, so Dereference runs even on a
        // destroyed spirit, while Kill below runs only on a live one.
        if (!ReferenceEquals(this.spiritInstance, null)) {
            this.spiritInstance.Dereference();
        }

        if (spiritInstance != null) {
            spiritInstance.Kill();
            spiritInstance = null;
        }

        if (slowMotionToken != null) {
            slowMotionToken.Dispose();
        }

        if (mActiveEffect != null) {
            mActiveEffect.Stop(true);
            mActiveEffect = null;
        }
    }

    protected virtual void ApplyDamage(Vector3 pos) {
        SelroTor other = BladeManager.Instance.GetOtherBlade(currentUser);
        float minDamage;
        float maxDamage;
        EncounterComponent.CalculateDamage(currentUser, other, EncounterComponent.DamageType.Full, out minDamage, out maxDamage);

        float score = this.minigameScore;
        // Both values are derived from the original minDamage, and the calculated maxDamage is
        // discarded. For example, minDamage 10, HitSpiritDamage 2, HitDamage 0.3 and score 0.5
        // give a max of 10 and a min of 1.5.
        maxDamage = minDamage * HitSpiritDamage * score;
        minDamage = minDamage * HitDamage * score;

        // The tutorial buff overrides the maximum with a fixed 2.0 and leaves the minimum
        // unchanged.
        if (currentUser.HasBuff(BaseBuff.BuffType.TUTORIAL)) {
            maxDamage = 2.0f;
        }

        NetworkMessageManager.Instance.SendMessage((int)MessageType.BladeDamage, new BladeDamageMessage(currentUser.Id, 0.0f, 0.0f, other.Id, minDamage, maxDamage, pos), true);
    }

	private void Update()
	{
        // Update never leaves Initializing; only FinishSpiritAnim ends that state.
        switch (state) {
            case State.Initializing:
                break;

            case State.Finishing:
                state = State.WaitingForScenario;
                break;

            case State.WaitingForScenario:
                if (scenarioFinished && state != State.NotActive) {
                    state = State.NotActive;
                }
                break;

            default:
                break;
        }
	}

    IEnumerator PlaySpirit() {
        // The cast yields null if the played effect is not a Spirit, and the next line would then
        // fail.
        spiritInstance = EffectManager.Instance.PlayEffect(SpiritAnimation) as Spirit;
        spiritInstance.IsLocal = isLocal; 

        yield return new WaitForSeconds(INITIAL_DELAY);

        AudioManager.Instance.PlayCue("Audio/Cues/SpiritAppear", 0, true);

        if (!isLocal) {
            // When the opponent is attacking, a placeholder is shown instead of the playable
            // minigame.
            minigameInstance = Instantiate(Resources.Load<PlaceholderMinigame>("UI/OpponentAttacking"));
        }
        else {
            minigameInstance = Instantiate(Minigame) as Minigame;
        }
        minigameInstance.Done += MinigameDone;

    }

    private void MinigameDone(object sender, System.EventArgs e) {
        // multiplayer attack, send message with minigame score.
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || isLocal) {
            // Only the attacking side reports its score in multiplayer, so the message is sent
            // once.
            NetworkMessageManager.Instance.SendMessage((int)MessageType.SpiritFinished, new GenericFloatMessage(minigameInstance.GetScore()), true);
        }

        // Unsubscribing keeps a repeated Done event from replaying the cues and the scenario.
        minigameInstance.Done -= MinigameDone;
        AudioManager.Instance.StopCue(mSpiritStartSoundId);
        mSpiritStartSoundId = -1;
        AudioManager.Instance.PlayCue("Audio/Cues/SpiritEnd", 0, false);
        AudioManager.Instance.PlayCue("Audio/Cues/SpiritStrike", 0, true);
        currentUser.EffectComponent.PauseSound(false);

        // execute ai scenario
        if (NetworkConnectionManager.Instance.IsServer() || !NetworkConnectionManager.Instance.IsMultiplayer()) {
            if (this.AttackScenario != AIScenario.AIScenarioType.NUMSCENARIOS) {
                AIBrain.Instance.RunAIScenario(this.AttackScenario, currentUser, BladeManager.Instance.GetOtherBlade(currentUser));
            } else {
                AIBrain.Instance.RunAIScenario(AIScenario.AIScenarioType.ATTACKVULNERABLE, currentUser, BladeManager.Instance.GetOtherBlade(currentUser));
            }
        }
    }
}

/*
 * Runs one blade in the arena. It builds the blade from three part objects, creates its components
 * and attributes, and each tick updates them according to a state that goes from INACTIVE or
 * EXHIBIT through ACTIVE to DYING, ABOUTTOEXPLODE and EXPLODING. Initialize must run before any
 * method that uses those components. Timed buffs form a singly linked list through BaseBuff.mNext;
 * they come from BuffManager's pool and are detached with RemoveBuff before being returned.
 * Abilities are chosen from stat scores or part configurations and applied as buffs, while the SST
 * sequence holds a TimingManager token as a coroutine plays its animation. Position is set by the
 * simulation step and blended between steps for display.
 */
using System.Collections;
using UnityEngine;

//============================================
// A script to compute selrotor stats
//============================================
public class SelroTor : MonoBehaviour
{
    /// <summary>
    /// Blade lifecycle; DoUpdate picks which components to run from it.
    /// </summary>
    public enum SelroTorState
    {
        INACTIVE,
        EXHIBIT,
        ACTIVE,
        DYING,
        ABOUTTOEXPLODE,
        EXPLODING
    }

    /// <summary>
    /// Set from outside through ActiveActionState; this class only clears it to NONE in Reset.
    /// </summary>
    public enum ActionState
    {
        NONE,
        ATTACK,
        DEFEND,
        EVADE,
        VULNERABLE
    }

    public Transform TiltTransform;
    public Transform WobbleSpinTransform;
    public Transform WobbleTiltTransform;
    public Transform SpinTransform;
    public Transform Tip;
    public Transform Blade;
    public Transform TipEmitter;
    public Transform CenterEmitter;
    public Transform TopEmitter;
    public Transform CenterInFrontEmitter;
    public Transform SparkEmitter;
    public Transform FrontEmitter;
    public Transform OpponentEmitter;
    public Transform FloorEmitter;
    public GameObject ContactSparks;

    private BladeAttributes mAtrributes;
    private ModelComponent mModelComponent;
    private MoveComponent mMovementComponent;
    private SpinComponent mSpinComponent;
    private LeanComponent mLeanComponent;
    private StabilityComponent mStabilityComponent;
    private ExplodeComponent mExplodeComponent;
    private EffectComponent mEffectComponent;
    private EncounterComponent mEncounterComponent;
    private RenderEffectComponent mRenderEffectComponent;
    private SelroTorState mState;
    /// <summary>
    /// Head of the active buff list, linked through mNext; new buffs are pushed at the front.
    /// </summary>
    private BaseBuff mBuffs;
    private int mId;
    private BladeDescription mDescription;
    private SpiritAbility mSpiritAbility;
    private ActionState mActionState;
    private Vector3 mLastUpdatePosition;
    private Vector3 mCurrentUpdatePosition;
    private BladeLayer mTop;
    private BladeDisk mMiddle;
    private BladeDriver mBottom;
    /// <summary>
    /// Random pick cached by GetBladeType for a BALANCED blade until AbilityUsed clears it.
    /// </summary>
    private Ability.AbilityType mLastRandomAbility = Ability.AbilityType.NONE;

    private Ripfire ripfire;

    /// <summary>
    /// Held while an SST sequence runs; while it is non-null, IsSpiritActive reports true.
    /// </summary>
    private TimingManager.Token slowMotionToken;
    private bool usingSST = false;

    public BladeAttributes Attributes
    {
        get
        {
            return mAtrributes;
        }
    }

    public ModelComponent ModelComponent
    {
        get
        {
            return mModelComponent;
        }
    }

    public MoveComponent MoveComponent
    {
        get
        {
            return mMovementComponent;
        }
    }

    public SpinComponent SpinComponent
    {
        get
        {
            return mSpinComponent;
        }
    }

    public StabilityComponent StabilityComponent
    {
        get
        {
            return mStabilityComponent;
        }
    }

    public EffectComponent EffectComponent
    {
        get
        {
            return mEffectComponent;
        }
    }

    public EncounterComponent EncounterComponent
    {
        get
        {
            return mEncounterComponent;
        }
    }

    public RenderEffectComponent RenderEffectComponent
    {
        get
        {
            return mRenderEffectComponent;
        }
    }

    public int Id
    {
        get
        {
            return mId;
        }
    }

    /// <summary>
    /// True for all three end states, including the two set by SetToExploding and Explode.
    /// </summary>
    public bool IsDying
    {
        get
        {
            return mState == SelroTorState.DYING || mState == SelroTorState.EXPLODING || mState == SelroTorState.ABOUTTOEXPLODE;
        }
    }

    public bool IsExploding
    {
        get
        {
            return mState == SelroTorState.EXPLODING || mState == SelroTorState.ABOUTTOEXPLODE;
        }
    }

    public BladeDescription Description
    {
        get
        {
            return mDescription;
        }
    }

    public ActionState ActiveActionState
    {
        get
        {
            return mActionState;
        }

        set
        {
            mActionState = value;
        }
    }

    public BladeLayer Top
    {
        get
        {
            return mTop;
        }
    }

    public BladeDisk Middle
    {
        get
        {
            return mMiddle;
        }
    }

    public BladeDriver Bottom
    {
        get
        {
            return mBottom;
        }
    }

    public bool UsingSST {  get { return usingSST; } }

    /// <summary>
    /// Handles only the visibility of TiltTransform: entering INACTIVE hides it, and leaving
    /// INACTIVE or entering EXHIBIT shows it. Code that writes mState directly, such as
    /// SetToExploding, Explode, DoUpdate and Reset, skips this.
    /// </summary>
    public void SetState(SelroTorState state)
    {
        if (state == SelroTorState.INACTIVE)
        {
            TiltTransform.gameObject.SetActive(false);
        }
        
        if ((mState == SelroTorState.INACTIVE) && (state != SelroTorState.INACTIVE))
        {
            TiltTransform.gameObject.SetActive(true);
        }

        if (state == SelroTorState.EXHIBIT)
        {
            TiltTransform.gameObject.SetActive(true);
        }

        mState = state;
    }

    public SelroTorState GetState()
    {
        return mState;
    }

    /// <summary>
    /// Part objects are fetched and given their levels first, because the components built below
    /// read them.
    /// </summary>
    public void Initialize(int id, bool isLocal, BladeDescription description)
    {
        mId = id;

        mTop = BladeManager.Instance.GetBladeTopObj(description.Top).GetComponent<BladeLayer>();
        mTop.SetLevel(description.TopLevel);
        mMiddle = BladeManager.Instance.GetBladeMiddleObj(description.Middle).GetComponent<BladeDisk>();
        mMiddle.SetLevel(description.MiddleLevel);
        mBottom = BladeManager.Instance.GetBladeBottomObj(description.Bottom).GetComponent<BladeDriver>();
        mBottom.SetLevel(description.BottomLevel);

        mBuffs = null;
      
        mMovementComponent = new MoveComponent();
        mMovementComponent.Initialize(this, isLocal);

        mSpinComponent = new SpinComponent();
        mSpinComponent.Intialize(this);

        mLeanComponent = new LeanComponent();
        mLeanComponent.Initialize(this);

        mStabilityComponent = new StabilityComponent();
        mStabilityComponent.Intialize(this);

        mExplodeComponent = new ExplodeComponent();
        mExplodeComponent.Initialize(this);

        mEffectComponent = new EffectComponent();
        mEffectComponent.Initialize(this);

        // State is written directly, so TiltTransform visibility is not changed here.
        mState = SelroTorState.INACTIVE;

        mModelComponent = new ModelComponent();
        mModelComponent.Initialize(this);

        // Attributes come after the model because SetCoreValues reads ModelComponent.Radius and
        // the bottom part's recharge time.
        mAtrributes = new BladeAttributes();
        mAtrributes.Initialize(this);

        mEncounterComponent = new EncounterComponent();
        mEncounterComponent.Initialize(this);

        mRenderEffectComponent = new RenderEffectComponent();
        mRenderEffectComponent.Initialize(this);

        // Geometry-based values need the model's radius and height, so they wait until it is
        // initialized.
        mStabilityComponent.InitializeGometryBasedValues(mModelComponent.Radius, mModelComponent.Height);
        mEffectComponent.InitializeGemetryBasedValues(mModelComponent.Height, mModelComponent.Radius);

        // A spirit ability is loaded from Resources by the top part's name outside the intro, and
        // in the intro only for an instant battle. Otherwise it stays null, which the spirit
        // helpers below check for.
        if (GameStateManager.Instance.GetCurrentState() is IntroState == false)
        {
            mSpiritAbility = GameObject.Instantiate(Resources.Load<SpiritAbility>("Abilities/Spirits/" + Top.SpiritAbilityName));
        }
        else if (((IntroState)GameStateManager.Instance.GetCurrentState()).IsInstantBattle)
        {
            mSpiritAbility = GameObject.Instantiate(Resources.Load<SpiritAbility>("Abilities/Spirits/" + Top.SpiritAbilityName));
        }

        // Ripfire sparks are placed under WobbleTiltTransform, and passing false keeps their local
        // offset instead of their world position.
        if(mBottom.RipFire)
        {
            ripfire = GameObject.Instantiate(Resources.Load<Ripfire>("VFX/RipfireSparks"));
            ripfire.SetColor(mBottom.RipfireColor);
            ripfire.transform.SetParent(WobbleTiltTransform, false);
        }
    }
	
	/// <summary>
	/// Recomputes stats from new switch positions; this also empties the ability gauge, since
	/// SetCoreValues calls SetAbilityActive(false, ...).
	/// </summary>
	public void SetSwitches(int top, int middle, int bottom)
	{
		Attributes.SetCoreValues (top, middle, bottom);
	}

    /// <summary>
    /// Reset runs first so every buff is removed and returned to the pool before components are
    /// torn down.
    /// </summary>
    public void Destroy()
    {
        Reset();

        mModelComponent.Destroy();
        mExplodeComponent.Destroy();
        mEffectComponent.Destroy();

        if (mSpiritAbility != null)
        {
            mSpiritAbility.Cleanup();

            Destroy(mSpiritAbility.gameObject);
            mSpiritAbility = null;
        }
    }

    public void Reset()
    {
        // Pops buffs off the front; mNext is read before the buff is returned, so the walk does
        // not depend on the pooled object.
        while (mBuffs != null)
        {
            BaseBuff b = mBuffs;
            mBuffs = mBuffs.mNext;
            
            b.RemoveBuff(this);
            BuffManager.Instance.ReturnBuff(b);
        }

        mMovementComponent.Reset();
        mSpinComponent.Reset();
        mLeanComponent.Reset();
        mStabilityComponent.Reset();
        mExplodeComponent.Reset();

        mModelComponent.Reset();
        mAtrributes.Reset();
        mEncounterComponent.Reset();
        mEffectComponent.Reset();

        mState = SelroTorState.INACTIVE;
        mActionState = ActionState.NONE;


        // Reset anim controllers
        Animator[] animControllers = GetComponentsInChildren<Animator>();
        // Clears the Switched flag that PlaySST sets on the top or bottom animators.
        foreach (Animator animCont in animControllers)
        {
            animCont.SetBool("Switched", false);
        }

        // Shows ripfire again after SetToExploding hid it.
        if (ripfire != null)
        {
            ripfire.gameObject.SetActive(true);
        }
    }    

    /// <summary>
    /// Applies a pooled buff and pushes it at the front of the list; no check is made for an
    /// existing buff of the same type, so types can stack.
    /// </summary>
    public void AddBuff(BaseBuff.BuffType type, float strength, float duration)
    {
        BaseBuff b = BuffManager.Instance.GetBuff(type);
        b.ApplyBuff(this, strength, duration);
        b.mNext = mBuffs;
        mBuffs = b;
    }

    /// <summary>
    /// Linear scan that returns true at the first buff of the given type.
    /// </summary>
    public bool HasBuff(BaseBuff.BuffType type)
    {
        BaseBuff prev = mBuffs;
        BaseBuff current = mBuffs;

        while (current != null)
        {
            if (current.GetBuffType() != type)
            {
                prev = current;
                current = current.mNext;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes every buff of the given type, not just the first. When prev equals current the match
    /// is the head, so the head pointer moves on and both cursors restart from the new head;
    /// otherwise the predecessor is linked past the removed buff.
    /// </summary>
    public void RemoveBuff(BaseBuff.BuffType type)
    {
        BaseBuff prev = mBuffs;
        BaseBuff current = mBuffs;

        while (current != null)
        {
            if (current.GetBuffType() != type)
            {
                prev = current;
                current = current.mNext;
            }
            else
            {
                current.RemoveBuff(this);

                if (prev == current)
                {
                    mBuffs = current.mNext;

                    // return to object pool
                    BuffManager.Instance.ReturnBuff(current);

                    current = prev = mBuffs;
                }
                else
                {
                    prev.mNext = current.mNext;

                    // return to object pool
                    BuffManager.Instance.ReturnBuff(current);

                    current = prev.mNext;
                }
            }
            
        }
    }

    /// <summary>
    /// Uses base values, so active buffs do not change the result; a matching configuration with an
    /// override type wins outright.
    /// </summary>
    public Ability.AbilityType GetBladeAbility()
    {
        BladeConfiguration currentConfig = GetMatchingConfiguration();

        // Check for a special combination
        if (currentConfig != null && currentConfig.OverrideBladeType != Ability.AbilityType.NONE)
        {
            return currentConfig.OverrideBladeType;
        }

        // Each score is how far one stat leads the other two, added together; the first score
        // above 0.2 wins, checked in the order attack, defense, stamina. Attack 1.0, Defense 0.5,
        // Stamina 0.5 scores 0.5 + 0.5 = 1.0 and gives ATTACK; three equal stats each score 0 and
        // give BALANCED.
        float score = mAtrributes.Attack.GetBaseValue() - mAtrributes.Defense.GetBaseValue() + ((mAtrributes.Attack.GetBaseValue()) - (mAtrributes.Stamina.GetBaseValue()));
        if (score > 0.2f)
        {
            return Ability.AbilityType.ATTACK;
        }

        score = mAtrributes.Defense.GetBaseValue() - mAtrributes.Attack.GetBaseValue() + ((mAtrributes.Defense.GetBaseValue()) - (mAtrributes.Stamina.GetBaseValue()));
        if (score > 0.2f)
        {
            return Ability.AbilityType.DEFEND;
        }

        score = mAtrributes.Stamina.GetBaseValue() - mAtrributes.Attack.GetBaseValue() + ((mAtrributes.Stamina.GetBaseValue()) - (mAtrributes.Defense.GetBaseValue()));
        if (score > 0.2f)
        {
            return Ability.AbilityType.STAMINA;
        }

        return Ability.AbilityType.BALANCED;
    }

    /// <summary>
    /// A BALANCED blade gets a random attack, defense or stamina type, each about a third likely,
    /// and keeps it until AbilityUsed clears the cache, so repeated calls agree.
    /// </summary>
    public Ability.AbilityType GetBladeType()
    {
        Ability.AbilityType type = Attributes.BladeType;

        if (type == Ability.AbilityType.BALANCED)
        {
            if (mLastRandomAbility == Ability.AbilityType.NONE)
            {
                float rand = Random.value;
                if (rand <= 0.3333f)
                {
                    mLastRandomAbility = Ability.AbilityType.ATTACK;
                }
                else if (rand <= 0.66666f)
                {
                    mLastRandomAbility = Ability.AbilityType.DEFEND;
                }
                else
                {
                    mLastRandomAbility = Ability.AbilityType.STAMINA;
                }
            }
            
            type = mLastRandomAbility;
        }

        return type;
    }

    /// <summary>
    /// Returns the first configuration whose top, middle and bottom part ids all match by
    /// ObjectName, or null when a part is missing or none match.
    /// </summary>
    public BladeConfiguration GetMatchingConfiguration()
    {
        if (mTop != null && mMiddle != null && mBottom != null)
        {
            BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
            for (int i = 0; i < configurations.Length; i++)
            {
                if (mTop.GetBladePartId().ObjectName == configurations[i].GetTopPartId().ObjectName && 
                    mMiddle.GetBladePartId().ObjectName == configurations[i].GetMiddlePartId().ObjectName && 
                    mBottom.GetBladePartId().ObjectName == configurations[i].GetBottomPartId().ObjectName)
                {
                    return configurations[i];
                }
            }
        }
            
        return null;
    }

    /// <summary>
    /// Turns an ability type into a buff with a fixed duration: speed boost 3 s, shield 4 s,
    /// stamina 5 s. BALANCED and NONE fall to default and add nothing.
    /// </summary>
    public void ActivateAbility(Ability.AbilityType type, float strength = 1.0f)
    {
        switch (type)
        {
            case Ability.AbilityType.ATTACK:
                AddBuff(BaseBuff.BuffType.SPEEDBOOST, strength, 3.0f);
                break;
            case Ability.AbilityType.DEFEND:
                AddBuff(BaseBuff.BuffType.SHIELD, strength, 4.0f);
                break;
            case Ability.AbilityType.STAMINA:
                AddBuff(BaseBuff.BuffType.STAMINA, strength, 5.0f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Besides emptying the gauge, clears the cached random type so the next GetBladeType call
    /// picks again.
    /// </summary>
    public void AbilityUsed()
    {
        mAtrributes.AbilityUsed();
        mLastRandomAbility = Ability.AbilityType.NONE;
    }

    public void LayerAbilityUsed()
    {
        mAtrributes.LayerAbilityUsed();
    }

    public void DriverAbilityUsed()
    {
        mAtrributes.DriverAbilityUsed();
    }
    
    /// <summary>
    /// Needs a spirit ability, which Initialize creates only outside the intro or in an instant
    /// battle; the spirit gauge is emptied after use.
    /// </summary>
    public void ActivateSpiritAbility()
    {
        mSpiritAbility.Use(this);
        Attributes.SpiritUsed();
    }

    public void SlingShockUsed()
    {
        Attributes.SlingShockUsed();
    }

    /// <summary>
    /// Starts the SST sequence. It sets usingSST, asks TimingManager to modify time with a factor
    /// of 0 and keeps the token until PlaySST ends, and pauses the blade's sounds. It then points
    /// the follow camera at the middle part, from a higher offset for a layer switch than for a
    /// driver switch.
    /// </summary>
    public void ActivateSSTAbility(Ability.AbilityType abilityType, ActivateAbilityMessage.ABILITYTYPE sstAbilityType)
    {
        usingSST = true;
        slowMotionToken = TimingManager.Instance.ModifyTime(0.0f);

        AudioManager.Instance.PlayCue("Audio/Cues/Battle_SST_Trigger", 0, false);

        EffectComponent.PauseSound(true);

        switch (sstAbilityType)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY:
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, Middle.transform, null, 1, new Vector3(1.0f, 1.25f, 0), Vector3.zero);
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY:
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.FOLLOW, Middle.transform, null, 1, new Vector3(1.0f, 0.4f, 0), Vector3.zero);
                break;
        }

        StartCoroutine(PlaySST(abilityType, sstAbilityType));
    }

    /// <summary>
    /// Coroutine with three timed waits totalling 2.25 s. After 1.5 s the chosen part's animators
    /// flip Switched; after 0.15 s more the burst effect and switch cue play; after 0.6 s more the
    /// ability is applied at half strength, sound resumes and the token is released.
    /// </summary>
    public IEnumerator PlaySST(Ability.AbilityType abilityType, ActivateAbilityMessage.ABILITYTYPE sstAbilityType)
    {
        yield return new WaitForSeconds(1.5f);

        // Do the animation
        Animator[] animControllers = new Animator[0];
        switch (sstAbilityType)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY:
                animControllers = Top.GetComponentsInChildren<Animator>();
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY:
                animControllers = Bottom.GetComponentsInChildren<Animator>();
                break;
        }
        
        foreach (Animator animCont in animControllers)
        {
            animCont.SetBool("Switched", true);
        }

        yield return new WaitForSeconds(0.15f);

        // Do FX burst
        switch (sstAbilityType)
        {
            case ActivateAbilityMessage.ABILITYTYPE.SSTLAYERABILITY:
                EffectComponent.AddEffect("VFX/FX_SS_TopBurst", true);
                break;
            case ActivateAbilityMessage.ABILITYTYPE.SSTDRIVERABILITY:
                EffectComponent.AddEffect("VFX/FX_SS_TipBurst", true);
                break;
        }

        AudioManager.Instance.PlayCue("Audio/Cues/Battle_SST_Switch", 0, false);

        yield return new WaitForSeconds(0.6f);

        ActivateAbility(abilityType, 0.5f);

        EffectComponent.PauseSound(false);

        // Disposing and nulling the token is what lets IsSpiritActive drop back to false.
        slowMotionToken.Dispose();
        slowMotionToken = null;

        usingSST = false;
    }

    /// <summary>
    /// Only the first call from a non-exploding state moves to ABOUTTOEXPLODE and hides ripfire;
    /// the explosion itself waits for Explode.
    /// </summary>
    public void SetToExploding()
    {
        if (mState != SelroTorState.ABOUTTOEXPLODE && mState != SelroTorState.EXPLODING)
        {
            mState = SelroTorState.ABOUTTOEXPLODE;

            // Hide ripfire
            if (ripfire != null)
            {
                ripfire.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Acts only from ABOUTTOEXPLODE, so SetToExploding must come first; it breaks the model apart
    /// and stops movement, spin and effects.
    /// </summary>
    public void Explode()
    {
        if (mState == SelroTorState.ABOUTTOEXPLODE && mState != SelroTorState.EXPLODING)
        {
            mState = SelroTorState.EXPLODING;

            mExplodeComponent.Explode();
            mMovementComponent.Reset();
            mSpinComponent.Reset();
            mEffectComponent.Destroy();
        }
    }

    /// <summary>
    /// Every buff sees the impact before the movement component reacts to it.
    /// </summary>
    public void HandleImpact(Vector3 pos)
    {
        BaseBuff current = mBuffs;

        while (current != null)
        {
            current.HandleImpact(pos);

            current = current.mNext;
        }

        MoveComponent.HandleImpact();
    }

    public void HandleSpiritImpact(Vector3 pos)
    {
        if (mSpiritAbility != null)
        {
            mSpiritAbility.HandleImpact(pos);
        }
    }

    public bool IsSpiritActive()
    {
        return ((mSpiritAbility != null && mSpiritAbility.IsActive()) || slowMotionToken != null);
    }

    /// <summary>
    /// True while the spirit ability is in any state other than NotActive or WaitingForScenario.
    /// </summary>
    public bool IsSpiritInitializing()
    {
        return (mSpiritAbility != null && (mSpiritAbility.state != SpiritAbility.State.NotActive) && mSpiritAbility.state != SpiritAbility.State.WaitingForScenario);
    }

    public SpiritAbility GetSpiritAbility()
    {
        return mSpiritAbility;
    }

    public void HandleAIScenarioFinished(AIScenario.AIScenarioType type)
    {
        if (mSpiritAbility != null)
        {
            mSpiritAbility.HandleAIScenarioFinished(type);
        }
    }

    /// <summary>
    /// Buffs and attributes advance only while both this blade and the one BladeManager returns as
    /// the other blade are ACTIVE, so gauges, healing and buff timers pause when either is not.
    /// </summary>
    public void DoUpdate(float dTime)
    {
        if (mState == SelroTorState.ACTIVE && BladeManager.Instance.GetOtherBlade (this).mState == SelroTorState.ACTIVE)
        {
            UpdateBuffsAndAttributes(dTime);
        }

        if (mState == SelroTorState.ACTIVE)
        {
            mSpinComponent.Update(dTime);
            mLeanComponent.Update(dTime);
            mStabilityComponent.Update(dTime);
            mMovementComponent.Update(dTime);
            mEffectComponent.Update(dTime);
            mModelComponent.Update(dTime);

            // Hit points at or below zero switch the blade to DYING directly, without the
            // TiltTransform handling in SetState; components keep running in that state.
            if (mAtrributes.GetHitPoints() <= 0)
            {
                mState = SelroTorState.DYING;
            }
        }
        else if (mState == SelroTorState.DYING || mState == SelroTorState.ABOUTTOEXPLODE)
        {
            mSpinComponent.Update(dTime);
            mLeanComponent.Update(dTime);
            mStabilityComponent.Update(dTime);
            mMovementComponent.Update(dTime);
            mEffectComponent.Update(dTime);
            mModelComponent.Update(dTime);
        }
        else if (mState == SelroTorState.EXPLODING)
        {
            // While exploding, the transform follows the centre of the flying pieces and is kept
            // no lower than the arena ground under that point.
            Vector3 pos = mModelComponent.GetCenterLocationOfPieces();
            pos.y = Mathf.Max(pos.y, ArenaManager.Instance.GetGroundYValueAtLocation(pos));

            transform.position = pos;
        }
        else if (mState == SelroTorState.EXHIBIT)
        {
            // In exhibit only the spin runs, so the blade turns in place.
            mSpinComponent.Update(dTime);
        }
    }


    /// <summary>
    /// Sets both blend endpoints as well, so the next SetInterpolatedPos does not slide in from an
    /// old position.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        transform.position = pos;
        mCurrentUpdatePosition = pos;
        mLastUpdatePosition = pos;
    }

    /// <summary>
    /// Called before a simulation step: puts the transform back on the last simulated position,
    /// which becomes the start point for blending.
    /// </summary>
    public void StartUpdate()
    {
        transform.position = mCurrentUpdatePosition;
        mLastUpdatePosition = mCurrentUpdatePosition;
    }

    /// <summary>
    /// Called after the step to record where the simulation moved the blade.
    /// </summary>
    public void EndUpdate()
    {
        mCurrentUpdatePosition = transform.position;
    }

    /// <summary>
    /// Blends between the last two simulated positions for display: t of 0 shows the previous step,
    /// 1 the latest, 0.5 the midpoint.
    /// </summary>
    public void SetInterpolatedPos(float t)
    {
        transform.position = Vector3.Lerp(mLastUpdatePosition, mCurrentUpdatePosition, t);
    }

    /// <summary>
    /// Despite the name, true shows the piece and false hides it; the same holds for the two
    /// methods below.
    /// </summary>
    public void HideTop(bool visible)
    {
        ModelComponent.TopPiece.gameObject.SetActive(visible);
    }

    public void HideMiddle(bool visible)
    {
        ModelComponent.MiddlePiece.gameObject.SetActive(visible);
    }

    public void HideBottom(bool visible)
    {
        ModelComponent.BottomPiece.gameObject.SetActive(visible);
    }

    void Start()
    {   
    }

    /// <summary>
    /// This and OnPostRender pass Unity's camera render callbacks on to the render effect
    /// component.
    /// </summary>
    public void OnPreCull()
    {
        mRenderEffectComponent.OnPreCull();
    }

    public void OnPostRender()
    {
        mRenderEffectComponent.OnPostRender();
    }

    /// <summary>
    /// Walks the buff list with the same prev/current scheme as RemoveBuff: a buff whose Update
    /// returns false is removed and pooled, and the rest stay. Attributes update after the list has
    /// been pruned.
    /// </summary>
    private void UpdateBuffsAndAttributes(float dTime)
    {
        BaseBuff prev = mBuffs;
        BaseBuff current = mBuffs;

        while (current != null)
        {
            if (current.Update(dTime))
            {
                prev = current;
                current = current.mNext;
            }
            else
            {
                current.RemoveBuff(this);

                if (prev == current)
                {
                    mBuffs = current.mNext;

                    // return to object pool
                    BuffManager.Instance.ReturnBuff(current);

                    current = prev = mBuffs;
                }
                else
                {
                    prev.mNext = current.mNext;

                    // return to object pool
                    BuffManager.Instance.ReturnBuff(current);

                    current = prev.mNext;
                }
            }

            
        }

        mAtrributes.Update(dTime, mBuffs);
    }
}

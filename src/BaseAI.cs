/*
 * Defines the base for per-match AI behaviours that drive two SelroTor blades. A caller hands both
 * blades to Start, calls Update once per frame with the elapsed time, may forward blade
 * collisions, and finally calls Stop. Stop releases both references. Every virtual hook here does
 * nothing or returns a fixed answer, so subclasses override only what they need. The spirit-effect
 * helpers act on the first blade only, and they depend on Start having stored it.
 */
using UnityEngine;

public class BaseAI
{
    /// <summary>
    /// Members take implicit values from their position, starting at 0. Adding or moving an entry
    /// anywhere but just before NUMTYPES renumbers every later member, which changes any value
    /// stored or compared as an int.
    /// </summary>
    public enum AIType
    {
        LAUNCH,
        WANDER,
        DUELATTACK,
        DUELATTACKCLASH,
        ATTACKDEFENDER,
        ATTACKEVADER,
        ATTACKVULNERABLE,
        SETUPATTACKATTACK,
        SETUPATTACKDEFENDER,
        SETUPATTACKEVADER,
        SETUPATTACKVULNERABLE,
        SETUPCHARGEATTACK,
        SETUPINSTANTCENTERCHARGE,
        KERBEUSSETUP,
        RAGNARUKSETUP,
        VALKYRIESETUP,
        SPRIGGANSETUP,
        DEATHSCYTHERSETUP,
        WYVERNSETUP,
        HORUSOODSETUP,
        NEPTUNESETUP,
        ODINSETUP,
        UNICORNSETUP,
        XCALIUSSETUP,
        YEGDRIONSETUP,
        JORMUNTORSETUP,
        MINOBOROSSETUP,
        TREPTUNESETUP,
        EVIPEROSETUP,
        BETROMOTHSETUP,
        CIRCLEATTACKCLASH,
        CHARGEATTACK,
        GRAPPLE,
        TRIPLEIMAGE,
        KERBEUSATTACK,
        RAGNARUKATTACK,
        VALKYRIEATTACK,
        SPRIGGANATTACK,
        DEATHSCYTHERATTACK,
        WYVERNATTACK,
        HORUSOODATTACK,
        NEPTUNEATTACK,
        ODINATTACK,
        UNICORNATTACK,
        XCALIUSATTACK,
        YEGDRIONATTACK,
        JORMUNTORATTACK,
        MINOBOROSATTACK,
        TREPTUNEATTACK,
        EVIPEROATTACK,
        BETROMOTHATTACK,
        VICTORYDANCE,
        BLADEBURST,
        ANUBIONSETUP,
        CAYNOXSETUP,
        FENGRIFFSETUP,
        GAIANONSETUP,
        IFRITORSETUP,
        LUINORSETUP,
        QUETZIKOSETUP,
        ZEUTRONSETUP,
        ANUBIONATTACK,
        CAYNOXATTACK,
        FENGRIFFATTACK,
        GAIANONATTACK,
        IFRITORATTACK,
        LUINORATTACK,
        QUETZIKOATTACK,
        ZEUTRONATTACK,
        ALTER_COGNITE_SETUP,
        DRAIN_FAFNIR_SETUP,
        KINETIC_SATOMB_SETUP,
        PHANTAZUS_SETUP,
        ORPHEUS_SETUP,
        ALTER_COGNITE_ATTACK,
        DRAIN_FAFNIR_ATTACK,
        KINETIC_SATOMB_ATTACK,
        PHANTAZUS_ATTACK,
        ORPHEUS_ATTACK,
        BLAST_JINNIUS_SETUP,
        MAXIMUM_GARUDA_SETUP,
        DIOMEDES_SETUP,
        HYRUS_SETUP,
        TYROS_SETUP,
        XCALIUS_S3_SETUP,
        LEGENDARY_SPRYZEN_SETUP,
        BLAST_JINNIUS_ATTACK,
        MAXIMUM_GARUDA_ATTACK,
        DIOMEDES_ATTACK,
        HYRUS_ATTACK,
        TYROS_ATTACK,
        XCALIUS_S3_ATTACK,
        LEGENDARY_SPRYZEN_ATTACK,
        DRACIEL_ATTACK,
        DRAGOON_ATTACK,
        DRANZER_ATTACK,
        ISTROS_ATTACK,
        SURTR_ATTACK,
        DRACIEL_SETUP,
        DRAGOON_SETUP,
        DRANZER_SETUP,
        ISTROS_SETUP,
        SURTR_SETUP,
        NOCTEMIS_ATTACK,
        NOCTEMIS_SETUP,
        DRIGER_ATTACK,
        KHALAZAR_ATTACK,
        REGULUS_ATTACK,
        DRIGER_SETUP,
        KHALAZAR_SETUP,
        REGULUS_SETUP,
        BAKUL_ATTACK,
        ACHILLES_ATTACK,
        ORICHALCUM_ATTACK,
        AMATERIOS_ATTACK,
        FORNEUS_ATTACK,
        BAKUL_SETUP,
        ACHILLES_SETUP,
        ORICHALCUM_SETUP,
        AMATERIOS_SETUP,
        FORNEUS_SETUP,
        RELAUNCH,
        SALAMANDER_ATTACK,
        HERCULES_ATTACK,
        SPHINX_ATTACK,
        TYPHON_ATTACK,
        PHOENIX_ATTACK,
        CYCLOPS_ATTACK,
        LEOPARD_ATTACK,
        DULLAHAN_ATTACK,
        SALAMANDER_SETUP,
        HERCULES_SETUP,
        SPHINX_SETUP,
        TYPHON_SETUP,
        PHOENIX_SETUP,
        CYCLOPS_SETUP,
        LEOPARD_SETUP,
        DULLAHAN_SETUP,
        OGRE_ATTACK,
        KRAKEN_ATTACK,
        OGRE_SETUP,
        KRAKEN_SETUP,
        HADES_ATTACK,
        HADES_SETUP,
        BALOR_SETUP,
        BALOR_ATTACK,
        RUDR_SETUP,
        RUDR_ATTACK,
        ENGAARD_SETUP,
        ENGAARD_ATTACK,
        MORRIGNA_SETUP,
        MORRIGNA_ATTACK,
        GARGOYLE_SETUP,
        GARGOYLE_ATTACK,
        AETHER_SETUP,
        AETHER_ATTACK,
        AIR_KNIGHT_SETUP,
        AIR_KNIGHT_ATTACK,
        /// <summary>
        /// This is the last member, so its value equals the count of members above it (158). It can
        /// size arrays or bound loops over the real types.
        /// </summary>
        NUMTYPES
    }

    /// <summary>
    /// Both fields are null before Start and after Stop. Only mBlade1 is read by the helpers in
    /// this class.
    /// </summary>
    protected SelroTor mBlade1;
    protected SelroTor mBlade2;

    public BaseAI()
    {
    }

    /// <summary>
    /// Defaults to false; subclasses override it to report that they are combat behaviours.
    /// </summary>
    public virtual bool IsCombatAI()
    {
        return false;
    }

    /// <summary>
    /// Stores both blades for later calls. The spirit helpers below read mBlade1 without a null
    /// check, so they need this to run first.
    /// </summary>
    public virtual void Start(SelroTor blade1, SelroTor blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;
    }

    /// <summary>
    /// Clears both references. Any later spirit-helper call would dereference a null mBlade1 and
    /// throw until Start runs again.
    /// </summary>
    public virtual void Stop(bool earlyStop) 
    {
        mBlade1 = null;
        mBlade2 = null;
    }

    /// <summary>
    /// The base version has no per-frame work and returns true at once.
    /// </summary>
    public virtual bool Update(float dTime)
    {
        return true;
    }

    /// <summary>
    /// Empty by default, so collisions are ignored unless a subclass overrides this.
    /// </summary>
    public virtual void HandleBladeCollision(Vector3 pos)
    {
    }

    /// <summary>
    /// Defaults to false; subclasses override it to request slow motion.
    /// </summary>
    public virtual bool ProximitySlowMotionActive()
    {
        return false;
    }

    /// <summary>
    /// The if guards against a blade that has no spirit ability, so the call is skipped instead of
    /// failing.
    /// </summary>
    public void PlaySpiritEffects()
    {
        if( mBlade1.GetSpiritAbility() )
        {
            mBlade1.GetSpiritAbility().PlaySpiritAttackEffects();
        }
    }

    /// <summary>
    /// Uses the same guard as PlaySpiritEffects, then forwards the kill request to the first
    /// blade's spirit ability.
    /// </summary>
    public void KillSpiritEffects(bool immediateStop = false)
    {
        if( mBlade1.GetSpiritAbility() )
        {
            mBlade1.GetSpiritAbility().KillSpiritAttackEffects(true);
        }
    }

    /// <summary>
    /// Uses the same guard, then asks the first blade's spirit ability to finish its animation.
    /// </summary>
    public void FinishSpiritAnim()
    {
        if( mBlade1.GetSpiritAbility() )
        {
            mBlade1.GetSpiritAbility().FinishSpiritAnim();
        }
    }
}

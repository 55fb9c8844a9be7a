/*
 * Switches a target object on or off each frame, depending on whether a chosen gameplay value has
 * reached 1. The value comes from the local or remote player's blade attributes or from that
 * player's match wins. Invert flips the result. A "change" event goes through Dispatch only on
 * frames where the target's active state actually changes.
 */
using UnityEngine;

public class ValueTracker : MonoBehaviour
{
    public enum ValueSource
    {
        Spirit,
        HitPoints,
        Ability1,
        SpiritDamage,
        Win1,
        Win2,
        LayerAbility,
        DriverAbility,
        SlingShock,
    }

    public GameObject Target;
    public ValueSource Source;
    /// <summary>
    /// 1 selects the local blade and 2 the remote one; any other number finds no blade, so every
    /// source reads 0.
    /// </summary>
    public int Player = 1;
    public bool Invert;

    private EventDispatcher dispatch;
    public EventDispatcher Dispatch
    {
        get
        {
            // Created the first time it is accessed, so listeners can subscribe before the first
            // Update runs.
            if ( dispatch == null )
                dispatch = new EventDispatcher();
            return dispatch;
        }
    }

    private SelroTor GetBlade()
    {
        if ( Player == 1 ) {
            return BladeManager.Instance.GetLocalBlade();
        }
        else if ( Player == 2 ) {
            return BladeManager.Instance.GetRemoteBlade();
        }

        return null;
    }

    public float GetValue()
    {
        SelroTor blade = GetBlade();
        // The blade check comes before the switch, so Win1 and Win2 also read 0 when no blade is
        // found.
        if ( blade == null ) {
            return 0f;
        }

        switch ( Source )
        {
            case ValueSource.Spirit:
                return blade.Attributes.GetSpirit();

            case ValueSource.SlingShock:
                return blade.Attributes.GetSlingShock();

            case ValueSource.HitPoints:
                return blade.Attributes.GetHitPoints();

            case ValueSource.Ability1:
                return blade.Attributes.GetAbilityCharge();

            case ValueSource.LayerAbility:
                return blade.Attributes.GetLayerAbilityCharge();

            case ValueSource.DriverAbility:
                return blade.Attributes.GetDriverAbilityCharge();

            case ValueSource.SpiritDamage:
                // Reported as what is left, so it reaches the threshold of 1 only when the spirit
                // damage is 0 or less.
                return 1 - blade.Attributes.GetSpiritDamage();

            case ValueSource.Win1:
                // Turns the win count into a 0/1 flag: Win1 is set from one win and Win2 from two
                // wins.
                return ( MatchManager.Instance.GetPlayerWins( Player ) > 0 ) ? 1 : 0;

            case ValueSource.Win2:
                return ( MatchManager.Instance.GetPlayerWins( Player ) > 1 ) ? 1 : 0;
        }

        return 0f;
    }

    void Update()
    {
        float value = GetValue();
        // Any value of 1 or more counts as full, so charges and flags both switch the target at 1.
        bool target_state = ( value >= 1f );

        if ( Invert ) {
            target_state = !target_state;
        }

        // Comparing with activeSelf first means the event fires only on transitions, not on every
        // frame, and a missing Target is ignored.
        if ( Target != null && Target.activeSelf != target_state ) {
            Target.SetActive( target_state );
            Dispatch.DispatchEvent( "change" );
        }
    }

}

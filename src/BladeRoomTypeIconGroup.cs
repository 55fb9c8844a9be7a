/*
 * Holds the four type icons and makes one of them the active one: each SetAs method turns its own
 * icon on and the other three off, which grows that icon to full size and shrinks and dims the
 * rest. Reset sends all four back to size zero so they grow in again.
 */
using UnityEngine;

//
// A holder for the blade room's blade type icons
//

public class BladeRoomTypeIconGroup : MonoBehaviour
{
    public BladeRoomTypeIcon AttackIcon;
    public BladeRoomTypeIcon DefenseIcon;
    public BladeRoomTypeIcon BalancedIcon;
    public BladeRoomTypeIcon StaminaIcon;

    void Start()
    {
    
    }
	
	void Update ()
    {
	
	}

    public void SetAsAttack()
    {
        AttackIcon.SetAsActive(true);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(false);
    }

    public void SetAsDefense()
    {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(true);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(false);
    }

    public void SetAsBalanced()
    {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(true);
        StaminaIcon.SetAsActive(false);
    }

    public void SetAsStamina()
    {
        AttackIcon.SetAsActive(false);
        DefenseIcon.SetAsActive(false);
        BalancedIcon.SetAsActive(false);
        StaminaIcon.SetAsActive(true);
    }

    public void Reset()
    {
        AttackIcon.Reset();
        DefenseIcon.Reset();
        BalancedIcon.Reset();
        StaminaIcon.Reset();
    }
}

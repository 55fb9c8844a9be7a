/*
 * Buff that refills a blade's spirit and ability charge over time, given a 10000 life when
 * applied.
 */
using UnityEngine;


public class TutorialBuff : BaseBuff
{
    private SelroTor mBlade;
    private int mAttackControlId = -1;

    public TutorialBuff()
    {
    }

    public override void ApplyBuff(SelroTor blade, float strength, float duration)
    {
        mBlade = blade;
        mLife = 10000f;
    }

    public override void RemoveBuff(SelroTor blade)
    {
    }

    public override void HandleImpact(Vector3 pos)
    {
    }

    public override bool Update(float dTime)
    {
        // The rates are per second, so a 0.02 s frame adds 0.005 spirit and 0.01 charge.
        mBlade.Attributes.AddSpirit(dTime * 0.25f);
        mBlade.Attributes.AddAbilityCharge(dTime * 0.5f);

        return base.Update(dTime);
    }

}

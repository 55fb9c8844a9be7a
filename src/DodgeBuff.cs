/*
 * A buff that keeps the blade it was applied to and, like the base buff, expires after the given
 * duration.
 */
using UnityEngine;

//=======================================================================

public class DodgeBuff : BaseBuff
{
	//-----------------------------------

	private float			mTime;
	private SelroTor		mBlade;

	//-----------------------------------

	public override void			ApplyBuff(SelroTor blade, float strength, float duration)
	{
		mBlade = blade;
		mLife = duration;
	}
}

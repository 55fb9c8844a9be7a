/*
 * Pools buffs by type as singly linked free lists: GetBuff pops an idle buff or creates one, and
 * ReturnBuff pushes it back. Initialize allocates the list heads, so it must run before either.
 */
using UnityEngine;

//=======================================================================

public class BuffManager
{
	//-----------------------------------

	private BaseBuff[] mBuffs;

	private static BuffManager s_Instance;

	//-----------------------------------

	public static BuffManager Instance
	{
		get 
		{ 
			if (s_Instance == null)
			{
				s_Instance = new BuffManager();
			}
			return s_Instance; 
		}
	}

	public void					Initialize()
	{
		// Calling this again discards every pooled buff.
		mBuffs = new BaseBuff[(int)BaseBuff.BuffType.NUMTYPES];
		for (int i=0; i<(int)BaseBuff.BuffType.NUMTYPES; i++)
		{
			mBuffs[i] = null;
		}
	}

	public BaseBuff				GetBuff(BaseBuff.BuffType type)
	{
		BaseBuff buff = null;
		 
		// Returning A and then B of one type leaves B at the head, so the next three calls yield
		// B, then A, then a new instance.
		if (mBuffs[(int)type] != null)
		{
			buff = mBuffs[(int)type];
			mBuffs[(int)type] = buff.mNext;
		}
		else
		{
			switch (type)
			{
			case BaseBuff.BuffType.SPEEDBOOST:
				buff = new SpeedBoostBuff();
				buff.SetBuffType(BaseBuff.BuffType.SPEEDBOOST);
				break;
			case BaseBuff.BuffType.SHIELD:
				buff = new ShieldBuff();
				buff.SetBuffType(BaseBuff.BuffType.SHIELD);
				break;

			case BaseBuff.BuffType.STAMINA:
				buff = new StaminaBuff();
				buff.SetBuffType(BaseBuff.BuffType.STAMINA);
				break;
			case BaseBuff.BuffType.LAUNCH:
				buff = new LaunchBuff();
				buff.SetBuffType(BaseBuff.BuffType.LAUNCH);
				break;

			case BaseBuff.BuffType.LAUNCHFAIL:
				buff = new LaunchFailBuff();
				buff.SetBuffType(BaseBuff.BuffType.LAUNCHFAIL);
				break;
			case BaseBuff.BuffType.TUTORIAL:
				buff = new TutorialBuff();
				buff.SetBuffType(BaseBuff.BuffType.TUTORIAL);
				break;
			// DODGE and NUMTYPES land here, so with an empty pool they return null.
			default:
				break;
			}
		}

		return buff;
	}

	public void					ReturnBuff(BaseBuff buff)
	{
		// The pool is picked by the type stored on the buff, which GetBuff sets when it creates
		// one.
		int index = (int)buff.GetBuffType();
		buff.mNext = mBuffs[index];
		mBuffs[index] = buff;
	}
}

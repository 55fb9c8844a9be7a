/*
 * Builds a reward from a "type|id" string, reading the type case-insensitively as a
 * UniversalRewardType. Fewer than two parts or an unparsable type give UNKNOWN. Only COINS and the
 * blade, arena and launcher unlocks read the id, which must be an integer and becomes the list's
 * single entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniversalReward
{
	public UniversalRewardType RewardType;
	public List<int> UnlockIdList;

	public BladePartId BladePartId;
	
	public UniversalReward (UniversalRewardType rewardType, List<int> unlockIdList )
	{
		this.RewardType = rewardType;
		this.UnlockIdList = unlockIdList;
	}
	
	public static UniversalReward CreateRewardFromId(string prizeId)
	{
		UniversalReward reward = null;
		
		UniversalRewardType type = UniversalRewardType.UNKNOWN;
		List<int> unlockIdList = new List<int>();
		
		// For example "coins|250" gives COINS with the list [250], while "coins|x" gives UNKNOWN
		// with an empty list.
		string[] components = prizeId.Split( '|' );
		if ( components.Length >= 2 )
		{
			string typeString = components[0];
			string unlockId = components[1];
			try
			{
				type = (UniversalRewardType) Enum.Parse( typeof( UniversalRewardType ), typeString, true );
			}
			catch (Exception)
			{
				type = UniversalRewardType.UNKNOWN;	
			}
			
			if ( type == UniversalRewardType.COINS
				|| type == UniversalRewardType.BLADE_UNLOCK
				|| type == UniversalRewardType.ARENA_UNLOCK
				|| type == UniversalRewardType.LAUNCHER_UNLOCK)
			{
				int id = -1;
				if ( int.TryParse( unlockId, out id ) == true )
				{
					unlockIdList.Add( id );
				}
				else
				{
					type = UniversalRewardType.UNKNOWN;	
				}
			}
		}
		
		reward = new UniversalReward ( type, unlockIdList );
		return reward;
	}
}

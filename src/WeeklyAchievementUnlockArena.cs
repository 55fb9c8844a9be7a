/*
 * Builds a challenge to get one arena the player has not unlocked yet, chosen at random from those
 * with a non-negative id. Scanning that arena or unlocking it digitally each adds one step. The
 * arena id is saved and loaded as an integer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WeeklyAchievementUnlockArena : BaseAchievement{
	private int requiredArenaId;
	
	//public functions
	public override bool BuildRandom()
	{
		//make sure they're have an unclaimed arena available to collect
		ArenaDesc[] arenas = ArenaManager.Instance.GetArenaDescs();
		List<ArenaDesc> unclaimedlist = new List<ArenaDesc>();
		for(int i = 0; i < arenas.Length; i++) 
		{
			// Arenas with negative ids are never chosen.
			if(!PlayerSaveDataManager.Instance.IsArenaUnlocked(arenas[i].Id) && arenas[i].Id >= 0)
				unclaimedlist.Add(arenas[i]);
		}
	
		// With no eligible arena, returning false skips this achievement.
		if(unclaimedlist.Count == 0)
			return false;
		
		int index = Random.Range(0, unclaimedlist.Count);
		requiredArenaId = unclaimedlist[index].Id;
		return base.BuildRandom();
	}
	
	public override void ScanArena(ArenaDesc arena)
	{
		//does the scanned arena match the requirement?
		bool match = arena.Id == requiredArenaId;
		
		if(match)
			AddProgress();
	}
	
	/// <summary>
	/// A digital unlock counts the same as a scan when the ids match.
	/// </summary>
	public override void UnlockDigitalArena(ArenaDesc arena)
	{
		//does the unlocked arena match the requirement?
		bool match = arena.Id == requiredArenaId;
		
		if(match)
			AddProgress();
	}
		
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_unlock_arena");
		// The placeholder is filled with the arena's name in upper case, looked up by the stored
		// id.
		desc = desc.Replace("#arena", ArenaManager.Instance.GetArenaDescs(requiredArenaId).ArenaName.ToUpper());
		return desc;
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("RequiredArenaId", true).Integer = requiredArenaId;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredArenaId = record.GetSaveLoadField("RequiredArenaId", true).Integer;
	}
}

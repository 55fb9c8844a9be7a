/*
 * Builds a challenge to scan one blade configuration the player has not unlocked yet. Time-locked
 * configurations are left out unless time-locked content is available. Only the id is saved, so
 * SetConfig resolves it to a configuration object both when the achievement is built and when it
 * is loaded. A scan adds one step when BladeManager says the scanned blade matches that
 * configuration.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class WeeklyAchievementScanBlade : BaseAchievement{
	private int requiredBladeId;
	private BladeConfiguration requiredConfig;
	
	//public functions
	public override bool BuildRandom()
	{
		//make sure they're have an unclaimed configuration available to collect
		BladeConfiguration[] configs = BladeManager.Instance.GetBladeConfigurations();
		
		List<BladeConfiguration> unclaimedlist = new List<BladeConfiguration>();
		for(int i = 0; i < configs.Length; i++) 
		{
			if (!PlayerSaveDataManager.Instance.IsConfigurationUnlocked(configs[i].Id) && (PlayerSaveDataManager.Instance.TimeUnlocked || !configs[i].TimeLocked))
				unclaimedlist.Add(configs[i]);
		}
	
		// With no eligible configuration, returning false skips this achievement.
		if(unclaimedlist.Count == 0)
			return false;
		
		int index = Random.Range(0, unclaimedlist.Count);
		requiredBladeId = unclaimedlist[index].Id;
		SetConfig(requiredBladeId);
		return base.BuildRandom();
	}
	
	public override void ScanBlade(BladeConfiguration blade)
	{
		//does the scanned blade match the config?
		bool match = BladeManager.Instance.DoBladeConfigsMatch(blade, requiredConfig);
		
		if(match)
			AddProgress();
	}
		
	public override string GetDescription()
	{
		return Translator.Instance.Token("common_scan") + " " + AchievementManager.Instance.GetBladeConfigString(requiredBladeId);
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("RequiredBladeId", true).Integer = requiredBladeId;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredBladeId = record.GetSaveLoadField("RequiredBladeId", true).Integer;
		// requiredConfig is not saved, so it has to be rebuilt from the id here.
		SetConfig(requiredBladeId);
	}
	
	private void SetConfig(int id)
	{
		BladeConfiguration[] configs = BladeManager.Instance.GetBladeConfigurations();
		// The first configuration is used when no id matches; if several share the id, the last
		// one wins.
		requiredConfig = configs[0];
		for(int i = 0; i < configs.Length; i++) 
		{
			if(configs[i].Id == id)
				requiredConfig = configs[i];
		}
	}
}

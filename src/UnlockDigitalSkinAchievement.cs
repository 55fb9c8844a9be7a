/*
 * Builds a challenge to unlock a digital skin of one randomly chosen part type. It is only built
 * while some blade configuration is still locked. It then counts one step for each unlocked skin
 * of that type, and it saves the chosen type as an integer.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockDigitalSkinAchievement : BaseAchievement{
	private BladeManager.BladePartType partTypeRequirement;
	
	//public functions
	public override bool BuildRandom()
	{
		//make sure they're have an unclaimed configuration available to collect
		BladeConfiguration[] configs = BladeManager.Instance.GetBladeConfigurations();
		List<BladeConfiguration> unclaimedlist = new List<BladeConfiguration>();
		for(int i = 0; i < configs.Length; i++)
		{
			if(!PlayerSaveDataManager.Instance.IsConfigurationUnlocked(configs[i].Id))
				unclaimedlist.Add(configs[i]);
		}
		
		// When every configuration is already unlocked, returning false skips building this
		// achievement.
		if(unclaimedlist.Count == 0)
			return false;
		
		partTypeRequirement = AchievementManager.Instance.GetRandomPartType();
		return base.BuildRandom();
	}
	
	public override void UnlockDigitalSkin(BladePart part)
	{
		// Skins of any other part type leave progress unchanged.
		if(part.GetBladePartId().PartType == partTypeRequirement)
			AddProgress(1);
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_purchase_digital_skin");
		desc = desc.Replace("#part", AchievementManager.Instance.GetPartTypeString(partTypeRequirement));
		return desc;
	}
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		// The stored integer is cast back to the enum, so the order of the enum values must stay
		// the same between save and load.
		partTypeRequirement = (BladeManager.BladePartType) record.GetSaveLoadField("PartTypeRequirement", true).Integer;
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("PartTypeRequirement", true).Integer = (int)partTypeRequirement;
	}
}

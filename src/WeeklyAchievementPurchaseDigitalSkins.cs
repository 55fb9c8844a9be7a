/*
 * Builds a challenge to unlock digital skins of one random part type. It is not built while the
 * store reports it is sold out. Each unlocked skin of the required type adds one step, and the
 * type is saved as an integer.
 */
using UnityEngine;

public class WeeklyAchievementPurchaseDigitalSkins : BaseAchievement{
	private BladeManager.BladePartType requiredPartType;
	
	//public functions
	public override bool BuildRandom()
	{
		// Returning false skips this achievement when there is nothing left to buy.
		if(PlayerSaveDataManager.Instance.StoreSoldOut)
			return false;
		
		requiredPartType = AchievementManager.Instance.GetRandomPartType();		
		
		return base.BuildRandom();
	}
	
	public override void UnlockDigitalSkin(BladePart part)
	{
		// Skins of any other part type are ignored.
		if(part.GetBladePartId().PartType == requiredPartType)
			AddProgress();
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_purchase_digital_skin");
		desc = desc.Replace("#part", AchievementManager.Instance.GetPartTypeString(requiredPartType));
		return desc;
	}
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("RequiredPartType", true).Integer = (int)requiredPartType;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredPartType = (BladeManager.BladePartType) record.GetSaveLoadField("RequiredPartType", true).Integer;
	}
}

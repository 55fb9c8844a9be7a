/*
 * Two achievements driven by game events: one gains a point per opponent burst, the other per
 * upgrade of a chosen part type that reaches the tier's level threshold. The part type is picked
 * at random when the achievement is built and is kept across saves through the custom save record.
 */
using UnityEngine;

public class BurstOpponentAchievement : BaseAchievement
{
	public override void BurstOpponent (SelroTor playerBlade , SelroTor enemyBlade)
    {
		AddProgress(1);
	}
	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_burst_opponent");

	}
}

public class LevelUpPartAchievement : BaseAchievement
{
	private BladeManager.BladePartType partTypeRequirement;

	/// <summary>
	/// Minimum part level for each tier, indexed by tier; it has ten entries, so tier must stay
	/// below ten.
	/// </summary>
	private System.Collections.Generic.List<int> levelRequirementSchedule = new System.Collections.Generic.List<int>() {2,2,3,3,4,4,5,5,5,5};
	

	public override bool BuildRandom ()
	{
		partTypeRequirement = AchievementManager.Instance.GetRandomPartType();

		return base.BuildRandom ();
	}
	/// <summary>
	/// Reads the part's stored level from save data; parts of another type, or below the tier's
	/// threshold, add nothing.
	/// </summary>
	public override void LevelUpPart (BladePartId partId)
	{
		BladeManager.BladePartType type = partId.PartType;
		int level = PlayerSaveDataManager.Instance.GetBladePartLevel(partId);

		if(type == partTypeRequirement && level >= levelRequirementSchedule[tier])
        {
			AddProgress ( 1 );
		}
	}
	protected override void LoadCustomData (SaveLoadManager.SaveLoadRecord record)
    {
		partTypeRequirement = (BladeManager.BladePartType)(record.GetSaveLoadField("PartTypeRequirement",true).Integer);
	}
	protected override void SaveCustomData (SaveLoadManager.SaveLoadRecord record)
    {
		record.GetSaveLoadField("PartTypeRequirement",true).Integer = (int)partTypeRequirement;
	}

	public override string GetDescription ()
    {

		string toReturn = Translator.Instance.Token("achievement_level_up_part");
		toReturn = toReturn.Replace("#part", AchievementManager.Instance.GetPartTypeString(partTypeRequirement));
		toReturn = toReturn.Replace("#level", levelRequirementSchedule[tier].ToString());
		return toReturn;
	}


}

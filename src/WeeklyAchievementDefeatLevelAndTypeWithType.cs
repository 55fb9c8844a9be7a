/*
 * Builds a challenge to beat an enemy of at least a set level and one random ability type while
 * the player's blade uses another random ability type. The level comes from AchievementManager,
 * and the two ability types are drawn independently. Each match that passes every check adds one
 * step. All three requirements are saved as integers.
 */
using UnityEngine;

//This achievement is progresses until the requirement is met
//This achievement stops progressing after the requirement is met
public class WeeklyAchievementDefeatLevelAndTypeWithType : BaseAchievement{
	private int opponentLevelRequirement;
	private Ability.AbilityType playerTypeRequirement;
	private Ability.AbilityType opponentTypeRequirement;
	
	//public functions
	public override bool BuildRandom()
	{
		//generate requirements
		playerTypeRequirement = BladeManager.Instance.GetRandomAbilityType();
		opponentTypeRequirement = BladeManager.Instance.GetRandomAbilityType();
		// The level requirement is fixed when the achievement is built and is stored with it.
		opponentLevelRequirement = AchievementManager.Instance.GetLevelRequirement();
		return base.BuildRandom();
	}
	
	public override void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		// Only the level of the enemy's top part is compared, and a top level equal to the
		// requirement passes.
		if(enemyBlade.Top.Level < opponentLevelRequirement)
			return;
			
		// Both ability checks use each blade's overall ability, not the ability of a single part.
		if(enemyBlade.GetBladeAbility() != opponentTypeRequirement)
			return;
		
		if(playerBlade.GetBladeAbility() != playerTypeRequirement)
			return;

		// The win check comes last, so a loss with every other condition met still adds nothing.
		if(!playerWin)
			return;
		
		AddProgress();
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		opponentLevelRequirement = record.GetSaveLoadField("OpponentLevelRequirement", true).Integer;
		playerTypeRequirement = (Ability.AbilityType)record.GetSaveLoadField("PlayerTypeRequirement", true).Integer;
		opponentTypeRequirement = (Ability.AbilityType)record.GetSaveLoadField("OpponentTypeRequirement", true).Integer;
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("OpponentLevelRequirement", true).Integer = opponentLevelRequirement;
		record.GetSaveLoadField("PlayerTypeRequirement", true).Integer = (int)playerTypeRequirement;
		record.GetSaveLoadField("OpponentTypeRequirement", true).Integer = (int)opponentTypeRequirement;
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_defeat_level_and_ability_with_ability");
		// The placeholders are replaced in order: the level number first, then the opponent
		// ability, then the player ability.
		desc = desc.Replace("#level", opponentLevelRequirement.ToString());
		desc = desc.Replace("#opponent_ability", AchievementManager.Instance.GetAbilityString(opponentTypeRequirement));
		desc = desc.Replace("#player_ability", AchievementManager.Instance.GetAbilityString(playerTypeRequirement));
		return desc;
	}
}

/*
 * Builds a challenge to burst an enemy of one random ability type while the player uses another
 * random ability type. The two types are drawn independently, so they can be the same. After a
 * match, the player's burst win count is added only when both blades' abilities match. Both types
 * are saved as integers.
 */
using UnityEngine;

//This achievement is adds progress as soon as a certain number of wins is reached (toward repeating it)
//This achievements only adds progress once.
public class WeeklyAchievementBurstTypeWithType : BaseAchievement{
	private Ability.AbilityType requiredPlayerAbility;
	private Ability.AbilityType requiredEnemyAbility;
	
	//public functions
	public override bool BuildRandom()
	{
		//generate requirements
		requiredPlayerAbility = BladeManager.Instance.GetRandomAbilityType();
		requiredEnemyAbility = BladeManager.Instance.GetRandomAbilityType();
		
		return base.BuildRandom();
	}
	
	public override void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		int wins = MatchManager.Instance.GetPlayer1BurstWins();
		
		// The win outcome of the match is not checked; burst wins above zero are enough, and three
		// bursts with matching abilities call AddProgress(3).
		if(playerBlade.GetBladeAbility() == requiredPlayerAbility && enemyBlade.GetBladeAbility() == requiredEnemyAbility && wins > 0)
			AddProgress(wins);
	}
		
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		// The two abilities are stored under separate keys and read back in the same way, cast
		// from integers.
		record.GetSaveLoadField("RequiredPlayerAbility", true).Integer = (int)requiredPlayerAbility;
		record.GetSaveLoadField("RequiredEnemyAbility", true).Integer = (int)requiredEnemyAbility;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredPlayerAbility = (Ability.AbilityType)record.GetSaveLoadField("RequiredPlayerAbility", true).Integer;
		requiredEnemyAbility = (Ability.AbilityType)record.GetSaveLoadField("RequiredEnemyAbility", true).Integer;
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_burst_type_with_type");
		// The opponent and player placeholders are each filled with the display text of their own
		// ability.
		desc = desc.Replace("#opponent_ability", AchievementManager.Instance.GetAbilityString(requiredEnemyAbility));
		desc = desc.Replace("#player_ability", AchievementManager.Instance.GetAbilityString(requiredPlayerAbility));
		return desc;
	}
}

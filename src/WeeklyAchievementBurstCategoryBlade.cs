/*
 * Builds a challenge to burst an enemy of one category, SST or rip fire, which it stores as
 * translated text. While time-locked content is unavailable, the category is always rip fire;
 * otherwise each category has an even chance. After a match, the player's burst win count is added
 * when the enemy fits the category. The category string is saved and loaded as it stands.
 */
using UnityEngine;

//This achievement is adds progress as soon as a certain number of wins is reached (toward repeating it)
//This achievements only adds progress once.
public class WeeklyAchievementBurstCategoryBlade : BaseAchievement{
	private string requiredEnemyCategory;
	
	//public functions
	public override bool BuildRandom()
	{
		//generate requirements
		if(!PlayerSaveDataManager.Instance.TimeUnlocked) {
			requiredEnemyCategory = Translator.Instance.Token("common_ripfire");
			return base.BuildRandom();
		}
		
		// Random.Range above 0.5 picks SST; any other roll, including exactly 0.5, picks rip fire.
		if(Random.Range(0.0f, 1.0f) > 0.5f)
		{
			requiredEnemyCategory = Translator.Instance.Token("common_sst");
		}
		else
		{
			requiredEnemyCategory = Translator.Instance.Token("common_ripfire");
		}
		return base.BuildRandom();
	}
	
	public override void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		int wins = MatchManager.Instance.GetPlayer1BurstWins();
		// Matches with no burst wins add nothing.
		if(wins < 1)
			return;
		
		//SST BURST
		bool success = false;
		// The stored category is compared with the current translation of each token, so the check
		// depends on the stored text matching that translation.
		if (requiredEnemyCategory == Translator.Instance.Token("common_sst")) {
			// An enemy counts as SST if any one of its top, middle or bottom parts has a switch
			// strike ability other than NONE.
			if (enemyBlade.Top.SwitchStrikeAbility != Ability.AbilityType.NONE) {
				success = true;
			}
			if (enemyBlade.Middle.SwitchStrikeAbility != Ability.AbilityType.NONE) {
				success = true;
			}
			if (enemyBlade.Bottom.SwitchStrikeAbility != Ability.AbilityType.NONE) {
				success = true;
			}
		}
		
		//RIP FIRE BURST
		if (requiredEnemyCategory == Translator.Instance.Token("common_ripfire")) {
			// Rip fire is judged only by the enemy's middle part.
			if(BladeManager.Instance.GetBladeMiddle(enemyBlade.Middle.GetBladePartId()).RipFire)
				success = true;
		}
		
		// Progress grows by the number of burst wins, so two bursts against a matching enemy call
		// AddProgress(2).
		if(success)
			AddProgress(wins);
	}
		
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("RequiredEnemyCategory", true).String = requiredEnemyCategory;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredEnemyCategory = record.GetSaveLoadField("RequiredEnemyCategory", true).String;
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_burst_category");
		desc = desc.Replace("#category", requiredEnemyCategory);
		return desc;
	}
}

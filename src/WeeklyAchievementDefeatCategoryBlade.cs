/*
 * Builds a challenge to win against an enemy of one category, SST or rip fire, which it stores as
 * translated text. While time-locked content is unavailable, the category is always rip fire;
 * otherwise each category has an even chance. Each won match against a fitting enemy adds one
 * step. The category string is saved and loaded as it stands.
 */
using UnityEngine;

//This achievement is progresses until the requirement is met
//This achievement stops progressing after the requirement is met
public class WeeklyAchievementDefeatCategoryBlade : BaseAchievement{
	private string requiredEnemyCategory;
	
	//public functions
	public override bool BuildRandom()
	{
		//generate requirements
		if(!PlayerSaveDataManager.Instance.TimeUnlocked) {
			requiredEnemyCategory = Translator.Instance.Token("common_ripfire");
			return base.BuildRandom();
		}
		
		// Random.Range above 0.5 picks SST; any other roll picks rip fire.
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
		// Only wins count, unlike the burst variant, which goes by burst wins.
		if(!playerWin)
			return;
		
		//SST CHALLENGE
		bool success = false;
		if (requiredEnemyCategory == Translator.Instance.Token("common_sst")) {
			// Any one part with a switch strike ability other than NONE is enough for SST.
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
		
		//RIP FIRE CHALLENGE
		if (requiredEnemyCategory == Translator.Instance.Token("common_ripfire")) {
			// Rip fire is judged only by the enemy's middle part, looked up through BladeManager.
			if(BladeManager.Instance.GetBladeMiddle(enemyBlade.Middle.GetBladePartId()).RipFire)
				success = true;
		}
		
		if(success)
			AddProgress();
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
		string desc = Translator.Instance.Token("achievement_defeat_category");
		desc = desc.Replace("#category", requiredEnemyCategory);
		return desc;
	}
}

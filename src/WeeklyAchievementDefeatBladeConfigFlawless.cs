/*
 * Builds a challenge to beat one specific blade configuration without losing a round. The target
 * is drawn from the configurations the player may face, skipping time-locked ones unless
 * time-locked content is available. After a match, one step is added when the second player won no
 * rounds and the enemy's three parts match the target's parts by object name. The description
 * names the target from its upper-cased part names.
 */
using UnityEngine;
using System.Linq;

//This achievement is progresses until the requirement is met
public class WeeklyAchievementDefeatBladeConfigFlawless : BaseAchievement{
	private int requiredEnemyBladeId;
	private bool requireEnemyBladeIsRipFire;
	
	//public functions
	public override bool BuildRandom()
	{
		// Time-locked configurations are kept only when PlayerSaveDataManager reports
		// TimeUnlocked.
		BladeConfiguration[] configs = BladeManager.Instance.GetBladeConfigurations().Where(b => PlayerSaveDataManager.Instance.TimeUnlocked || !b.TimeLocked).ToArray();
		BladeConfiguration targetConfig = configs[Random.Range(0, configs.Length)];
		requiredEnemyBladeId = targetConfig.Id;
		
		// The rip fire flag comes from the target's middle part and only affects the name shown in
		// the description.
		if(BladeManager.Instance.GetBladeMiddle(targetConfig.GetMiddlePartId()).RipFire)
			requireEnemyBladeIsRipFire = true;

		return base.BuildRandom();
		
	}
	
	public override void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		//did they defeat their enemy blade flawlessly?
		int wins = MatchManager.Instance.GetPlayer2Wins();
		// Any round won by player 2 makes the match not flawless, so nothing is added.
		if(wins > 0)
			return;
			
		BladeConfiguration requiredConfig = BladeManager.Instance.GetBladeConfiguration(requiredEnemyBladeId);
		// The top, middle and bottom parts are compared by ObjectName in that order, and the first
		// mismatch stops the check.
		if(enemyBlade.Top.GetBladePartId().ObjectName != requiredConfig.GetTopPartId().ObjectName)
			return;
		
		if(enemyBlade.Middle.GetBladePartId().ObjectName != requiredConfig.GetMiddlePartId().ObjectName)
			return;
		
		if(enemyBlade.Bottom.GetBladePartId().ObjectName != requiredConfig.GetBottomPartId().ObjectName)
			return;
						
		AddProgress();
	}
		
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_flawless_win");
		desc = desc.Replace("#enemy", GetEnemyName());
		return desc;
	}
	
	private string GetEnemyName()
	{
		BladeConfiguration config = BladeManager.Instance.GetBladeConfiguration(requiredEnemyBladeId);
		string top = BladeManager.Instance.GetBladeTop(config.GetTopPartId()).PartName.ToUpper();
		string middle = BladeManager.Instance.GetBladeMiddle(config.GetMiddlePartId()).PartName.ToUpper();
		string bottom = BladeManager.Instance.GetBladeBottom(config.GetBottomPartId()).PartName.ToUpper();
		string RipFire = string.Empty;
		if(requireEnemyBladeIsRipFire)
			RipFire = Translator.Instance.Token("common_ripfire") + " ";
		// The result has the form "TOP MIDDLE BOTTOM", with the rip fire token and a space in
		// front when the flag is set.
		return RipFire + top + " " + middle + " " + bottom;
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("RequiredEnemyBladeId", true).Integer = requiredEnemyBladeId;
		// The rip fire flag is saved with the id so the description can be rebuilt after a load
		// without looking at the part again.
		record.GetSaveLoadField("RequiredEnemyBladeIsRipFire", true).Boolean = requireEnemyBladeIsRipFire;
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		requiredEnemyBladeId = record.GetSaveLoadField("RequiredEnemyBladeId", true).Integer;
		requireEnemyBladeIsRipFire = record.GetSaveLoadField("RequiredEnemyBladeIsRipFire", true).Boolean;
	}
}

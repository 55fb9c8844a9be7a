/*
 * Achievements that each gain one point per matching game event: collected orbs, perfect launches,
 * completed training, and wins in practice, tournament or multiplayer play. Descriptions come from
 * translation tokens, some with the requirement substituted in.
 */
using UnityEngine;

public class SimpleAchievements
{

}

public class BasicOrbAchievement : BaseAchievement
{
	public override void CollectBasicOrb()
    {
		AddProgress(1);
	}

	public override string GetDescription ()
    {
		string toReturn = Translator.Instance.Token("achievement_collect_basic_orbs");
		// The translated text carries a #requirement placeholder that is replaced with the target
		// count; the training and win descriptions use no substitution.
		toReturn = toReturn.Replace("#requirement",requirement.ToString());
		return toReturn;
	}
}

public class AvatarAttackOrbAchievement : BaseAchievement
{
	public override void CollectAvatarAttackOrb()
    {
		AddProgress(1);
	}
	
	public override string GetDescription ()
    {
		string toReturn = Translator.Instance.Token("achievement_collect_avatar_orbs");
		toReturn = toReturn.Replace("#requirement",requirement.ToString());
		return toReturn;
	}
}

public class PerfectLaunchAchievement : BaseAchievement
{
	public override void PerfectLaunch()
    {
		AddProgress(1);
	}
	
	public override string GetDescription ()
    {
		string toReturn = Translator.Instance.Token("achievement_perfect_launch");
		toReturn = toReturn.Replace("#requirement",requirement.ToString());
		return toReturn;

	}
}

public class CompleteTrainingAchievement : BaseAchievement
{
	public override bool BuildRandom ()
	{
		// Declines to build when fewer incomplete trainings remain than the requirement: 2 left
		// against a requirement of 3 returns false.
		if(AchievementManager.Instance.GetIncompleteTrainingCount() < requirement) return false;
		return base.BuildRandom ();
	}

	/// <summary>
	/// Any training type counts.
	/// </summary>
	public override void CompleteTraining(Ability.AbilityType trainingType)
    {
		AddProgress(1);
	}
	public override string GetDescription ()
    {
 		return Translator.Instance.Token("achievement_training");
	}
}

public class WinPracticeBattleAchievement : BaseAchievement
{
	public override void CompleteMatch (SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		// Practice means a local, non-tournament, non-VELDAREX match; online wins count under the
		// multiplayer achievement instead.
		if(playerWin && !MatchManager.Instance.IsMultiplayer() && MatchManager.Instance.GetCurrentTournament() == null && !MatchManager.Instance.IsVELDAREX)
		{
			AddProgress(1);
		}
	}
	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_win_practice_battle");
	}
}

public class WinTournamentAchievement : BaseAchievement
{
	public override void CompleteTournament (SelroTor playerBlade)
    {
		// Only a first-place finish counts; other placings add nothing.
		if(MatchManager.Instance.GetTournamentPlace() == 1)
		{
			AddProgress(1);
		}
	}
	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_win_challege_tournament");
	}
}

public class WinMultiplayerBattleAchievement : BaseAchievement
{
	public override void CompleteMatch (SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		// Any multiplayer win counts, with no tournament or VELDAREX check, unlike the practice
		// achievement.
		if(playerWin && MatchManager.Instance.IsMultiplayer())
		{
			AddProgress(1);
		}
	}
	public override string GetDescription ()
    {
		return Translator.Instance.Token("achievement_win_multiplayer_battle");
	}
}

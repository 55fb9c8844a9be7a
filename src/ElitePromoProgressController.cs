using UnityEngine;
using UnityEngine.UI;

/* 
	A wrapper and mediator around the milestone progress bars
*/
public class ElitePromoProgressController : MonoBehaviour
{
	public ElitePromoMilestoneController[] Milestones;
	public GameObject MeterHeadline;
	public GameObject MeterContainer;

	public GameObject CompleteContainer;

	private PromoConstestData mPromoContest;
	private BladeLayer mCurrentBlade;

	/// <summary>
	/// PromoConstestData is stored even when the same blade makes the call return early.
	/// </summary>
	public void Init(BladeLayer blade, PromoConstestData promoConstestData)
	{
		//save the promo constest
		mPromoContest = promoConstestData;

		//ignore this request for now
		if (mCurrentBlade != null && mCurrentBlade == blade)
			return;

		mCurrentBlade = blade;

		var overshieldXp = promoConstestData.XPProgress;

		//this current amount is looking at the top saved value in the players backend save data and NOT the data being fed in!
		var currentXpAmount = PlayerSaveDataManager.Instance.GetBladeTopExp(blade.GetBladePartId().ObjectName);

		//check to see if progress is already at 100% and the player is at the goal
		if (currentXpAmount == overshieldXp && blade.Level >= promoConstestData.LevelGoal)
		{
			OnGoalComplete ();
			return;
		}

		if (mPromoContest.ChallengeTimesUp)
		{
			//disable everything
			MeterHeadline.SetActive (false);
			MeterContainer.SetActive (false);
			return;
		}

		float sequenceDelay = 0.5f;

		for (int a = 0; a < Milestones.Length; a++)
		{
			Milestones [a].OnLevelUp -= OnGoalComplete;

			//hide any milestones that are not part of the goal
			if (a <= promoConstestData.LevelGoal - 2)
				Milestones [a].gameObject.SetActive (true);
			else
			{
				Milestones [a].gameObject.SetActive (false);
				continue;
			}

			int currentRanklock = PlayerSaveDataManager.GetExpAtLevel (a + 1);
			int nextRankLock = PlayerSaveDataManager.GetExpAtLevel (a + 2);

			//We want to represent 0 percent, 1 percent, and 100% progress. The calculation below will be 0 entirely when the blade is less than
			//the shield xp amount, and will max out at 100% progress when the blade exceeds the shield xp amount.
			float from = Mathf.Max(0f, Mathf.Min (1f, (float)(overshieldXp - currentRanklock) / (float)(nextRankLock - currentRanklock)));
			float to = Mathf.Max( 0f, Mathf.Min (1f, (float)(currentXpAmount - currentRanklock) / (float)(nextRankLock - currentRanklock)));

			// Bars start one second apart after a half-second lead.
			Milestones [a].Init (a + 2, from, to, sequenceDelay + (a * 1f));

			//if this is the goal level, set it up to expect and react to a level up
			if (Milestones [a].Level == promoConstestData.LevelGoal)
			{
				Milestones [a].OnLevelUp += OnGoalComplete;
			}
		}

		// Saving the current XP makes the next Init animate from here rather than replay this
		// fill.
		promoConstestData.XPProgress = currentXpAmount;
		PlayerSaveDataManager.Instance.SavePromoContest (promoConstestData.ContestName + "_" + promoConstestData.ConfigID.ToString(), promoConstestData);
		PlayerSaveDataManager.Instance.SavePlayerData (false);
	}

	private void OnGoalComplete()
	{
		MeterHeadline.SetActive (false);
		MeterContainer.SetActive (false);

		CompleteContainer.SetActive (true);

		PromoContestManager.Instance.CompleteContest (mPromoContest);
	}
}

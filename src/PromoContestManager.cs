/*
 * Holds one lazily created instance with a list of promo contests, finds contests by config ID and
 * pays each contest's coin reward at most once. Initialize must run before GetContest,
 * IsContestConfig or CompleteContest, because the list stays null until then. CompleteContest
 * credits points, raises the reward event, sets the flags, saves, then raises the completion
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PromoContestManager
{
	private static PromoContestManager _instance;
	public delegate void OnContestComplete(PromoConstestData promoContest);
	public delegate void OnContestRewardEarned(PromoConstestData promoConstest);
	public event PromoContestManager.OnContestComplete OnContestCompleted;
	public event PromoContestManager.OnContestComplete OnRewardEarned;
	private List<PromoConstestData> mPromoContests;

	/// <summary>
	/// Created on first access; this getter never calls Initialize.
	/// </summary>
	public static PromoContestManager Instance
	{
		get
		{
			if (PromoContestManager._instance == null)
			{
				PromoContestManager._instance = new PromoContestManager();
			}
			return PromoContestManager._instance;
		}
	}

	public void Initialize()
	{
		this.mPromoContests = new List<PromoConstestData>();
		DateTime start = new DateTime(2018, 2, 1, 0, 0, 0);
		DateTime end = new DateTime(2018, 4, 14, 0, 0, 0);
		Color challengeColor = new Color(0.8039216f, 0.69803923f, 0.40784314f, 1f);
		PromoConstestData pcd = new PromoConstestData("France Promo 1", 441, 5, start, end, 1, 100000, challengeColor);
		pcd.Sync();
		this.mPromoContests.Add(pcd);
	}

	public PromoConstestData GetContest(int configID)
	{
		// Linear scan that returns the first match, so a later contest with a duplicate ID is
		// never found.
		for (int i = 0; i < this.mPromoContests.Count; i++)
		{
			if (this.mPromoContests[i].ConfigID == configID)
			{
				return this.mPromoContests[i];
			}
		}
		return null;
	}

	public void CompleteContest(PromoConstestData contestData)
	{
		// A collected or expired contest is ignored: no points, no events, no save.
		if (!contestData.RewardCollected && !contestData.ChallengeTimesUp)
		{
			PlayerSaveDataManager.Instance.ModifyPoints(contestData.BeycoinReward);
			if (this.OnRewardEarned != null)
			{
				this.OnRewardEarned(contestData);
			}
			contestData.RewardCollected = true;
			contestData.ContestComplete = true;
			// Saved under the contest name, an underscore, then the config ID, for example
			// "Name_441".
			PlayerSaveDataManager.Instance.SavePromoContest(contestData.ContestName + "_" + contestData.ConfigID, contestData);
			if (this.OnContestCompleted != null)
			{
				this.OnContestCompleted(contestData);
			}
		}
	}

	public bool IsContestConfig(int configID)
	{
		return this.GetContest(configID) != null;
	}
}

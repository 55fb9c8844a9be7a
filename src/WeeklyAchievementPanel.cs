/*
 * Shows the weekly achievement through a StandardAchievementPanel and counts down to its end. The
 * end date is the achievement's start date plus the allowed number of seconds from
 * AchievementManager. Every five seconds the panel checks whether that time has passed while no
 * reward is waiting, and if so it tells AchievementManager the weekly time is complete. The
 * Collected property switches between the active view and the view that waits for the next
 * challenge.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeeklyAchievementPanel : MonoBehaviour
{
	public StandardAchievementPanel AchievementPanel;
	public WeeklyAchievementTimer Timer;
	public WeeklyAchievementTimer NextChallengeTimer;
	public GameObject ActiveContainer;
	public GameObject CompleteContainer;
	public GameObject RefreshButton;
	
	private BaseAchievement mAchievement;
	private AchievementsDialog mDialog;
	private System.DateTime mEndDate;
	
	/// <summary>
	/// The interval, in seconds, between expiry checks in Update.
	/// </summary>
	private static float WAIT_CHECK_TIME = 5.0f;
	private bool mCollected;
	private float timeCheck;
	
	//public functions
	public void Init(BaseAchievement achievement, AchievementsDialog dialog)
	{
		mAchievement = achievement;
		mDialog = dialog;
		
		mEndDate = achievement.StartDate;
		// For example, a start at 10:00 with 3600 allowed seconds gives an end time of 11:00.
		mEndDate = mEndDate.AddSeconds(AchievementManager.Instance.WeeklyAchievementAllowedTime);
		
		// Slot -1 is passed because the weekly panel has no place in the standard list.
		AchievementPanel.Init(mAchievement, -1, dialog);
		Timer.Init(mEndDate);
		
		Collected = mAchievement.Collected;
		
		timeCheck = WAIT_CHECK_TIME;
		// Expiry is checked once right away so an already expired achievement is renewed without
		// waiting five seconds.
		if(ShouldRenewAchievement())
			AchievementManager.Instance.WeeklyAchievementTimeComplete();
		
		// The refresh button stays visible only in debug builds.
		if(!Debug.isDebugBuild)
			RefreshButton.SetActive(false);
	}
	
	public void Update()
	{
		if(timeCheck > 0)
			timeCheck -= Time.deltaTime;
		else
		{
			if(ShouldRenewAchievement())
				AchievementManager.Instance.WeeklyAchievementTimeComplete();
			timeCheck = WAIT_CHECK_TIME;
		}
	}
	
	public void OnCollectClick()
	{
		if(mDialog.Animating)
			return;
		
		AchievementManager.Instance.CollectAchievementReward(mAchievement);
		Collected = mAchievement.Collected;
	}
	
	public void ForceRefresh()
	{
		AchievementManager.Instance.WeeklyAchievementTimeComplete();
	}
	
	public bool Collected
	{
		get{return mCollected;}
		set{
			mCollected = value;
			if(mCollected)
			{
				// The next-challenge countdown runs to the current achievement's end date.
				NextChallengeTimer.Init(mEndDate);
				ActiveContainer.SetActive(false);
				CompleteContainer.SetActive(true);
			}
			else
			{
				ActiveContainer.SetActive(true);
				CompleteContainer.SetActive(false);
			}
		}
	}
	
	
	//private functions
	private bool ShouldRenewAchievement()
	{
		if(mAchievement == null)
			return false;
		
		System.DateTime now = System.DateTime.Now;
		System.TimeSpan timePassed = now - mAchievement.StartDate;
		// Renewal needs both conditions: the allowed time has passed and the achievement does not
		// report an uncollected reward.
		if(timePassed.TotalSeconds > AchievementManager.Instance.WeeklyAchievementAllowedTime && !mAchievement.UnCollected)
		{
			return true;
		}
		
		return false;
	}
}

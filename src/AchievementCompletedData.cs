/*
 * Records a finished achievement's tier, requirement, reward and elapsed time, and formats that
 * time for display.
 */
using UnityEngine;
using System;

public class AchievementCompletedData
{

	public string TypeEventTag;
	public int BladerPointReward;
	public int Requirement;
	public TimeSpan TimeToComplete;
	public int Tier;



	/// <summary>
	/// Picks the largest nonzero whole unit, truncated: 1 day 5 hours gives "1 Days", 90 seconds
	/// gives "1 Minutes", and anything under a minute falls through to the last return.
	/// </summary>
	public string GetTimeToCompleteStamp()
	{
		int days = (int)TimeToComplete.TotalDays;
		int hours = (int)TimeToComplete.TotalHours;
		int minutes = (int)TimeToComplete.TotalMinutes;
		if(days > 0)
		{
			return days.ToString()+ " Days";
		}
		else if(hours > 0)
		{
			return hours.ToString()+ " Hours";
		}
		else if(minutes > 0)
		{
			return minutes.ToString()+ " Minutes";
		}

		return "< 1 Minute";
	}

	public int GetTotalMinutes()
	{
		return (int)(TimeToComplete.TotalMinutes);
	}
}

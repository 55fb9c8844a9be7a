/*
 * Holds one promotional contest: its goal, date window, time zone, reward, colour and progress
 * flags. Sync looks up a save record keyed by the contest name and ConfigID joined with an
 * underscore. If the record exists, Sync loads it; otherwise it creates the record and writes the
 * current values. Only ConfigID, XPProgress, RewardCollected and ContestComplete are persisted.
 * LocalizedEndDate moves EndDate from the contest's UTC offset, in whole hours, to the device's
 * local time, and ChallengeTimesUp compares that result with the local clock.
 */
using UnityEngine;
using System;

public class PromoConstestData
{
	public string ContestName;
	public int ConfigID;
	public int LevelGoal;
	public DateTime StartDate;
	public DateTime EndDate;
	public int UTCOffset;
    public int BeycoinReward;
	public int XPProgress;
	public Color ContestColor;
	public bool RewardCollected;
	public bool ContestComplete;


	public PromoConstestData(string contestName, int configID, int levelGoal, DateTime startDate, DateTime endDate, int utcOffset, int beycoinReward, Color contestColor)
	{
		ContestName = contestName;
		ConfigID = configID;
		LevelGoal = levelGoal;
		StartDate = startDate;
		EndDate = endDate;
		UTCOffset = utcOffset;
        BeycoinReward = beycoinReward;
		ContestColor = contestColor;
	}

	public DateTime LocalizedEndDate
	{
		get
		{
			//get the current date time
			DateTime currentDateTime = DateTime.Now;
			//make a timezone object with your current time zone
			TimeZone timeZone = TimeZone.CurrentTimeZone;
			//get timezone offset reults for right now.
			System.TimeSpan currentTimeOffset = timeZone.GetUtcOffset(DateTime.Now);
			//make a time span for the contest's time zone.
			System.TimeSpan desiredTimeOffset = new System.TimeSpan(UTCOffset,0,0);

			// For a local offset of +2h and a UTCOffset of -5, the difference is 7h, so an EndDate
			// of 18:00 becomes 01:00 local time the next day.
			System.TimeSpan offsetDiffrence = currentTimeOffset - desiredTimeOffset;

			DateTime myPoint = EndDate;
			myPoint += offsetDiffrence;

			return myPoint;
		}
	}

	public void CompleteContest()
	{
	}


	public void Sync()
	{
		SaveLoadManager.SaveLoadFile saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();

		//Check to see if we already have a pending record for this.

		SaveLoadManager.SaveLoadRecord saveLoadRecord = saveLoadFile.GetSaveLoadRecord(ContestName + "_" + ConfigID.ToString(), false);

		//Otherwise create a new record
		if (saveLoadRecord != null)
		{
			// Loading overwrites progress and ConfigID with the stored values.
			Load(saveLoadRecord);
		}
		else
		{
			saveLoadRecord = saveLoadFile.GetSaveLoadRecord(ContestName + "_" + ConfigID.ToString(), true);

			// A newly created record is filled with the current in-memory values.
			Save(saveLoadRecord);
		}
	}

	public bool ChallengeTimesUp
	{
		get
		{
			// Both sides are local times, so the deadline passes at the shifted end moment.
			if(LocalizedEndDate <= DateTime.Now)
			{
				return true;
			}
			return false;
		}

	}


	public void Load(SaveLoadManager.SaveLoadRecord record)
	{
		ConfigID = record.GetSaveLoadField("ConfigId", true).Integer;
		XPProgress = record.GetSaveLoadField("XPProgress", true).Integer;
		RewardCollected = record.GetSaveLoadField("RewardCollected", true).Boolean;
		ContestComplete = record.GetSaveLoadField("ContestComplete", true).Boolean;
	}

	public void Save(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("ConfigId", true).Integer = ConfigID;
		record.GetSaveLoadField("XPProgress", true).Integer = XPProgress;
		record.GetSaveLoadField("RewardCollected", true).Boolean = RewardCollected;
		record.GetSaveLoadField("ContestComplete", true).Boolean = ContestComplete;
	}
}

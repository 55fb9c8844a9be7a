/*
 * Tracks wins across the days of the week, indexed by System.DayOfWeek from Sunday as 0 to
 * Saturday as 6. A seven-entry list records which days had a win. Progress is recomputed from the
 * run of consecutive winning days before today, and then today's win is counted. Sync does the
 * same recomputation without recording a win. Each day's flag is saved and loaded under its own
 * key.
 */
using UnityEngine;
using System.Collections.Generic;

//This achievement is progresses until the requirement is met
//A fail on a day clears progress for that day. 
public class WeeklyAchievementDailyWin : BaseAchievement{
	private bool day0Win;
	private bool day1Win;
	private bool day2Win;
	private bool day3Win;
	private bool day4Win;
	private bool day5Win;
	private bool day6Win;
	
	private List<bool> winDaysList;
	
	//public functions
	public override bool BuildRandom()
	{
		// The list must hold seven entries before any day index is used, because AddWinDay and
		// WonOnDay index it directly.
		winDaysList = new List<bool>();
		winDaysList.Add(day0Win);
		winDaysList.Add(day1Win);
		winDaysList.Add(day2Win);
		winDaysList.Add(day3Win);
		winDaysList.Add(day4Win);
		winDaysList.Add(day5Win);
		winDaysList.Add(day6Win);
		return base.BuildRandom();
	}
	
	public override void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
		//ACHIEVEMENT FALURE
		if(!playerWin)
			return;
		
		//PLAYER ACHIEVEMENT COMPLETE OK SON
		if(IsComplete)
			progress = requirement;
		else 
			progress = GetCurrentWinStreak((int)System.DateTime.Now.DayOfWeek);
		
		AddWinDay((int)System.DateTime.Now.DayOfWeek);
		AddProgress(1);
	}
	
	private void AddWinDay(int dayOfWeek)
	{
		winDaysList[dayOfWeek] = true;
	}
	
	public bool WonOnDay(int dayOfWeek)
	{
		return winDaysList[dayOfWeek];
	}
	
	public int GetCurrentWinStreak(int today)
	{
		int count = 0;
		// Only days before today are counted, and a day without a win resets the count. For
		// example, if today is Wednesday (3) with no win on Sunday and wins on Monday and Tuesday,
		// the count goes 0, 1, 2 and returns 2.
		for(int i = 0; i < today; i++)
		{
			if(WonOnDay(i))
				count++;
			else
				count = 0;
		}
		
		return count;
	}
	
	public override void Sync ()
	{
		// Uses the same rule as CompleteMatch, so progress reflects the streak before today
		// without adding a step for today.
		if(IsComplete)
			progress = requirement;
		else 
			progress = GetCurrentWinStreak((int)System.DateTime.Now.DayOfWeek);
	}
	
	protected override void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("Day0Win", true).Boolean = winDaysList[0];
		record.GetSaveLoadField("Day1Win", true).Boolean = winDaysList[1];
		record.GetSaveLoadField("Day2Win", true).Boolean = winDaysList[2];
		record.GetSaveLoadField("Day3Win", true).Boolean = winDaysList[3];
		record.GetSaveLoadField("Day4Win", true).Boolean = winDaysList[4];
		record.GetSaveLoadField("Day5Win", true).Boolean = winDaysList[5];
		record.GetSaveLoadField("Day6Win", true).Boolean = winDaysList[6];
	}
	
	protected override void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
	{
		// The list is rebuilt to seven entries before the saved flags overwrite them by index.
		winDaysList = new List<bool>();
		winDaysList.Add(day0Win);
		winDaysList.Add(day1Win);
		winDaysList.Add(day2Win);
		winDaysList.Add(day3Win);
		winDaysList.Add(day4Win);
		winDaysList.Add(day5Win);
		winDaysList.Add(day6Win);
		
		winDaysList[0] = record.GetSaveLoadField("Day0Win", true).Boolean;
		winDaysList[1] = record.GetSaveLoadField("Day1Win", true).Boolean;
		winDaysList[2] = record.GetSaveLoadField("Day2Win", true).Boolean;
		winDaysList[3] = record.GetSaveLoadField("Day3Win", true).Boolean;
		winDaysList[4] = record.GetSaveLoadField("Day4Win", true).Boolean;
		winDaysList[5] = record.GetSaveLoadField("Day5Win", true).Boolean;
		winDaysList[6] = record.GetSaveLoadField("Day6Win", true).Boolean;
	}
	
	public override string GetDescription()
	{
		string desc = Translator.Instance.Token("achievement_dailty_win");
		desc = desc.Replace("#requirement",requirement.ToString());
		return desc;
	}
}

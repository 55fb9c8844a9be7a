/*
 * One row of the battle history list. Init reads a saved battle record and looks up display names
 * for both sides' top, middle and bottom parts through BladeManager. It then fills the text fields
 * in uppercase, toggles the burst marker and writes a localized relative age. OnRematchClick
 * copies the opponent's parts and level into the battle menu model in recent-exhibition mode and
 * moves the game state to blade selection. Win and Burst read the stored numeric result code.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleHistoryResult : MonoBehaviour 
{
	public GameObject panel;
	public RectTransform backingRect;

	public GameObject winByBurst;

	public Text myBladeTopName;
	public Text myBladeTopLevel;
	public Text myBladeDetails;

	public Text opponentBladeDetails;

	public Text opponentBladeTopName;
	public Text opponentBladeTopLevel;
	public Text timeStampText;

	/// <summary>
	/// Numeric result code: Win counts 0 and 1 as wins, and Burst is true only for 1.
	/// </summary>
	public int result;

	private string bladeTopName;
	private int bladeSlot;

	public PlayerSaveDataManager.BladeBattle battleData;

	public void Init(PlayerSaveDataManager.BladeBattle battleData, string bladeTopId, int bladeSlot)
	{
		BladeManager bladeManager = BladeManager.Instance;

		result = battleData.Result;
		this.battleData = battleData;

		//Blade details
		bladeTopName = bladeManager.GetTopPartName(bladeTopId);
		this.bladeSlot = bladeSlot;
		int level = battleData.Level;
		string top = bladeManager.GetTopPartName(bladeTopId);
		string middle = bladeManager.GetMiddlePartName(battleData.Middle);
		string bottom = bladeManager.GetBottomPartName(battleData.Bottom);

		//Opponent details
		int opponentLevel = battleData.OpponentLevel;
		string opponentTop = bladeManager.GetTopPartName(battleData.OpponentTop.ObjectName);
		string opponentMiddle = bladeManager.GetMiddlePartName(battleData.OpponentMiddle.ObjectName);
		string opponentBottom = bladeManager.GetBottomPartName(battleData.OpponentBottom.ObjectName);

		// Result codes 1 and 4 show the burst marker.
		winByBurst.SetActive(battleData.Result == 1 || battleData.Result == 4 );
		
		myBladeTopLevel.text = level.ToString();
		myBladeTopName.text = top.ToUpper();
		myBladeDetails.text = (middle + "  " + bottom).ToUpper();

		opponentBladeTopLevel.text = opponentLevel.ToString();
		opponentBladeTopName.text = opponentTop.ToUpper();
		opponentBladeDetails.text = (opponentMiddle+ "  " + opponentBottom).ToUpper();

		// The battle's age is measured against the local clock from DateTime.Now.
		DateTime currentTime = System.DateTime.Now;

		TimeSpan difference = currentTime.Subtract(battleData.TimeStamp);
		timeStampText.text = GetTimeStamp(difference).ToUpper();
	}

	public void OnRematchClick()
	{

		// The opponent's level is passed for all three level arguments of BladeDescription.
		BattleMenuModel.Instance.OpponentBladeDescription = new BladeDescription(
			battleData.OpponentTop, battleData.OpponentMiddle, battleData.OpponentBottom,
			battleData.OpponentLevel, battleData.OpponentLevel, battleData.OpponentLevel);
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RECENT;
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
	}
	
	public float Height
	{
		get
		{
			return backingRect.sizeDelta.y;
		}
	}

	public bool Win
	{
		get 
		{
			if(result == 0 || result == 1)
			{
				return true;
			}
			return false;
		}
	}

	public bool Burst
	{
		get
		{
			if(result == 1)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Chooses the largest unit whose range contains the age, picks the singular or plural
	/// localized token, and replaces "#time" with the count, clamped to at least 1. For example, 90
	/// minutes has TotalHours 1.5 and Hours 1, which gives the singular hour token with 1.
	/// </summary>
	private string GetTimeStamp(TimeSpan timeSpan)
	{
		string text = string.Empty;
		if(timeSpan.TotalHours < 1.0f)
		{
			// Minutes of 0 and 1 both use the singular token, and Max turns 0 into 1, so a battle
			// a few seconds old reads as one minute ago.
			if(timeSpan.Minutes > 1)
			{
				text = Translator.Instance.Token("battle_history_mins_ago");
			}
			else
			{
				text = Translator.Instance.Token("battle_history_min_ago");
			}
			text = text.Replace("#time", Mathf.Max(1, timeSpan.Minutes).ToString());
			return text;
		}
		else if(timeSpan.TotalDays < 1.0f)
		{
			if(timeSpan.Hours > 1)
			{
				text = Translator.Instance.Token("battle_history_hours_ago");
			}
			else
			{
				text = Translator.Instance.Token("battle_history_hour_ago");
			}
			text = text.Replace("#time", Mathf.Max(1, timeSpan.Hours).ToString());
			return text;
		}
		else if(timeSpan.TotalDays > 1.0f && timeSpan.TotalDays < 30.0f)
		{
			if(timeSpan.Days > 1)
			{
				text = Translator.Instance.Token("battle_history_days_ago");
			}
			else
			{
				text = Translator.Instance.Token("battle_history_day_ago");
			}
			text = text.Replace("#time", Mathf.Max(1, timeSpan.Days).ToString());
			return text;
		}
		else if(timeSpan.TotalDays > 30.0f && timeSpan.TotalDays < 365.0f)
		{
			// Months are whole 30-day blocks, so 45 days gives 1 month and 75 days gives 2.
			int months = timeSpan.Days / 30;
			if(months > 1)
			{
				text = Translator.Instance.Token("battle_history_months_ago");
			}
			else
			{
				text = Translator.Instance.Token("battle_history_month_ago");
			}
			text = text.Replace("#time", Mathf.Max(1, months).ToString());
			return text;
		}
		else if(timeSpan.TotalDays > 365.0f)
		{
			// Years are whole 365-day blocks, so 400 days gives 1 year and 800 days gives 2.
			int years = timeSpan.Days / 365;
			if(years > 1)
			{
				text = Translator.Instance.Token("battle_history_years_ago");
			}
			else
			{
				text = Translator.Instance.Token("battle_history_year_ago");
			}
			text = text.Replace("#time", Mathf.Max(1, years).ToString());
			return text;
		}
		else
		{
			return text;
		}
	}
}

/*
 * Base tournament UI panel that shows itself on Init. When the player has an active tournament, it
 * copies the tournament's level, type and region from the tournament manager and builds the
 * headline from them. Its properties turn cached fields into display strings through the
 * Translator. The virtual ticker texts depend on whether the tournament is active or complete and
 * on its type. Subclasses can set BaseInit to false to keep only the activation step; the points,
 * rank, win, loss and state fields are not filled here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXTournamentPanel : MonoBehaviour
{
	public Text HeadlineText;
	public Text SubheadlineText;
	
	/// <summary>
	/// Stays -1 until Init reads an active tournament; TournamentLevelString passes it to
	/// GetBladerLevelName.
	/// </summary>
	protected int mTournamentLevel = -1;
	protected VELDAREXTournamentType mTournamentType;
	protected ProfileRegion mTournamentRegion;
	protected int mPoints;
	protected int mRank;
	protected int mCompetitorCount;
	protected int mWinCount;
	protected int mLossCount;
	protected bool mEliminated;
	protected bool mActive;
	protected bool mComplete;

	public bool BaseInit = true;

	public virtual void Init()
	{
		// Activation happens before the BaseInit check, so panels that skip the base setup still
		// become visible.
		gameObject.SetActive(true);
		
		if (!BaseInit)
		{
			return;
		}
		
		if (PlayerSaveDataManager.Instance.HasActiveVELDAREXTournament)
		{
			VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
			mTournamentLevel = data.Level;
			mTournamentType = data.TournamentType;
			mTournamentRegion = data.Region;
			// Relies on the level and region fields set just above, since both string properties
			// read them.
			HeadlineText.text = TournamentRegionString + " " + TournamentLevelString;
		}
	}

	public string TournamentLevelString
	{
		get
		{
			return BeymasterManager.Instance.GetBladerLevelName(mTournamentLevel).ToUpper();
		}
	}

	public string TournamentRegionString
	{
		get
		{
			return Translator.Instance.Token(PlayerProfileModel.Instance.GetRegionDesc(mTournamentRegion).RegionName).ToUpper();
		}
	}

	public int Points
	{
		get
		{
			return mPoints;
		}
	}

	public string RankString
	{
		get
		{
			int num1 = 0;
			int num10 = 0;
			// Digits are split out only for one- and two-digit ranks. A tens digit of 1 forces
			// "th", so 11, 12 and 13 read 11th, 12th and 13th, while 21 reads 21st and 2 reads
			// 2nd.
			if (mRank.ToString().Length == 1)
			{
				num1 = mRank;
			}
			if (mRank.ToString().Length == 2)
			{
				num10 = int.Parse(mRank.ToString()[0].ToString());
				num1 = int.Parse(mRank.ToString()[1].ToString());
			}
			if (num1 == 1 && num10 != 1)
			{
				return mRank.ToString() + "st";
			}
			if (num1 == 2 && num10 != 1)
			{
				return mRank.ToString() + "nd";
			}
			if (num1 == 3 && num10 != 1)
			{
				return mRank.ToString() + "rd";
			}
			else
			{
				return mRank.ToString() + "th";
			}
		}
	}

	public bool Eliminated
	{
		get
		{
			return mEliminated;
		}
	}

	public int WinCount
	{
		get
		{
			return mWinCount;
		}
	}
	
	public string WinCountString
	{
		get
		{
			// Only exactly one uses the singular token; zero takes the plural.
			if (mWinCount == 1)
			{
				return mWinCount.ToString() + " " + Translator.Instance.Token("veldarex_win");
			}
			return mWinCount.ToString() + " " + Translator.Instance.Token("veldarex_wins");
		}
	}

	public int LossCount
	{
		get
		{
			return mLossCount;
		}
	}

	public string LossCountString
	{
		get
		{
			if (mLossCount == 1)
			{
				return mLossCount.ToString() + " " + Translator.Instance.Token("veldarex_loss");
			}
			return mLossCount.ToString() + " " + Translator.Instance.Token("veldarex_losses");
		}
	}

	public bool Active
	{
		get
		{
			return mActive;
		}
	}

	public virtual string TickerHeadlineText
	{
		get
		{
			// Completion is reported only while active; an inactive panel shows the general
			// headline whatever mComplete holds.
			if (mActive)
			{
				if (mComplete)
				{
					return Translator.Instance.Token("veldarex_event_complete");
				}
				return Translator.Instance.Token("veldarex_event_active");
			}
			return Translator.Instance.Token("veldarex_headline");
		}
	}

	public virtual string TickerBodyText
	{
		get
		{
			return Translator.Instance.Token("veldarex_enter_now");
		}
	}

	public virtual string TickerDescriptionText
	{
		get
		{
			string singleElimination = Translator.Instance.Token("veldarex_single_elimination");
			string tripleElimination = Translator.Instance.Token("veldarex_triple_elimination");
			string bestOfTen = Translator.Instance.Token("veldarex_ten_match");

			switch (mTournamentType)
			{
			case VELDAREXTournamentType.SingleElimination:
                return singleElimination;
			case VELDAREXTournamentType.TripleElimination:
                return tripleElimination;
			case VELDAREXTournamentType.BestOfTen:
                return bestOfTen;
			// For a type outside the three cases, all three format names are listed, separated by
			// dashes.
			default:
                return singleElimination + " - " + bestOfTen + " - " + tripleElimination;
			}
		}
	}
}

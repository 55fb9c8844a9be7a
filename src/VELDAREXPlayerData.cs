/*
 * Holds one tournament entrant's standing (profile, tournament type, rank, points and an ordered
 * win/loss/draw history) and simulates AI entrants' battles over time. SyncAIBattles reads the
 * active tournament's end time from the tournament manager and works out how many battles should
 * have happened by now. It runs SimulateAIBattle for the missing ones. SimulateAIBattle asks the
 * manager for an opponent difficulty, a win chance and a point award, then records the result
 * through AddPlayerWin or AddPlayerLoss. Save and Load write and read every field under keys
 * suffixed with an id, so their key names and layouts must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class VELDAREXPlayerData : IComparable<VELDAREXPlayerData>
{
	public ProfileInfo Profile;
	public VELDAREXTournamentType TournamentType;
	public int CurrentRank;
	/// <summary>
	/// Each entry is 1 for a win, -1 for a loss and 0 for a draw, in the order recorded; Wins,
	/// Losses, Draws and Eliminated are all counted from these values.
	/// </summary>
	public List<int> BattleHistory;
	public int Points;

	public bool AIPlayer;
	/// <summary>
	/// Number of battles this entrant plays over the tournament; SyncAIBattles caps its due count
	/// at this value.
	/// </summary>
	public int AIBattleCount;
	/// <summary>
	/// Fraction of the tournament window, between 0.25 and 1, over which the entrant spreads its
	/// battles.
	/// </summary>
	public float AIPlayDuration;

    public VELDAREXPlayerData(SaveLoadManager.SaveLoadRecord record, string id = "")
	{
		Load(record, id);
	}

	public VELDAREXPlayerData(ProfileInfo profile, VELDAREXTournamentType tournamentType, bool aiPlayer)
	{
		Profile = profile;
		TournamentType = tournamentType;
        BattleHistory = new List<int>();
        Points = 0;

        AIPlayer = aiPlayer;
		// Best-of-ten AI entrants play exactly ten battles, matching the ten-result end in
		// Eliminated. Every other case, including non-AI entrants, gets a count from the integer
		// Range, which excludes its upper bound, so 5 to 14.
		if (aiPlayer && tournamentType == VELDAREXTournamentType.BestOfTen)
		{
			AIBattleCount = 10;
		}
		else
		{
			AIBattleCount = UnityEngine.Random.Range(5, 15);
		}

		AIPlayDuration = UnityEngine.Random.Range(0.25f, 1f);
	}

    public int CompareTo(VELDAREXPlayerData other)
    {
        // Negated so that sorting puts the highest points first: 3000 compared with 2000 gives -1,
        // placing the 3000 entry earlier.
        return -Points.CompareTo(other.Points);
    }

	public void SyncAIBattles()
	{
		VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
		if (data == null)
		{
			return;
		}

        if (this.Eliminated)
        {
            return;
        }

		// This is the time left until EndTime, so subtracting its minutes from 240 below gives the
		// minutes already played in a 240-minute window.
		TimeSpan elapsed = data.EndTime - DateTime.Now;
		
		int battleCount = this.BattleHistory.Count;
		int elapsedMinutes = 240 - (int)elapsed.TotalMinutes;
		// Seconds between battles: the 14400-second window is scaled by AIPlayDuration and split
		// evenly. Example: duration 0.5 and 10 battles give 720 seconds. With 60 minutes left, 180
		// minutes have passed, and 10800 / 720 = 15, capped at 10. With 3 results already
		// recorded, 7 battles are simulated now.
		float duration = 14400.0f * this.AIPlayDuration / this.AIBattleCount;
		// If the history already exceeds the due count the result is negative, and the loop below
		// runs zero times.
		int battlesSinceLastSimulation = Math.Min(elapsedMinutes * 60 / (int)duration, this.AIBattleCount) - battleCount;

		for (int i = 0; i < battlesSinceLastSimulation; ++i)
		{
			this.SimulateAIBattle();

            // Stops as soon as an elimination rule is met, so a single-elimination entrant records
            // nothing after its first loss.
            if (this.Eliminated)
            {
                break;
            }
		}
	}

	private void SimulateAIBattle()
	{
        VELDAREXTournamentManager.VELDAREXOpponentDifficulty opponentLevel = VELDAREXTournamentManager.Instance.GetRandomOpponentDifficulty();
		float winRoll = UnityEngine.Random.Range(0.0f, 1.0f);
        bool playerWins = (winRoll < VELDAREXTournamentManager.Instance.GetWinProbability(opponentLevel));
		float gemRoll = UnityEngine.Random.Range(0.0f, 1.0f);
        // A 70 percent chance that the battle counts as played with gems; this flag is passed to
        // GetBattlePoints along with the difficulty and the outcome.
        bool withGems = gemRoll < 0.7f;
        int battlePoints = VELDAREXTournamentManager.Instance.GetBattlePoints(opponentLevel, playerWins, withGems);
		if (playerWins)
		{
			AddPlayerWin(battlePoints);
		}
		else
		{
			AddPlayerLoss();
		}
	}
	
	public void Save(SaveLoadManager.SaveLoadRecord record, string id = "")
	{
		// Every key is suffixed with id so one record can hold several entrants. Load reads the
		// same keys, including AIGameCount for AIBattleCount, so renaming a key on one side only
		// breaks loading.
		record.GetSaveLoadField(("PlayerProfile" + id), true).String = Profile.GetBase64Data();
		record.GetSaveLoadField(("TournamentType" + id), true).Integer = (int)TournamentType;
		record.GetSaveLoadField(("CurrentRank" + id), true).Integer = CurrentRank;
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(("BattleHistory" + id), true);
		// The history is written as a count followed by each entry, the layout Load reads back.
		BinaryWriter writer = field.BeginStreamWrite();
		writer.Write(BattleHistory.Count);
		for (int i = 0; i < BattleHistory.Count; i++)
		{
			writer.Write(BattleHistory[i]);
		}
		field.EndStreamWrite(writer);
		record.GetSaveLoadField(("Points" + id), true).Integer = Points;
		record.GetSaveLoadField(("AIPlayer" + id), true).Boolean = AIPlayer;
		record.GetSaveLoadField(("AIGameCount" + id), true).Integer = AIBattleCount;
		record.GetSaveLoadField(("AIPlayDuration" + id), true).Float = AIPlayDuration;
	}
	
	public void Load(SaveLoadManager.SaveLoadRecord record, string id = "")
	{
		Profile = new ProfileInfo();
		string profileData = record.GetSaveLoadField(("PlayerProfile" + id), true).String;
		// A profile string of length 0 or 1 leaves Profile as a fresh, unset ProfileInfo.
		if (profileData.Length > 1)
		{
			Profile.SetBase64Data(record.GetSaveLoadField(("PlayerProfile" + id), true).String);
		}
		TournamentType = (VELDAREXTournamentType)record.GetSaveLoadField(("TournamentType" + id), true).Integer;
		CurrentRank = record.GetSaveLoadField(("CurrentRank" + id), true).Integer;
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(("BattleHistory" + id), true);
		BinaryReader reader = field.BeginStreamRead();
		int count = reader.ReadInt32();
		// The history is rebuilt from scratch, so loading replaces any earlier results rather than
		// appending to them.
		BattleHistory = new List<int>();
		for (int i = 0; i < count; i++)
		{
			BattleHistory.Add(reader.ReadInt32());
		}
		Points = record.GetSaveLoadField(("Points" + id), true).Integer;
		AIPlayer = record.GetSaveLoadField(("AIPlayer" + id), true).Boolean;
		AIBattleCount = record.GetSaveLoadField(("AIGameCount" + id), true).Integer;
		AIPlayDuration = record.GetSaveLoadField(("AIPlayDuration" + id), true).Float;
	}

	public void AddPlayerWin(int pointReward)
	{
		// Recreates the history if the public field has been set to null.
		if (BattleHistory == null)
		{
			BattleHistory = new List<int>();
		}
		BattleHistory.Add(1);
		Points += pointReward;
	}
	
	public void AddPlayerLoss()
	{
		if (BattleHistory == null)
		{
			BattleHistory = new List<int>();
		}
		BattleHistory.Add(-1);
		Points += 1000;
	}

	public void AddPlayerDraw()
	{
		if (BattleHistory == null)
		{
			BattleHistory = new List<int>();
		}
		BattleHistory.Add(0);
		Points += 1000;
	}

	/// <summary>
	/// Only the three listed types can end a run, and any other type value is never eliminated.
	/// Best-of-ten counts as finished after ten results of any kind, not by losses.
	/// </summary>
	public bool Eliminated
	{
		get
		{
			bool playerEliminated = false;
			switch(TournamentType)
			{
				case VELDAREXTournamentType.SingleElimination:
				if (Losses >= 1)
				{
					playerEliminated = true;
				}
				break;
				case VELDAREXTournamentType.TripleElimination:
				if (Losses >= 3)
				{
					playerEliminated = true;
				}
				break;
				case VELDAREXTournamentType.BestOfTen:
				if (BattleHistory.Count >= 10)
				{
					playerEliminated = true;
				}
				break;
			}
			return playerEliminated;
		}
	}

	public int Wins
	{
		get
		{
			int count = 0;
			for (int i = 0; i < BattleHistory.Count; i++)
			{
				if (BattleHistory[i] == 1)
				{
					count++;
				}
			}
			return count;
		}
	}
	
	public int Losses
	{
		get
		{
			int count = 0;
			for (int i = 0; i < BattleHistory.Count; i++)
			{
				if (BattleHistory[i] == -1)
				{
					count++;
				}
			}
			return count;
		}
	}

	public int Draws
	{
		get
		{
			int count = 0;
			for (int i = 0; i < BattleHistory.Count; i++)
			{
				if (BattleHistory[i] == 0)
				{
					count++;
				}
			}
			return count;
		}
	}

	public string GetWinString()
	{
		string winString = Wins.ToString() + " ";

		// Zero and counts above one take the plural token, so only exactly one win uses the
		// singular.
		if (Wins == 0 || Wins > 1)
		{
			winString += Translator.Instance.Token("veldarex_wins");
		}
		else
		{
			winString += Translator.Instance.Token("veldarex_win");
		}

		return winString;
	}

	public string GetLossString()
	{
		string lossString = Losses.ToString() + " ";
		
		if (Losses == 0 || Losses > 1)
		{
			lossString += Translator.Instance.Token("veldarex_losses");
		}
		else
		{
			lossString += Translator.Instance.Token("veldarex_loss");
		}
		
		return lossString;
	}
}

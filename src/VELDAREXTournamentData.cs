/*
 * Holds the state of one tournament: server id, type, level, region, arena, end time, flags, the
 * player, the opponents and the three blades offered on the opponent-selection screen. Save and
 * Load write and read everything through named fields of a SaveLoadRecord. SyncFromServer rebuilds
 * the opponent list from the server leaderboard, tops it up with AI opponents and works out the
 * end time. Leaderboard is a cached list built from the opponents plus the player, and
 * SyncLeaderboard sorts it and assigns ranks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VELDAREXTournamentData
{
	public int ServerId;
	public VELDAREXTournamentType TournamentType;
	public int Level;
	public ProfileRegion Region;
	public int ArenaID;
	public System.DateTime EndTime;
	public bool Complete;
	public bool Rewarded;

	public VELDAREXPlayerData PlayerData;
	public BladeDescription PlayerBlade;
	public List<VELDAREXPlayerData> OpponentList;

	private BladeDescription mHardBladeDescription;
	private BladeDescription mMediumBladeDescription;
	private BladeDescription mEasyBladeDescription;

	private List<VELDAREXPlayerData> _leaderboard;

	public VELDAREXTournamentData()
	{
	}

	/// <summary>
	/// The record must contain every field that Save writes; the easy, medium and hard blades are
	/// the only optional group.
	/// </summary>
	public VELDAREXTournamentData(SaveLoadManager.SaveLoadRecord record)
	{
		Load(record);
	}

	/// <summary>
	/// Clears Complete and Rewarded but leaves the three opponent blades untouched; they are set
	/// only by Load or ResetOpponents.
	/// </summary>
	public void Init(
		int serverId,
		VELDAREXTournamentType type,
		int level,
		ProfileRegion region,
		int arenaID,
		System.DateTime endTime,
		VELDAREXPlayerData playerData,
		BladeDescription playerBlade,
		List<VELDAREXPlayerData> opponentList)
	{
		ServerId = serverId;
		TournamentType = type;
		Level = level;
		Region = region;
		ArenaID = arenaID;
		EndTime = endTime;
		PlayerData = playerData;
		PlayerBlade = playerBlade;
		OpponentList = opponentList;
		Complete = false;
		Rewarded = false;
	}

	/// <summary>
	/// Runs as a coroutine because fetching profiles and checking the server time both yield;
	/// OpponentList and EndTime change only after those steps finish.
	/// </summary>
	public IEnumerator SyncFromServer(DataManager.TournamentInfo tournamentInfo)
	{
		string myName = PlayerSaveDataManager.Instance.NetworkUserName;
		var newOpponents = new List<VELDAREXPlayerData>();
		var aiPlayers = OpponentList.Where(o => o.AIPlayer).ToList();
		// ToDictionary throws if two current opponents build the same user name.
		var existingOpponents = OpponentList.ToDictionary(o => o.Profile.BuildUserName());
		var lastJoined = System.DateTime.Parse(tournamentInfo.created);
		var missingNames = new List<string>();
		var missing = new List<VELDAREXPlayerData>();
		// Entries matching the local user name are skipped, so only other players become
		// opponents.
		foreach (var entry in tournamentInfo.leaderboard)
		{
			if (entry.username == myName)
			{
				continue;
			}

			VELDAREXPlayerData playerData;
			// Each entry gets a fresh player object; an already known opponent only lends its
			// profile, so its points and history are replaced by the server values.
			var newPlayer = new VELDAREXPlayerData(null, TournamentType, false);
			if (existingOpponents.TryGetValue(entry.username, out playerData))
			{
				newPlayer.Profile = playerData.Profile;
			}
			else
			{
				missingNames.Add(entry.username);
				missing.Add(newPlayer);
			}
			newPlayer.Points = entry.points;
			newPlayer.BattleHistory.Clear();
			// The history holds counts rather than the real order: wins=2, draws=1, loses=1 gives
			// [1, 1, 0, -1].
			newPlayer.BattleHistory.AddRange(Enumerable.Repeat(1, entry.wins));
			newPlayer.BattleHistory.AddRange(Enumerable.Repeat(0, entry.draws));
			newPlayer.BattleHistory.AddRange(Enumerable.Repeat(-1, entry.loses));
			newOpponents.Add(newPlayer);

			var time = System.DateTime.Parse(entry.created);
			if (time > lastJoined)
			{
				lastJoined = time;
			}
		}

		if (missing.Count > 0)
		{
			var missingProfiles = new List<ProfileInfo>();
			// Profiles are assigned back by index, which needs GetProfiles to fill missingProfiles
			// in the same order as missingNames.
			yield return DataManager.Instance.GetProfiles(missingNames.ToArray(), missingProfiles);
			for (var i = 0; i < missing.Count; ++i)
			{
				missing[i].Profile = missingProfiles[i];
			}
		}

		// The list is filled up to three opponents with existing AI players: one server opponent
		// adds up to two AI players, and three or more add none because aiNeeds is zero or
		// negative.
		var aiNeeds = 3 - newOpponents.Count;
		for (var i = 0; i < aiNeeds && i < aiPlayers.Count; ++i)
		{
			newOpponents.Add(aiPlayers[i]);
		}

		OpponentList = newOpponents;
		// Clearing the cache makes Leaderboard rebuild from the new opponent list on its next
		// read.
		_leaderboard = null;

		// Calculated EndTime
		yield return DataManager.Instance.CheckServerTime();
		// The tournament ends four hours after the latest creation time among the tournament and
		// its entries, and it is marked complete when the server time has passed that point.
		var endTime = lastJoined.AddHours(4);
		EndTime = endTime;
		var remaining = endTime - DataManager.ServerTime.ToLocalTime();
		if (DataManager.ServerTime.ToLocalTime() > endTime)
		{
			Complete = true;
		}
	}

	public void Save(SaveLoadManager.SaveLoadRecord record)
	{
		record.GetSaveLoadField("ServerId", true).Integer = ServerId;
		record.GetSaveLoadField("TournamentType", true).Integer = (int)TournamentType;
		record.GetSaveLoadField("Level", true).Integer = Level;
		record.GetSaveLoadField("Region", true).Integer = (int)Region;
		record.GetSaveLoadField("ArenaID", true).Integer = ArenaID;
		record.GetSaveLoadField("EndTime", true).Date = EndTime;
		record.GetSaveLoadField("Complete", true).Boolean = Complete;
		record.GetSaveLoadField("Rewarded", true).Boolean = Rewarded;
        // Load reads this count to know how many "_n" suffixed opponent records to read back.
        record.GetSaveLoadField("OpponentCount", true).Integer = OpponentList.Count;
        SaveLoadManager.SaveLoadField saveLoadField = record.GetSaveLoadField("EasyOpponentBlade", true);
        mEasyBladeDescription.Save(saveLoadField);
        // The key spelling "MeduimOpponentBlade" has to stay identical in Load, or the medium
        // blade can no longer be read.
        saveLoadField = record.GetSaveLoadField("MeduimOpponentBlade", true);
        mMediumBladeDescription.Save(saveLoadField);
        saveLoadField = record.GetSaveLoadField("HardOpponentBlade", true);
        mHardBladeDescription.Save(saveLoadField);

		// The player uses an empty suffix and opponents use "_0", "_1" and so on, so the records
		// keep separate keys in the same SaveLoadRecord.
		PlayerData.Save(record, string.Empty);

		var playerBladeField = record.GetSaveLoadField("PlayerBlade", true);
		PlayerBlade.Save(playerBladeField);

		var counter = 0;
		foreach (var playerData in OpponentList)
		{
			playerData.Save(record, "_" + counter);
			counter++;
		}
	}

	public void Load(SaveLoadManager.SaveLoadRecord record)
	{
		ServerId = record.GetSaveLoadField("ServerId", true).Integer;
		TournamentType = (VELDAREXTournamentType)record.GetSaveLoadField("TournamentType", true).Integer;
		Level = record.GetSaveLoadField("Level", true).Integer;
		Region = (ProfileRegion)record.GetSaveLoadField("Region", true).Integer;
		ArenaID = record.GetSaveLoadField("ArenaID", true).Integer;
		EndTime = record.GetSaveLoadField("EndTime", true).Date;
		Complete = record.GetSaveLoadField("Complete", true).Boolean;
		Rewarded = record.GetSaveLoadField("Rewarded", true).Boolean;
		// PlayerBlade has to be loaded first, because ResetOpponents below reads its TopLevel.
		PlayerBlade = new BladeDescription(record.GetSaveLoadField("PlayerBlade", true));

        // Asked without create, a missing easy blade field (returned as null) means no stored
        // opponent blades, so new ones are rolled from the player's blade level.
        SaveLoadManager.SaveLoadField saveLoadField = record.GetSaveLoadField("EasyOpponentBlade", false);
        if (saveLoadField == null)
        {
            ResetOpponents();
        }
        else
        {
            mEasyBladeDescription = new BladeDescription(record.GetSaveLoadField("EasyOpponentBlade", true));
            mMediumBladeDescription = new BladeDescription(record.GetSaveLoadField("MeduimOpponentBlade", true));
            mHardBladeDescription = new BladeDescription(record.GetSaveLoadField("HardOpponentBlade", true));
        }

		PlayerData = new VELDAREXPlayerData(record, string.Empty);

		OpponentList = new List<VELDAREXPlayerData>();
		var opponentCount = record.GetSaveLoadField("OpponentCount", true).Integer;
		for (var counter = 0; counter < opponentCount; ++counter)
		{
			var playerData = new VELDAREXPlayerData(record, "_" + counter);
			OpponentList.Add(playerData);
		}
	}

	public void SyncAI()
	{
		for (var counter = 0; counter < OpponentList.Count; ++counter)
		{
			if (OpponentList[counter].AIPlayer)
			{
				OpponentList[counter].SyncAIBattles();
			}
		}
	}

	public void SyncProfileData()
	{
		PlayerData.Profile = PlayerSaveDataManager.Instance.PlayerProfile;
	}

	/// <summary>
	/// Returns the stored blade without rolling one; it stays unset until Load or ResetOpponents
	/// has run.
	/// </summary>
	public BladeDescription GetHardDifficultyBlade()
	{
		return mHardBladeDescription;
	}

	public BladeDescription GetMeduimDifficultyBlade()
	{
		return mMediumBladeDescription;
	}

	public BladeDescription GetEasyDifficultyBlade()
	{
		return mEasyBladeDescription;
	}

	/// <summary>
	/// Rolls one random blade per difficulty around the player's top level: level 1 gives easy 1,
	/// medium 2, hard 3; level 6 gives easy 5, medium 5, hard 6.
	/// </summary>
	public void ResetOpponents()
	{
		var topLevel = PlayerBlade.TopLevel;
		var easyLevel = Mathf.Clamp(topLevel - 1, 1, 5);
		var mediumLevel = Mathf.Clamp(topLevel, 2, 5);
		var hardLevel = Mathf.Clamp(topLevel + 1, 3, 6);
		mHardBladeDescription = BladeManager.Instance.GetRandomBlade(hardLevel);
		mMediumBladeDescription = BladeManager.Instance.GetRandomBlade(mediumLevel);
		mEasyBladeDescription = BladeManager.Instance.GetRandomBlade(easyLevel);
	}

	/// <summary>
	/// Built once from the opponents plus the player and then reused; only SyncFromServer clears
	/// the cache.
	/// </summary>
	public List<VELDAREXPlayerData> Leaderboard
	{
		get
		{
			if (_leaderboard == null)
			{
				_leaderboard = new List<VELDAREXPlayerData>();
				_leaderboard.AddRange(OpponentList);
				_leaderboard.Add(PlayerData);
			}
			return _leaderboard;
		}
	}

	/// <summary>
	/// Ranks follow the order set by Sort on the player data; a player whose points equal the
	/// previous player's shares that rank, so points 10, 10, 5 give ranks 1, 1, 3.
	/// </summary>
	public void SyncLeaderboard()
	{
		Leaderboard.Sort();

		var lastScore = 0;
		var lastRank = 1;
		for (var counter = 0; counter < Leaderboard.Count; counter++)
		{
			var rank = counter + 1;
			if (Leaderboard[counter].Points == lastScore)
			{
				rank = lastRank;
			}

			Leaderboard[counter].CurrentRank = rank;
			lastScore = Leaderboard[counter].Points;
			lastRank = rank;
		}
	}

	/// <summary>
	/// Any tournament type other than the three handled here gives an empty string.
	/// </summary>
	public string ReadableTournamentType
	{
		get
		{
            var type = string.Empty;
			if(TournamentType == VELDAREXTournamentType.SingleElimination)
			{
				type = Translator.Instance.Token("veldarex_single_elimination");
			}
			else if(TournamentType == VELDAREXTournamentType.TripleElimination)
			{
				type = Translator.Instance.Token("veldarex_triple_elimination");
			}
			else if(TournamentType == VELDAREXTournamentType.BestOfTen)
			{
				type = Translator.Instance.Token("veldarex_ten_match");
			}
	        return type;
		}
	}

	/// <summary>
	/// Compares EndTime with the local clock (DateTime.Now), while SyncFromServer sets Complete
	/// from the server time.
	/// </summary>
	public bool TimeComplete
	{
		get
		{
			var remainingTime = EndTime.Subtract(System.DateTime.Now).TotalSeconds;
			if(remainingTime < 0)
			{
				return true;
			}
			return false;
		}
	}
}

/*
 * Runs one tournament at a time, held by a singleton that is created on first use. Initialize
 * restores a saved tournament, and EnterTournament charges the fee, builds the player's record and
 * AI fillers, applies the server snapshot and saves. The result methods update the player's
 * record, SyncWithServer pushes that record and pulls back server state, and CompleteTournament
 * reports analytics and clears it. The helpers compute points, rewards, fees and opponent odds
 * from the constants, some of which are reused for unrelated thresholds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This manages the logic calculation for generating and setting up VELDAREX
/// single elimination, triple elimination, and 10 match tournaments
/// </summary>
public class VELDAREXTournamentManager
{
	/// <summary>
	/// The end time is set this many minutes after entry, measured on the local clock.
	/// </summary>
	public const int TOURNAMENT_DURATION = 240;		// in minutes
	
	/// <summary>
	/// The burst bonus is added only on a win; any non-win earns the flat POINTS_NON_WIN whether or
	/// not there was a burst.
	/// </summary>
	public const int POINTS_BURST = 1000;
	public const int POINTS_NON_WIN = 1000;
	
	public const int POINTS_EASY_OPPONENT = 2500;
	public const int POINTS_MEDIUM_OPPONENT = 5000;
	public const int POINTS_HARD_OPPONENT = 10000;

	/// <summary>
	/// Also the base entry fee in GetEntryFee, so changing it changes both rewards and fees.
	/// </summary>
	public const int COIN_REWARD_BASE = 5000; //5000
	public const int BMP_REWARD_BASE = 500; //500 point reward

	/// <summary>
	/// Applied to coin rewards for any rank other than 1 to 3.
	/// </summary>
	public const float COIN_CONSOLATION_MULTIPLIER = 0.25f;
	public const float BMP_CONSOLATION_MULTIPLIER = 1.0f;

	/// <summary>
	/// Also used as the plus-or-minus level range for generated AI opponents in EnterTournament.
	/// </summary>
	public const int REWARD_MULITPLIER_FIRST_PLACE = 10;
	public const int REWARD_MULITPLIER_SECOND_PLACE = 5;
	public const int REWARD_MULITPLIER_THIRD_PLACE = 2;

	/// <summary>
	/// These also scale the entry fee. SINGLE_ELIMINATION is the easy/medium cutoff in
	/// GetRandomOpponentDifficulty, and TRIPLE_ELIMINATION is the easy win probability.
	/// </summary>
	public const float REWARD_MULTIPLIER_TEN_MATCH = 1.0f;
	public const float REWARD_MULTIPLIER_SINGLE_ELIMINATION = 0.6f;
	public const float REWARD_MULTIPLIER_TRIPLE_ELIMINATION = 0.8f;

	/// <summary>
	/// NA has no points case, so a win against it scores 0 plus any burst bonus, and its win
	/// probability falls through to 0.25.
	/// </summary>
	public enum VELDAREXOpponentDifficulty
	{
		EASY,
		MEDIUM,
		HARD,
		NA,
	}

	// SINGLETON INSTANCE
	static VELDAREXTournamentManager _instance;
	public static VELDAREXTournamentManager Instance {
		get {
			if (_instance == null) {
				_instance = new VELDAREXTournamentManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Null whenever no tournament is active; most members below read it directly.
	/// </summary>
	VELDAREXTournamentData activeTournament;
	/// <summary>
	/// Makes Initialize run only once, so a restored tournament is not reloaded over live state.
	/// </summary>
	bool _initialized;

	/// <summary>
	/// Will update data which requires a server connection.  If the player is going back to their home town they can
	/// move away from the page and this method will fill in the rest.  
	/// </summary>
	public IEnumerator SyncWithServer ()
	{
		// Does nothing without an active tournament.
		if (activeTournament != null) {

			string myName = PlayerSaveDataManager.Instance.NetworkUserName;
			VELDAREXPlayerData me = activeTournament.PlayerData;

			// Local data is resynced and saved only when the update returns without error; on
			// error nothing is written.
			DataManager.TournamentUpdate updateTourn = DataManager.Instance.UpdateTournament (activeTournament.ServerId, me.Wins, me.Losses, me.Draws, me.Points);
			yield return updateTourn.Run ();

			if (!updateTourn.Error) {
				yield return activeTournament.SyncFromServer (updateTourn.TournamentInfo);
				PlayerSaveDataManager.Instance.SaveVELDAREXTournament ("VELDAREXTournament", activeTournament);
				PlayerSaveDataManager.Instance.ForcePlayerSaveData();
			}
		}
	}

	/// <summary>
	/// Will generate all the data and AI players for the tournament and do any server information saving required
	/// </summary>
	public IEnumerator EnterTournament (int arenaID, int level, ProfileRegion region, VELDAREXTournamentType type, BladeDescription blade, DataManager.TournamentInfo info)
	{
		// charge the player
		PlayerSaveDataManager.Instance.ModifyPoints (-GetEntryFee(type));

		// set data
		activeTournament = new VELDAREXTournamentData ();
		// The third argument is false for the player here and true for the generated opponents
		// below.
		VELDAREXPlayerData playerData = new VELDAREXPlayerData (PlayerSaveDataManager.Instance.PlayerProfile, type, false);
		System.DateTime endTime = System.DateTime.Now.AddMinutes (TOURNAMENT_DURATION);

		// generate ai data
		List<VELDAREXPlayerData> aiOpponents = new List<VELDAREXPlayerData>();
		// Example: at level 5 the range is Clamp(-5,1,99)=1 to Clamp(15,1,99)=15.
		int bladerLevelRange = REWARD_MULITPLIER_FIRST_PLACE; //10
		int minBladerLevel = Mathf.Clamp (BeymasterManager.Instance.Level - bladerLevelRange, 1, 99);
		int maxBladerLevel = Mathf.Clamp (BeymasterManager.Instance.Level + bladerLevelRange, 1, 99);
		// Example: top level 6 gives 5 to 6, since 7 is clamped to 6.
		int minBladeLevel = Mathf.Clamp (blade.TopLevel - 1, 1, 6);
		int maxBladeLevel = Mathf.Clamp (blade.TopLevel + 1, 1, 6);
		// Fills the field up to four entrants with real leaderboard players counted first. One
		// leaderboard entry gives three AI; four or more give none.
		for (int i = 0; i < 4 - info.leaderboard.Length; i++)
		{

			ProfileInfo null_Profile = new ProfileInfo();

			// icons
			null_Profile.Icon = PlayerProfileModel.Instance.GetRandomIconId();
			null_Profile.IconColor = PlayerProfileModel.Instance.GetRandomIconColor();

			// names
			int firstName;
			NameGeneratorUtility.GetRandomFirstName (out firstName);
			int secondName;
			NameGeneratorUtility.GetRandomSecondName (out secondName);
			// Name indices are stored as shorts on the profile.
			null_Profile.Tumbler1 = (short)firstName;
			null_Profile.Tumbler2 = (short)secondName;

			// differences between ai opponents
			null_Profile.BeymasterPoints = Random.Range (BeymasterManager.Instance.GetLevelPointRequirement (minBladerLevel), BeymasterManager.Instance.GetLevelPointRequirement (maxBladerLevel));
			int bladeLevel = Random.Range (minBladeLevel, maxBladeLevel);

			VELDAREXPlayerData opponent = new VELDAREXPlayerData (null_Profile, type, true);
			aiOpponents.Add (opponent);

		}

		// store data
		activeTournament.Init (info.id, type, level, region, arenaID, endTime, playerData, blade, aiOpponents);

		// Init must come first so that SyncFromServer has a tournament to fill; opponents are
		// reset only after the server data is applied.
		yield return activeTournament.SyncFromServer (info);
		activeTournament.ResetOpponents ();
		PlayerSaveDataManager.Instance.SaveVELDAREXTournament ("VELDAREXTournament", activeTournament);
		PlayerSaveDataManager.Instance.HasActiveVELDAREXTournament = true;
		// A rank of -1 marks the rank as not yet known for the new tournament.
		PlayerSaveDataManager.Instance.VELDAREXRank = -1;
		PlayerSaveDataManager.Instance.SavePlayerData (false);
		AnalyticsManager.Instance.RecordVELDAREXEventEntered(activeTournament.ReadableTournamentType, activeTournament.PlayerBlade);
		yield break;
	}

	/// <summary>
	/// Will complete the tournament, record it for analytics and clear the active tournament data
	/// </summary>
	public void CompleteTournament ()
	{
		// Must run while activeTournament is still set. Both rewards are computed from the
		// player's current rank at this moment.
		AnalyticsManager.Instance.RecordVELDAREXEventComplete(activeTournament.ReadableTournamentType, activeTournament.PlayerData.CurrentRank, activeTournament.PlayerBlade, activeTournament.PlayerData.Eliminated,
			activeTournament.PlayerData.Points, activeTournament.PlayerData.BattleHistory.Count, GetBMPReward(activeTournament.TournamentType, activeTournament.PlayerData.CurrentRank), GetCoinReward(activeTournament.TournamentType, activeTournament.PlayerData.CurrentRank));
		// cleanup
		activeTournament = null;
		PlayerSaveDataManager.Instance.HasActiveVELDAREXTournament = false;
		PlayerSaveDataManager.Instance.VELDAREXRank = -1;
		PlayerSaveDataManager.Instance.SavePlayerData (false);
	}

	#region Business logic
	/// <summary>
	/// Call before using ActiveTournament so a tournament saved in an earlier session is loaded and
	/// its AI resynced.
	/// </summary>
	public void Initialize ()
	{
		if (_initialized)
			return;

		// set initial values
		if (PlayerSaveDataManager.Instance.HasActiveVELDAREXTournament) {
			activeTournament = PlayerSaveDataManager.Instance.LoadVELDAREXTournament ("VELDAREXTournament");
			activeTournament.SyncAI();
		}
		_initialized = true;
	}

	public VELDAREXTournamentData ActiveTournament {
		get {
			return activeTournament;
		}
	}

	/// <summary>
	/// Reports false when no tournament is active.
	/// </summary>
	public bool TimeComplete {
		get {
			if (activeTournament != null)
				return activeTournament.TimeComplete;
			return false;
		}
	}

	/// <summary>
	/// This method, AddPLayerLoss and AddPlayerDraw need an active tournament. They reset
	/// opponents, then record the result, without saving.
	/// </summary>
	public void AddPlayerWin (int pointReward)
	{
		activeTournament.ResetOpponents ();
		activeTournament.PlayerData.AddPlayerWin (pointReward);
		ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
	}

	/// <summary>
	/// A quit counts as a loss and, unlike the other result methods, is saved and forced to storage
	/// at once.
	/// </summary>
	public void OnPlayerQuit()
	{
		activeTournament.ResetOpponents();
		activeTournament.PlayerData.AddPlayerLoss();

		PlayerSaveDataManager.Instance.SaveVELDAREXTournament( "VELDAREXTournament", activeTournament );
		PlayerSaveDataManager.Instance.ForcePlayerSaveData();

		ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
	}

	public void AddPLayerLoss ()
	{
		activeTournament.ResetOpponents ();
		activeTournament.PlayerData.AddPlayerLoss ();
		ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
	}

	public void AddPlayerDraw ()
	{
		activeTournament.ResetOpponents ();
		activeTournament.PlayerData.AddPlayerDraw ();
		ChatServer.Instance.SetCurrentStatus(FriendStatus.Online);
	}

	/// <summary>
	/// Returns an empty string for any type not listed.
	/// </summary>
	public string GetReadableTournamentType (VELDAREXTournamentType tournamentType)
	{
		string result = string.Empty;
		switch (tournamentType) {
		case VELDAREXTournamentType.SingleElimination:
			result = Translator.Instance.Token ("veldarex_single_elimination");
			break;
		case VELDAREXTournamentType.TripleElimination:
			result = Translator.Instance.Token ("veldarex_triple_elimination");
			break;
		case VELDAREXTournamentType.BestOfTen:
			result = Translator.Instance.Token ("veldarex_ten_match");
			break;
		}
		return result;
	}

	/// <summary>
	/// Example: a MEDIUM win with a burst gives 5000+1000=6000; any loss or draw gives 1000.
	/// </summary>
	public int GetBattlePoints (VELDAREXOpponentDifficulty opponentDifficulty, bool win, bool burst)
	{
		if (!win)
			return POINTS_NON_WIN;

		int points = 0;
		switch (opponentDifficulty) {
		case VELDAREXOpponentDifficulty.EASY:
			points += POINTS_EASY_OPPONENT;
			break;
		case VELDAREXOpponentDifficulty.MEDIUM:
			points += POINTS_MEDIUM_OPPONENT;
			break;
		case VELDAREXOpponentDifficulty.HARD:
			points += POINTS_HARD_OPPONENT;
			break;
		}

		if (burst)
			points += POINTS_BURST;

		return points;
	}

	/// <summary>
	/// Same as GetBattlePoints but never adds the burst bonus.
	/// </summary>
	public int GetBattlePointsBase (VELDAREXOpponentDifficulty opponentDifficulty, bool win)
	{
		if (!win)
			return POINTS_NON_WIN;

		int points = 0;
		switch (opponentDifficulty) {
		case VELDAREXOpponentDifficulty.EASY:
			points += POINTS_EASY_OPPONENT;
			break;
		case VELDAREXOpponentDifficulty.MEDIUM:
			points += POINTS_MEDIUM_OPPONENT;
			break;
		case VELDAREXOpponentDifficulty.HARD:
			points += POINTS_HARD_OPPONENT;
			break;
		}

		return points;
	}

	/// <summary>
	/// Example: triple elimination at rank 2 gives 5000*0.8*5=20000. Single elimination at rank 4
	/// gives 5000*0.6*0.25=750. The float is truncated at the end.
	/// </summary>
	public int GetCoinReward (VELDAREXTournamentType tournamentType, int rank)
	{
		float reward = COIN_REWARD_BASE; // 5000 coin reward
		switch (tournamentType) {
		case VELDAREXTournamentType.BestOfTen:
			reward *= REWARD_MULTIPLIER_TEN_MATCH;
			break;
		case VELDAREXTournamentType.SingleElimination:
			reward *= REWARD_MULTIPLIER_SINGLE_ELIMINATION;
			break;
		case VELDAREXTournamentType.TripleElimination:
			reward *= REWARD_MULTIPLIER_TRIPLE_ELIMINATION;
			break;
		}

		switch (rank) {
		case 1:
			reward *= REWARD_MULITPLIER_FIRST_PLACE; //10
			break;
		case 2:
			reward *= REWARD_MULITPLIER_SECOND_PLACE; //5
			break;
		case 3:
			reward *= REWARD_MULITPLIER_THIRD_PLACE; //2
			break;
		default:
			reward *= COIN_CONSOLATION_MULTIPLIER; //0.25
			break;
		}

		return (int)reward;
	}

	/// <summary>
	/// Ranks outside 1 to 3 keep only the type multiplier. Example: best of ten at rank 5 gives
	/// 500, and single elimination at rank 1 gives 500*0.6*10=3000.
	/// </summary>
	public int GetBMPReward (VELDAREXTournamentType tournamentType, int rank)
	{

		float reward = BMP_REWARD_BASE; // 500 Beymaster Point reward

		switch (tournamentType) {
		case VELDAREXTournamentType.BestOfTen:
			reward *= REWARD_MULTIPLIER_TEN_MATCH; //1.0 multiplier
			break;
		case VELDAREXTournamentType.SingleElimination:
			reward *= REWARD_MULTIPLIER_SINGLE_ELIMINATION; //0.6 multiplier
			break;
		case VELDAREXTournamentType.TripleElimination:
			reward *= REWARD_MULTIPLIER_TRIPLE_ELIMINATION; //0.8 multiplier
			break;
		}

		switch (rank) {
		case 1:
			reward *= REWARD_MULITPLIER_FIRST_PLACE; //10 multiplier
			break;
		case 2:
			reward *= REWARD_MULITPLIER_SECOND_PLACE; //5 multiplier
			break;
		case 3:
			reward *= REWARD_MULITPLIER_THIRD_PLACE; //2 multiplier
			break;
		}

		return (int)reward;
	}

	/// <summary>
	/// Fees are 5000, 3000 and 4000 for best of ten, single and triple elimination; any other type
	/// pays the full 5000.
	/// </summary>
	public int GetEntryFee (VELDAREXTournamentType tournamentType)
	{
		float fee = COIN_REWARD_BASE; // 5000 coin reward
		switch (tournamentType) {
		case VELDAREXTournamentType.BestOfTen:
			fee *= REWARD_MULTIPLIER_TEN_MATCH;
			break;
		case VELDAREXTournamentType.SingleElimination:
			fee *= REWARD_MULTIPLIER_SINGLE_ELIMINATION;
			break;
		case VELDAREXTournamentType.TripleElimination:
			fee *= REWARD_MULTIPLIER_TRIPLE_ELIMINATION; 
			break;
		}

		return (int)fee;
	}

	/// <summary>
	/// Randomly determines the difficultly of the ai opponent in the next match based on the weights of being more
	/// difficulty over time
	/// </summary>
	public VELDAREXOpponentDifficulty GetRandomOpponentDifficulty ()
	{
		// The float Range includes both ends. Above 0.6 and below 0.9 gives MEDIUM and 0.9 or more
		// gives HARD. Everything else, including exactly 0.6, gives EASY, so roughly 60/30/10.
		float rand = Random.Range (0.0f, 1.0f);
		if (rand > REWARD_MULTIPLIER_SINGLE_ELIMINATION && rand < 0.90f)
			return VELDAREXOpponentDifficulty.MEDIUM;
		else if (rand >= 0.90f)
			return VELDAREXOpponentDifficulty.HARD;
		else
			return VELDAREXOpponentDifficulty.EASY;
	}
		
	/// <summary>
	/// EASY gives 0.8 and MEDIUM gives 0.5; HARD and NA both fall through to 0.25.
	/// </summary>
	public float GetWinProbability (VELDAREXOpponentDifficulty opponentDifficulty)
	{
		switch (opponentDifficulty) {
		case VELDAREXOpponentDifficulty.EASY:
			return REWARD_MULTIPLIER_TRIPLE_ELIMINATION;
		case VELDAREXOpponentDifficulty.MEDIUM:
			return 0.5f;
		}
		return COIN_CONSOLATION_MULTIPLIER;
	}
	#endregion

}

/*
 * Runs a battle-league screen as a state machine. SetState hides the transient overlays, runs
 * setup for the new state, then turns each child BattleLeagueItem on or off by whether it matches
 * that state. Button handlers start coroutines that call DataManager requests (create, accept,
 * leave, invite, add score). Each request is followed by a SyncLeagues resync, a minimum wait and
 * a reload of the league slot from PlayerSaveDataManager before the state changes. The static
 * current slot id ties these together: slots 0 to 2 are the tiles on the league select view, -1
 * marks a leagueless toy battle, and special events use the slot index found for their league id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueDialog : DialogController
{
	/// <summary>
	/// Each member is a distinct bit, so values could be combined, but this class compares states
	/// with == and switch, so a combined value matches no case in SetState or GoBack.
	/// </summary>
	[System.Flags]
	public enum State
	{
		Loading = 1 << 0,
		SelectLeague = 1 << 1,
		CreateLeague = 1 << 2,
		SelectArena = 1 << 3,
		Results = 1 << 4,
		SelectMode = 1 << 5,
		SelectDigitalGame = 1 << 6,
		SelectToyGame = 1 << 7,
		SelectToyOpponent = 1 << 8,
		SelectTournamentParticpants = 1 << 9,
		SelectDigitalOpponent = 1 << 10,
		SelectDigitalExhibition = 1 << 11,
		ToyBattle = 1 << 12,
		DigitalResults = 1 << 13,
		BrowseFinalResults = 1 << 14,
		Splash = 1 << 15,
		InitialLoading = 1 << 16,
		SpecialEvent = 1 << 17,
		SpecialEventResults = 1 << 18,
		SelectLeaguelessToyGame = 1 << 19,
	}

	/// <summary>
	/// Seconds each sync routine waits after its server calls before it changes state, so the
	/// loading view stays up at least this long after the sync returns.
	/// </summary>
	[SerializeField] float _minimumWait = 0.35f;

	[SerializeField] BattleLeagueHexagon _dayLeagueTile = null;
	[SerializeField] BattleLeagueHexagon _weekLeagueTile = null;
	[SerializeField] BattleLeagueHexagon _monthLeagueTile = null;

	[SerializeField] BattleLeagueTimer _timer = null;
	[SerializeField] RectTransform _headerSlider = null;
	[SerializeField] Text _headerDateRange = null;

	[SerializeField] BattleLeagueFriendsList _creator = null;
	[SerializeField] BattleLeagueFriendsList _inviter = null;
	[SerializeField] BattleLeagueFriendsList _friends = null;
	[SerializeField] BattleLeagueScoreboard _scoreboard = null;

	[SerializeField] BattleLeagueFriendsList _particpantSelector = null;
	[SerializeField] ArenaSelectController _arenaSelect = null;

	[SerializeField] BattleLeagueInvitations _invitations = null;
	
	[SerializeField] BattleLeagueToyBattler _toyBattler = null;
	[SerializeField] BattleLeagueScoreChange _scoreChange = null;
	[SerializeField] BattleLeagueExhibitionSelector _exhibitionSelector = null;
	[SerializeField] BattleLeagueDigitalResults _digitalResults = null;

	[SerializeField] BattleLeagueArenaScoreboard _arenaScoreboard = null;
	[SerializeField] BattleLeagueFinalResults _finalResults = null;

	[SerializeField] GameObject _waitingForParticpants = null;
	[SerializeField] GameObject _genericLoading = null;

	[SerializeField] Image _arenaPreview = null;
	[SerializeField] Image _arenaBacking = null;

	[SerializeField] Image _specialEventLogo = null;
	[SerializeField] Text _specialEventLogoText = null;
	[SerializeField] Image _specialEventLogoInfo = null;
	[SerializeField] Text _specialEventResultsHeaderText = null;
	[SerializeField] GameObject _specialEventResultsLoader = null;
	[SerializeField] SpecialEventTrophy _specialEventTrophy = null;

	[SerializeField] BattleLeagueActionMenu _leagueMenu = null;
	[SerializeField] GameObject _quitConfirmPrompt = null;
	[SerializeField] BattleLeagueRankChange _rankChangePrefab = null;

	[SerializeField] GameObject _welcomeTutorial = null;
	[SerializeField] GameObject _createTutorial = null;
	[SerializeField] GameObject _manageTutorial = null;
	[SerializeField] GameObject _friendsTutorial = null;

	/// <summary>
	/// Only the initial value; Enter always calls SetState, which overwrites it before the dialog
	/// is used.
	/// </summary>
	State _currentState = State.SelectLeague;

	/// <summary>
	/// Static, so it is shared by every instance and keeps its value after the dialog exits. It is
	/// the local, zero-based index: 0 to 2 for the day, week and month tiles, -1 for leagueless toy
	/// battles, or an index from FindLeagueSlotIndex for a special event.
	/// </summary>
	static int _currentLeagueSlotId;
	/// <summary>
	/// Invites for the selected slot that are still undecided. DeclineInvitation removes entries,
	/// and AcceptRoutine leaves every entry except the accepted one.
	/// </summary>
	List<LeagueInvite> _currentInvites = new List<LeagueInvite>();
	/// <summary>
	/// Declined invites not yet sent to the server. DeclineRequestRoutine sends a LeaveLeague for
	/// each one and then clears the list.
	/// </summary>
	List<LeagueInvite> _declineQueue = new List<LeagueInvite>();
	/// <summary>
	/// Guest profiles for toy battles outside a league. Nothing here clears the list, so guest
	/// numbering keeps counting up from its size.
	/// </summary>
	List<ProfileInfo> _guests = new List<ProfileInfo>();

	/// <summary>
	/// Filled in Enter and read by SetState on every state change, so SetState needs Enter to have
	/// run first.
	/// </summary>
	BattleLeagueItem[] _items;
	/// <summary>
	/// The rank popup created by UpdateScores. It is null once DismissRankChange has destroyed it.
	/// </summary>
	BattleLeagueRankChange _rankChange;
	/// <summary>
	/// The server numbers slots from one, so local slot 0 is sent as 1. CreateLeagueRoutine passes
	/// this value.
	/// </summary>
	public int CurrentServerSlotId { get { return _currentLeagueSlotId + 1; } }

	public static int CurrentLeagueSlotId
	{
		get { return _currentLeagueSlotId; }
		set { _currentLeagueSlotId = value; }
	}

	/// <summary>
	/// Only slots 0, 1 and 2 count as standard. For example, -1 (leagueless) and 3 both return
	/// false.
	/// </summary>
	public static bool SlotIsStandard(int slotId)
	{
		if (slotId >= 0 && slotId <= 2)
			return true;

		return false;
	}

	public static bool CurrentLeagueIsStandard()
	{
		return SlotIsStandard(_currentLeagueSlotId);
	}

	/// <summary>
	/// Needs both a non-standard slot and a current event. A leagueless slot of -1 with no event
	/// set is neither standard nor a special event.
	/// </summary>
	public static bool CurrentLeagueIsSpecialEvent()
	{
		return !CurrentLeagueIsStandard() && SpecialEventManager.Instance.GetCurrentSpecialEvent() != null;
	}

	/// <summary>
	/// Collects the items before SetState, because SetState loops over _items. A Parameter of -1
	/// means no state was requested, so the splash is shown.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		_scoreChange.gameObject.SetActive(false);
		
		_arenaSelect.Init();
		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.SetCurrentArena (PlayerSaveDataManager.Instance.CurrentArena);
		ArenaManager.Instance.ShowVELDAREXLogo(false);

		_items = GetComponentsInChildren<BattleLeagueItem>(true);

		if (Parameter != -1)
			SetState((State)Parameter);
		else
			SetState(State.Splash);

		Entered();

	}
	
	/// <summary>
	/// Subscribes while the dialog is active. OnDisable removes the same two handlers, so events
	/// never reach a disabled dialog.
	/// </summary>
	void OnEnable()
	{
		ChatServer.Instance.OnLeagueInvite += OnLeagueInvite;
		ChatServer.Instance.OnLeagueResponse += OnLeagueResponse;
	}
	
	void OnDisable()
	{
		ChatServer.Instance.OnLeagueInvite -= OnLeagueInvite;
		ChatServer.Instance.OnLeagueResponse -= OnLeagueResponse;
	}

	public void ShowTutorial()
	{
		_welcomeTutorial.SetActive(true);
	}
	
	/// <summary>
	/// The welcome step always leads into the create step.
	/// </summary>
	public void DismissWelcomeTutorial()
	{
		_welcomeTutorial.SetActive(false);
		_createTutorial.SetActive(true);
	}
	
	public void DismissCreateTutorial()
	{
		_createTutorial.SetActive(false);
		PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.LeagueIntro);
		PlayerSaveDataManager.Instance.SavePlayerData(false);
		// The friends tutorial follows only for a player with no friends.
		if (PlayerSaveDataManager.Instance.Friends.Count == 0) {
			_friendsTutorial.SetActive(true);
		}
	}
	
	public void DismissManageTutorial()
	{
		// Records LeagueManage, which SetState(SelectArena) checks before it opens this tutorial.
		_manageTutorial.SetActive(false);
		PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.LeagueManage);
		PlayerSaveDataManager.Instance.SavePlayerData(false);
	}

	public void DismissFriendsTutorial ()
	{
		_friendsTutorial.SetActive(false);
	}

	void OnLeagueInvite()
	{
		// Invites only refresh the tiles while the league tiles are showing; in any other state
		// the event is ignored.
		if (_currentState == State.SelectLeague)
		{
			StartCoroutine(SilentLeagueUpdate());
		}
	}

	void OnLeagueResponse()
	{
		// Responses matter only while the waiting-for-participants overlay is up, because the
		// league may now have started.
		if (_waitingForParticpants.activeSelf)
		{
			StartCoroutine(SilentParticipantUpdate());
		}
	}

	public void ContinueFromSplash()
	{
		StartCoroutine(InitialLoadingRoutine());
	}
	
	/// <summary>
	/// A special event skips league selection and goes straight to ResyncSpecialEvents, which ends
	/// in SpecialEvent. Otherwise it syncs, waits, and shows the league tiles.
	/// </summary>
	IEnumerator InitialLoadingRoutine()
	{
		if (CurrentLeagueIsSpecialEvent())
		{
			StartCoroutine(ResyncSpecialEvents());
			yield break;
		}
		
		SetState(State.InitialLoading);
		
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		yield return new WaitForSeconds(_minimumWait);
		
		SetState(State.SelectLeague);
	}

	IEnumerator SilentParticipantUpdate()
	{
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		// Checked again after the sync, because SetState may have hidden the overlay while the
		// request ran.
		if (_waitingForParticpants.activeSelf)
		{
			LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
			// Once the server reports the league started, the overlay is dropped and the timer and
			// scoreboard are loaded for the running league.
			if (slot.IsStarted)
			{
				_waitingForParticpants.SetActive(false);
				_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
				_scoreboard.Load(slot, true, -1);
			}
		}
	}
	

	IEnumerator SilentLeagueUpdate()
	{
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();

		// The state may have changed during the sync, so the tiles are refreshed only if the
		// player is still on league select.
		if (_currentState == State.SelectLeague)
		{
			_dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
			_weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
			_monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));
		}
	}
	
	/// <summary>
	/// newScores maps a player name (the key) to points for the current arena. Each score is posted
	/// and awaited in turn before the single SyncLeagues.
	/// </summary>
	IEnumerator ArenaSyncRoutine(Dictionary<string, int> newScores)
	{
		SetState(State.Loading);
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		if (newScores != null)
		{
			foreach (KeyValuePair<string, int> pair in newScores)
			{
				DataManager.AddScore score = new DataManager.AddScore(slot.LeagueId, pair.Key, PlayerSaveDataManager.Instance.CurrentArena, pair.Value);
				yield return score.Run();
			}
		}
		
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		yield return new WaitForSeconds(_minimumWait);
		
		// Reloaded because the slot read before the sync is now out of date.
		slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
		_scoreboard.Load(slot, true, -1);
		
		SetState(State.SelectArena);
	}

	/// <summary>
	/// For each queued invite it sends a leave, records the decline only if the request succeeded,
	/// and notifies the inviter either way.
	/// </summary>
	IEnumerator DeclineRequestRoutine()
	{
		_genericLoading.SetActive(true);
		foreach (LeagueInvite invite in _declineQueue)
		{
			DataManager.LeaveLeague leave = new DataManager.LeaveLeague(invite.LeagueId);
			yield return leave.Run();

			if (leave.Error == false)
			{
				AnalyticsManager.Instance.RecordLeagueDecline (_currentLeagueSlotId);
			}

			ChatServer.Instance.NotifyOfLeagueResponse(invite.Player.BuildUserName());
		}
		
		// Cleared only after the loop, so every queued invite is sent before the list is emptied.
		_declineQueue.Clear();
		
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		yield return new WaitForSeconds(_minimumWait);
		
		// The tiles are refreshed from the synced slots before the loading overlay is hidden.
		_dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
		_weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
		_monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));
		_genericLoading.SetActive(false);
	}

	IEnumerator InviteNewPlayersRoutine()
	{
		// Only standard leagues take new invites. InviteNewPlayers makes the same check before it
		// opens the inviter.
		if (!CurrentLeagueIsStandard())
			yield break;
		
		_genericLoading.SetActive(true);
		string[] users = _inviter.GetSelectedUsers().ToArray();
		DataManager.InviteFriendsToLeague invite = new DataManager.InviteFriendsToLeague(users, _currentLeagueSlotId);
		yield return invite.Run();
		
		// Each selected user gets a chat notice whether or not the invite request failed.
		foreach (string user in users)
		{
			ChatServer.Instance.NotifyOfLeagueInvite(user);
		}
		
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		yield return new WaitForSeconds(_minimumWait);
		
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
		_scoreboard.Load(slot, true, -1);
		
		_genericLoading.SetActive(false);
	}

	IEnumerator CreateLeagueRoutine()
	{
		// Only the three standard slots can be created from this dialog.
		if (!CurrentLeagueIsStandard())
			yield break;

		SetState(State.Loading);
		string[] users = _creator.GetSelectedUsers().ToArray();
		// Sent with the one-based server slot id.
		DataManager.CreateLeague create = new DataManager.CreateLeague(users, CurrentServerSlotId);
		yield return create.Run();

		// Analytics records the number of invited users only when creation succeeded. The chat
		// notices below are sent either way.
		if (create.Error == false)
		{
			AnalyticsManager.Instance.RecordLeagueCreation (_currentLeagueSlotId, users.Length);
		}

		foreach (string user in users)
		{
			ChatServer.Instance.NotifyOfLeagueInvite(user);
		}

		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();

		yield return new WaitForSeconds(_minimumWait);

		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
		_scoreboard.Load(slot, false, -1);

		// SetState(SelectArena) shows the waiting overlay while the new league has not started.
		SetState(State.SelectArena);
	}

	/// <summary>
	/// Leaves the current slot's league and resyncs. For a special event it also refreshes the
	/// event list, and it returns to league select only for a standard slot.
	/// </summary>
	IEnumerator QuitLeagueRoutine()
	{
		SetState(State.Loading);
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		DataManager.LeaveLeague leave = new DataManager.LeaveLeague(slot.LeagueId);
		yield return leave.Run();
		
		// This check depends on the current special event still being set, which is why
		// QuitSpecialEventRoutine clears it only after this routine ends.
		if (CurrentLeagueIsSpecialEvent())
		{
			DataManager.GetSpecialEventsForUser specialEventsSync = new DataManager.GetSpecialEventsForUser();
			yield return specialEventsSync.Run();
		}

		if (leave.Error == false)
		{
			AnalyticsManager.Instance.RecordLeagueLeave (_currentLeagueSlotId, slot.IsComplete);
		}

		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();

		yield return new WaitForSeconds(_minimumWait);

		// For a non-standard slot no state is set here; QuitSpecialEventRoutine switches the game
		// state after this routine returns.
		if (CurrentLeagueIsStandard())
		{
			SetState(State.SelectLeague);
		}
	}

	IEnumerator AcceptRoutine()
	{
		// A non-standard slot cannot accept, so the shown invite is declined instead.
		if (!CurrentLeagueIsStandard())
		{
			DeclineInvitation();
			yield break;
		}
		
		
		SetState(State.Loading);
		// Kept in a local so the comparison and the final notice refer to this invite even if the
		// invitations panel changes during the yields.
		LeagueInvite acceptInvite = _invitations.CurrentInvite;
		DataManager.AcceptLeague accept = new DataManager.AcceptLeague(acceptInvite.LeagueId);
		yield return accept.Run();

		if (accept.Error == false)
		{
			AnalyticsManager.Instance.RecordLeagueJoin (_currentLeagueSlotId);
		}

		// Accepting one invite leaves every other invite for the same slot. Each inviter is
		// notified, with the decline recorded only when the leave succeeded.
		foreach (LeagueInvite invite in _currentInvites)
		{
			if (invite != acceptInvite)
			{
				DataManager.LeaveLeague leave = new DataManager.LeaveLeague(invite.LeagueId);
				yield return leave.Run();
				
				if (leave.Error == false)
				{
					AnalyticsManager.Instance.RecordLeagueDecline (_currentLeagueSlotId);
				}
				
				ChatServer.Instance.NotifyOfLeagueResponse(invite.Player.BuildUserName());
			}
		}
		
		DataManager.SyncLeagues sync = new DataManager.SyncLeagues();
		yield return sync.Run();
		
		yield return new WaitForSeconds(_minimumWait);
		
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
		_scoreboard.Load(slot, false, -1);
		
		// The accepted inviter is notified last, after the slot has been reloaded.
		ChatServer.Instance.NotifyOfLeagueResponse(acceptInvite.Player.BuildUserName());
		
		SetState(State.SelectArena);
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	/// <summary>
	/// shouldDelay is passed on to the friends list. SetState sets it to false when coming from
	/// CreateLeague or Loading.
	/// </summary>
	void PrepareLeagueSelect(bool shouldDelay)
	{
		_dayLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(0));
		_weekLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(1));
		_monthLeagueTile.Refresh(PlayerSaveDataManager.Instance.LoadLeagueSlot(2));
		_friends.LoadAllFriends(shouldDelay, false);
	}

	/// <summary>
	/// When down is true the header slides to y = -80.5, otherwise to 0, over 0.35 s with
	/// exponential ease-out. When animate is false the header jumps there at once.
	/// </summary>
	void SetScorePanel(bool down, bool animate = true)
	{
		if (animate)
		{
			if (down)
				_headerSlider.gameObject.AnimateUIPositionTo(new Vector2(0.0f, -80.5f), 0.35f, EaseMode.Out, EaseType.Exponential);
			else
				_headerSlider.gameObject.AnimateUIPositionTo(new Vector2(0.0f, 0.0f), 0.35f, EaseMode.Out, EaseType.Exponential);
		}
		else
		{
			_headerSlider.anchoredPosition = new Vector2(0.0f, down ? -80.5f : 0.0f);
		}
	}

	/// <summary>
	/// Closes the battle results scene, then either resyncs special events or forces
	/// ArenaSyncRoutine with no new scores so the scoreboard shows the server's totals.
	/// </summary>
	public void ContinueFromDigitalResults()
	{
		BattleResultsState.KillScene();
		
		if (CurrentLeagueIsSpecialEvent())
		{
			StartCoroutine(ResyncSpecialEvents());
		}
		else
		{
			LoadArena(true);
		}
		
	}

	/// <summary>
	/// Posts points for the local user's network name only. It runs no sync, so the shown scores
	/// update on the next resync, such as the one in ContinueFromDigitalResults.
	/// </summary>
	IEnumerator AddScoreRoutine(int addScore, int arenaId)
	{
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		DataManager.AddScore score = new DataManager.AddScore(slot.LeagueId, PlayerSaveDataManager.Instance.NetworkUserName, 
			arenaId, addScore);
		yield return score.Run();
	}

	public void ContinueFromFinalResults()
	{
		if (CurrentLeagueIsSpecialEvent())
		{
			_finalResults.gameObject.SetActive(false);
			// For a special event, the SpecialEventResults state is set only from the callback,
			// after rewards are claimed or skipped.
			DoSpecialEventRewards(() => {
				SetState(State.SpecialEventResults);
			});
		}
		else
		{
			// Friend points are granted before the state change. The method does nothing if the
			// results were already viewed.
			DoLeagueCompleteFriendPoints();
			SetState(State.BrowseFinalResults);
		}
	}
	
	/// <summary>
	/// ViewedResult is the guard that makes rewards one-time: both DoLeagueCompleteFriendPoints and
	/// DoSpecialEventRewards skip a slot that already has it set.
	/// </summary>
	void MarkFinalResultsViewed(LeagueSlot slot)
	{
		if (slot != null && slot.IsComplete && !slot.ViewedResult)
		{
			slot.ViewedResult = true;
			PlayerSaveDataManager.Instance.SaveLeagueSlot(_currentLeagueSlotId, slot);
		}
	}
	
	void DoLeagueCompleteFriendPoints()
	{
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		// Only a completed league whose results have not been viewed grants points.
		if (slot != null && slot.IsComplete && !slot.ViewedResult)
		{
			FriendPointsReason reason = FriendPointsReason.BATTLE_LEAGUE_PARTICIPANT;
			// The league owner gets the host reward, every other member gets the participant
			// reward.
			if (slot.Owner == PlayerSaveDataManager.Instance.NetworkUserName)
			{
				reason = FriendPointsReason.BATTLE_LEAGUE_HOST;
			}

			// Handle current slot points for logged-in user
			int points = FriendPointsManager.Instance.GetFriendPointsAmountForReason(reason);
			PendingFriendPoints pendingPoints = new PendingFriendPoints(points, reason);
			FriendPointsManager.Instance.AddFriendPoints(pendingPoints);
			// Marked viewed right after queuing the points, so a second call finds ViewedResult
			// set and grants nothing.
			FriendPointsManager.Instance.CheckPendingFriendPoints(0.0f);

			// Also mark results as viewed
			MarkFinalResultsViewed(slot);
		}
	}

	/// <summary>
	/// Maps each state to its previous screen. States with no case, such as ToyBattle and
	/// DigitalResults, ignore the back action.
	/// </summary>
	public void GoBack()
	{
		switch (_currentState)
		{
			case State.Loading:
			case State.SelectLeague:
			case State.Splash:
			case State.InitialLoading:
				GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_MENU);
				break;
			case State.CreateLeague:
			case State.SelectArena:
			case State.Results:
				// These return to league select through a full resync rather than a direct
				// SetState.
				StartCoroutine(InitialLoadingRoutine());
				break;
			case State.SelectMode:
				SetState(State.SelectArena);
				break;
			case State.SelectDigitalGame:
				SetState(State.SelectMode);
				break;
			case State.SelectToyGame:
				SetState(State.SelectMode);
				break;
			case State.SelectToyOpponent:
			case State.SelectTournamentParticpants:
				// The selector views are shared by league and leagueless toy battles, so back goes
				// to whichever game menu led here.
				if (!CurrentLeagueIsStandard())
					SetState(State.SelectLeaguelessToyGame);
				else
					SetState(State.SelectToyGame);
				break;
			case State.SelectDigitalOpponent:
			case State.SelectDigitalExhibition:
				if (CurrentLeagueIsSpecialEvent())
				{
					SetState(State.SpecialEvent);
				}
				else
				{
					SetState(State.SelectDigitalGame);
				}
				break;
			case State.BrowseFinalResults:
				// Backing out of final results leaves the league.
				QuitLeague();
				break;
			case State.SpecialEvent:
				// Clears the event before leaving so CurrentLeagueIsSpecialEvent no longer holds
				// for later screens.
				SpecialEventManager.Instance.SetCurrentSpecialEvent(null);
				GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_MENU);
				break;
			case State.SpecialEventResults:
				StartCoroutine(QuitSpecialEventRoutine());
				break;
			case State.SelectLeaguelessToyGame:
				GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_MENU);
				break;
		}
	}

	/// <summary>
	/// Shows the Results state with arena selection locked and the confirm button hidden.
	/// SelectLeague turns both back on for a running league.
	/// </summary>
	void GoToResults(LeagueSlot slot)
	{
		SetState(State.Results);
		_finalResults.LoadData(slot);
		_arenaSelect.PreventSelect = true;
		_arenaSelect.ConfirmButton.gameObject.SetActive(false);
		
		_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
		_scoreboard.Load(slot, true, -1);
	}

	public void SelectLeague(int slotId)
	{
		// Only the three standard tiles can be chosen here; special events set the slot in
		// InitSpecialEvent.
		if (!SlotIsStandard(slotId))
			return;
		
		_currentLeagueSlotId = slotId;

		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(slotId);
		// A joined league opens arena select while running, or the results once complete. Pending
		// invites open the invitations panel. With neither, the create view is shown.
		if (slot.IsJoined)
		{
			if (!slot.IsComplete)
			{
				// SetState runs first, then the arena controls are unlocked, undoing any lock left
				// by GoToResults.
				SetState(State.SelectArena);
				_arenaSelect.PreventSelect = false;
				_arenaSelect.ConfirmButton.gameObject.SetActive(true);
				_timer.SetExpireDate(slot.DisplayEndDate, slot.IsStarted);
				_scoreboard.Load(slot, true, -1);
			}
			else
			{
				GoToResults(slot);
			}
		}
		else if (slot.Invites.Count > 0)
		{
			_invitations.gameObject.SetActive(true);
			// The invite lists are reset from the slot, so state left from an earlier slot is
			// dropped.
			_currentInvites.Clear();
			_currentInvites.AddRange(slot.Invites);
			_declineQueue.Clear();
			_invitations.Load(slot.Invites.ToArray(), _currentLeagueSlotId);
		}
		else
		{
			SetState(State.CreateLeague);
		}
	}

	public void CreateLeague()
	{
		StartCoroutine(CreateLeagueRoutine());
	}

	public void ConfirmArena()
	{
		// The chosen arena is saved to player data before ConfirmArenaInternal records it as the
		// last battle arena.
		PlayerSaveDataManager.Instance.CurrentArena = ArenaManager.Instance.GetCurrentArenaId();
		ConfirmArenaInternal(ArenaManager.Instance.GetCurrentArenaId());
		SetState(State.SelectMode);
	}

	void ConfirmArenaInternal(int arenaId)
	{
		// DigitalResults later reads LastBattleArena to restore the arena and to tag the score it
		// posts.
		BattleMenuState.LastBattleArena = arenaId;
		ArenaDesc arena = ArenaManager.Instance.GetArenaDescs(arenaId);
		if (arena != null)
		{
			_arenaBacking.color = arena.UIColor;
			// The sprite is loaded from Resources by the arena's thumbnail name under the thumbs
			// folder.
			_arenaPreview.sprite = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arena.Thumbnail);
		}
		(CameraManager.Instance.GetActiveCamera() as FlyByCamera).ModifyParams(new Vector3(-0.02f, 30f, 30f), 0.3f, 0f);
	}

	public void SelectToy()
	{
		SetState(State.SelectToyGame);
	}

	public void SelectDigital()
	{
		SetState(State.SelectDigitalGame);
	}

	void ZoomInCamera()
	{
		(CameraManager.Instance.GetActiveCamera() as FlyByCamera).ModifyParams(new Vector3(0.02f, 9f, 2.5f), 0.3f, 0f);
	}

	public void SelectToyHeadToHead()
	{
		// For a standard league, exactly two players are picked from the league list. Otherwise
		// all friends plus the local guests are offered, with the limits set to exactly two.
		if (CurrentLeagueIsStandard())
		{
			var loadOptions = new BattleLeagueFriendsList.LoadSelectorForLeagueOptions()
			{
				leagueSlot = _currentLeagueSlotId,
				hideMe = false,
				offlineUnavailable = false,
				hideOffline = false,
				minimumSelection = 2,
				maximumSelection = 2,
				maxLimit = -1
			};
			
			_particpantSelector.LoadSelectorForLeague(loadOptions);
		}
		else
		{
			_particpantSelector.LoadAllFriends(true, true);
			_particpantSelector.LoadGuests(_guests, true, 0f);
			_particpantSelector.SetSelectionLimits(2, 2);
		}

		// ConfirmOpponents reads the two selected profiles when this state is confirmed.
		SetState(State.SelectToyOpponent);
	}

	public void SelectToyTournament()
	{
		// A tournament needs at least 3 and at most 8 participants in either mode.
		if (CurrentLeagueIsStandard())
		{
			var loadOptions = new BattleLeagueFriendsList.LoadSelectorForLeagueOptions()
			{
				leagueSlot = _currentLeagueSlotId,
				hideMe = false,
				offlineUnavailable = false,
				hideOffline = false,
				minimumSelection = 3,
				maximumSelection = 8,
				maxLimit = -1
			};
			
			_particpantSelector.LoadSelectorForLeague(loadOptions);
		}
		else
		{
			_particpantSelector.LoadAllFriends(true, true);
			_particpantSelector.LoadGuests(_guests, true, 0f);
			_particpantSelector.SetSelectionLimits(3, 8);
		}

		SetState(State.SelectTournamentParticpants);
	}
	
	/// <summary>
	/// Slot -1 makes CurrentLeagueIsStandard false, so later selector and back handling take the
	/// leagueless branches.
	/// </summary>
	void PrepareLeaguelessToyBattle()
	{
		_currentLeagueSlotId = -1;
		SetScorePanel(false);
		_friends.LoadAllFriends(true, false);
		_friends.LoadGuests(_guests, false, 0f);
		ConfirmArenaInternal(ArenaManager.Instance.GetCurrentArenaId());
	}
	
	public void AddToyBattleGuest()
	{
		// The name is the translated common_guest token followed by the next number. With two
		// guests already added, the new guest gets 3.
		string newGuestName = string.Format("{0} {1}", Translator.Instance.Token("common_guest"), (_guests.Count() + 1).ToString());

		ProfileInfo newGuest = new ProfileInfo();
		newGuest.IsGuest = true;
		newGuest.GuestNameOverride = newGuestName;
		newGuest.Icon = PlayerProfileModel.Instance.GetRandomIconId();
		newGuest.IconColor = PlayerProfileModel.Instance.GetRandomIconColor();
		newGuest.Region = PlayerProfileModel.Instance.GetRandomRegion();
		
		_guests.Add(newGuest);
		
		// Reloads the friends and guest lists so the new guest appears.
		PrepareLeaguelessToyBattle();
	}

	public void SelectDigitalHeadToHead()
	{
		// The local player is hidden and offline friends cannot be chosen. Exactly one opponent is
		// picked, with maxLimit 50 passed to the selector.
		var loadOptions = new BattleLeagueFriendsList.LoadSelectorForLeagueOptions()
		{
			leagueSlot = _currentLeagueSlotId,
			hideMe = true,
			offlineUnavailable = true,
			hideOffline = false,
			minimumSelection = 1,
			maximumSelection = 1,
			maxLimit = 50
		};
		
		_particpantSelector.LoadSelectorForLeague(loadOptions);
		SetState(State.SelectDigitalOpponent);
	}

	public void SelectDigitalExhibition()
	{
		SetState(State.SelectDigitalExhibition);
	}

	public void InviteNewPlayers()
	{
		if (!CurrentLeagueIsStandard())
			return;

		HideLeagueMenu();
		_inviter.gameObject.SetActive(true);
		_inviter.LoadFriendsForLeague(_currentLeagueSlotId);
	}

	public void SendNewInvites()
	{
		// The inviter is hidden before the routine starts; the routine shows the generic loading
		// view itself.
		_inviter.gameObject.SetActive(false);
		StartCoroutine(InviteNewPlayersRoutine());
	}

	public void CancelNewPlayerInvite()
	{
		_inviter.gameObject.SetActive(false);
	}

	/// <summary>
	/// Closing the panel sends any queued declines. Invites the player did not decide on remain
	/// pending.
	/// </summary>
	public void HideInvites()
	{
		_invitations.gameObject.SetActive(false);
		if (_declineQueue.Count > 0)
		{
			StartCoroutine(DeclineRequestRoutine());
		}
	}

	public void AcceptInvitation()
	{
		_invitations.gameObject.SetActive(false);
		StartCoroutine(AcceptRoutine());
	}

	public void DeclineInvitation()
	{
		// The shown invite is queued for decline. The panel is reloaded with the remaining
		// invites, or closed when none remain, and the queue is sent.
		_declineQueue.Add(_invitations.CurrentInvite);
		_currentInvites.Remove(_invitations.CurrentInvite);
		if (_currentInvites.Count > 0)
		{
			_invitations.Load(_currentInvites.ToArray(), _currentLeagueSlotId);
		}
		else
		{
			_invitations.gameObject.SetActive(false);
			StartCoroutine(DeclineRequestRoutine());
		}
	}
	
	public void ShowFriends()
	{
		DialogManager.Instance.Show("FriendsListDialog", null, (int)ContentDlgState.FriendList);
	}

	public void ShowLeagueMenu()
	{
		_leagueMenu.gameObject.SetActive(true);

		// Special events cannot take invites, so the invite button is hidden for them.
		bool showInviteButton = !CurrentLeagueIsSpecialEvent();
		_leagueMenu.InviteButton.SetActive(showInviteButton);
	}
	
	public void HideLeagueMenu()
	{
		_leagueMenu.gameObject.SetActive(false);
	}
	
	public void ShowQuitConfirm()
	{
		_quitConfirmPrompt.SetActive(true);
	}
	
	public void HideQuitConfirm()
	{
		_quitConfirmPrompt.SetActive(false);
	}
	
	public void QuitLeague()
	{
		if (CurrentLeagueIsSpecialEvent())
		{
			StartCoroutine(QuitSpecialEventRoutine());
		}
		else
		{
			StartCoroutine(QuitLeagueRoutine());
		}
	}

	/// <summary>
	/// Acts on the state the opponent picker was opened in. Any other state does nothing.
	/// </summary>
	public void ConfirmOpponents()
	{
		switch (_currentState)
		{
			case State.SelectToyOpponent:
				ProfileInfo[] opopnents = _particpantSelector.GetSelectedProfiles().ToArray();
				SetState(State.ToyBattle);
				// Uses the first two selected profiles, which relies on the selector limit of
				// exactly two set in SelectToyHeadToHead.
				_toyBattler.BeginMatch(opopnents[0], opopnents[1]);
				break;
			case State.SelectTournamentParticpants:
				SetState(State.ToyBattle);
				_toyBattler.BeginTournament(_particpantSelector.GetSelectedProfiles().ToArray());
				break;
			case State.SelectDigitalOpponent:
				MatchManager.Instance.SetVELDAREXOpponentDifficulty(VELDAREXTournamentManager.VELDAREXOpponentDifficulty.NA);

				// The single selected friend becomes the league challenger, and control moves to
				// blade selection in the game state machine.
				BattleMenuModel.Instance.FriendUsername = _particpantSelector.GetSelectedProfiles().First().BuildUserName();
				BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_CHALLENGER;
				GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
				ChatServer.Instance.SetCurrentStatus(FriendStatus.InMultiplayer);
				break;
			case State.SelectDigitalExhibition:
				BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.LEAGUE_EXHIBITION;
				BattleMenuModel.Instance.OpponentBladeDescription = _exhibitionSelector.SelectedBlade;
				GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
				break;
		}
	}

	/// <summary>
	/// A resync runs when forced or when scores must be posted first. Otherwise arena select opens
	/// from the locally saved slot.
	/// </summary>
	public void LoadArena(bool forceSync = false, Dictionary<string, int> newScores = null)
	{
		if (forceSync || newScores != null)
			StartCoroutine(ArenaSyncRoutine(newScores));
		else
			SetState(State.SelectArena);
	}
	
	/// <summary>
	/// Finds the local user's rank and score in the slot, shows popups for any change since the
	/// last visit, and saves the new values back to the slot.
	/// </summary>
	void UpdateScores()
	{
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);

		string myUsername = PlayerSaveDataManager.Instance.NetworkUserName;
		int myRank = -1;
		int myScore = -1;
		// Rank is the one-based position in slot.Players, so the list order is the ranking. Both
		// values stay -1 if the user is not in the list.
		for(int i = 0; i < slot.Players.Count; ++i)
		{
			LeaguePlayer leaguePlayer = slot.Players[i];
			string username = leaguePlayer.Player.BuildUserName();
			if (username == myUsername)
			{
				myRank = i + 1;
				myScore = leaguePlayer.Score;
				break;
			}
		}

		bool dismissRankWaiting = false;
		// A stored -1 means there is nothing to compare, so no popup is shown. The new value is
		// saved below either way, so the next call compares against it. For example, LastScore 120
		// and a score of 150 shows the change from 120 to 150.
		if (slot.LastScore != -1 && slot.LastScore != myScore)
		{
			_scoreChange.ShowNewScore(slot.LastScore, myScore);
			_scoreChange.gameObject.SetActive(true);
			dismissRankWaiting = true;
		}

		slot.LastScore = myScore;
		if (slot.LastRank != -1 && slot.LastRank != myRank)
		{
			// A fresh popup is instantiated for each rank change and freed by DismissRankChange.
			_rankChange = Instantiate(_rankChangePrefab, transform, false);
			_rankChange.gameObject.SetActive(false);
			_rankChange.Dismissed += DismissRankChange;
			_rankChange.ShowNewRank(slot.LastRank, myRank, slot.Players.Count);

			// When the score popup is also up, the rank popup is hidden and flagged ShouldShow.
			// DismissScoreChange then shows it, so the two popups appear one after the other.
			if (!dismissRankWaiting)
			{
				// Update the view
				_rankChange.gameObject.SetActive(true);
				_rankChange.OnShown();
			}
			else
			{
				_rankChange.ShouldShow = true;
			}
		}
		slot.LastRank = myRank;

		// Saving the values is what stops the same change from being shown again.
		PlayerSaveDataManager.Instance.SaveLeagueSlot(_currentLeagueSlotId, slot);
	}
	
	/// <summary>
	/// Unsubscribes before destroying the popup so the handler holds no reference to it.
	/// </summary>
	public void DismissRankChange()
	{
		_rankChange.Dismissed -= DismissRankChange;
		Destroy(_rankChange.gameObject);
		_rankChange = null;
	}
	
	public void DismissScoreChange()
	{
		_scoreChange.gameObject.SetActive(false);
		// Shows a rank popup that UpdateScores held back behind the score popup.
		if (_rankChange != null && _rankChange.ShouldShow)
		{
			_rankChange.ShouldShow = false;
			_rankChange.gameObject.SetActive(true);
			_rankChange.OnShown();
		}
	}
	
	/// <summary>
	/// Sets up the special-event screen: arena, header date range, logo and colors. Then it finds
	/// the event's league slot and loads the timer and scoreboard, or goes to results if the league
	/// is complete.
	/// </summary>
	public void InitSpecialEvent()
	{
		SpecialEventInfo ev = SpecialEventManager.Instance.GetCurrentSpecialEvent();
		if (ev == null)
		{
			return;
		}
		
		ArenaManager.Instance.SetCurrentArena(ev.ArenaId);
		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.DarkenArena();
		
		ConfirmArenaInternal(ev.ArenaId);

		if (_headerDateRange != null)
		{
			string s = Utility.FormatDateRange(ev.StartTime, ev.EndTime);
			_headerDateRange.text = s.ToUpper();
		}

		if (ev.Logo != null)
		{
			// A sprite is built from the event's texture, covering the full texture with a zero
			// pivot.
			Sprite sprite = Sprite.Create(ev.Logo, new Rect(0, 0, ev.Logo.width, ev.Logo.height), Vector2.zero);
			_specialEventLogo.sprite = sprite;
		}
		
		_specialEventLogoInfo.color = ev.Color1;
		_specialEventLogoText.color = ev.Color2;

		// A negative index means no saved slot matches the event's league, and the current slot id
		// is left unchanged.
		int slot = PlayerSaveDataManager.Instance.FindLeagueSlotIndex(ev.LeagueId);
		if (slot >= 0)
		{
			_currentLeagueSlotId = slot;
			LeagueSlot leagueSlot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
			if (leagueSlot.IsJoined)
			{
				if (!leagueSlot.IsComplete)
				{
					_timer.SetExpireDate(leagueSlot.DisplayEndDate, leagueSlot.IsStarted);
					// The event scoreboard is loaded with 10 where the other calls pass -1.
					_scoreboard.Load(leagueSlot, true, 10);
				}
				else
				{
					GoToResults(leagueSlot);
					// Returns early, so no score popups and no header slide run on the results
					// path.
					return;
				}
			}
		}

		UpdateScores();
		
		SetScorePanel(true);
	}

	/// <summary>
	/// The leagues are synced before the event list is fetched; then the special-event state is
	/// entered.
	/// </summary>
	IEnumerator ResyncSpecialEvents()
	{
		DataManager.SyncLeagues syncLeagues = new DataManager.SyncLeagues();
		yield return syncLeagues.Run();
		DataManager.GetSpecialEventsForUser specialEventsSync = new DataManager.GetSpecialEventsForUser();
		yield return specialEventsSync.Run();
		
		SetState(State.SpecialEvent);
	}
	
	public void InitSpecialEventResults()
	{
		SpecialEventInfo ev = SpecialEventManager.Instance.GetCurrentSpecialEvent();
		if (ev == null)
		{
			return;
		}
		
		_specialEventResultsHeaderText.text = ev.Name.ToUpper();
		
		// The trophy is set up from the current slot, which InitSpecialEvent pointed at the
		// event's league.
		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		_specialEventTrophy.Init(slot);
	}
	
	/// <summary>
	/// Claims event rewards once per completed, unviewed slot and marks it viewed only if the claim
	/// succeeded. The callback runs exactly once on either path, after the loader is hidden.
	/// </summary>
	void DoSpecialEventRewards(System.Action callback)
	{
		_specialEventResultsLoader.SetActive(true);

		LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
		SpecialEventInfo ev = SpecialEventManager.Instance.GetCurrentSpecialEvent();
		if (slot != null && slot.IsComplete && !slot.ViewedResult && ev != null)
		{
			StartCoroutine(SpecialEventManager.Instance.DoSpecialEventRewards(ev, (success) => {
				if (success)
				{
					MarkFinalResultsViewed(slot);
				}
				_specialEventResultsLoader.SetActive(false);
				if (callback != null)
				{
					callback();
				}
			}));
		}
		else
		{
			_specialEventResultsLoader.SetActive(false);
			if (callback != null)
			{
				callback();
			}
		}
	}
	
	public void OnSpecialEventLogoClicked()
	{
		SpecialEventInfo ev = SpecialEventManager.Instance.GetCurrentSpecialEvent();
		if (ev == null)
		{
			return;
		}
		
		// If the dialog shown is not a SpecialEventInfoDialog, the cast gives null and no setup
		// runs.
		SpecialEventInfoDialog dialog = DialogManager.Instance.Show("SpecialEventInfoDialog") as SpecialEventInfoDialog;
		if (dialog != null)
		{
			dialog.Setup(ev);
		}
	}
	
	public IEnumerator QuitSpecialEventRoutine()
	{
		// Waits for the full leave and resync. The event is cleared only afterwards, because
		// QuitLeagueRoutine checks it.
		yield return QuitLeagueRoutine();
		
		SpecialEventManager.Instance.SetCurrentSpecialEvent(null);
		GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE_MENU);
	}

	/// <summary>
	/// Hides every transient overlay, runs setup for the new state, then turns each collected item
	/// on or off by its state match. The old state is kept so some setup steps can skip delays or
	/// animation.
	/// </summary>
	public void SetState(State state)
	{
		HideLeagueMenu();
		_quitConfirmPrompt.SetActive(false);
		_waitingForParticpants.SetActive(false);
		_inviter.gameObject.SetActive(false);
		_genericLoading.SetActive(false);

		// A league that has not started shows the waiting overlay on arena select. A completed
		// league goes to GoToResults instead, which calls SetState(Results) and ends this call.
		if (state == State.SelectArena)
		{
			LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(_currentLeagueSlotId);
			if (!slot.IsStarted)
			{
				_waitingForParticpants.SetActive(true);
			}
			else if (slot.IsComplete)
			{
				GoToResults(slot);
				return;
			}
		}

		State oldState = _currentState;
		_currentState = state;
		
		switch (_currentState)
		{
			case State.Loading:
				break;
			case State.SelectLeague:
				SetScorePanel(false);
				// No delay is passed when arriving from CreateLeague or Loading.
				PrepareLeagueSelect(oldState != State.CreateLeague && oldState != State.Loading);

				// The welcome tutorial takes priority; the friends tutorial shows only once the
				// intro is done and the player has no friends.
				if (PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.LeagueIntro) == false)
				{
					_welcomeTutorial.SetActive(true);
				}
				else if (PlayerSaveDataManager.Instance.Friends.Count == 0) {
					_friendsTutorial.SetActive(true);
				}
				
				break;
			case State.CreateLeague:
				break;
			case State.SelectArena:
				UpdateScores();
				_arenaSelect.UpdateArenaCamera(1);
				_arenaScoreboard.LoadScores();
				
				// The header jumps down instead of sliding when arriving from the create view.
				SetScorePanel(true, oldState != State.CreateLeague);
				
				if (PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.LeagueManage) == false)
				{
					_manageTutorial.SetActive(true);
				}
				
				break;
			case State.Results:
				SetScorePanel(true);
				break;
			case State.SelectMode:
				SetScorePanel(true);
				break;
			case State.SelectDigitalGame:
				SetScorePanel(true);
				break;
			case State.SelectToyGame:
				SetScorePanel(true);
				break;
			case State.SelectDigitalExhibition:
				_exhibitionSelector.LoadOpponents();
				break;
			case State.DigitalResults:
				_digitalResults.InitializeResults();
				// Restores the arena the battle was fought in before posting that battle's points
				// for it.
				if(ArenaManager.Instance.GetCurrentArena() != BattleMenuState.LastBattleArena)
				{
					ArenaManager.Instance.SetCurrentArena(BattleMenuState.LastBattleArena);
				}
				StartCoroutine(AddScoreRoutine(_digitalResults.TotalPoints, BattleMenuState.LastBattleArena));
				break;
			case State.BrowseFinalResults:
				_arenaScoreboard.LoadScores();
				SetScorePanel(true, false);
				break;
			case State.SpecialEvent:
				InitSpecialEvent();
				break;
			case State.SpecialEventResults:
				InitSpecialEventResults();
				break;
			case State.SelectLeaguelessToyGame:
				PrepareLeaguelessToyBattle();
				break;
		}

		// Runs after the switch, so items are shown for the state actually set.
		foreach (BattleLeagueItem item in _items)
		{
			item.gameObject.SetActive(item.MatchesState(_currentState));
		}

		// Runs last, after the item toggle, so the creator list is loaded for the slot chosen in
		// SelectLeague.
		if (_currentState == State.CreateLeague)
		{
			_creator.LoadFriendsForLeague(_currentLeagueSlotId);
		}
	}	
}

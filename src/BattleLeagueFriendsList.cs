/*
 * Fills a list under _friendsListRoot with player panels and section spacers made from prefabs. It
 * has three uses: friends free to join a league slot (a coroutine that refreshes friend data
 * first), a selector over a league's own players with online filtering and a size cap, and a plain
 * friend list that guests can be added to. Each load except LoadGuests clears the list first, and
 * each row's fade-in delay is 0.025 s later than the one before. Selectable panels raise
 * OnSelectedChanged into UpdateSelected, which refreshes the count text, swaps the normal and
 * disabled buttons against the selection limits and sets _canSelectNew, which panels read through
 * the closure given to Load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

public class BattleLeagueFriendsList : MonoBehaviour 
{
	/// <summary>
	/// Settings for LoadSelectorForLeague; a maxLimit of zero or less turns off both the size cap
	/// and the friend-first trimming.
	/// </summary>
	public struct LoadSelectorForLeagueOptions
	{
		public int leagueSlot;
		public bool hideMe;
		/// <summary>
		/// When set, offline players get no selectable panel but are set aside for a separate
		/// section after the online ones.
		/// </summary>
		public bool offlineUnavailable;
		/// <summary>
		/// Counts only online players against maxLimit and drops the offline section.
		/// </summary>
		public bool hideOffline;
		public int minimumSelection;
		public int maximumSelection;
		public int maxLimit;
	}

	[SerializeField] private BattleLeagueSpacerPanel _spacerPrefab = null;
	[SerializeField] private BattleLeagueFriendPanel _friendPrefab = null;
	[SerializeField] private Transform _friendsListRoot = null;
    [SerializeField] private Text _fullLeagueName = null;
    [SerializeField] private Text _selectedCount = null;
    [SerializeField] private GameObject _loader = null;
	[SerializeField] private GameObject _disabledButton = null;
	[SerializeField] private GameObject _normalButton = null;

    private List<BattleLeagueFriendPanel> _panels = new List<BattleLeagueFriendPanel>();
    private BattleLeagueSpacerPanel _lastSpacer = null;
    private int _minimumSelection = 0;
    private int _maximumSelection = 0;
	/// <summary>
	/// True while fewer than _maximumSelection panels are selected; panels read it through their
	/// Load closure, so they always see the latest value.
	/// </summary>
	private bool _canSelectNew = false;

	/// <summary>
	/// Unsubscribes each panel before destroying it and forgets the single tracked spacer, so the
	/// next load starts from an empty root.
	/// </summary>
	void Clear()
	{
		foreach (var panel in _panels)
		{
			panel.OnSelectedChanged -= UpdateSelected;
			Destroy(panel.gameObject);
		}

		if (_lastSpacer != null)
		{
			Destroy(_lastSpacer.gameObject);
			_lastSpacer = null;
		}

		_panels.Clear();
	}

    public void LoadFriendsForLeague(int leagueSlot)
    {
		// Choosing friends for a league needs at least one pick and has no upper bound;
		// int.MaxValue also makes UpdateSelected show a bare count instead of "n / max".
		_minimumSelection = 1;
		_maximumSelection = int.MaxValue;
        SetFullLeagueName(leagueSlot);
        StartCoroutine(LoadFriendsRoutine(leagueSlot));
    }

	public void LoadSelectorForLeague(LoadSelectorForLeagueOptions options)
	{
		Clear();

		_minimumSelection = options.minimumSelection;
		_maximumSelection = options.maximumSelection;
		SetFullLeagueName(options.leagueSlot);

		// Get the players.
		var inactivePlayers = new List<ProfileInfo>();
		var delay = 0.1f;

		// Get the league data.
		var league = PlayerSaveDataManager.Instance.LoadLeagueSlot(options.leagueSlot);

		// Get the friends.
		var friends = new HashSet<string>();
		foreach (var friend in PlayerSaveDataManager.Instance.Friends)
			friends.Add(friend.UserName);

		// Get me
		var me = PlayerSaveDataManager.Instance.NetworkUserName;

		// Determine onlyFriends
		var players = new List<LeaguePlayer>(league.Players);
		// When true, the players are shuffled and then sorted with me first, then friends; LINQ
		// ordering is stable, so the shuffle survives within each group and decides which
		// non-friends fill the places left under maxLimit.
		var onlyFriends = false;
		// Online state is counted here only to decide trimming. Example: 12 players with 5 online
		// and maxLimit 8 give shownCount 12 and trimming; with hideOffline, shownCount is 5 and
		// nothing is trimmed.
		if (options.maxLimit > 0) 
		{
			// First, separate the players by online state, including self.
			var onlineFriends = new List<LeaguePlayer>();
			var offlineFriends = new List<LeaguePlayer>();
			foreach (var player in players) 
			{
				// Check if the player is online
				var username = player.Player.BuildUserName();
				var isOnline = ChatServer.Instance.IsFriendOnline(username);

				// Register the player
				if (isOnline)
					onlineFriends.Add(player);
				else
					offlineFriends.Add(player);
			}

			// Determine the actual count.
			var shownCount = players.Count;
			if (options.hideOffline)
				shownCount = onlineFriends.Count;

			// If over the limit...
			if (shownCount > options.maxLimit)
				onlyFriends = true;
		}
			
		// Set the players using our sort order.
		if (onlyFriends) { // hide others
			// Must shuffle here before removal
			Utility.ShuffleList(players);

			// Sort by placement.
			players = players
				.OrderByDescending(x => x.Player.BuildUserName() == me)
				.ThenByDescending(x => friends.Contains(x.Player.BuildUserName()))
				.ToList();
		} else {
			// Without trimming: me first, then non-friends before friends (false sorts before
			// true), then by readable name.
			players = players
				.OrderByDescending(x => x.Player.BuildUserName() == me)
				.ThenBy(x => friends.Contains(x.Player.BuildUserName()))
				.ThenBy(x => x.Player.GetReadableName(true))
				.ToList();
		}

		// Create panels for all players
		foreach (var player in players)
		{
			// If we are hiding ourselves, and it's me, skip.
			if (options.hideMe && player.Player.BuildUserName() == me)
				continue;
				
			// Check if the player is online
			var username = player.Player.BuildUserName();
			var isOnlineFriend = ChatServer.Instance.IsFriendOnline(username);
			// Offline players skip the selectable section and may be shown later, after a spacer.
			if (options.offlineUnavailable && !isOnlineFriend) 
			{
				inactivePlayers.Add(player.Player);
				continue;
			}

			// If we are over the limit...
			if (options.maxLimit > 0 && onlyFriends && _panels.Count >= options.maxLimit)
				continue;
			
			var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
			panel.Load(player.Player, delay, () => _canSelectNew);
			delay += 0.025f;
			panel.CanSelect = true;
			panel.IsSelected = false;
			panel.OnSelectedChanged += UpdateSelected;

			_panels.Add(panel);
		}

		// Load the offline players.
		if (inactivePlayers.Count > 0 && !options.hideOffline)
		{
			// The offline header and its panels appear only when someone was set aside and
			// hideOffline is off; with both offline options set, those players get no panel at
			// all.
			_lastSpacer = Instantiate(_spacerPrefab, _friendsListRoot, false);
			var offlineLabel = Translator.Instance.Token("common_offline");
			_lastSpacer.Load(offlineLabel, delay);
			delay += 0.025f;

			foreach (var profile in inactivePlayers)
			{
				// If we are hiding ourselves, and it's me, skip.
				if (options.hideMe && profile.BuildUserName() == me)
					continue;

				// If we are over the limit...
				if (options.maxLimit > 0 && onlyFriends && _panels.Count >= options.maxLimit)
					continue;
				
				var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
				panel.Load(profile, delay, () => _canSelectNew);
				delay += 0.025f;
				// Offline panels can't be selected and are not subscribed, so they never change
				// the selection count.
				panel.CanSelect = false;
				panel.IsSelected = false;

				_panels.Add(panel);
			}
		}

		UpdateSelected();
	}

    IEnumerator LoadFriendsRoutine(int leagueSlot)
    {
        // Clear out any stale garbage.
        Clear();
        // The loader stays visible through the waits below and is hidden only after all panels
        // exist.
        _loader.SetActive(true);

        // First we do the call to ensure we have fresh data.
        yield return DataManager.Instance.UpdateFriendList();

        // Next we query all of our friends.
        var checkFriends = new DataManager.CheckFriends(leagueSlot);
        // Its OccupiedFriends set is read below to decide which friends go into the unavailable
        // section.
        yield return checkFriends.Run();
        yield return new WaitForSeconds(0.5f);

        var delay = 0.1f;

        // Panels will be made as we iterate
        var unavailable = new List<Friend>();

        // Get the active battlers.
        var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(leagueSlot);
        // Players already in this league are added to the same set, so they are also listed as
        // unavailable.
        foreach (var player in slot.Players)
            checkFriends.OccupiedFriends.Add(player.Player.BuildUserName());

        // Create all the participants.
        foreach (var friend in PlayerSaveDataManager.Instance.Friends)
        {
            if (friend.State != FriendState.Friend)
                continue;

            // Check if they are in another match with the same frequency.
            if (checkFriends.OccupiedFriends.Contains(friend.UserName))
            {
                unavailable.Add(friend);
                continue;
            }

            var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
            panel.Load(friend.Profile, delay, () => _canSelectNew);
            delay += 0.025f;
            panel.CanSelect = true;
            panel.IsSelected = false;
            panel.OnSelectedChanged += UpdateSelected;

            _panels.Add(panel);
        }

        // Do the rest as they are not selectable.
        if (unavailable.Count > 0)
        {
            _lastSpacer = Instantiate(_spacerPrefab, _friendsListRoot, false);
            var label = string.Empty;
            // A slot other than 0, 1 or 2 leaves the header text empty.
            switch (leagueSlot)
            {
                case 0: label = Translator.Instance.Token("battle_league_duration_day_engaged"); break;
                case 1: label = Translator.Instance.Token("battle_league_duration_week_engaged"); break;
                case 2: label = Translator.Instance.Token("battle_league_duration_month_engaged"); break;
            }
            _lastSpacer.Load(label, delay);
            delay += 0.025f;

            foreach (var friend in unavailable)
            {
                var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
                panel.Load(friend.Profile, delay, () => _canSelectNew);
                delay += 0.025f;
                panel.CanSelect = false;
                panel.IsSelected = false;

                _panels.Add(panel);
            }
        }

        UpdateSelected();
        _loader.SetActive(false);
    }

    void SetFullLeagueName(int leagueSlot)
    {
        // Falls back to empty text for slots outside 0–2; a non-standard slot then takes the
        // special event's name when one is found for its LeagueId.
        _fullLeagueName.text = string.Empty;
        switch (leagueSlot)
        {
            case 0: _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_day_full"); break;
            case 1: _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_week_full"); break;
            case 2: _fullLeagueName.text = Translator.Instance.Token("battle_league_duration_month_full"); break;
        }

        if (!BattleLeagueDialog.SlotIsStandard(leagueSlot))
        {
            var slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(leagueSlot);
            var info = SpecialEventManager.Instance.FindSpecialEventByLeagueId(slot.LeagueId);
            if (info != null)
                _fullLeagueName.text = info.Name;
        }
    }

    public void LoadAllFriends(bool shouldDelay = true, bool selectable = false)
    {
        Clear();
        if (_loader != null) _loader.SetActive(false);

        var delay = 0.1f;

        foreach (var friend in PlayerSaveDataManager.Instance.Friends)
        {
            if (friend.State != FriendState.Friend)
                continue;

            var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
            
			// With shouldDelay false, every panel fades in at once.
			panel.Load(friend.Profile, shouldDelay ? delay : 0, () => _canSelectNew);
            delay += 0.025f;
            panel.CanSelect = selectable;
            panel.OnSelectedChanged += UpdateSelected;

            _panels.Add(panel);
        }

        // The count text and buttons are refreshed only for selectable lists, although every panel
        // is subscribed.
        if (selectable)
            UpdateSelected();

        if (_fullLeagueName != null)
            _fullLeagueName.text = string.Empty;
    }

	public void LoadGuests(List<ProfileInfo> guests, bool selectable = false, float delay = 0f)
	{
		// A null or empty list adds nothing, not even a header.
		if (guests == null || guests.Count == 0)
			return;

		// Appends to whatever is already shown; if a spacer exists from an earlier load, the
		// guests follow it with no header of their own.
		if (_lastSpacer == null)
		{
			_lastSpacer = Instantiate(_spacerPrefab, _friendsListRoot, false);
			var guestsLabel = Translator.Instance.Token("common_guests");
			// The header delay is at least 0.001 s, even when the caller passes 0.
			delay = Mathf.Max (delay, 0.001f);
			_lastSpacer.Load(guestsLabel, delay);
			delay += 0.025f;
		}

		foreach (var guest in guests)
		{
			var panel = Instantiate(_friendPrefab, _friendsListRoot, false);
			
			panel.Load(guest, delay, () => _canSelectNew);
			delay += 0.025f;
			panel.CanSelect = selectable;
			panel.OnSelectedChanged += UpdateSelected;

			_panels.Add(panel);
		}
	}

    public void SetSelectionLimits(int minimumSelection, int maximumSelection)
    {
        _minimumSelection = minimumSelection;
        _maximumSelection = maximumSelection;
        UpdateSelected();
    }

    /// <summary>
    /// Lazy query: it reads each panel's selection whenever it is enumerated, and it includes guest
    /// panels.
    /// </summary>
    public IEnumerable<string> GetSelectedUsers()
    {
        return _panels.Where(x => x.IsSelected).Select(x => x.UserName);
    }

    public IEnumerable<ProfileInfo> GetSelectedProfiles()
    {
        return _panels.Where(x => x.IsSelected).Select(x => x.Profile);
    }

    public void UpdateSelected()
    {
        // Without a count label nothing here runs, so the buttons and _canSelectNew are left
        // unchanged.
        if (_selectedCount != null)
        {
            var selectedCount = GetSelectedUsers().Count();
            string max = string.Empty;
            // Example: 2 selected with a maximum of 4 shows "2 / 4"; with no maximum it shows "2".
            if (_maximumSelection != int.MaxValue)
                max = selectedCount + " / " + _maximumSelection;
            else
                max = selectedCount.ToString();
            _selectedCount.text = Translator.Instance.Token("battle_league_players_selected").Replace("{0}", max);
            // Example: with limits 1 to 4, the normal button shows for 1–4 selections and the
            // disabled one shows for 0.
            var active = (selectedCount >= _minimumSelection && selectedCount <= _maximumSelection);
            _normalButton.SetActive(active);
			_disabledButton.SetActive(!active);
			// At 4 of 4 selected this becomes false, so every panel's closure returns false.
			_canSelectNew = selectedCount < _maximumSelection;
        }
    }
}

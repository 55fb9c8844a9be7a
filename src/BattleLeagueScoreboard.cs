using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class BattleLeagueScoreboard : MonoBehaviour 
{
	[SerializeField] private BattleLeagueSpacerPanel _spacerPrefab = null;
	[SerializeField] private BattleLeagueScoreboardPanel _scoreboardPrefab = null;
	[SerializeField] private Transform _listRoot = null;
    [SerializeField] private Text _fullLeagueName = null;
    [SerializeField] private Text _scoreHeader = null;

	private List<BattleLeagueScoreboardPanel> _panels = new List<BattleLeagueScoreboardPanel>();
    private List<BattleLeagueSpacerPanel> _spacers = new List<BattleLeagueSpacerPanel>();

    /// <summary>
    /// Active players are ranked in list order (1, 2, ...), and inactive players are listed as
    /// waiting with place 0. If maxNum is 0 or less, there is no cap.
    /// </summary>
    public void Load(LeagueSlot slot, bool shouldDelay, int maxNum = -1)
    {
        // Clear out any old data.
        Clear();
        float delay = 0.1f;

        // We must find the players.
        var active = slot.Players
            .Where(x => x.IsActive)
            .ToArray();

        var inactive = slot.Players
            .Where(x => !x.IsActive)
            .ToArray();

        //if not specified, no limit (that's how the function was originally used)
        if (maxNum <= 0)
            maxNum = active.Length + inactive.Length;

        //we need to know if we ever pass the limit of maxNum, in which case we need to add a spacer for "..."
        var me = PlayerSaveDataManager.Instance.NetworkUserName;
        bool addedExtraSpacer = false;

        //always set the active users, because we may need to replace one of them with the curret user
        for (int i=0; i < active.Length; i++)
        {
            var league = active[i];

            // The local player is always added even past the cap, so the panel count can reach
            // maxNum + 1. Any other player past the cap is replaced by a single shared "..."
            // spacer.
            if (league.Player.BuildUserName() != me && _panels.Count >= maxNum)
            {
                //if this was the first time we exceeded maxNum, then we need to add a spacer
                if (!addedExtraSpacer)
                {
                    var spacer = Instantiate(_spacerPrefab, _listRoot, false);
                    spacer.Load("...", shouldDelay ? delay : 0f);
                    _spacers.Add(spacer);
                    addedExtraSpacer = true;
                }
            }
            else
            {
                var panel = Instantiate(_scoreboardPrefab, _listRoot, false);
                panel.Load(league.Player, league.Score, i+1, shouldDelay ? delay : 0f, false, false);
                _panels.Add(panel);
                // Delay grows only for real panels, so the spacers do not extend the stagger.
                delay += 0.025f;
            }
        }

        // Set the waiting players if they exist.
        if (inactive.Length > 0)
        {
            var spacer = Instantiate(_spacerPrefab, _listRoot, false);
            spacer.Load(Translator.Instance.Token("battle_league_waiting"), shouldDelay ? delay : 0f);
            _spacers.Add(spacer);
            delay += 0.025f;
            
            for (int i=0; i < inactive.Length; i++)
            {
                var league = inactive[i];

                if (league.Player.BuildUserName() != me && _panels.Count >= maxNum)
                {
                    //if this was the first time we exceeded maxNum, then we need to add a spacer
                    if (!addedExtraSpacer)
                    {
                        var s = Instantiate(_spacerPrefab, _listRoot, false);
                        s.Load("...", shouldDelay ? delay : 0f);
                        _spacers.Add(s);
                        addedExtraSpacer = true;
                    }
                }
                else
                {
                    var panel = Instantiate(_scoreboardPrefab, _listRoot, false);
                    // Waiting players get place 0 and have no rank number.
                    panel.Load(league.Player, league.Score, 0, shouldDelay ? delay : 0f, false, false);
                    _panels.Add(panel);
                    delay += 0.025f;
                }
            }
        }
    }

    void SetFullLeagueName(int leagueSlot)
    {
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

    public void LoadResults(CustomResult[] players, bool hideScore)
    {
        // Clear out any old data.
        Clear();
        float delay = 0.1f;

        if (_scoreHeader != null)
            _scoreHeader.gameObject.SetActive(!hideScore);

        for (int i = 0; i < players.Length; ++i)
        {
            var result = players[i];
            var panel = Instantiate(_scoreboardPrefab, _listRoot, false);
            panel.Load(result.Player, result.Score, result.Place, delay, true, hideScore);
            _panels.Add(panel);
            delay += 0.025f;
        }

        if (_fullLeagueName != null)
            SetFullLeagueName(BattleLeagueDialog.CurrentLeagueSlotId);
    }

    public void LoadArenaScores(LeagueArenaScoreboard scores)
    {
        // Clear out any old data.
        Clear();
        var validId = false;
        var me = PlayerSaveDataManager.Instance.NetworkUserName;
        LeaguePlayer myself = null;
        // If the local player is not among those checked, they are shown at place Length + 1; for
        // example, with 10 players that is 11.
        var place = scores.Players.Length + 1;
        // All entries are scanned, so a local player ranked below third is still found and shown
        // with their real place and score.
        for (int i = 0; i < scores.Players.Length; ++i)
        {
            var player = scores.Players[i];

            // Add the top three.
            if (i < 3)
            {
                var panel = Instantiate(_scoreboardPrefab, _listRoot, false);
                panel.Load(player.Player, player.Score, i + 1, 0, false, false);
                _panels.Add(panel);
            }

            // Is me?
            if (player.Player.BuildUserName() == me)
            {
                validId = i < 3;
                myself = player;
                place = i + 1;
            }
        }

        // If the local player is not in the top three, a separator is added, then their own row is
        // shown under it.
        if (!validId)
        {
            // Add a delimiter.
            var deli = Instantiate(_spacerPrefab, _listRoot, false);
            _spacers.Add(deli);

            // Add the local player.
            if (myself == null)
                myself = new LeaguePlayer(PlayerSaveDataManager.Instance.PlayerProfile, 0);
            var panel = Instantiate(_scoreboardPrefab, _listRoot, false);
            panel.Load(myself.Player, myself.Score, place, 0, false, false);
            _panels.Add(panel);
        }
    }

    void Clear()
    {
        foreach (var panel in _panels)
            Destroy(panel.gameObject);

        foreach (var spacer in _spacers)
            Destroy(spacer.gameObject);

        _panels.Clear();
        _spacers.Clear();
    }

    public class CustomResult
    {
        public CustomResult(ProfileInfo player, int score, int place)
        {
            Player = player;
            Score = score;
            Place = place;
        }

        public ProfileInfo Player { get; set; }
        public int Score { get; set; }
        public int Place { get; set; }
    }
}

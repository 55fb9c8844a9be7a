/*
 * Shows the active VELDAREX tournament. Open hides the content panels, syncs the tournament,
 * switches the arena visuals and starts BuildLeaderboard. That coroutine waits, syncs with the
 * server, creates one row per leaderboard entry and fills the player, blade, summary and timeline
 * panels. Close destroys the rows and restores the arena tint when Open changed it. Update keeps
 * the battle button's icons in line with elimination and completion; after the build it compares
 * the player's rank with the saved one and either stores it or shows a rank-change overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXOverviewMenu : BattleMenu
{
    public RectTransform PlayerContainer;
    public GameObject VELDAREXPlayerPrefab;
    public ScrollRect Scroll;

    public Image RegionGlobe;
    public Image RegionMascot;
    public Text TournamentNameText;
    public Text TournamentTypeText;
    public TimerDisplay TournamentTimer;

    public Text ScoreText;
    public Text RankText;
    public Text PlayerCountText;
    public Text StatusText;

    public Text BladeLevelText;
    public Text BladeNameText;
    public Text BladeAKAText;
    public GameObject BladeAKAContainer;
    public Text BladePartsText;
    public RectTransform BladeDescriptionContainer;

    public Text SummaryRankText;
    public Text SummaryPlayerCountText;
    public Text SummaryBMPRewardText;
    public Text SummaryCoinRewardText;
    public Text SummaryScoreText;

    public GameObject Loader;
    public GameObject PlayerInfoPanel;
    public GameObject LeaderboardPanel;
    public GameObject TournamentInfoPanel;
    public GameObject TournamentSummaryPanel;
    public VELDAREXTenMatchTimelineOverview TenMatchTimeline;
    public GameObject PlayerStatusStandard;
    
    public SnappyButton2 BattleButton;
    public GameObject BattleIcon;
    public GameObject CheckIcon;

    public GameObject QuitButton;

    public Color EliminatedColor;

    /// <summary>
    /// Rows created by BuildLeaderboard, in leaderboard order; null before the first build and
    /// after ClearPlayerPanels.
    /// </summary>
    private List<VELDAREXPlayerPanel> players;

    /// <summary>
    /// Stays null until BuildLeaderboard has synced; until then Update only resets the button
    /// icons.
    /// </summary>
    private VELDAREXTournamentData tournament;

    /// <summary>
    /// True from Open until Close or a battle click; Close restores the arena tint only while it is
    /// set.
    /// </summary>
    private bool isOpen = false;

    public override void Open()
    {
        gameObject.SetActive(true);
        
        // Content panels stay hidden behind the loader until BuildLeaderboard fills them.
        PlayerInfoPanel.SetActive(false);
        LeaderboardPanel.SetActive(false);
        TournamentInfoPanel.SetActive(false); 
        BattleButton.gameObject.SetActive(false);
        TournamentSummaryPanel.SetActive(false);

        VELDAREXTournamentManager.Instance.ActiveTournament.SyncAI();
        VELDAREXTournamentManager.Instance.ActiveTournament.SyncProfileData();

        if(Debug.isDebugBuild)
        {
            QuitButton.SetActive(true);
        }
        else
        {
            QuitButton.SetActive(false);
        }

        StartCoroutine(BuildLeaderboard());

        // The menu is recoloured and the arena darkened only when the tournament's arena differs
        // from the saved current arena; Close undoes the recolouring.
        if (VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID != PlayerSaveDataManager.Instance.CurrentArena)
        {
            BattleMenuModel.Instance.ChangeArena(ArenaManager.Instance.GetArenaDescs(VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID).UIColor);
            ArenaManager.Instance.DarkenArena();
        }
        ArenaManager.Instance.SetCurrentArena(VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID);
        ArenaManager.Instance.ShowVELDAREXLogo(true);
        ArenaManager.Instance.SetVELDAREXLogoTint(ArenaManager.Instance.GetArenaDescs(VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID).UIColor);

        ArenaManager.Instance.ShowArena(true);
        ArenaManager.Instance.PlayIntroAnim(0.25f);

        Loader.SetActive(true);

        isOpen = true;
    }

    private IEnumerator BuildLeaderboard()
    {
        // A fixed 0.7 second pause comes before the server sync, which the coroutine then waits
        // for.
        yield return new WaitForSeconds(0.7f);

        yield return VELDAREXTournamentManager.Instance.SyncWithServer();

        Loader.SetActive(false);

        players = new List<VELDAREXPlayerPanel>();

        // Rows are 75 high with 5 between them and a margin of 5 at the top, so row i sits at y =
        // -5 - 80i; row 2 sits at -165.
        float panelHeight = 75;
        float buffer = 5;
        float spacing = 5;

        this.tournament = VELDAREXTournamentManager.Instance.ActiveTournament;

        var selectedRegion = PlayerProfileModel.Instance.GetRegionDesc(this.tournament.Region);

        var regionTexture = PlayerProfileModel.Instance.GetRegionTexture(selectedRegion, "right");
        // The sprite takes a fixed 1024 by 1024 rectangle of the region texture with a centred
        // pivot.
        var regionGlobeSprite = Sprite.Create(regionTexture, new Rect(0, 0, 1024, 1024), new Vector2(0.5f, 0.5f));
        RegionGlobe.sprite = regionGlobeSprite;
        RegionGlobe.gameObject.SetActive(true);

        RegionMascot.sprite = selectedRegion.MascotIcon;

        var tournamentRegionString = Translator.Instance.Token(selectedRegion.RegionName).ToUpper();
        var tournamentLevelString = BeymasterManager.Instance.GetBladerLevelName(this.tournament.Level).ToUpper();
        TournamentNameText.text = $"{tournamentRegionString} {tournamentLevelString}";
        TournamentTypeText.text = this.tournament.ReadableTournamentType.ToUpper();
        TournamentTimer.Init(this.tournament.EndTime);

        this.tournament.SyncLeaderboard();

        for (int i = 0; i < tournament.Leaderboard.Count; i++)
        {
            var playerData = tournament.Leaderboard[i];
            var playerGO = Instantiate(VELDAREXPlayerPrefab);
            // Passing false keeps the prefab's local layout instead of its world position.
            playerGO.transform.SetParent(PlayerContainer, false);
            playerGO.transform.localScale = new Vector3(1, 1, 1);

            var playerPanel = playerGO.GetComponent<VELDAREXPlayerPanel>();

            // Even rows get alpha 0.2 and odd rows 0.1, so the rows alternate in shade.
            float alpha = 0.1f;

            if(i % 2 == 0)
            {
                alpha = 0.2f;
            }

            playerPanel.Init(playerData, alpha);

            playerPanel.RectTrans.anchoredPosition = new Vector2(0, -buffer - i * (panelHeight + spacing));

            players.Add(playerPanel);
        }

        // The container height covers the last row, its height and the bottom margin: with 10 rows
        // the last sits at -725, giving 805. This step expects at least one row.
        PlayerContainer.sizeDelta = new Vector2(PlayerContainer.sizeDelta.x, -players[players.Count - 1].RectTrans.anchoredPosition.y + panelHeight + buffer);

        var myData = this.tournament.PlayerData;

        ScoreText.text = myData.Points.ToString("#,##0");
        RankText.text = this.tournament.PlayerData.CurrentRank.ToString();
        // The player count shown is the number of rows created.
        PlayerCountText.text = $"/{players.Count}";

        if(myData.Eliminated)
        {
            StatusText.text = Translator.Instance.Token("veldarex_eliminated");
            StatusText.color = EliminatedColor;
        }
        else
        {
            StatusText.text = Translator.Instance.Token("veldarex_active");
            StatusText.color = Color.white;
        }

        var layer = BladeManager.Instance.GetBladeTop(this.tournament.PlayerBlade.Top);
        var disk = BladeManager.Instance.GetBladeMiddle(this.tournament.PlayerBlade.Middle);
        var driver = BladeManager.Instance.GetBladeBottom(this.tournament.PlayerBlade.Bottom);

        var bladeName = layer.PartName;
        var bladeAKA = layer.AliasName;
        var bladeParts = $"{disk.PartName} | {driver.PartName}";

        BladeLevelText.text = layer.Level.ToString();
        BladeNameText.text = bladeName.ToUpper();
        BladeAKAText.text = bladeAKA.ToUpper();

        // Without an alias the alias box is hidden and the description moves up 20 to fill the
        // gap.
        if(bladeAKA == string.Empty)
        {
            BladeAKAContainer.SetActive(false);
            BladeDescriptionContainer.anchoredPosition = new Vector2(0, 20);
        }
        else
        {
            BladeAKAContainer.SetActive(true);
            BladeDescriptionContainer.anchoredPosition = new Vector2(0, 0);
        }
        BladePartsText.text = bladeParts.ToUpper();

        // A rewarded tournament shows the summary, with coin and BMP rewards looked up by
        // tournament type and rank; otherwise the player info panel shows.
        if (tournament.Rewarded)
        {
            SummaryRankText.text = this.tournament.PlayerData.CurrentRank.ToString();
            SummaryPlayerCountText.text = $"/{players.Count}";
            SummaryCoinRewardText.text = $"x{VELDAREXTournamentManager.Instance.GetCoinReward(this.tournament.TournamentType, this.tournament.PlayerData.CurrentRank).ToString("#,##0")}";
            SummaryBMPRewardText.text = $"x{VELDAREXTournamentManager.Instance.GetBMPReward(this.tournament.TournamentType, this.tournament.PlayerData.CurrentRank).ToString("#,##0")}";
            SummaryScoreText.text = this.tournament.PlayerData.Points.ToString("#,##0");

            TournamentSummaryPanel.SetActive(true);
        }
        else
        {
            PlayerInfoPanel.SetActive(true);
        }

        // Best-of-ten tournaments replace the standard status with a timeline built from the
        // player's battle history, which is reset before Init.
        if(tournament.TournamentType == VELDAREXTournamentType.BestOfTen)
        {
            PlayerStatusStandard.SetActive(false);
            TenMatchTimeline.Reset();
            TenMatchTimeline.Init(this.tournament.PlayerData.BattleHistory);
            TenMatchTimeline.Open();
        }
        else
        {
            PlayerStatusStandard.SetActive(true);
            TenMatchTimeline.Close();
        }

        LeaderboardPanel.SetActive(true);
        TournamentInfoPanel.SetActive(true);
        BattleButton.gameObject.SetActive(true);
        BattleButton.Init();
        
        // Marks the data as ready, so Update runs its one-time rank check.
        leaderboardSynced = true;
    }

    public override void Close()
    {
        // Rows are destroyed and the scroll returns to the top, so the next Open builds a fresh
        // list.
        ClearPlayerPanels();

        Scroll.normalizedPosition = new Vector2(0, 1);

        gameObject.SetActive(false);

        // With no active tournament there is no arena to compare, so the tint is left alone.
        if (VELDAREXTournamentManager.Instance.ActiveTournament == null)
            return;

        if (VELDAREXTournamentManager.Instance.ActiveTournament.ArenaID != PlayerSaveDataManager.Instance.CurrentArena && isOpen)
        {
            BattleMenuModel.Instance.ChangeArena(ArenaManager.Instance.GetArenaDescs(PlayerSaveDataManager.Instance.CurrentArena).UIColor);
        }
        
        isOpen = false;
    }

    public void OnBattleClick()
    {
        // Clearing isOpen here keeps the later Close from recolouring the arena.
        this.isOpen = false;

        // A complete tournament is finished, saved and the main menu shown; otherwise the opponent
        // selection dialog opens.
        if (this.tournament.Complete)
        {
            VELDAREXTournamentManager.Instance.CompleteTournament();
            PlayerSaveDataManager.Instance.SavePlayerData();
            BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_MAIN;
        }
        else
        {
            DialogManager.Instance.Show("VELDAREXSelectOpponentDialog");
        }
    }

    /// <summary>
    /// Like the complete branch of OnBattleClick, but no SavePlayerData call follows.
    /// </summary>
    public void ResetVELDAREX()
    {
        VELDAREXTournamentManager.Instance.CompleteTournament();
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_MAIN;
    }

    public void Update()
    {
        // Once the player is eliminated or time is up, a complete tournament swaps the battle icon
        // for a check and an incomplete one disables the button. Before the tournament is known,
        // both icons go back to the battle state.
        if (this.tournament != null && BattleButton != null)
        {
            if (this.tournament.PlayerData.Eliminated || this.tournament.TimeComplete)
            {
                if (this.tournament.Complete)
                {
                    BattleIcon.SetActive(false);
                    CheckIcon.SetActive(true);
                }
                else
                {
                    BattleButton.Disable(true);
                }
            }            
        }
        else
        {
            BattleIcon.SetActive(true);
            CheckIcon.SetActive(false);
        }

        // No rank check runs once the tournament is complete.
        if (this.tournament != null && this.tournament.Complete)
            return;

        // A saved rank of -1 means none is stored yet, so the current rank is saved; a different
        // saved rank shows the overlay; an equal rank does nothing.
        if (leaderboardSynced && !checkedRanking)
        {
            checkedRanking = true;

            int newRanking = this.tournament.PlayerData.CurrentRank;
            int curRanking = PlayerSaveDataManager.Instance.VELDAREXRank;

            if(curRanking == -1)
            {
                PlayerSaveDataManager.Instance.VELDAREXRank = newRanking;
                PlayerSaveDataManager.Instance.SavePlayerData();
            }
            else if(curRanking != newRanking)
            {
                StartCoroutine(ShowNewRanking());
            }
        }
    }

    /// <summary>
    /// Set by the first rank check; the shown code never resets it, so the check runs only once per
    /// component.
    /// </summary>
    private bool checkedRanking = false;

    private IEnumerator ShowNewRanking()
    {   
        // A one second delay comes before the overlay opens.
        yield return new WaitForSeconds(1.0f);
        DialogManager.Instance.Show("VELDAREXRankChangeOverlay");
    }

    private void ClearPlayerPanels()
    {
        if (players == null)
            return;

        foreach (var playerPanel in players)
        {
            // DestroyImmediate removes each row at once, before the list is dropped.
            DestroyImmediate(playerPanel.gameObject);
        }
        
        players = null;
    }

    /// <summary>
    /// Set at the end of BuildLeaderboard; the shown code never clears it.
    /// </summary>
    private bool leaderboardSynced = false;
}

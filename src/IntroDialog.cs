/*
 * Runs the title screen dialog in two modes: a splash mode with the logo centred and a
 * tap-to-start prompt, and a home mode with the logo shrunk near the top and the main menu shown.
 * Enter picks the mode from IntroState.HasPlayedSplash, shows any pending RC feedback, toggles RC
 * and debug-only UI, and starts the registration, server time and onboarding coroutines.
 * OnTapScreen then resumes a saved tournament, starts onboarding or switches to home mode. Each
 * frame Update routes at most one pending deep link and eases the logo toward the current mode's
 * position and scale. Exit destroys the logo container and removes the chat handler that Enter may
 * add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class describes an Intro Dialog.  This is the dialog that displays a splash screen and logo animation and then
/// switches to the second display that has the play button and message board.
/// </summary>
public class IntroDialog : DialogController
{
    public GameObject settingsButton;

    public PromptController exitGamePrompt;

    public GameObject TapToStartPanel;
    public GameObject TapToStartButton;
    public GameObject CopyrightPanel;

    public StartLogoAnimationController LogoAnimation;

    public GameObject UpdateWelcomeOnboardingPanel;

    public GameObject HomeUI;

    public HomeUINavigation HomeUINavigation;

    public RectTransform LogoContainer;
    public GameObject VideoTint;

    public GameObject InstantBattleButton;
    public GameObject CreateIdentityButton;

    public GameObject TournamentAdvanceButton;
    public Text TournamentAdvanceText;

    public GameObject RCFeedback;
    public Text RCFeedbackHeader;
    public Text RCFeedbackMessage;

    public AgeGatePromptController AgeGate;

    public GameObject RCUI;
    public GameObject NormalUI;

    public CanvasGroup RCButtonContainer;

    public GameObject UnlockFuse;

    public Text BuildNumber;

    /// <summary>
    /// Current mode, read by PositionLogo each frame to pick the logo target and by isHome; it
    /// changes only at the end of SetMode.
    /// </summary>
    IntroMode currMode = IntroMode.Splash;
    /// <summary>
    /// Set when splash mode is shown; home mode calls LogoAnimation.Exit only while this is still
    /// false.
    /// </summary>
    bool hasPlayedSFX = false;
    /// <summary>
    /// Cached by PositionLogo on first use, because the splash target depends on the root canvas
    /// height.
    /// </summary>
    RectTransform uiCanvasRect = null;

    /// <summary>
    /// Set by OnUpdateWelcomeDismiss so that a delayed UpdateWelcomeOnboarding coroutine does not
    /// reopen the panel after the player has closed it.
    /// </summary>
    bool updateWelcomeDismissed = false;

    private enum IntroMode
    {
        Splash,
        Home
    }

    /// <summary>
    /// Returns true as soon as any RC code from BladeManager is an unlocked configuration in the
    /// save data, and false when there are no codes or none are unlocked.
    /// </summary>
    private bool HasRCBlade()
    {
        // See if they have any RC blades
        foreach(int rcCode in BladeManager.Instance.GetRCCodes())
        {
            if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(rcCode))
            {
                return true;
            }
        }

        return false;
    }

    private bool HasUnlockedRCButton()
    {
        return PlayerSaveDataManager.Instance.HasUnlockedRCButton;
    }

    public void CloseFeedback()
    {
        RCFeedback.SetActive(false);
    }

    /// <summary>
    /// Default dialog method called when the dialog is told to enter.
    /// </summary> 
    public override void Enter()
    {
        base.Enter();

        // If the splash has already been shown, the dialog goes straight to home; forcePosition
        // snaps the logo to that mode's target instead of easing toward it.
        if (IntroState.HasPlayedSplash)
        {
            SetMode(IntroMode.Home, true);
        }
        else
        {
            SetMode(IntroMode.Splash, true);
        }

        // The RC feedback is a one-shot message held in static fields. It is shown if either part
        // is set, and then both are nulled so the next Enter does not show it again.
        if(!string.IsNullOrEmpty(RCBladeController.FeedbackMessage) || !string.IsNullOrEmpty(RCBladeController.FeedbackHeader))
        {
            RCFeedback.SetActive(true);
            RCFeedbackHeader.text = RCBladeController.FeedbackHeader;
            RCFeedbackMessage.text = RCBladeController.FeedbackMessage;

            RCBladeController.FeedbackHeader = null;
            RCBladeController.FeedbackMessage = null;
        }

        // check for RC blades
        bool hasRC = HasRCBlade();

        if(hasRC)
        {
            RCUI.SetActive(true);
            NormalUI.SetActive(false);

            // Once the unlock has been seen, the fade component is removed and the buttons are
            // shown fully opaque at once.
            if(HasUnlockedRCButton())
            {
                UnlockFuse.SetActive(false);

                Destroy(RCButtonContainer.GetComponent<AnimateAlpha>());
                RCButtonContainer.alpha = 1.0f;
            }
            else
            {
                // This is the first entry with an RC blade, so the flag is set now and the unlock
                // fuse and sound play only this one time.
                PlayerSaveDataManager.Instance.HasUnlockedRCButton = true;
                UnlockFuse.SetActive(true);

                StartCoroutine(UnlockRCSequence());
            }
        }
        else
        {
            RCUI.SetActive(false);
            NormalUI.SetActive(true);
        }

        // A player who has a name but no profile icon (ProfileIcon -1) has the suffix and token
        // cleared and gets the welcome onboarding panel after two seconds. Every other player goes
        // through TryRegisterUser.
        if(PlayerSaveDataManager.Instance.HasUserName() &&
           PlayerSaveDataManager.Instance.ProfileIcon == -1)
        {
            PlayerSaveDataManager.Instance.NameSuffix = -1;
            PlayerSaveDataManager.Instance.UserToken = string.Empty;

            StartCoroutine(UpdateWelcomeOnboarding(2.0f));
        }
        else
        {
            StartCoroutine(TryRegisterUser());
        }

        StartCoroutine(CheckServerTime());

        // Make sure chat server is connected before we send friend status changes.
        var chatState = ChatServer.Instance.CurrentState;

        // If chat is not online yet, the in-battle status is sent later from
        // OnChatServerConnectionChanged once it connects. That handler is removed in Exit.
        if (chatState != ChatServer.State.Online)
            ChatServer.Instance.ConnectionStateChanged += OnChatServerConnectionChanged;
        else
        {
            var round = PlayerSaveDataManager.Instance.GetLastKnownTournamentRound();

            // A last known round of 0 or more is treated as a tournament in progress, the same way
            // OnTapScreen treats it.
            if (round >= 0)
                ChatServer.Instance.SetCurrentStatus(FriendStatus.InBattle);               
        }

        // The instant battle and create identity buttons appear only in debug builds.
        if (Debug.isDebugBuild)
        {
            InstantBattleButton.SetActive(true);

            CreateIdentityButton.SetActive(true);
        }
        else
        {
            InstantBattleButton.SetActive(false);

            CreateIdentityButton.SetActive(false);
        }

        UpdateTournamentButton();

        // Uses local time: a gap of more than 24 hours since the last sync, for example 25 hours,
        // starts a video sync.
        var timeSinceLastSync = System.DateTime.Now - PlayerSaveDataManager.Instance.LastVideosSync;

        Debug.Log(timeSinceLastSync.TotalSeconds);

        if (timeSinceLastSync.TotalHours > 24)
        {
            // Run on the manager: the intro's own coroutines stop when it is hidden.
            VideoManager.Instance.StartCoroutine(VideoManager.Instance.SyncVideos());
        }
        
        Entered();

        // The version label is filled in only in debug builds; otherwise its text is left as it
        // is.
        if(Debug.isDebugBuild)
        {
            BuildNumber.text = "Version " + Application.version;
        }

        StartCoroutine(TestLeague());
    }

    private IEnumerator TestLeague()
    {
        yield break;
    }

    /// <summary>
    /// Reads a colour from eight hex digits in RRGGBBAA order and scales each pair from 0–255 to
    /// 0–1. For example, "FF000080" gives red 1, green 0, blue 0 and alpha 128/255 ≈ 0.50. A string
    /// shorter than eight characters throws from Substring, and a non-hex pair throws from
    /// int.Parse.
    /// </summary>
    private static Color ParseColor(string color)
    {
        var r = int.Parse(color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
        var g = int.Parse(color.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
        var b = int.Parse(color.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;
        var a = int.Parse(color.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / 255.0f;

        return new Color(r, g, b, a);
    }

    /// <summary>
    /// Handler for the debug-only create identity button.
    /// </summary>
    public void CreateNewIdentity()
    {
        StartCoroutine(CreateIdentityRoutine());
    }

    /// <summary>
    /// Replaces the local identity with a random one: random name tumbler indices, icon, icon
    /// colour and region, a cleared user token, and blade slot 0 marked as not uploaded. It then
    /// registers with the server, drops the chat connection, clears friends and saves. The integer
    /// form of UnityEngine.Random.Range excludes its upper bound, so each index is valid as long as
    /// its list is not empty.
    /// </summary>
    private IEnumerator CreateIdentityRoutine()
    {
        var regionList = Resources.LoadAll<RegionDesc>("Regions").ToList();

        var loadedSprites = Resources.LoadAll<Sprite>("ProfileIcons");

        var colors = new Color[]
        {
            ParseColor("A012CEFF"),
            ParseColor("08C200FF"),
            ParseColor("FF7800FF"),
            ParseColor("E32625FF"),
            ParseColor("0091FFFF"),
            ParseColor("EE18C8FF"),
        };
        
        var icon = loadedSprites[UnityEngine.Random.Range(0, loadedSprites.Length)];

        PlayerSaveDataManager.Instance.UserToken = null;

        PlayerSaveDataManager.Instance.NameTumbler1 = UnityEngine.Random.Range(0, NameGeneratorUtility.FirstNameList.Count);
        PlayerSaveDataManager.Instance.NameTumbler2 = UnityEngine.Random.Range(0, NameGeneratorUtility.SecondNameList.Count);

        // Icon sprites must be named with a four-character prefix followed by a number. That
        // number becomes the stored ProfileIcon, and any other name makes int.Parse throw.
        PlayerSaveDataManager.Instance.ProfileIcon = int.Parse(icon.name.Substring(4));
        PlayerSaveDataManager.Instance.ProfileIconColor = colors[UnityEngine.Random.Range(0, colors.Length)];
        PlayerSaveDataManager.Instance.ProfileRegion = regionList[UnityEngine.Random.Range(0, regionList.Count)].Region;

        PlayerSaveDataManager.Instance.GetBladeSlot(0).mUploaded = false;

        // Registration finishes before chat is disconnected and the data is saved.
        yield return DataManager.Instance.TryRegisterUser(false);

        ChatServer.Instance.Disconnect();

        PlayerSaveDataManager.Instance.Friends.Clear();

        PlayerSaveDataManager.Instance.SavePlayerData(true);
    }

    /// <summary>
    /// Plays the unlock sound 1.5 seconds after Enter, alongside the UnlockFuse object that Enter
    /// activates.
    /// </summary>
    private IEnumerator UnlockRCSequence()
    {
        yield return new WaitForSeconds(1.5f);

        AudioManager.Instance.PlayCue("Audio/Cues/RCButtonUnlock", 0, false);
    }

    /// <summary>
    /// Initializes the tournament manager on every call. It then shows the advance button only in
    /// debug builds with an active, incomplete tournament, and labels it by whether the
    /// tournament's time is complete.
    /// </summary>
    private void UpdateTournamentButton()
    {
        VELDAREXTournamentManager.Instance.Initialize();

        if (!Debug.isDebugBuild)
        {
            TournamentAdvanceButton.SetActive(false);

            return;
        }

        var activeTourn = VELDAREXTournamentManager.Instance.ActiveTournament;

        if (activeTourn == null || activeTourn.Complete)
        {
            TournamentAdvanceButton.SetActive(false);
        }
        else
        {
            TournamentAdvanceButton.SetActive(true);

            if (activeTourn.TimeComplete)
            {
                TournamentAdvanceText.text = "COMPLETE\nTOURNAMENT";
            }
            else
            {
                TournamentAdvanceText.text = "JUMP TO WAIT FOR\nTOURNAMENT RESULTS";
            }
        }
    }

    public IEnumerator TestSignup()
    {
        var arenaDescArray = ArenaManager.Instance.GetArenaDescs();
        var availableArenas = new List<ArenaDesc>();

        for (int i = 0; i < arenaDescArray.Length; ++i)
            if (arenaDescArray[i].Id >= 0)
                availableArenas.Add(arenaDescArray[i]);

        var arenaID = availableArenas[UnityEngine.Random.Range(0, availableArenas.Count)].Id;

        var level = BeymasterManager.Instance.Level;
        var region = PlayerProfileModel.Instance.SelectedRegion;

        var tournamentName = arenaID + "|" + level + "|" + ((int)region);

        yield return DataManager.Instance.CheckServerTime();

        var serverTime = DataManager.ServerTime.ToLocalTime();
    }

    public void OnInstantBattleClick()
    {
        // The current game state must be an IntroState, or the cast throws InvalidCastException.
        IntroState state = (IntroState)GameStateManager.Instance.GetCurrentState();
        state.InstantBattle();
    }

    public void OnRC()
    {
        GameStateManager.Instance.GetCurrentState().NextState(
            BaseState.StateType.RC_CONNECT, -1);
    }

    /// <summary>
    /// Debug shortcut that works in two presses. While time is not complete, it moves EndTime to
    /// one minute before now. Once TimeComplete is true, it marks the tournament Complete, after
    /// which the refreshed button is hidden.
    /// </summary>
    public void OnAdvanceTournament()
    {
        var activeTourn = VELDAREXTournamentManager.Instance.ActiveTournament;

        if (activeTourn == null || activeTourn.Complete)
            return;

        if (activeTourn.TimeComplete)
        {
            activeTourn.Complete = true;
        }
        else
        {
            activeTourn.EndTime = DateTime.Now.AddMinutes(-1);
        }

        UpdateTournamentButton();
    }

    /// <summary>
    /// Only a change to Online matters here; the in-battle status is then sent if the save data
    /// holds a last known round of 0 or more.
    /// </summary>
    private void OnChatServerConnectionChanged(object sender, EventArgs args)
    {
        var state = ChatServer.Instance.CurrentState;

        if (state == ChatServer.State.Online)
        {
            var round = PlayerSaveDataManager.Instance.GetLastKnownTournamentRound();

            if (round >= 0)
                ChatServer.Instance.SetCurrentStatus(FriendStatus.InBattle);
        }
    }

    IEnumerator CheckServerTime()
    {
        yield return DataManager.Instance.CheckServerTime();
    }

    /// <summary>
    /// Registers with the server only when a user name exists, then refreshes the player panel's
    /// name once the request finishes.
    /// </summary>
    IEnumerator TryRegisterUser()
    {
        if (PlayerSaveDataManager.Instance.HasUserName())
        {
            yield return DataManager.Instance.TryRegisterUser(true);
            playerPanel.UpdateName();
        }
    }

    /// <summary>
    /// Waits waitTime seconds (2 from Enter, 0 from OnTapScreen) before showing the welcome panel.
    /// </summary>
    IEnumerator UpdateWelcomeOnboarding(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        //Open the update welcome dialog.
        if (!updateWelcomeDismissed)
            UpdateWelcomeOnboardingPanel.SetActive(true);
    }

    /// <summary>
    /// Closing the welcome panel hands off to NameGeneratorDialog and sets the flag that blocks any
    /// pending UpdateWelcomeOnboarding.
    /// </summary>
    public void OnUpdateWelcomeDismiss()
    {
        DialogManager.Instance.Show("NameGeneratorDialog");
        UpdateWelcomeOnboardingPanel.SetActive(false);
        updateWelcomeDismissed = true;
    }

    /// <summary>
    /// Default dialog method called when the dialog is told to exit.
    /// </summary>
    /// <param name="terminate">Flag to indiciate if the dialog should be terminate.</param>   
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        LogoAnimation.Exit();
        HomeUINavigation.Kill();
        
        Destroy(LogoContainer.gameObject);
        LogoContainer = null;

        // Pairs with the subscription in Enter, so the handler is not left on the chat server
        // after this dialog exits.
        ChatServer.Instance.ConnectionStateChanged -= OnChatServerConnectionChanged;

        Exited();
    }

    /// <summary>
    /// Saves first, then decides where the tap leads. A last known round of 0 or more means a saved
    /// tournament. If the round is at or past the opponent count (for example, round 4 with 4
    /// opponents), the tournament is finished and reset; otherwise play resumes at that round in
    /// the tournament progress state. With no tournament, or after a reset, a named player with no
    /// icon gets the welcome panel at once, and a named player with an icon enters home mode. Only
    /// the no-tournament path sends a player without a name to ProfileSetupDialog.
    /// </summary>
    public void OnTapScreen()
    {
        PlayerSaveDataManager.Instance.SavePlayerData(true);

        var round = PlayerSaveDataManager.Instance.GetLastKnownTournamentRound();

        if (round >= 0)
        {
            // Loads the tournament saved under the "InProgressTournament" key in order to count
            // its opponents.
            var tourn = PlayerSaveDataManager.Instance.LoadTournament("InProgressTournament");
            var opponentCount = tourn.GetOpponents().Length;

            if (round >= opponentCount)
            {
                //Tournament complete, reset!
                MatchManager.Instance.StartTournament(null, 0);

                if (PlayerSaveDataManager.Instance.HasUserName())
                {
                    if (PlayerSaveDataManager.Instance.ProfileIcon == -1)
                    {
                        StopCoroutine(UpdateWelcomeOnboarding(0));
                        StartCoroutine(UpdateWelcomeOnboarding(0));
                    }
                    else
                    {
                        AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
                        SetMode(IntroMode.Home);
                    }
                }
            }
            else
            {
                //Continue tournament
                MatchManager.Instance.StartTournament(tourn, round);
                AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.TOURNAMENTPROGRESS, -1);
            }
        }
        else
        {
            if (PlayerSaveDataManager.Instance.HasUserName())
            {
                if (PlayerSaveDataManager.Instance.ProfileIcon == -1)
                {
                    StopCoroutine(UpdateWelcomeOnboarding(0));
                    StartCoroutine(UpdateWelcomeOnboarding(0));
                }
                else
                {
                    AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);
                    SetMode(IntroMode.Home);
                }
            }
            else
            {
                DialogManager.Instance.Show("ProfileSetupDialog");
            }
        }
    }

    /// <summary>
    /// Handles at most one deep link per frame, then always eases the logo.
    /// </summary>
    void Update()
    {
        if (URLSchemeHandler.LatestURL != null)
        {
            var protobuf = URLSchemeHandler.LatestURL;
            // The static field is cleared before routing, so each link is acted on only once.
            URLSchemeHandler.LatestURL = null;

            // chop off the scheme part
            var rel = protobuf.Substring(12);

            // chop off any params at the end
            var paramsIdx = rel.LastIndexOf('?');

            // Anything after the last '?' is dropped, so "friends?x=1" routes as "friends".
            if (paramsIdx >= 0)
                rel = rel.Substring(0, paramsIdx);

            // Prefixes are matched in order with StartsWith. That is why the longer "videos/ads"
            // and "friends/add" are tested before "videos" and "friends", which would also match
            // them.
            if (rel.StartsWith("practice"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, 2);
            }
            else if (rel.StartsWith("tournament"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, 4);
            }
            else if (rel.StartsWith("multiplayer"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, 9);
            }
            else if (rel.StartsWith("scan"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN, 0);
            }
            else if (rel.StartsWith("custom_battle"))
            {
                // Needs a numeric second segment: "custom_battle/42" opens the opponent chooser
                // with id 42, while "custom_battle" or "custom_battle/abc" does nothing.
                var parts = rel.Split('/');
                int idNum;

                if(parts.Length > 1 && int.TryParse(parts[1], out idNum))
                {
                    BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
                    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEOPPONENT, idNum);
                }
            }
            else if (rel.StartsWith("youtube"))
            {
                // The second path segment is passed on as the video id; a link without one is
                // ignored.
                var parts = rel.Split('/');

                if(parts.Length > 1)
                {
                    var id = parts[1];

                    Debug.Log(id);

                    StartCoroutine(PlayYouTubeVideo(id));
                }
            }
            else if (rel.StartsWith("videos/ads"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.VIDEOS, 1);
            }
            else if (rel.StartsWith("videos"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.VIDEOS, -1);
            }
            else if (rel.StartsWith("external/"))
            {
                var website = rel.Substring("external/".Length);

                var isFromNotification = "?ampExternalOpen=true&ampAction=click";

                if (website.EndsWith(isFromNotification))
                    website = website.Substring(0, website.Length - isFromNotification.Length);

                AgeGate.Open("http://" + website);
            }
            else if (rel.StartsWith("friends/add"))
            {
                DialogManager.Instance.Show("FriendsListDialog", null, 1);
            }
            else if (rel.StartsWith("friends"))
            {
                DialogManager.Instance.Show("FriendsListDialog");
            }
            else if(rel.StartsWith("beylocker"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE, -1);
            }
            else if(rel.StartsWith("profile"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.PLAYER_PROFILE, -1);
            }
            else if(rel.StartsWith("achievements"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.ACHIEVEMENTS, -1);
            }
            else if(rel.StartsWith("veldarex"))
            {
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU, 6);
            }
        }

        PositionLogo();
    }

    /// <summary>
    /// Covers the screen with the tint, waits half a second, resolves the video's download links
    /// and plays the best MP4 at or below 720. The tint is hidden one frame after the play call, or
    /// straight away if resolving fails.
    /// </summary>
    private IEnumerator PlayYouTubeVideo(string id)
    {
        VideoTint.transform.SetAsLastSibling();
        VideoTint.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        var call = DownloadUrlResolver.GetDownloadUrls("https://youtube.com/watch?v=" + id);

        yield return call.Run();

        if(call.Succeeded)
        {
            // Example: MP4 results at 360, 720 and 1080 give the 720 link, because 1080 is
            // filtered out and the rest are sorted highest first.
            var downloadUrl = (from result in call.Results
                               where result.VideoType == YoutubeExtractor.VideoType.Mp4
                               where result.Resolution <= 720
                               orderby result.Resolution descending
                               select result.DownloadUrl).FirstOrDefault();

            Handheld.PlayFullScreenMovie(downloadUrl, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);

            yield return null;

            VideoTint.SetActive(false);
        }
        else
        {
            VideoTint.SetActive(false);
        }
    }

    /// <summary>
    /// Eases the logo toward the mode's target each frame by a fraction Time.deltaTime × 5 of the
    /// remaining gap. At 60 fps that fraction is about 0.083, so going from y 0 to the home target
    /// of -85 moves about -7.1 on the first frame and less on each frame after. Home targets y -85
    /// at scale 0.6; splash targets half the root canvas height below the anchor at scale 1, for
    /// example -540 for a 1080-high canvas.
    /// </summary>
    private void PositionLogo()
    {
        if (uiCanvasRect == null)
        {
            uiCanvasRect = UIManager.Instance.GetRootCanvas().gameObject.GetComponent<RectTransform>();
        }

        float targetY = 0.0f;
        float targetScale = 1.0f;

        if (currMode == IntroMode.Home)
        {
            targetY = -85.0f;
            targetScale = 0.6f;
        }
        else
        {
            targetY = -uiCanvasRect.rect.size.y / 2.0f;
        }

        float animY = LogoContainer.anchoredPosition.y;
        animY += (targetY - animY) * (Time.deltaTime * 5.0f);

        float animScale = LogoContainer.localScale.y;
        animScale += (targetScale - animScale) * (Time.deltaTime * 5.0f);

        // Only the y scale is read back, and x is always set equal to it.
        LogoContainer.anchoredPosition = new Vector2(0.0f, animY);

        LogoContainer.localScale = new Vector3(animScale, animScale, 1.0f);
    }

    /// <summary>
    /// Sets the panel visibility for one mode and then records it in currMode. forcePosition puts
    /// the logo at the mode's final position and scale at once, matching the targets PositionLogo
    /// eases toward.
    /// </summary>
    private void SetMode(IntroMode mode, bool forcePosition = false)
    {
        switch (mode)
        {
            case IntroMode.Splash:
                // Marking the splash as played here makes later Enter calls go straight to home
                // mode.
                IntroState.HasPlayedSplash = true;
                playerPanel.gameObject.SetActive(false);
                CopyrightPanel.SetActive(true);
                TapToStartPanel.SetActive(true);

                TapToStartButton.SetActive(true);

                LogoAnimation.gameObject.SetActive(true);
                HomeUI.SetActive(false);
                HomeUINavigation.Kill();

                settingsButton.SetActive(false);

                if (forcePosition)
                {
                    LogoContainer.anchoredPosition = new Vector2(0.0f, 0.0f);
                    LogoContainer.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }

                hasPlayedSFX = true;
                break;
            case IntroMode.Home:
                {
                    // The current game state must be an IntroState, or this cast throws.
                    var introState = (IntroState)GameStateManager.Instance.GetCurrentState();
                    introState.ZoomCamera();
                }

                playerPanel.gameObject.SetActive(true);
                CopyrightPanel.SetActive(false);
                TapToStartPanel.SetActive(false);
                TapToStartButton.SetActive(false);
                settingsButton.SetActive(true);

                if (forcePosition)
                {
                    LogoContainer.anchoredPosition = new Vector2(0.0f, -85.0f);
                    LogoContainer.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                }

                // hasPlayedSFX is still false only when this instance never entered splash mode,
                // so the logo animation is ended here instead.
                if (!hasPlayedSFX)
                {
                    LogoAnimation.Exit();
                }

                HomeUI.SetActive(true);
                HomeUINavigation.Init();

                AnalyticsManager.Instance.EnterBladeRoom();

                break;
        }

        currMode = mode;
    }

    public bool isHome()
    {
        return currMode == IntroMode.Home;
    }

    public void OnSettingsButtonClick()
    {
        DialogManager.Instance.Show("SettingsDialog");
    }

    public void OnScanClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN, 0);
    }

    public void OnStoreClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.STORE, 0);
    }

    public void OnBattleClick()
    {
        DialogManager.Instance.Show("BattleTypeSelectDialog");
    }

    public void OnBeyLockerClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE, -1);
    }

    public void OnAchievementsClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.ACHIEVEMENTS, -1);
    }

    public void OnProfileClick()
    {
        DialogManager.Instance.Show("PlayerProfileSummaryDialog");
    }

    public void OnFriendsClick()
    {
        DialogManager.Instance.Show("FriendsListDialog");
    }

    public void OnLeaderboardClick()
    {
        DialogManager.Instance.Show("LeaderboardDialog");
    }

    public void OnVideosClick()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.VIDEOS, -1);
    }

    private void OnSettingsClose()
    {
        settingsButton.SetActive(true);
    }

    public void OnExitGame()
    {
        // Moves the prompt to the last sibling so that it draws above the rest of the dialog
        // before it opens.
        exitGamePrompt.transform.SetAsLastSibling();
        exitGamePrompt.Open();
    }
}

/*
 * Runs an on-screen navigation bar: a back button, a menu button that slides a menu and a tint
 * into view, and badges for online friends, friend invites, offline state, achievements and new
 * videos. Menu entries open a dialog or move the game to another state, and then slide the menu
 * away. Badge state follows ChatServer events, which are subscribed in Awake and removed in
 * OnDisable. Each refresh recounts the badges from the saved friend list. RCConnector shows a
 * prompt while RCBladeController connects, checks its state each frame, and moves to the RC state
 * once connected.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuickNavigation : MonoBehaviour
{
    /// <summary>
    /// Raised by OnBackClick; with no subscribers a back click does nothing.
    /// </summary>
    public event Action OnBack;

    public SnappyButton2 BackButton;
    public SnappyButton2 MenuButton;
    /// <summary>
    /// Setting this shows or hides the menu button at once; while it is false, ShowAccessNavigation
    /// and HideAccessNavigation leave that button alone. The field starts true without the setter
    /// running, so the button's active state only changes when this is assigned.
    /// </summary>
    public bool MenuButtonEnabled
    {
        get { return _menuButtonEnabled; }

        set 
        { 
            MenuButton.gameObject.SetActive(value);
            _menuButtonEnabled = value;
        }
    }
    private bool _menuButtonEnabled = true;
    public GameObject MenuContainer;
    public GameObject Tint;
    /// <summary>
    /// Each button gets a click listener in Awake, and the id it passes selects the action in
    /// OnButtonClick.
    /// </summary>
    public SnappyButton2[] Buttons;

    public GameObject OfflineBadge;
    public GameObject FriendsBadge;
    public GameObject AlertBadge;
    public GameObject AchievementsBadge;
    public GameObject FriendInviteBadge;
    public GameObject NewVideosAlertBadge;

    public UnityEngine.UI.Text FriendCountText;

    public GameObject VideosButton;

    /// <summary>
    /// True from CloseMenu until OnMenuClose runs, so menu and close clicks are ignored while the
    /// close animation plays.
    /// </summary>
    private bool _closing = false;
    private int onlineFriendCount = 0;
    public void Awake()
    {
        // Read once here; later changes to VideosEnabled don't show or hide the button.
        VideosButton.SetActive(VideoManager.Instance.VideosEnabled);

        foreach (SnappyButton2 button in Buttons)
        {
            button.AddEventListener("click", OnButtonClick);
        }

        ChatServer.Instance.ConnectionStateChanged += OnConnectionStateChange;
        ChatServer.Instance.FriendStatusChanged +=  OnFriendStatusChange;

        // UpdateAlertBadge can only switch the achievement and video badges on, so this is where
        // they start off.
        AlertBadge.SetActive(false);
        AchievementsBadge.SetActive(false);
        NewVideosAlertBadge.SetActive(false);

        // Counts saved friends whose ChatServer status is Online; five friends with two online
        // gives 2.
        onlineFriendCount = PlayerSaveDataManager.Instance.Friends.Where(friend => (ChatServer.Instance.GetFriendStatus(friend.UserName) == FriendStatus.Online)).Count();
        SetFriendCount();
        
        // When the state is Online, SetConnectionState also redraws the friend count.
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();

        UpdateAlertBadge();
    }

    public void OnDisable()
    {
        // Hides each dialog that OnButtonClick can open, then detaches from the chat events
        // attached in Awake.
        DialogManager.Instance.Hide("FriendsListDialog");
        DialogManager.Instance.Hide("LeaderboardDialog");
        DialogManager.Instance.Hide("SettingsDialog");
        DialogManager.Instance.Hide("PlayerProfileSummaryDialog");

        ChatServer.Instance.ConnectionStateChanged -= OnConnectionStateChange;
        ChatServer.Instance.FriendStatusChanged -=  OnFriendStatusChange;
    }

    public void Start()
    {
        RectTransform qnRT = GetComponent<RectTransform>();    
        // Zero offsets place the rect's edges on its anchors.
        qnRT.offsetMax = new Vector2(0, 0);
        qnRT.offsetMin = new Vector2(0, 0);

        MenuContainer.SetActive(false);
        Tint.SetActive(false);

        // Removes leftover animation components before the intro. The back button then scales in
        // after 0.2 s and the menu button after 0.3 s.
        DestroyAnimations();
        ShowAccessNavigation(0.2f);
        
    }

    public void OnQuickMenuClick()
    {
        if (_closing)
            return;

        OpenMenu();
    }

    public void OnCloseClick()
    {
        if (_closing)
            return;

        CloseMenu();
    }

    public void OnBackClick()
    {
        if(OnBack != null)
        {
            OnBack();
        }
    }

    private void OpenMenu()
    {
        // Stops any running transition first. The nav buttons then fade out while the container
        // slides from (0, 177) to (0, 0) over 0.5 s and the tint fades to full alpha over 1 s.
        DestroyAnimations();


        HideAccessNavigation();


        MenuContainer.SetActive(true);
        MenuContainer.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector2(0, 177));
        Tint.SetActive(true);
        Tint.AnimateAlphaTo(1f, 1f, EaseMode.Out, EaseType.Exponential, null);
    }

    private void CloseMenu()
    {
        // Set before the animations start so clicks during the 0.35 s slide are ignored;
        // OnMenuClose clears it.
        _closing = true;

        DestroyAnimations();

        // OnMenuClose is passed to run after the slide. The tint's fade takes 1 s, so it can still
        // be running when OnMenuClose removes its AnimateAlpha and hides the tint.
        MenuContainer.AnimateUIPositionTo(new Vector2(0, 177), 0.35f, EaseMode.In, EaseType.Quartic, null, 0f, OnMenuClose);
        Tint.AnimateAlphaTo(0f, 1f, EaseMode.Out, EaseType.Exponential, null);
    }

    private void OnMenuClose()
    {
        DestroyAnimations();

        MenuContainer.SetActive(false);
        Tint.SetActive(false);

        ShowAccessNavigation();
        _closing = false;
    }

    private void ShowAccessNavigation(float delay = 0f)
    {
        BackButton.Enable();
        // Scales from 0.3 to full size over 0.5 s after the delay, while alpha goes to 1 in 0.01
        // s; the menu button follows 0.1 s later.
        BackButton.gameObject.AnimateScaleTo(new Vector3(1, 1, 1), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f, 1f), delay);
        BackButton.gameObject.AnimateAlphaTo(1, 0.01f, EaseMode.Out, EaseType.Exponential, 0f, delay);

        if (MenuButtonEnabled)
        {
            MenuButton.Enable();
            MenuButton.gameObject.AnimateScaleTo(new Vector3(1, 1, 1), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f, 1f), delay + 0.1f);
            MenuButton.gameObject.AnimateAlphaTo(1, 0.01f, EaseMode.Out, EaseType.Exponential, 0f, delay + 0.1f);
        }
    }

    private void HideAccessNavigation()
    {
        // Hiding has no scale animation: the buttons are disabled and faded to alpha 0 in 0.01 s.
        BackButton.Disable(false);
        BackButton.gameObject.AnimateAlphaTo(0f, 0.01f);

        if (MenuButtonEnabled)
        {
            MenuButton.Disable(false);
            MenuButton.gameObject.AnimateAlphaTo(0f, 0.01f);
        }
    }

    private void OnButtonClick(string buttonId)
    {
        // These are independent checks on fixed ids; an id that matches none still closes the menu
        // below.
        if (buttonId == "friends")
        {
            DialogManager.Instance.Show("FriendsListDialog");
        }
        if (buttonId == "leaderboard")
        {
            DialogManager.Instance.Show("LeaderboardDialog");
        }
        if (buttonId == "settings")
        {
            DialogManager.Instance.Show("SettingsDialog");
        }
        if (buttonId == "profile")
        {
            DialogManager.Instance.Show("PlayerProfileSummaryDialog");
        }
        if (buttonId == "achievements")
        {
            // Screen changes go through the current state's NextState instead of a dialog.
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.ACHIEVEMENTS);
        }
        if (buttonId == "scan")
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN);
        }
        if (buttonId == "videos")
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.VIDEOS);
        }

        
        // Runs for every click, without the _closing check that guards OnCloseClick.
        CloseMenu();
    }

    private void DestroyAnimations()
    {
        // GetComponent gives null where no animation is attached, so each entry is checked before
        // DestroyImmediate removes it in the same frame.
        AnimateScale [] animateScales = {BackButton.gameObject.GetComponent<AnimateScale>(),
                                          MenuButton.gameObject.GetComponent<AnimateScale>()};

        foreach (AnimateScale script in animateScales)
        {
            if (script != null)
                DestroyImmediate(script);
        }

        AnimateAlpha [] animateAlphas = {BackButton.gameObject.GetComponent<AnimateAlpha>(),
                                          MenuButton.gameObject.GetComponent<AnimateAlpha>()};

        foreach (AnimateAlpha script in animateAlphas)
        {
            if (script != null)
                DestroyImmediate(script);
        }

        AnimateAnchoredPosition animatePos = MenuContainer.GetComponent<AnimateAnchoredPosition>();
        if (animatePos != null)
            DestroyImmediate(animatePos);

        AnimateAlpha tintAnimate = Tint.GetComponent<AnimateAlpha>();
        if (tintAnimate != null)
            DestroyImmediate(tintAnimate);
    }
    #region friend list and online status
    private void OnFriendStatusChange(object sender, EventArgs args)
    {
        // Recounts the whole list on every status change instead of adjusting the stored count.
        onlineFriendCount = PlayerSaveDataManager.Instance.Friends.Where(friend => (ChatServer.Instance.GetFriendStatus(friend.UserName) == FriendStatus.Online)).Count();
        SetFriendCount();
    }

    private void OnConnectionStateChange(object sender, EventArgs args)
    {
        connectionState = ChatServer.Instance.CurrentState;
        SetConnectionState();
    }

    private void SetFriendCount()
    {
        FriendsBadge.SetActive(false);

        string text = string.Empty;
        // Counts above 9 show as "9+": 12 online gives "9+", and 3 gives "3".
        if(onlineFriendCount > 9)
        {
            text = "9+";
        }
        else
        {
            text = onlineFriendCount.ToString();
        }
        

        FriendCountText.text = text;

        FriendsBadge.SetActive(true);

        // Pending incoming requests put the invite badge in place of the friend count badge. Both
        // branches refresh the alert badge because those requests also count as an alert.
        int incomingRequestCount = PlayerSaveDataManager.Instance.Friends.Where(friend => (friend.State == FriendState.IncomingRequest)).Count();
        if (incomingRequestCount > 0)
        {
            FriendsBadge.SetActive(false);

            FriendInviteBadge.SetActive(true);
            UpdateAlertBadge();
        }
        else
        {
            FriendInviteBadge.SetActive(false);
            FriendsBadge.SetActive(true);
            UpdateAlertBadge();
        }
    }


    /// <summary>
    /// Starts Disconnected and is overwritten from ChatServer in Awake and on every connection
    /// change.
    /// </summary>
    private ChatServer.State connectionState = ChatServer.State.Disconnected;
    private void SetConnectionState()
    {
        // When Online, the offline badge hides and the count is redrawn, which may swap in the
        // invite badge. Otherwise the offline badge takes the friend badge's place.
        if (connectionState == ChatServer.State.Online)
        {
            OfflineBadge.SetActive(false);
            
            FriendsBadge.SetActive(true);
            SetFriendCount();
        }
        else
        {
            OfflineBadge.SetActive(true);
            FriendsBadge.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// The main alert badge is on when there are uncollected achievements, new videos or incoming
    /// friend requests. The achievement and video badges are only switched on here and are only
    /// switched off in Awake.
    /// </summary>
    private void UpdateAlertBadge()
    {
        bool anyAlerts = false;

        if(AchievementManager.Instance.HasUncollectedAchievements)
        {
            anyAlerts = true;
            AchievementsBadge.SetActive(true);
        }

        if (PlayerSaveDataManager.Instance.NewVideosAvailable)
        {
            anyAlerts = true;
            NewVideosAlertBadge.SetActive(true);
        }

        int incomingRequestCount = PlayerSaveDataManager.Instance.Friends.Where(friend => (friend.State == FriendState.IncomingRequest)).Count();
        if(incomingRequestCount > 0)
        {
            anyAlerts = true;
        }

        AlertBadge.SetActive(anyAlerts);
    }
}

public class RCConnector : MonoBehaviour
{       
    /// <summary>
    /// Raised by Close, which Cancel and the ending states in Update both call.
    /// </summary>
    public event Action OnClose;

    public PromptController Prompt;

    public void Init()
    {    
    }

    public void Open()
    {
        // The prompt body starts empty and is replaced by the message of each event from
        // RCBladeController.
        Prompt.Init("Connecting to RC Selrotor", string.Empty);

        // Subscribed before Connect, so events raised while connecting reach the prompt.
        RCBladeController.Instance.OnEvent += OnEvent;
        
        RCBladeController.Instance.Connect(true);

        gameObject.SetActive(true);
        Prompt.Open();
    }

    private void OnEvent(object sender, RCBladeController.BLEEventArgs e)
    {
        Prompt.Init("Connecting to RC Selrotor", e.Message);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        Prompt.Close();

        if (OnClose != null)
        {
            OnClose();
        }
    }

    public void Cancel()
    {
        // Closes first, so OnClose fires before the listener is removed and the connection is
        // dropped.
        Close();

        RCBladeController.Instance.OnEvent -= OnEvent;

        RCBladeController.Instance.Disconnect();
    }

    private void Update()
    {
        // Polled every frame while the object is active; Close deactivates it, which ends the
        // polling. Any other state keeps the prompt open.
        switch(RCBladeController.Instance.CurrentState)
        {
            case RCBladeController.State.Failed:
            case RCBladeController.State.Disconnected:
                Close();
                RCBladeController.Instance.OnEvent -= OnEvent;
            break;
            
            // On success the listener is removed and the prompt closed before the game moves to
            // the RC state.
            case RCBladeController.State.Connected:
                RCBladeController.Instance.OnEvent -= OnEvent;
                Close();
                GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.RC);
                break;
        }
    }
}

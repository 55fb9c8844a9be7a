/*
 * Shows a ranked list of players in a scrollable container and switches between a friends view and
 * a global view through the filter navigation. Enter opens the overlay and, unless the chat server
 * reports Disconnected, starts a coroutine that refreshes the friend list and then builds the
 * panels. Each filter click destroys the current panels, updates the filter highlight and starts
 * the matching sync coroutine. BuildLeaderboard creates one prefab panel per entry, stacks them in
 * PlayerContainerRect and sizes that container to fit. Update moves the filter bar each frame and
 * runs an optional tween on the viewport's bottom offset while the GlobalPlayerPanel is shown or
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardDialog : DialogController
{
    [SerializeField]
    public OverlayPanelController2 Overlay;

    [SerializeField]
    public RectTransform PlayerContainerRect;

    [SerializeField]
    public RectTransform ViewportRect;

    [SerializeField]
    public LeaderboardPlayerPanel GlobalPlayerPanel;

    [SerializeField]
    public GameObject LeaderboardPanelPrefab;

    [SerializeField]
    public GameObject NotConnected;

    [SerializeField]
    public GameObject LoadingWheel;

    [SerializeField]
    public Text HeadlineText;

    [SerializeField]
    public RectTransform FilterNavigationContainer;

    [SerializeField]
    public LeaderboardFilterNav FilterNavigation;

    /// <summary>
    /// Panels from the most recent build. The list is replaced on every build and walked on Exit
    /// and on each filter switch. It stays null until the first build.
    /// </summary>
    private List<LeaderboardPlayerPanel> playerPanels;

    /// <summary>
    /// Viewport offset animation that is currently running, or null when none is. Update advances
    /// it and clears it once it completes.
    /// </summary>
    private BasicTween viewportTween;

    public override void Enter()
    {
        base.Enter();

        HeadlineText.text = Translator.Instance.Token("friends_headline") + " " + Translator.Instance.Token("main_menu_leaderboard");

        Overlay.Open();

        // Both indicators start hidden, so that at most one of them appears after the connection
        // check below.
        NotConnected.SetActive(false);
        LoadingWheel.SetActive(false);

        // When disconnected, no sync runs and no panels are built, so playerPanels stays null on a
        // first opening.
        if (ChatServer.Instance.CurrentState == ChatServer.ChatConnectionState.Disconnected)
        {
            NotConnected.SetActive(true);
        }
        else
        {
            StartCoroutine(SyncFriendsWithServer());
        }

        // The filter is set to friends to match the sync started above, but the bar itself is left
        // inactive.
        FilterNavigation.gameObject.SetActive(false);
        FilterNavigation.Init();
        FilterNavigation.SetFilter("friends");

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        if (playerPanels != null)
        {
            foreach (LeaderboardPlayerPanel panel in playerPanels)
            {
                panel.Kill();
            }
        }

        Exited();
    }

    public void OnBackButtonClick()
    {
        DialogManager.Instance.Hide(this.GetType().Name);
    }

    /// <summary>
    /// Shows the loading wheel while the friend list update is yielded on, then builds the friends
    /// view from the refreshed save data.
    /// </summary>
    IEnumerator SyncFriendsWithServer()
    {
        LoadingWheel.SetActive(true);

        yield return DataManager.Instance.UpdateFriendList();

        LoadingWheel.SetActive(false);

        BuildLeaderboard("friends");
    }

    /// <summary>
    /// Shows the loading wheel for a fixed one second, then builds the global view.
    /// </summary>
    IEnumerator SyncGlobalLeaderboard()
    {
        LoadingWheel.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        LoadingWheel.SetActive(false);

        BuildLeaderboard("global");
    }

    /// <summary>
    /// Only the ids "friends" and "global" build anything. Any other id leaves playerPanels and the
    /// container unchanged.
    /// </summary>
    private void BuildLeaderboard(string id)
    {
        if (id == "friends")
        {
            // Entry for the local player so that they are ranked among their friends. It is
            // labelled with the translated "you" token.
            var you = new Friend
            {
                Profile = PlayerSaveDataManager.Instance.PlayerProfile,
                UserName = PlayerSaveDataManager.Instance.NetworkUserName,
                Nickname = Translator.Instance.Token("common_you"),
                State = FriendState.Friends
            };

            // Only confirmed friends are kept, the local entry is appended, and everyone is sorted
            // by BeymasterPoints from highest to lowest. OrderByDescending is stable, so on a tie
            // the friends keep their save order ahead of the local entry. The index plus one
            // becomes the rank.
            var friends = PlayerSaveDataManager.Instance.Friends.Where(friend => friend.State == FriendState.Friends)
                .Concat(new Friend[] { you }).OrderByDescending(friend => friend.Profile.BeymasterPoints).ToList();

            var panelHeight = 90;
            float contentHeight = 0;

            playerPanels = new List<LeaderboardPlayerPanel>();

            for (var i = 0; i < friends.Count; i++)
            {
                var go = Instantiate(LeaderboardPanelPrefab);
                var panel = go.GetComponent<LeaderboardPlayerPanel>();
                panel.Init(friends[i], i + 1);
                // The Open argument grows by 0.1 per row starting at 0.3. Row 0 gets 0.3 and row 3
                // gets 0.6.
                panel.Open(i * 0.1f + 0.3f);
                panel.transform.SetParent(PlayerContainerRect);
                // Scale is reset after reparenting because SetParent keeps the world scale by
                // default, and that can alter localScale under a scaled container.
                panel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                // Rows stack downward from the container's origin, 90 units apart.
                panel.transform.localPosition = new Vector3(0.0f, -panelHeight * i, 0.0f);
                // This value is overwritten on each row, so it ends as the last row's depth plus
                // 100. With 4 entries the last y is -270, which gives a height of 370. With no
                // entries it stays 0.
                contentHeight = -panel.transform.localPosition.y + 100;
                playerPanels.Add(panel);
            }

            // Width is fixed at 530. The height lets the scroll content cover every row.
            PlayerContainerRect.sizeDelta = new Vector2(530, contentHeight);
        }

        if (id == "global")
        {
            var players = new List<ProfileInfo>().OrderByDescending(profile => profile.BeymasterPoints).ToList();

            var panelHeight = 90;
            float contentHeight = 0;

            playerPanels = new List<LeaderboardPlayerPanel>();

            for (var i = 0; i < players.Count; i++)
            {
                var go = Instantiate(LeaderboardPanelPrefab);
                var panel = go.GetComponent<LeaderboardPlayerPanel>();
                panel.Init(players[i], i + 1);
                panel.Open(i * 0.1f + 0.3f);
                panel.transform.SetParent(PlayerContainerRect);
                panel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                panel.transform.localPosition = new Vector3(0.0f, -panelHeight * i, 0.0f);
                contentHeight = -panel.transform.localPosition.y + 100;
                playerPanels.Add(panel);
            }

            PlayerContainerRect.sizeDelta = new Vector2(530, contentHeight);

            // Update writes this tween into ViewportRect.offsetMin.y, moving the viewport's bottom
            // edge from 0 to 50 over 0.5.
            viewportTween = new BasicTween(0.0f, 50.0f, 0.5f, Ease.ExpoEaseOut);

            GlobalPlayerPanel.gameObject.SetActive(true);
            GlobalPlayerPanel.Init(PlayerSaveDataManager.Instance.PlayerProfile, 1);
            GlobalPlayerPanel.Open(0.5f);
        }
    }

    /// <summary>
    /// Keeps the filter bar 50 units left of the overlay's left side on every frame.
    /// </summary>
    public void Update()
    {
        FilterNavigationContainer.anchoredPosition = new Vector2(Overlay.GetLeftSideX() - 50, FilterNavigationContainer.anchoredPosition.y);

        if (viewportTween != null)
        {
            viewportTween.Update();
            ViewportRect.offsetMin = new Vector2(0, viewportTween.value);

            if (viewportTween.IsComplete)
            {
                // When the tween completes, its exact end value is written and the tween is
                // dropped, so easing never leaves the offset short of its target.
                ViewportRect.offsetMin = new Vector2(0, viewportTween.to);
                viewportTween = null;
            }
        }
    }

    /// <summary>
    /// Panels are killed and also destroyed here, while Exit only kills them. The viewport tween
    /// runs back from 50 to 0 as the global panel is hidden.
    /// </summary>
    public void OnFriendsFilterClick()
    {
        // Destroy all player panels
        if (playerPanels != null)
        {
            foreach (LeaderboardPlayerPanel panel in playerPanels)
            {
                panel.Kill();
                Destroy(panel.gameObject);
            }
        }

        viewportTween = new BasicTween(50.0f, 0.0f, 0.5f, Ease.ExpoEaseOut);

        FilterNavigation.SetFilter("friends");

        GlobalPlayerPanel.gameObject.SetActive(false);

        StartCoroutine(SyncFriendsWithServer());
    }

    /// <summary>
    /// No viewport tween starts here. The tween to 50 begins only when the global build runs after
    /// the one-second wait.
    /// </summary>
    public void OnGlobalFilterClick()
    {
        // Destroy all player panels
        if (playerPanels != null)
        {
            foreach (LeaderboardPlayerPanel panel in playerPanels)
            {
                panel.Kill();
                Destroy(panel.gameObject);
            }
        }

        FilterNavigation.SetFilter("global");

        StartCoroutine(SyncGlobalLeaderboard());
    }
}

/*
 * Keeps a row of home-screen navigation buttons laid out and keeps their badges in sync with
 * chat-server and save data. Init must run first: it subscribes to two ChatServer events, and Kill
 * removes them. Init also takes the initial counts and drops the videos button when videos are
 * off. It also records the row's resting position. Update measures every button, lays them out
 * left to right centred on the row, then optionally slides the whole row so one chosen button is
 * centred. The friend-count and connection handlers share the FriendsBadge, so the last one to run
 * decides its visibility.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class HomeUINavigation : MonoBehaviour
{
    public HomeUINavButton[] Buttons;
    public HomeUINavButton CenteredButton;
    public GameObject AchievementsBadge;
    public GameObject FriendsBadge;
    public GameObject OfflineBadge;
    public GameObject FriendInviteBadge;
    public Text FriendCountText;
    public HomeUINavButton VideosButton;
    public GameObject NewVideosBadge;
    private int onlineFriendCount;
    private ChatServer.State connectionState;
    private float spacing = 45f;
    private Vector3 originalLocalPos = Vector3.zero;

    public HomeUINavigation ()
    {
    }

    public void Init ()
    {
        ChatServer.Instance.ConnectionStateChanged += new EventHandler(this.OnConnectionStateChange);
        ChatServer.Instance.FriendStatusChanged += new EventHandler(this.OnFriendStatusChange);
        // Counts only friends whose live status is exactly Online. In-battle or other busy states
        // are not counted here.
        this.onlineFriendCount = Enumerable.Count(from friend in PlayerSaveDataManager.Instance.Friends where ChatServer.Instance.GetFriendStatus(friend.UserName) == FriendStatus.Online select friend);
        this.connectionState = ChatServer.Instance.CurrentState;
        // SetConnectionState runs after SetFriendCount, so an offline state leaves the friends
        // badge hidden even though SetFriendCount showed it.
        this.SetFriendCount();
        this.SetConnectionState();
        this.AchievementsBadge.SetActive(AchievementManager.Instance.HasUncollectedAchievements);
        if (!VideoManager.Instance.VideosEnabled)
        {
            this.VideosButton.gameObject.SetActive(false);
            var buttonList = Enumerable.ToList<HomeUINavButton>(this.Buttons);
            buttonList.Remove(this.VideosButton);
            // Buttons is replaced by a shorter array, so Update's layout closes the gap instead of
            // reserving space for the hidden button.
            this.Buttons = buttonList.ToArray();
        }
        if (PlayerSaveDataManager.Instance.NewVideosAvailable)
        {
            this.NewVideosBadge.SetActive(true);
        }
        else
        {
            this.NewVideosBadge.SetActive(false);
        }
        // Captured at the end of Init. Update restores this position every frame before applying
        // any centring offset.
        this.originalLocalPos = this.transform.localPosition;
    }

    public void Kill ()
    {
        ChatServer.Instance.FriendStatusChanged -= new EventHandler(this.OnFriendStatusChange);
        ChatServer.Instance.ConnectionStateChanged -= new EventHandler(this.OnConnectionStateChange);
    }

    public void Update ()
    {
        var totalWidth = 0f;
        var i = 0;
        // Total is the sum of widths plus one spacing between each neighbouring pair, with none
        // after the last button.
        while (i < this.Buttons.Length) {
            totalWidth += this.Buttons[i].Width;
            if (i < this.Buttons.Length - 1) {
                totalWidth += this.spacing;
            }
            i++;
        }
        HomeUINavButton homeUINavButton = null;
        // Resetting first means the centring offset is measured from the resting position.
        // Otherwise last frame's shift would already be applied and the measured offset would
        // collapse toward zero.
        this.transform.localPosition = this.originalLocalPos;
        var j = 0;
        while (j < this.Buttons.Length) {
            if (homeUINavButton != null) {
                // Each button is placed right after the previous one: the previous centre plus
                // half its width, the gap, and half this width.
                this.Buttons[j].ContainerRect.anchoredPosition = new Vector2(homeUINavButton.XPosition + homeUINavButton.Width / 2f + this.spacing + this.Buttons[j].Width / 2f, 0f);
                homeUINavButton = this.Buttons[j];
            }
            else {
                // Example: widths 100, 200 and 100 with spacing 45 give a total of 490. The
                // buttons land at x -195, 0 and 195, so the row is centred.
                this.Buttons[j].ContainerRect.anchoredPosition = new Vector2(-totalWidth / 2f + this.Buttons[j].Width / 2f, 0f);
                homeUINavButton = this.Buttons[j];
            }
            j++;
        }
        if (this.CenteredButton != null) {
            // Negating the centred button's local x and adding it to the resting position moves
            // that button to the row's origin. Only x changes.
            var vector = -this.transform.InverseTransformPoint(this.CenteredButton.ContainerRect.transform.position);
            vector.y = 0f;
            vector.z = 0f;
            this.transform.localPosition = this.originalLocalPos + vector;
        }
    }

    private void OnFriendStatusChange (object sender, EventArgs args)
    {
        this.onlineFriendCount = Enumerable.Count(from friend in PlayerSaveDataManager.Instance.Friends where ChatServer.Instance.GetFriendStatus(friend.UserName) == FriendStatus.Online select friend);
        this.SetFriendCount();
    }

    private void OnConnectionStateChange (object sender, EventArgs args)
    {
        this.connectionState = ChatServer.Instance.CurrentState;
        this.SetConnectionState();
    }

    private void SetFriendCount ()
    {
        this.FriendsBadge.SetActive(false);
        var countText = string.Empty;
        // The count is capped for display: 12 online friends show as "9+", and 0 shows as "0".
        if (this.onlineFriendCount > 9) {
            countText = "9+";
        }
        else {
            countText = this.onlineFriendCount.ToString();
        }
        this.FriendCountText.text = countText;
        this.FriendsBadge.SetActive(true);
        var incomingRequests = Enumerable.Count(from friend in PlayerSaveDataManager.Instance.Friends where friend.State == FriendState.IncomingRequest select friend);
        // Any pending incoming friend request swaps the count badge for the invite badge.
        if (incomingRequests > 0) {
            this.FriendsBadge.SetActive(false);
            this.FriendInviteBadge.SetActive(true);
        }
        else {
            this.FriendInviteBadge.SetActive(false);
            this.FriendsBadge.SetActive(true);
        }
    }

    private void SetConnectionState ()
    {
        if (this.connectionState == ChatServer.State.Online) {
            this.OfflineBadge.SetActive(false);
            this.FriendsBadge.SetActive(true);
            this.SetFriendCount();
        }
        else {
            this.OfflineBadge.SetActive(true);
            this.FriendsBadge.SetActive(false);
        }
    }
}

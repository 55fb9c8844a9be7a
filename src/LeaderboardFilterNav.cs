/*
 * Switches a two-way leaderboard filter between friends and global. It shows the matching
 * selection markers and backings, and disables the active filter's button while enabling the
 * other. Init must run first to initialise both buttons.
 */
using UnityEngine;

public class LeaderboardFilterNav : MonoBehaviour
{
    public SnappyButton2 FriendsButton;
    public SnappyButton2 GlobalButton;
    public GameObject FriendsSelected;
    public GameObject GlobalSelected;
    public GameObject FriendsSelectedBacking;
    public GameObject GlobalSelectedBacking;

    public LeaderboardFilterNav ()
    {
    }

    public void Init ()
    {
        this.FriendsButton.Init();
        this.GlobalButton.Init();
    }

    /// <summary>
    /// Only the exact strings "friends" and "global" have any effect. Any other value, including
    /// null, leaves every marker and button as it was.
    /// </summary>
    public void SetFilter (string filter)
    {
        if (filter == "friends") {
            this.FriendsSelected.SetActive(true);
            this.GlobalSelected.SetActive(false);
            this.FriendsSelectedBacking.SetActive(true);
            this.GlobalSelectedBacking.SetActive(false);
            this.FriendsButton.Disable(false);
            this.GlobalButton.Enable();
        }
        if (filter == "global") {
            this.FriendsSelected.SetActive(false);
            this.GlobalSelected.SetActive(true);
            this.FriendsSelectedBacking.SetActive(false);
            this.GlobalSelectedBacking.SetActive(true);
            this.FriendsButton.Enable();
            this.GlobalButton.Disable(false);
        }
    }
}

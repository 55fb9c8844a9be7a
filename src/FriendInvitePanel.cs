/*
 * Shows an incoming friend request and sends the player's answer. Init fills in the name, a
 * cleared nickname and the icon from the Friend, and Open shows the buttons. Accept or Decline
 * runs one request in a coroutine, and _busy blocks a second click while it runs. When the request
 * finishes, the panel closes itself, which raises the close event only if it had been opened.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend request from another player: accept it (with a nickname) or decline it. The answer is
/// sent to the server; the panel then closes and raises OnAcceptFriendInvitePanelClose so the list
/// is rebuilt.
/// </summary>
public class FriendInvitePanel : MonoBehaviour
{
    public Text PlayerNameText;
    public InputField NicknameInput;
    public ProfileIconController ProfileIcon;
    public GameObject Buttons;
    public GameObject LoadingWheel;

    /// <summary>
    /// Set by Init; until then the accept and decline handlers do nothing.
    /// </summary>
    private Friend friend;
    /// <summary>
    /// True from Open until the next Close, so closing twice, or closing a panel that was never
    /// opened, raises no event.
    /// </summary>
    private bool _open;
    private bool _busy;

    public delegate void AcceptFriendInvitePanelCloseDelegate();

    public event AcceptFriendInvitePanelCloseDelegate OnAcceptFriendInvitePanelClose;

    public void Init(Friend friend)
    {
        this.friend = friend;
        PlayerNameText.text = friend.GetReadableName();
        NicknameInput.text = string.Empty;
        if (friend.Profile != null && ProfileIcon != null)
        {
            ProfileIcon.Init(friend.Profile.Icon, friend.Profile.IconColor, friend.Profile.BeymasterLevel);
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        Buttons.SetActive(true);
        LoadingWheel.SetActive(false);
        _busy = false;
        _open = true;
    }

    /// <summary>
    /// OnAcceptFriendInvitePanelClose is raised only when the panel was open.
    /// </summary>
    public void Close()
    {
        bool wasOpen = _open;
        gameObject.SetActive(false);
        _open = false;
        if (wasOpen && OnAcceptFriendInvitePanelClose != null)
        {
            OnAcceptFriendInvitePanelClose();
        }
    }

    public void OnNicknameChange()
    {
        NicknameInput.text = NicknameInput.text.ToUpper();
    }

    public void OnAcceptClick()
    {
        if (_busy || friend == null)
        {
            return;
        }
        StartCoroutine(Answer(true));
    }

    public void OnDeclineClick()
    {
        if (_busy || friend == null)
        {
            return;
        }
        StartCoroutine(Answer(false));
    }

    public void OnBackClick()
    {
        Close();
    }

    private IEnumerator Answer(bool accept)
    {
        // _busy and the hidden buttons stop a second answer from starting while this one runs.
        _busy = true;
        Buttons.SetActive(false);
        LoadingWheel.SetActive(true);
        if (accept)
        {
            // Accepting goes through RequestFriend with the typed nickname; declining removes the
            // friend entry instead.
            DataManager.FriendRequest request = DataManager.Instance.RequestFriend(friend.UserName, NicknameInput.text, true);
            yield return request.Run();
        }
        else
        {
            DataManager.FriendRemove request = DataManager.Instance.RemoveFriend(friend.UserName);
            yield return request.Run();
        }
        LoadingWheel.SetActive(false);
        _busy = false;
        // Raises the close event after either answer, so the list is rebuilt whether the player
        // accepted or declined.
        Close();
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the nickname of a friend just added. Confirm saves the nickname (upper case, as the friend
/// details show it); both Confirm and Skip close the panel and raise OnNicknameEditClose.
/// </summary>
public class AddFriendNicknameEdit : MonoBehaviour
{
    public Text PlayerNameText;
    public InputField NicknameInput;

    private Friend friend;
    private bool _open;

    public delegate void NicknameEditCloseDelegate();

    public event NicknameEditCloseDelegate OnNicknameEditClose;

    public void Init(Friend friend)
    {
        this.friend = friend;
        PlayerNameText.text = friend.GetReadableName();
        NicknameInput.text = string.IsNullOrEmpty(friend.Nickname) ? string.Empty : friend.Nickname;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        _open = true;
    }

    /// <summary>
    /// OnNicknameEditClose is raised only when the panel was open.
    /// </summary>
    public void Close()
    {
        bool wasOpen = _open;
        gameObject.SetActive(false);
        _open = false;
        if (wasOpen && OnNicknameEditClose != null)
        {
            OnNicknameEditClose();
        }
    }

    public void OnNicknameChange()
    {
        NicknameInput.text = NicknameInput.text.ToUpper();
    }

    public void OnConfirmClick()
    {
        if (friend != null)
        {
            friend.Nickname = NicknameInput.text;
            PlayerSaveDataManager.Instance.SavePlayerData(false);
        }
        Close();
    }

    public void OnSkipClick()
    {
        Close();
    }
}

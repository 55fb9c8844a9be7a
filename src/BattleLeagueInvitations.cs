/*
 * Shows league invitations one at a time, with Next and Previous cycling through the array and
 * wrapping at both ends. Load stores the array, shows the first invite, shows the navigation
 * buttons only when there is more than one invite, and activates only the icon whose index matches
 * slotId.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BattleLeagueInvitations : MonoBehaviour {
    [SerializeField] public GameObject[] _slotIcons = new GameObject[3];

    [SerializeField] private Text _userNameText;
    [SerializeField] private Text _nickNameText;
    [SerializeField] private Image _profileIconBacking;
    [SerializeField] private Image _profileIcon;
    [SerializeField] private Image _beymasterLevelBacking;
    [SerializeField] private Text _beymasterLevelText;
    [SerializeField] private Text _countText;
    [SerializeField] private GameObject _inviteContainer;
    [SerializeField] private GameObject _buttons;

    LeagueInvite[] _invites;
    int _index;

    /// <summary>
    /// Valid only after Load has supplied a non-empty array.
    /// </summary>
    public LeagueInvite CurrentInvite { get { return _invites[_index]; } }

    public void Load(LeagueInvite[] invites, int slotId)
    {
        _invites = invites;
        SetIndex(0);
        _buttons.SetActive(invites.Length > 1);

        for (int i = 0; i < _slotIcons.Length; i++)
            _slotIcons[i].SetActive(i == slotId);
    }

    /// <summary>
    /// Wraps any index into range by whole array lengths: with 3 invites, 3 becomes 0 and -1
    /// becomes 2, so Next and Previous cycle endlessly.
    /// </summary>
    void SetIndex(int index)
    {
        while (index >= _invites.Length) index -= _invites.Length;
        while (index < 0) index += _invites.Length;

        _index = index;
        Load(CurrentInvite.Player);
        _countText.text = string.Format("{0}/{1}", _index + 1, _invites.Length);
    }

    void Load(ProfileInfo profile)
    {
        // The container is hidden while its fields are filled and shown again at the end.
        _inviteContainer.SetActive(false);

        var beymasterLevel = BeymasterManager.Instance.GetLevel(profile.BeymasterPoints);
        _profileIcon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
        _profileIconBacking.color = profile.IconColor;
        _profileIcon.color = profile.IconColor;
        _beymasterLevelText.text = beymasterLevel.ToString();
        _beymasterLevelBacking.color = profile.IconColor;
        _beymasterLevelText.color = profile.IconColor;
        _userNameText.text = profile.GetReadableName(true);
        // Looks for a friend whose UserName equals the readable name just displayed; the nickname
        // row appears only for such a friend with a non-empty nickname.
        var friend = PlayerSaveDataManager.Instance.Friends.Where(x => x.UserName == _userNameText.text).FirstOrDefault();
        if (friend == null || string.IsNullOrEmpty(friend.Nickname))
        {
            _nickNameText.gameObject.SetActive(false);
        }
        else
        {
            _nickNameText.gameObject.SetActive(true);
            _nickNameText.text = friend.Nickname;
        }

        _inviteContainer.SetActive(true);
    }

    public void Next()
    {
        SetIndex(_index + 1);
    }

    public void Previous()
    {
        SetIndex(_index - 1);
    }
}

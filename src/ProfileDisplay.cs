/*
 * Fills a profile card from a ProfileInfo or a Friend. Guests get a name, icon, color and guest
 * marker with the level hidden; other profiles also get a level, a readable name and an online
 * status looked up by their built user name. That name is cached in _networkName, so while the
 * card is enabled each friend-status event from the chat server re-reads the status and updates
 * the online and offline markers. The nickname comes from the passed Friend, or from the saved
 * friends list matched by that name. Every serialized reference except the _colored entries may be
 * left unassigned.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ProfileDisplay : MonoBehaviour
{
	[SerializeField] private GameObject _beymasterIndicator = null;
	[SerializeField] private Text _beymasterLevel = null;
	[SerializeField] private Image _icon = null;
	[SerializeField] private Text _userName = null;
	[SerializeField] private Text _nickname = null;
	[SerializeField] private GameObject _nicknamePlaceholder = null;
	[SerializeField] private GameObject _onlineIndicator = null;
	[SerializeField] private GameObject _offlineIndicator = null;
	[SerializeField] private GameObject _guestIndicator = null;

	[SerializeField] private Graphic[] _colored = new Graphic[0];

	private string _networkName;

	public void SetProfile(ProfileInfo profile)
	{
		SetProfileDetails(profile);

		// Matching uses _networkName, which SetProfileDetails has just set, so for a guest it
		// matches the guest name override; no match gives null, which hides the nickname.
		var friend = PlayerSaveDataManager.Instance.Friends.Where(x => x.UserName == _networkName).FirstOrDefault();
		SetNickname(friend == null ? null : friend.Nickname);
	}

	public void SetFriend(Friend friend)
	{
		SetProfileDetails(friend.Profile);
		SetNickname(friend.Nickname);
	}

	private void SetProfileDetails(ProfileInfo profile)
	{
		// Guests skip the level, the readable name and the status lookup entirely.
		if(profile.IsGuest)
		{
			SetGuest(profile);
			return;
		}

		_networkName = profile.BuildUserName();

		int level = BeymasterManager.Instance.GetLevel(profile.BeymasterPoints);

		if(_icon != null)
		{
			_icon.sprite = PlayerProfileModel.Instance.GetIconById(profile.Icon);
		}
		if (_beymasterIndicator != null)
		{
			_beymasterIndicator.SetActive(true);
		}
		if(_beymasterLevel != null)
		{
			_beymasterLevel.text = level.ToString();
		}
		// Array entries are not null-checked, unlike the single references above.
		foreach(var graphic in _colored)
		{
			graphic.color = profile.IconColor;
		}
		if(_userName != null)
		{
			_userName.text = profile.GetReadableName(true);
		}

		// update indicators
		UpdateStatus(ChatServer.Instance.GetFriendStatus(_networkName));
	}

	private void SetGuest(ProfileInfo guestInfo)
	{
		// The guest override also becomes the key for status events, so a later status event can
		// replace the guest marker with online or offline if the chat server reports a listed
		// status for that name.
		_networkName = guestInfo.GuestNameOverride;

		if (_icon != null)
		{
			_icon.sprite = PlayerProfileModel.Instance.GetIconById(guestInfo.Icon);
		}
		if (_beymasterIndicator != null)
		{
			_beymasterIndicator.SetActive(false);
		}
		foreach (var graphic in _colored)
		{
			graphic.color = guestInfo.IconColor;
		}
		if (_userName != null)
		{
			_userName.text = guestInfo.GuestNameOverride;
		}
		if (_onlineIndicator != null)
		{
			_onlineIndicator.SetActive(false);
		}
		if (_offlineIndicator != null)
		{
			_offlineIndicator.SetActive(false);
		}
		if (_guestIndicator != null)
		{
			_guestIndicator.SetActive(true);
		}
	}

	private void SetNickname(string nickname)
	{
		// Null and empty are treated alike: the placeholder shows instead of the nickname text.
		if (string.IsNullOrEmpty(nickname))
		{
			if(_nickname != null)
			{
				_nickname.gameObject.SetActive(false);
			}
			if (_nicknamePlaceholder != null)
			{
				_nicknamePlaceholder.SetActive(true);
			}
		}
		else
		{
			if (_nickname != null)
			{
				_nickname.gameObject.SetActive(true);
			}
			if (_nicknamePlaceholder != null)
			{
				_nicknamePlaceholder.SetActive(false);
			}
			if (_nickname != null)
			{
				_nickname.text = nickname;
			}
		}
	}

	private void OnEnable()
	{
		// Subscribed only while enabled, so a disabled card gets no status updates; OnDisable
		// removes the same handler.
		ChatServer.Instance.FriendStatusChanged += OnStatusChanged;
	}

	private void OnDisable()
	{
		ChatServer.Instance.FriendStatusChanged -= OnStatusChanged;
	}

	private void OnStatusChanged(object sender, System.EventArgs e)
	{
		UpdateStatus(ChatServer.Instance.GetFriendStatus(_networkName));
	}

	private void UpdateStatus(FriendStatus status)
	{
		// Any status other than the six listed leaves the indicators as they are.
		switch(status)
		{
			// Invisible is shown the same as offline.
			case FriendStatus.Offline:
			case FriendStatus.Invisible:
				if(_onlineIndicator != null)
				{
					_onlineIndicator.SetActive(false);
				}
				if (_offlineIndicator != null)
				{
					_offlineIndicator.SetActive(true);
				}
				if (_guestIndicator != null)
				{ 
					_guestIndicator.SetActive(false);
				}
				break;
			case FriendStatus.Online:
			case FriendStatus.InBattle:
			case FriendStatus.InTournament:
			case FriendStatus.InMultiplayer:
				if (_onlineIndicator != null)
				{
					_onlineIndicator.SetActive(true);
				}
				if (_offlineIndicator != null)
				{
					_offlineIndicator.SetActive(false);
				}
				if (_guestIndicator != null)
				{
					_guestIndicator.SetActive(false);
				}
				break;
		}
	}
}

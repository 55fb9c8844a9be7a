/*
 * Lets the player build a friend's identity from two name-list picks plus a numeric player ID,
 * then sends a friend request for it and shows the result in a prompt. Confirm (typed entry) and
 * AddFriendDirect (names supplied by the caller) both feed the CheckIDConfirmation coroutine,
 * which rejects the player's own name and existing friends before calling DataManager. The prompt
 * close handlers read the _directAdd state to decide what follows: a direct add closes the whole
 * panel, possibly after a nickname edit, while a typed add returns to the entry form after an
 * error. Close raises OnAddFriendPanelClose for the owner.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

public class AddFriendPanel : MonoBehaviour
{
	public Text FirstName;
	public Text SecondName;
	public FriendNameRolladex NameRolladex;
	public InputField PlayerIdInput;
	public InputField NicknameInput;
	public Text GeneratedName;
	public AddFriendNicknameEdit NicknameEdit;
	public PromptController InviteSent;
	public PromptController IdNotFound;
	public PromptController InviteDeclined;
	public GameObject Panel;

	/// <summary>
	/// Set by AddFriendDirect and cleared by ClearDirectAdd; the prompt close handlers read these
	/// to choose between closing everything and returning to the entry form.
	/// </summary>
	private bool _directAdd;
	private string _directAddFriendName;
	private string _directAddFriendNetworkName;

	public void Init()
	{
		this.NameRolladex.Init(NameGeneratorUtility.FirstNameList, NameGeneratorUtility.SecondNameList);
		this.PlayerIdInput.contentType = InputField.ContentType.IntegerNumber;
	}

	public void Open()
	{
		// Each open resets the form: both inputs emptied, the rolladex reset and closed, and the
		// three prompts closed, so nothing from an earlier attempt carries over.
		this.PlayerIdInput.placeholder.gameObject.SetActive(true);
		this.PlayerIdInput.text = string.Empty;
		this.NicknameInput.placeholder.gameObject.SetActive(true);
		this.NicknameInput.text = string.Empty;
		this.NameRolladex.Reset();
		this.NameRolladex.Close();
		// Close removes this handler; delegate removal matches on target and method, so the new
		// Action created there detaches this one.
		this.NameRolladex.OnNameSelected += new Action(this.OnNameChange);
		this.FirstName.text = NameGeneratorUtility.GetFirstName(NameRolladex.GetFirstName());
		this.SecondName.text = NameGeneratorUtility.GetSecondName(NameRolladex.GetSecondName());
		// No ID is appended here because PlayerIdInput was just emptied; OnNameChange adds it
		// later.
		this.GeneratedName.text = this.FirstName.text + this.SecondName.text;
		this.NicknameEdit.Close();
		this.InviteSent.Close();
		this.IdNotFound.Close();
		this.InviteDeclined.Close();
		this.Panel.SetActive(true);
		this.PlayerIdInput.placeholder.color = Color.white;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		NameRolladex.OnNameSelected -= new Action(OnNameChange);
		if (this.OnAddFriendPanelClose != null)
		{
			this.OnAddFriendPanelClose();
		}
	}

	public void Confirm()
	{
		// An empty ID only turns the placeholder red and sends nothing. Init restricts the field
		// to integers, so other text normally parses, but digits beyond int range make int.Parse
		// in FormFriendName throw.
		if (this.PlayerIdInput.text == string.Empty)
		{
			this.PlayerIdInput.placeholder.color = Color.red;
			return;
		}
		
		// A typed add must not inherit state from an earlier direct add, or the close handlers
		// would treat it as direct.
		ClearDirectAdd();

		string friendPlayerName;
		string friendNetworkName;

		// Out arguments bind by position, so the local friendNetworkName receives the readable
		// name and friendPlayerName the network name; passing them in this order puts each into
		// the matching parameter of CheckIDConfirmation.
		this.FormFriendName(out friendNetworkName, out friendPlayerName);
		StartCoroutine(this.CheckIDConfirmation(friendNetworkName, friendPlayerName));
	}

	public void AddFriendDirect(string friendPlayerName, string friendNetworkName)
	{
		_directAdd = true;
		_directAddFriendName = friendPlayerName;
		_directAddFriendNetworkName = friendNetworkName;

		// A direct add never uses the entry form, so it is hidden at once and only the result
		// prompt appears.
		Panel.SetActive(false);
		
		StartCoroutine(this.CheckIDConfirmation(friendPlayerName, friendNetworkName));
	}

	private void ClearDirectAdd()
	{
		_directAdd = false;
		_directAddFriendName = null;
		_directAddFriendNetworkName = null;
	}

	public void OnFirstNameClick()
	{
		this.NameRolladex.Open(FriendNameRolladex.NameEditType.FirstName);
	}

	public void OnSecondNameClick()
	{
		this.NameRolladex.Open(FriendNameRolladex.NameEditType.SecondName);
	}

	private void FormFriendName(out string friendPlayerName, out string friendNetworkName)
	{
		int firstNameIndex = this.NameRolladex.GetFirstName();
		int secondNameIndex = this.NameRolladex.GetSecondName();
		int playerIDNum = int.Parse(this.PlayerIdInput.text);

		// Packs both indices into one integer with the first index in the low 16 bits, assuming
		// each is below 65536: first 3, second 5 and ID 1234 give 3 | 327680 = 327683, so
		// "327683#1234".
		friendNetworkName = (firstNameIndex | (secondNameIndex << 16)) + "#" + playerIDNum;

		// The readable form is the two looked-up name parts followed by the ID digits, the same
		// text OnNameChange shows in GeneratedName.
		friendPlayerName = NameGeneratorUtility.GetFirstName(firstNameIndex) + NameGeneratorUtility.GetSecondName(secondNameIndex) + playerIDNum;
	}

	/// <summary>
	/// Checks run in order and stop at the first hit: the player's own network name, then a friend
	/// already saved, then the server request. Every outcome hides Panel and opens one prompt whose
	/// close handler decides what happens next.
	/// </summary>
	private IEnumerator CheckIDConfirmation(string friendPlayerName, string friendNetworkName)
	{
		if (friendNetworkName == PlayerSaveDataManager.Instance.NetworkUserName)
		{
			string id_not_found_headline = Translator.Instance.Token("add_friend_yourself_error_headline");
			string id_not_found_paragraph = Translator.Instance.Token("add_friend_yourself_error_paragraph");

			IdNotFound.Init(id_not_found_headline, id_not_found_paragraph);
			IdNotFound.Open();
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);

			Panel.SetActive(false);
			yield break;
		}

		if (PlayerSaveDataManager.Instance.Friends.Any(f => f.UserName == friendNetworkName))
		{
			string id_not_found_headline = Translator.Instance.Token("add_friend_duplicate_error_headline");
			string id_not_found_paragraph = Translator.Instance.Token("add_friend_duplicate_error_paragraph");
			id_not_found_paragraph = id_not_found_paragraph.Replace("#player_name", "'" + friendPlayerName + "'");

			IdNotFound.Init(id_not_found_headline, id_not_found_paragraph);
			IdNotFound.Open();
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);

			Panel.SetActive(false);
			yield break;
		}

		// The nickname typed in the form is sent with the request; the coroutine waits here until
		// Run completes.
		DataManager.FriendRequest firstPassRequest = DataManager.Instance.RequestFriend(friendNetworkName, NicknameInput.text, false);
		yield return firstPassRequest.Run();

		// A failed request and a missing user show the same not-found message.
		if (!firstPassRequest.FriendFound || firstPassRequest.Error)
		{
			string id_not_found_headline = Translator.Instance.Token("friend_not_found_headline");
			string id_not_found_paragraph = Translator.Instance.Token("friend_not_found_paragraph");

			id_not_found_paragraph = id_not_found_paragraph.Replace("#friend", "'" + friendPlayerName + "'");

			this.IdNotFound.Init(id_not_found_headline, id_not_found_paragraph);
			this.IdNotFound.Open();
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);
		}
		else if (firstPassRequest.InviteNotAllowed)
		{
			string declinedHeadline = Translator.Instance.Token("friend_request_declined_headline");
			string declinedParagraph = Translator.Instance.Token("friend_request_declined_paragraph");

			declinedParagraph = declinedParagraph.Replace("#player_name", "'" + friendPlayerName + "'");

			// The decline case reuses the IdNotFound prompt and its close handler, so it ends like
			// the other errors.
			IdNotFound.Init(declinedHeadline, declinedParagraph);
			IdNotFound.Open();
			IdNotFound.AddEventListener("close", OnIdNotFoundClose);
		}
		else
		{
			string inviteSentHeadline = Translator.Instance.Token("friend_invite_sent_headline");
			string inviteSentParagraph = Translator.Instance.Token("friend_invite_sent_paragraph");
			// The #time placeholder is filled with a fixed count of 3 followed by the translated
			// days word.
			string inviteSentAlert = "3" + " " + Translator.Instance.Token("store_countdown_days");

			inviteSentParagraph = inviteSentParagraph.Replace("#friend", "'" + friendPlayerName + "'");
			inviteSentParagraph = inviteSentParagraph.Replace("#time", inviteSentAlert);

			this.InviteSent.Init(inviteSentHeadline, inviteSentParagraph);
			this.InviteSent.Open();
			this.InviteSent.AddEventListener("close", OnInviteSentClose);

			AnalyticsManager.Instance.RecordFriendRequestSent();
		}

		this.Panel.SetActive(false);
	}

	public void Cancel()
	{
		Close();
	}

	public void Scan()
	{
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SCAN, -1);
	}

	/// <summary>
	/// Refreshes GeneratedName so it includes the ID just entered.
	/// </summary>
	public void OnIDEditComplete()
	{
		this.OnNameChange();
		
	}

	public void OnNicknameChange()
	{
		string text = this.NicknameInput.text.ToUpper();
		this.NicknameInput.text = text;
	}

	private void OnNameChange()
	{
		string firstName = NameGeneratorUtility.GetFirstName(NameRolladex.GetFirstName());
		string secondName = NameGeneratorUtility.GetSecondName(NameRolladex.GetSecondName());
		
		FirstName.text = firstName;
		SecondName.text = secondName;
		
		GeneratedName.text = firstName + secondName + PlayerIdInput.text;
	}

	private void OnInviteSentClose()
	{
		// Each listener removes itself on its first call, so a prompt opened again later does not
		// run a stale handler twice.
		InviteSent.RemoveEventListener("close", OnInviteSentClose);
		if (_directAdd)
		{
			Friend friend = null;

			// Searches the saved friends for the network name; if several match, the last one
			// wins. No match, including an empty name, closes the panel without a nickname step.
			if (!string.IsNullOrEmpty(_directAddFriendNetworkName))
			{
				foreach (Friend friendIter in PlayerSaveDataManager.Instance.Friends)
				{
					if (friendIter.UserName == _directAddFriendNetworkName)
					{
						friend = friendIter;
					}
				}
			}

			if (friend != null)
			{
				// Subscribed only for this step and removed in OnNicknameEditClose, which finishes
				// the direct add.
				NicknameEdit.OnNicknameEditClose += OnNicknameEditClose;

				NicknameEdit.Init(friend);
				NicknameEdit.Open();
				
				Panel.SetActive(false);
			}
			else
			{
				ClearDirectAdd();
				Close();
			}
		}
		else
		{
			Close();
		}
	}

	private void OnNicknameEditClose()
	{
		this.NicknameEdit.OnNicknameEditClose -= OnNicknameEditClose;

		ClearDirectAdd();
		Close();
	}

	private void OnIdNotFoundClose()
	{
		IdNotFound.RemoveEventListener("close", OnIdNotFoundClose);

		// A direct add has no form to return to, so an error closes the panel; a typed add shows
		// the form again with its input kept for correction.
		if (_directAdd)
		{
			Close();
			ClearDirectAdd();
		}
		else
		{
			Panel.SetActive(true);
		}
	}

	public delegate void AddFriendPanelCloseDelegate();

	public event AddFriendPanelCloseDelegate OnAddFriendPanelClose;
}

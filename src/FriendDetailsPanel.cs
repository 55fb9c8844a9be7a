/*
 * Shows one friend's profile and lets the player battle, rename or delete them, switching among
 * overview, edit and confirm-delete views. Init fills the view from the Friend and sets the
 * starting mode; Open shows the panel and subscribes to ChatServer status changes, which Close and
 * Kill detach. The Mode setter swaps which controls are visible and starts a height tween that
 * Update applies each frame. Status updates enable or disable the battle button and show offline
 * or busy markers.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendDetailsPanel : MonoBehaviour
{
	public Text PlayerNameText;
	public Text PlayerNicknameText;
	public Text BeymasterLevelText;
	public Image PlayerIcon;
	public Image PlayerIconBacking;
	public Image BeymasterLevelBacking;
	public SnappyButton2 BattleButton;
	public GameObject EditNavigation;
	public InputField NicknameInput;
	public RectTransform PanelRect;
	public GameObject EditContent;
	public GameObject EditButtons;
	public GameObject ConfirmDelete;
	public GameObject Offline;
	public GameObject Busy;
	public SnappyButton2 EditButton;
	public SnappyButton2 DeleteButton;

	private const float OVERVIEW_HEIGHT = 345f;
	private const float EDIT_HEIGHT = 480f;

	private const string MODE_OVERVIEW = "overview";
	private const string MODE_EDIT = "edit";
	private const string MODE_CONFIRM_DELETE = "delete";

	private Friend friend;
	private string userName;
	private string mode;
	private BasicTween panelTween;
	/// <summary>
	/// Cleared by Close so that the next Init sets its starting height without a tween.
	/// </summary>
	private bool initialized;

	// How FriendsListDialog is opened, passed as the dialog's parameter.
	public enum OpenMode
	{
		DEFAULT = 0,
		ADD_FRIEND = 1,
		PREVENT_BATTLE = 2,
	}

	/// <summary>
	/// When set, UpdateStatus hides the battle button after applying any status.
	/// </summary>
	public bool PreventBattle { get; set; }

	public event EditFriendPanelCloseDelegate OnEditFriendPanelClose;

	public delegate void EditFriendPanelCloseDelegate();

	public void Init(Friend friend)
	{
		this.friend = friend;
		this.userName = friend.UserName;

		PlayerNameText.text = friend.GetReadableName();
		PlayerNicknameText.gameObject.SetActive(true);
		PlayerNicknameText.text = friend.Nickname;

		BeymasterLevelText.text = BeymasterManager.Instance.GetLevel(friend.Profile.BeymasterPoints).ToString();

		Sprite newSprite = PlayerProfileModel.Instance.GetIconById(friend.Profile.Icon);
		PlayerIcon.sprite = newSprite;
		PlayerIcon.color = friend.Profile.IconColor;
		PlayerIconBacking.color = friend.Profile.IconColor;
		BeymasterLevelText.color = friend.Profile.IconColor;
		BeymasterLevelBacking.color = friend.Profile.IconColor;
				
		NicknameInput.text = friend.Nickname;
		// The height is set directly here; the Mode setter skips its overview tween during Init
		// because initialized is still false.
		PanelRect.sizeDelta = new Vector2(PanelRect.sizeDelta.x, OVERVIEW_HEIGHT);

		Mode = MODE_OVERVIEW;

		initialized = true;
	}

	public void UpdateStatus(FriendStatus status)
	{
		// Offline and the busy states disable the battle button and only Online enables it; a
		// status outside these cases leaves the markers and button as they were.
		switch (status)
		{
			case FriendStatus.Offline:
				Offline.SetActive(true);
				Busy.SetActive(false);
				BattleButton.Disable(true);
				break;

			case FriendStatus.Online:
				Offline.SetActive(false);
				Busy.SetActive(false);
				BattleButton.Enable();
				break;

			case FriendStatus.InBattle:
			case FriendStatus.InTournament:
			case FriendStatus.InMultiplayer:
				Offline.SetActive(false);
				Busy.SetActive(true);
				BattleButton.Disable(true);
				break;
		}
		if (PreventBattle)
		{
			this.BattleButton.gameObject.SetActive(false);
		}
	}

	private void OnStatusChanged(object sender, EventArgs e)
	{
		// Uses the user name cached in Init and runs on every status change ChatServer reports.
		this.UpdateStatus(ChatServer.Instance.GetFriendStatus(this.userName));
	}

	public void Open()
	{
		this.gameObject.SetActive(true);
		// Status is read once here; after that OnStatusChanged keeps it current until Close or
		// Kill unsubscribes.
		this.UpdateStatus(ChatServer.Instance.GetFriendStatus(this.friend.UserName));

		ChatServer.Instance.FriendStatusChanged += this.OnStatusChanged;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
		this.initialized = false;

		if (this.OnEditFriendPanelClose != null)
		{
			this.OnEditFriendPanelClose();
		}

		ChatServer.Instance.FriendStatusChanged -= this.OnStatusChanged;
	}

	public void Kill()
	{
		// Detaches the status handler without hiding the panel or raising OnEditFriendPanelClose.
		ChatServer.Instance.FriendStatusChanged -= this.OnStatusChanged;
	}

	public void OnBackButtonClick()
	{
		// Back steps out one level: edit goes to overview, delete confirmation goes to edit, and
		// overview closes the panel.
		if (this.Mode == MODE_EDIT)
		{
			this.OnCancelEdit();
		}
		else if (this.Mode == MODE_CONFIRM_DELETE)
		{
			this.Mode = MODE_EDIT;
		}
		else
		{
			this.Close();
		}
	}

	public void Battle()
	{
		// Stores the friend in BattleMenuModel as the target of a hosted multiplayer battle before
		// moving on to blade selection.
		BattleMenuModel.Instance.FriendUsername = friend.UserName;
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;

		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
	}

	public void Update()
	{
		if (this.panelTween != null)
		{
			// Applies the current tween value, then advances it; on completion the height is
			// pinned to the target and the tween cleared, so Update does nothing until the next
			// mode change.
			this.PanelRect.sizeDelta = new Vector2(this.PanelRect.sizeDelta.x, this.panelTween.value);
			this.panelTween.Update();

			if (this.panelTween.IsComplete)
			{
				this.PanelRect.sizeDelta = new Vector2(this.PanelRect.sizeDelta.x, this.panelTween.to);
				this.panelTween = null;
			}
		}
	}

	public void OnConfirmClick()
	{
		if (this.Mode == MODE_EDIT)
		{
			this.OnConfirmEdit();
		}
		else if (this.Mode == MODE_CONFIRM_DELETE)
		{
			this.OnConfirmDelete();
		}
	}

	public void OnCancelClick()
	{
		if (this.Mode == MODE_EDIT)
		{
			this.Mode = MODE_OVERVIEW;
		}
		else if (this.Mode == MODE_CONFIRM_DELETE)
		{
			this.Mode = MODE_EDIT;
		}
	}

	public void OnEdit()
	{
		this.Mode = MODE_EDIT;
	}

	public void OnDelete()
	{
		this.Mode = MODE_CONFIRM_DELETE;
	}

	private void OnConfirmEdit()
	{
		// The nickname is saved as soon as the edit is confirmed, then the view returns to
		// overview.
		this.friend.Nickname = this.NicknameInput.text;
		PlayerSaveDataManager.Instance.SavePlayerData(false);
		this.Mode = MODE_OVERVIEW;
	}

	private void OnConfirmDelete()
	{
		this.StartCoroutine(this.RemoveFriend());
	}

	private IEnumerator RemoveFriend()
	{
		DataManager.FriendRemove request = DataManager.Instance.RemoveFriend(this.friend.UserName);
		yield return request.Run();
		
		// Close runs once the request finishes; its result is not read here.
		this.Close();
	}

	private void OnCancelEdit()
	{
		this.Mode = MODE_OVERVIEW;
	}

	public void OnNicknameChange()
	{
		this.NicknameInput.text = this.NicknameInput.text.ToUpper();
	}

	string Mode
    {
        get
        {
            return this.mode;
        }
        set
        {
            // Setting the same mode again does nothing, so no controls are reset and no tween
            // starts.
            if (this.mode == value)
            {
                return;
            }
            this.mode = value;
            // Overview shows the name, nickname, battle and edit buttons; the delete button is
            // offered only in edit mode.
            if (this.mode == MODE_OVERVIEW)
            {
                this.PlayerNicknameText.text = this.friend.Nickname;
                this.EditContent.SetActive(false);
                this.EditNavigation.SetActive(false);
                this.BattleButton.gameObject.SetActive(true);
                this.EditButtons.SetActive(true);
                this.EditButton.gameObject.SetActive(true);
                this.DeleteButton.gameObject.SetActive(false);
                this.PlayerNameText.gameObject.SetActive(true);
                this.PlayerNicknameText.gameObject.SetActive(true);
                this.ConfirmDelete.SetActive(false);
                if (this.initialized)
                {
                    this.panelTween = new BasicTween(this.PanelRect.sizeDelta.y, FriendDetailsPanel.OVERVIEW_HEIGHT, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), 0f);
                }
            }
            else if (this.mode == MODE_EDIT)
            {
                this.PlayerNicknameText.gameObject.SetActive(false);
                this.EditContent.SetActive(true);
                this.EditNavigation.SetActive(true);
                this.BattleButton.gameObject.SetActive(false);
                this.EditButtons.SetActive(true);
                this.EditButton.gameObject.SetActive(false);
                this.DeleteButton.gameObject.SetActive(true);
                // Refills the input from the saved nickname, so text from a cancelled edit is
                // discarded.
                this.NicknameInput.text = this.friend.Nickname;
                this.PlayerNameText.gameObject.SetActive(true);
                this.ConfirmDelete.SetActive(false);
                this.panelTween = new BasicTween(this.PanelRect.sizeDelta.y, FriendDetailsPanel.EDIT_HEIGHT, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), 0f);
            }
            else if (this.mode == MODE_CONFIRM_DELETE)
            {
                // Confirm-delete hides the name and edit controls and shows only the ConfirmDelete
                // content, shrinking back to overview height.
                this.PlayerNicknameText.text = this.friend.Nickname;
                this.EditContent.SetActive(false);
                this.EditNavigation.SetActive(true);
                this.BattleButton.gameObject.SetActive(false);
                this.EditButtons.SetActive(false);
                this.PlayerNameText.gameObject.SetActive(false);
                this.PlayerNicknameText.gameObject.SetActive(false);
                this.ConfirmDelete.SetActive(true);
                this.panelTween = new BasicTween(this.PanelRect.sizeDelta.y, FriendDetailsPanel.OVERVIEW_HEIGHT, 0.35f, new EaseFuntion(Ease.ExpoEaseOut), 0f);
            }
        }
    }
}

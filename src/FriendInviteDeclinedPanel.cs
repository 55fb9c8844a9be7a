/*
 * Tells the player that a friend declined an invite. Confirm removes that friend from the saved
 * list and saves before closing, while Close alone keeps them; both paths raise OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class FriendInviteDeclinedPanel : MonoBehaviour
{
	public PromptController Prompt;

	private Friend friend;

	public event Action OnClose;

	public void Init(Friend friend)
	{
		this.friend = friend;

		string id_not_found_headline = Translator.Instance.Token("friend_request_declined_headline");
		string id_not_found_paragraph = Translator.Instance.Token("friend_request_declined_paragraph_2");
		// The friend's readable name, in quotes, replaces #player_name.
		id_not_found_paragraph = id_not_found_paragraph.Replace("#player_name", "'" + friend.GetReadableName() + "'");

		this.Prompt.Init(id_not_found_headline, id_not_found_paragraph);
	}

	public void Open()
	{
		this.gameObject.SetActive(true);
		this.Prompt.Open();
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
		this.Prompt.Close();

		if (OnClose != null)
			OnClose.Invoke();
	}

	public void Confirm()
	{
		PlayerSaveDataManager.Instance.Friends.Remove(this.friend);
		PlayerSaveDataManager.Instance.SavePlayerData(false);

		this.Close();
	}
}

/*
 * Battle menu that shows the player's friends as clickable panels so one can be picked as a
 * multiplayer opponent. Open shows either a no-internet notice or a loading wheel, and in the
 * second case a coroutine updates the friend list from the server and then builds the panels. If
 * the menu opened offline, Update starts the same sync once the connection comes up. Choosing a
 * panel stores the friend's username, sets host mode and moves to blade selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class BattleFriendMenu : BattleMenu
{
	public OverlayPanelController2 OverlayPanel;
	
	public GameObject FriendPanelPrefab;
	public RectTransform FriendsContainer;
	public GameObject LoadingWheel;
	public GameObject NoFriends;
	public GameObject NoInternet;
	
	private List<ChooseFriendPanel> friends;
	/// <summary>
	/// Set when Open finds no connection. Update polls it to start the sync once, then clears it.
	/// </summary>
	private bool _startedOffline;
	
	public override void Open()
	{
		gameObject.SetActive(true);
		OverlayPanel.Open();
		
		LoadingWheel.SetActive(false);
		NoFriends.SetActive(false);
		NoInternet.SetActive(false);
		
		if(Application.internetReachability == NetworkReachability.NotReachable ||
			ChatServer.Instance.CurrentState != ChatServer.State.Online)
		{
			NoInternet.SetActive(true);
			_startedOffline = true;
		}
		else
		{
			NoInternet.SetActive(false);
			LoadingWheel.SetActive(true);
			_startedOffline = false;
			StartCoroutine(SyncFriendsWithServer());
		}
	}
	
	private void Update()
	{
		// special check for update to see if we transitioned into online
		if(_startedOffline && Application.internetReachability != NetworkReachability.NotReachable &&
			ChatServer.Instance.CurrentState == ChatServer.State.Online)
		{
			NoInternet.SetActive(false);
			LoadingWheel.SetActive(true);
			_startedOffline = false;
			StartCoroutine(SyncFriendsWithServer());
		}
	}
	
	public override void Close()
	{
		if(friends != null)
		{
			foreach (ChooseFriendPanel panel in friends)
			{
				panel.Kill();
				// Removing the handler stops a killed panel from calling OnBattleFriend.
				panel.OnChooseFriend -= OnBattleFriend;
			}
		}
		
		gameObject.SetActive(false);
	}
	
	private IEnumerator SyncFriendsWithServer()
	{
		yield return DataManager.Instance.UpdateFriendList();
		
		LoadingWheel.SetActive(false);
		
		BuildFriendsList();
	}
	
	private void BuildFriendsList()
	{
		// Clearing first keeps a second sync from stacking duplicate panels.
		ClearFriendsList();
		
		friends = new List<ChooseFriendPanel>();
		
		float entryHeight = 88f;
		float yOff = 5f;
		
		int friendIndex = 0;
		
		var friendList = PlayerSaveDataManager.Instance.Friends;
		for(int i = 0; i < friendList.Count; ++i)
		{
			// don't list friends that have a pending request to add us
			if(friendList[i].State == FriendState.IncomingRequest)
				continue;
			
			GameObject panelObj = Instantiate(FriendPanelPrefab);
			ChooseFriendPanel panel = panelObj.GetComponent<ChooseFriendPanel>();
			panelObj.transform.SetParent(FriendsContainer);
			panelObj.transform.localScale = new Vector3(0.5f, 0.5f, 0f);
			// Each shown entry sits 88 units below the one before, starting 5 down. The third
			// shown friend is at y = -5 - 176 = -181, and the container height then becomes 181 +
			// 175 + 5 = 361.
			panelObj.transform.localPosition = new Vector3(0f, -yOff + friendIndex * -entryHeight, 0f);
			
			panel.Init(friendList[i]);
			panel.OnChooseFriend += OnBattleFriend;
			
			// set the realtime scroll as we go
			FriendsContainer.sizeDelta = new Vector2(0f, -panelObj.transform.localPosition.y + 175f + yOff);
			
			friends.Add(panel);
			++friendIndex;
		}
		
		// Incoming requests are skipped, so a list that holds only requests still shows the empty
		// notice.
		if(friends.Count == 0)
			NoFriends.SetActive(true);
		else
			NoFriends.SetActive(false);
	}
	
	private void ClearFriendsList()
	{
		if(friends == null)
			return;
		
		foreach (ChooseFriendPanel friend in friends)
		{
			friend.Kill();
			Destroy(friend.gameObject);
		}
		friends.Clear();
	}
	
	private void OnBattleFriend(Friend friend)
	{
		BattleMenuModel.Instance.FriendUsername = friend.UserName;
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.MULTIPLAYER_HOST;
		GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
	}
}

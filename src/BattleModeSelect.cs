/*
 * Drives a mode-selection screen. Open shows the overlay and hides all three sub-menus, and Update
 * then waits OPEN_DELAY seconds before switching Mode to MODE_SELECT_BATTLE. The Mode setter opens
 * one sub-menu and closes the other two. OnBackClick steps back from join multiplayer to select
 * multiplayer, then to select battle, and finally calls Close. Close clears Mode, hides everything
 * and raises a "close" event on the lazily created dispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/**
 * Responsible for showing the 'game mode' selection screen. This screen
 * allows the player to select between training, multiplayer or the tournament.
 */
public class BattleModeSelect : MonoBehaviour
{
	[SerializeField]
	private BattleModeSelectMenu selectMenu;
	[SerializeField]
	private JoinMultiplayerGame joinMultiplayer;
	[SerializeField]
	private OverlayPanelController overlayPanel;
	[SerializeField]
	private SelectMultiplayerGameMenu selectMultiplayerMenu;
	[SerializeField]
	private PromptController multiplayerErrorPrompt;
	[SerializeField]
        private ChooseBladeDialog chooseBlade;
        
	private EventDispatcher _dispatch;
	
	public const string MODE_JOIN_MULTIPLAYER		= "joinMultiplayer";
	public const string MODE_SELECT_MULTIPLAYER		= "selectMultiplayer";
	public const string MODE_SELECT_BATTLE			= "selectBattle";

	public void Init(){
		overlayPanel.Close();
		gameObject.SetActive(false);
		selectMenu.Init();
	}

	private string _mode = string.Empty;
	
	public string Mode {
		get {
			return _mode;
		}
		set {
			// Setting the current mode again does nothing. A value that matches no case, such as
			// string.Empty, changes no panels but is still stored.
			if(_mode == value) return;
			switch(value){
				case MODE_SELECT_MULTIPLAYER:
					selectMenu.Close();
					joinMultiplayer.Close();
					selectMultiplayerMenu.Open();
					break;
					
				case MODE_JOIN_MULTIPLAYER:
					selectMenu.Close();
					selectMultiplayerMenu.Close();
					joinMultiplayer.Open();
					break;
					
				case MODE_SELECT_BATTLE:
					selectMenu.Open();
					selectMultiplayerMenu.Close();
					joinMultiplayer.Close();
					break;
			}		
			_mode = value;
		}
	}

	private bool _entered = false;
	private bool _open = false;
	private float _delay = 0;
	private const float OPEN_DELAY = 0.4f;

	public void Update(){
		if(!_open) return;
		// Counts down OPEN_DELAY (0.4 s), which at 60 fps is about 24 frames before the first menu
		// appears; _entered limits the switch to once per Open.
		if(_delay > 0){
			_delay -= Time.deltaTime;
		} else {
			if(!_entered){
				Mode = MODE_SELECT_BATTLE;
				_entered = true;
			}
		}
	}

	public void Open(){
		_open = true;
		_entered = false;		
		_delay = OPEN_DELAY;
		gameObject.SetActive(true);
		
		overlayPanel.Open();
		selectMenu.Close();
		joinMultiplayer.Close();
		selectMultiplayerMenu.Close();
	}
	
	public void Close(){
		// Clearing Mode first lets the next Open and Update set MODE_SELECT_BATTLE again, since
		// the setter ignores an unchanged value.
		Mode = string.Empty;
		_open = false;
		overlayPanel.Close();
		joinMultiplayer.Close();
		selectMenu.Close();
		selectMultiplayerMenu.Close();
		Dispatch.DispatchEvent("close");
		gameObject.SetActive(false);
	}
	
	
	public void OnBackClick(){
		switch(Mode){
			case MODE_JOIN_MULTIPLAYER:
				joinMultiplayer.StopClient();
				Mode = MODE_SELECT_MULTIPLAYER;
				break;
			case MODE_SELECT_MULTIPLAYER:
				Mode = MODE_SELECT_BATTLE;
				break;
			case MODE_SELECT_BATTLE:
				Close();
				break;
		}
	}

	public EventDispatcher Dispatch {
		get {
			if(_dispatch == null) _dispatch = new EventDispatcher();
			return _dispatch;
		}
	}

	public void OnTrainingClick() {

                DialogManager.Instance.Hide( "ChooseBladeDialog" );

                GameStateController gameState = GameStateManager.Instance.GetCurrentState();
                // The cast assumes the current game state is a ChooseBladesState; any other state
                // throws InvalidCastException.
                ChooseBladesState chooseBladeState = ( ChooseBladesState ) gameState;

                chooseBladeState.Play();
	}

	public void OnMultiplayerClick()
	{
	}

	public void OnTournamentClick() {

                DialogManager.Instance.Hide( "ChooseBladeDialog" );

		((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).NextState(BaseState.StateType.TOURNAMENTMENU, 0, false);
	}
}	

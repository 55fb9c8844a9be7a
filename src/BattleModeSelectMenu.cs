using UnityEngine;
using UnityEngine.Events;

/**
 * Responsible for controlling the battle select menu panel. This is only
 * displayed on the first step of the battle process, but not displayed when
 * the user is actually in a battle or conducting multiplayer.
 */
public class BattleModeSelectMenu : MonoBehaviour
{	
	[SerializeField]
	private SnappyButton training;
	[SerializeField]
	private SnappyButton multiplayer;
	[SerializeField]
	private SnappyButton tournament;
	[SerializeField]
	private GameObject comingSoonTraining;
	[SerializeField]
	private GameObject comingSoonMultiplayer;
	[SerializeField]
	private GameObject comingSoonTournament;

	/// <summary>
	/// Hides every coming-soon marker. Nothing in this class shows them again.
	/// </summary>
	public void Init(){
		training.Init();
		multiplayer.Init();
		tournament.Init();
		
		comingSoonTraining.SetActive(false);
		comingSoonMultiplayer.SetActive(false);
		comingSoonTournament.SetActive(false);
	}
	
	/// <summary>
	/// Open and Close only toggle this object. The buttons keep the state set by Init.
	/// </summary>
	public void Open(){
		gameObject.SetActive(true);
	}

	public void Close(){
		gameObject.SetActive(false);
	}
}

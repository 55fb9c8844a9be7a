/*
 * Runs the dialog shown while hosting a friend game: entering it starts hosting, and each frame it
 * shows the current IP address. Once any connection is active, it syncs players, switches to the
 * intro state and hides itself. The back button disconnects and returns to the join dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class HostGameDialog : DialogController
{
    public Text IPAddress;

	public override bool Initialize (string name)
	{
		base.Initialize (name);
		return true;
	}

	public override void Terminate ()
	{
		base.Terminate ();
	}

	public override void Enter ()
	{
		base.Enter ();
        // Opens the game the address and short game id on this screen lead to.
        NetworkConnectionManager.Instance.HostFriendGame(null);
        Entered();
	}

	public override void Exit (bool terminate)
	{
		base.Exit (terminate);
        Exited();
	}

    void Update()
    {
        // The shared builder must be cleared before appending, since other code may have left text
        // in it.
        Utility.s_StringBuilder.Length = 0;
        Utility.s_StringBuilder.Append("IP ADDRESS: ");
        Utility.s_StringBuilder.Append(NetworkConnectionManager.Instance.GetIPAddress());
        IPAddress.text = Utility.s_StringBuilder.ToString();

        // Checked every frame, so the first active connection starts the game.
        if (NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0)
        {
            NetworkConnectionManager.Instance.SyncPlayers();
            GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, 0);
            DialogManager.Instance.Hide("HostGameDialog", null);
        }
    }

    public void BackButtonPressed()
    {
        // Disconnects before switching dialogs, ending the hosting started in Enter.
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("HostGameDialog", null);
        DialogManager.Instance.Show("JoinGameDialog", null, -1);
    }
}

/*
 * Singleton registry of network variables, kept in a singly linked list through mNextVariable with
 * the newest registration at the head. Initialize must run first so that messages with id -100
 * reach HandleNetworkVariableMessage. Each incoming message is added to its variable as a remote
 * frame. SendVariable queues a message for the variable's id and frame number.
 */
using UnityEngine;


public class NetworkVariableManager
{
	private const int kVariableMessageId = -100;

	// Singleton
	private static NetworkVariableManager s_Instance;
 
	public NetworkVariableManager()
	{
	}

	public static NetworkVariableManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new NetworkVariableManager();
			}
			return s_Instance;
		}
	}

	// Interface
	public void Initialize()
	{
		NetworkMessageManager.Instance.RegisterMessageHandler(kVariableMessageId, new NetworkVariableMessage(), new NetworkMessageBase.MessageHandlerDelegate(HandleNetworkVariableMessage), null);
	}

	public void Update( float dTime )
	{
	}

	public void ResetAndSync()
	{
		NetworkVariableBase var = mVariables;
		while (var != null)
		{
			var.Reset();
			var = var.mNextVariable;
		}
	}

	public void CleanOldFrames()
	{
		NetworkVariableBase var = mVariables;
		while (var != null)
		{
			var.CleanOldFrames( NetworkConnectionManager.Instance.FrameNumber() );
			var = var.mNextVariable;
		}
	}

	public void RegisterNetworkVariable(NetworkVariableBase variable, int variableId, bool authority)
	{
		variable.mId = variableId;
		variable.mAuthority = authority;
		// Registration prepends to the list and does not check for duplicate ids, so GetVariable
		// returns the variable registered most recently under a shared id.
		variable.mNextVariable = mVariables;
		mVariables = variable;
	}
		

	public void UnregisterNetworkVariable(NetworkVariableBase variable)
	{
		NetworkVariableBase cur = mVariables;
		// prev starts equal to cur, so a match while they are still equal means the head is being
		// removed.
		NetworkVariableBase prev = mVariables;
		while(cur != null)
		{
			if (cur == variable)
			{
				if (cur == prev)
				{
					mVariables = cur.mNextVariable;

				}
				else
				{
					prev.mNextVariable = cur.mNextVariable;
				}

				return;
			}
			prev = cur;
			cur = cur.mNextVariable;
		}
	}

	public NetworkVariableBase GetVariable(int id)
	{
		NetworkVariableBase var = mVariables;
		while (var != null)
		{
			if (var.mId == id)
			{
				return var;
			}
			var = var.mNextVariable;
		}
		return null;
	}

	// Sending Methods
	public void SendVariable(NetworkVariableBase variable, int frameNum )
	{
		NetworkMessageManager.Instance.SendMessage(kVariableMessageId, new NetworkVariableMessage( variable.mId, frameNum ), false, 0);
	}

	// Reciving Methods
	private void HandleNetworkVariableMessage(NetworkMessageBase message)
	{
        NetworkVariableMessage varMessage = (NetworkVariableMessage)message;
		// Messages that arrive without a frame are ignored.
		if (varMessage.mFrame != null)
		{
			varMessage.mVariable.AddRemoteFrame(varMessage.mFrame);
		}
    }


	// Variable
	NetworkVariableBase mVariables;
}

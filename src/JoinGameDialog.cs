/*
 * Shows the network games found while listening as a list of pooled buttons, and lets the player
 * select one to join, connect directly, or go back. Enter starts listening. Each frame, Update
 * checks the list against NetworkConnectionManager's host list, returning the buttons of hosts
 * that have gone to an unused pool and taking pooled or new buttons for new hosts. GameSelected
 * keeps at most one game selected and JoinGameButtonPressed joins it; as soon as any connection is
 * active, Update switches to the intro state and hides the dialog. Initialize must run before
 * Update, because it creates both lists and loads the button prefab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class describes an Multiplayer Dialog.
/// </summary>
public class JoinGameDialog : DialogController
{
    public Text IPAddress;
    public InputField HostIPField;
    public Button DirectConnectButton;
    public GameObject JoinGameButton;
    public GameObject GameList;

    /// <summary>
    /// Binds one list button to a host; the same GameObject is reused across hosts through the
    /// pool.
    /// </summary>
    public class GameDesc
    {
        public GameDesc(GameObject button)
        {
            mGameObject = button;
        }

        /// <summary>
        /// Labels the button name:id, resets it to the unselected grey, and adds a click listener
        /// that reports this id.
        /// </summary>
        public void SetGameDesc(int id, NetworkGameDesc host, ButtonDelegate buttonDelegate)
        {
            mId = id;
            mGameObject.GetComponentInChildren<Text>().text = host.mName + ":" + host.mId;
            mHost = host;
            mGameObject.GetComponent<Image>().color = Color.gray;
            mGameObject.GetComponent<Button>().onClick.AddListener(() => buttonDelegate(id));
            mSelected = false;
        }

        /// <summary>
        /// Must run before a button goes back to the pool, or the old listener would keep reporting
        /// the previous id alongside the new one.
        /// </summary>
        public void ClearDesc()
        {
            mGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        public GameObject mGameObject = null;
        public NetworkGameDesc mHost;
        public int mId = 0;
        public bool mSelected = false;
    }
    public delegate void ButtonDelegate(int id);

    private GameObject mGameButtonPrefab = null;
    private List<GameDesc> mGameDescs = null;
    private List<GameDesc> mUnusedGameDescs = null;

    /// <summary>
    /// Ids only ever increase, so a reused button never gets the id of an earlier binding.
    /// </summary>
    private int mNextId = 0;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        mGameDescs = new List<GameDesc>();
        mUnusedGameDescs = new List<GameDesc>();

        mGameButtonPrefab = (GameObject)Resources.Load("UI/MultiplayerGameButton");
        
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    /// <summary>
    /// Default dialog method called when the dialog is told to enter.
    /// </summary> 
    public override void Enter()
    {
        base.Enter();
        NetworkConnectionManager.Instance.ListenForGames();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    void Update()
    {
        // Clears the shared builder before building the IP label.
        Utility.s_StringBuilder.Length = 0;
        Utility.s_StringBuilder.Append("IP ADDRESS: ");
        Utility.s_StringBuilder.Append(NetworkConnectionManager.Instance.GetIPAddress());
        IPAddress.text = Utility.s_StringBuilder.ToString();

        if (NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0)
        {
            //connection established, switch state
            GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, 0);
            DialogManager.Instance.Hide("JoinGameDialog");
        }
        else
        {
            List<NetworkGameDesc> hostList = NetworkConnectionManager.Instance.GetHostList();

            if (hostList == null || hostList.Count == 0)
            {
                // With no hosts, every button is detached and pooled.
                while (mGameDescs.Count > 0)
                {
                    GameDesc desc = mGameDescs[0];
                    desc.mGameObject.transform.SetParent(null, false);
                    desc.ClearDesc();
                    mUnusedGameDescs.Add(desc);
                    mGameDescs.Remove(desc);
                }
            }
            else
            {
                //Check for hosts to remove
                for (int i = 0; i < mGameDescs.Count; i++)
                {
                    bool stillAdvertising = false;
                    for (int j = 0; j < hostList.Count; j++)
                    {
                        if (hostList[j] == mGameDescs[i].mHost)
                        {
                            stillAdvertising = true;
                            break;
                        }
                    }

                    if (!stillAdvertising)
                    {
                        GameDesc desc = mGameDescs[i];
                        desc.mGameObject.transform.parent = null;
                        desc.ClearDesc();
                        mUnusedGameDescs.Add(desc);
                        mGameDescs.Remove(desc);
                        // Removing an entry shifts the later ones down, so i steps back to check
                        // the entry that moved into this slot.
                        --i;
                    }
                }

                //Check for hosts to add
                for (int i = 0; i < hostList.Count; i++)
                {
                    // newHost ends true when a button already shows this host, so only hosts
                    // without a button get one.
                    bool newHost = false;
                    for (int j = 0; j < mGameDescs.Count; j++)
                    {
                        if (hostList[i] == mGameDescs[j].mHost)
                        {
                            newHost = true;
                            break;
                        }
                    }

                    if (!newHost)
                    {
                        if (mUnusedGameDescs.Count == 0)
                        {
                            // The pool grows only when it is empty; buttons are never destroyed
                            // here.
                            mUnusedGameDescs.Add(new GameDesc(GameObject.Instantiate<GameObject>(mGameButtonPrefab)));
                        }
                        GameDesc desc = mUnusedGameDescs[0];
                        mUnusedGameDescs.Remove(desc);
                        desc.SetGameDesc(mNextId++, hostList[i], GameSelected);

                        //Reset scale and position
                        desc.mGameObject.transform.localScale = Vector3.one;
                        desc.mGameObject.transform.localRotation = Quaternion.identity;
                        
                        // Parenting with worldPositionStays false keeps the local scale and
                        // rotation that were just set.
                        desc.mGameObject.transform.SetParent(GameList.transform, false);
                        mGameDescs.Add(desc);
                    }
                }
            }

            // The join button is shown only while a game is selected.
            bool hasSelectedGame = false;
            for (int i = 0; i < mGameDescs.Count; i++)
            {
                if (mGameDescs[i].mSelected)
                {
                    hasSelectedGame = true;
                }
            }

            if (hasSelectedGame)
            {
                JoinGameButton.SetActive(true);
            }
            else
            {
                JoinGameButton.SetActive(false);
            }

            // Check IP address soft keyboard field.
            if (NetworkUtility.IsValidIPAddress(HostIPField.text))
            {
                DirectConnectButton.interactable = true;
            }
            else
            {
                DirectConnectButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Joins the selected host's address; GameSelected ensures there is at most one selected host.
    /// </summary>
    public void JoinGameButtonPressed()
    {
        for (int i = 0; i < mGameDescs.Count; i++)
        {
            if (mGameDescs[i].mSelected)
            {
                NetworkConnectionManager.Instance.JoinGame(mGameDescs[i].mHost.mAddress);
            }
        }
    }

    public void BackButtonPressed()
    {
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("JoinGameDialog");
        DialogManager.Instance.Show("GameTypeDialog");
    }

    /// <summary>
    /// Toggles the clicked game and clears all the others, so clicking a selected game deselects
    /// it. Selected buttons turn white and the rest grey.
    /// </summary>
    public void GameSelected(int id)
    {
        for (int i = 0; i < mGameDescs.Count; i++)
        {
            if (mGameDescs[i].mId == id)
            {
                mGameDescs[i].mSelected = !mGameDescs[i].mSelected;
            }
            else
            {
                mGameDescs[i].mSelected = false;
            }

            if (mGameDescs[i].mSelected)
            {
                mGameDescs[i].mGameObject.GetComponent<Image>().color = Color.white;
            }
            else
            {
                mGameDescs[i].mGameObject.GetComponent<Image>().color = Color.gray;
            }
        }
    }

    public void CreateGame()
    {
        // Disconnects before leaving for HostGameDialog, just as BackButtonPressed does before
        // GameTypeDialog.
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("JoinGameDialog");
        DialogManager.Instance.Show("HostGameDialog");
    }
}

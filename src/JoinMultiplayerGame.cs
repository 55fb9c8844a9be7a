/*
 * Lists joinable multiplayer battles as stacked panels and takes a short battle code typed by the
 * player. While open, Update runs every frame. It upper-cases the code field, lays out the panels,
 * and reconciles the panel list against a list of host descriptions. Hosts with no panel get a new
 * panel, and panels whose host is gone are removed. Open creates the panel list and Close destroys
 * every panel, so Open has to run before the object is shown. All reconciliation is skipped while
 * any network connection is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoinMultiplayerGame : MonoBehaviour
{
    [SerializeField]
    private Text headline = null;
    
    [SerializeField]
    private GameObject battlePanelPrefab = null;
    
    [SerializeField]
    private GameObject battlePanelContainer = null;
    
    [SerializeField]
    private ChooseBladeDialog chooseBladeDialog = null;
    
    [SerializeField]
    private RectTransform contentRect = null;
    
    [SerializeField]
    private GameObject searchPanel = null;
    
    [SerializeField]
    private InputField codeField = null;
    
    /// <summary>
    /// Reset by Open; neither counter is read in this class.
    /// </summary>
    private int lastBattleCount = 0;
    /// <summary>
    /// Holds the host count from the previous frame, so the change log in Update prints only when
    /// the count differs.
    /// </summary>
    private int lastHostCount = 0;
    
    /// <summary>
    /// Null until the first Open, and ArrangeBattlePanels checks for that. Each entry's Host links
    /// the panel to the host description it was built from.
    /// </summary>
    private List<MultiplayerBattlePanel> mBattles = null;
    
    public void Open()
    {
        // Puts the translated prompt into the field as its starting text; OnEnterCodeClick clears
        // it when the player taps in.
        codeField.text = Translator.Instance.Token("multiplayer_enter_code");
        
        lastBattleCount = 0;
        lastHostCount = 0;
        
        gameObject.SetActive(true);
        
        StartClient();
        
        mBattles = new List<MultiplayerBattlePanel>();
    }
    
    public void Close()
    {
        if (mBattles != null)
        {
            MultiplayerBattlePanel lBattlePanel;
            
            // Each panel is detached before Destroy. Unity defers the actual destruction until the
            // end of the frame, so detaching takes it out of the container at once.
            while (mBattles.Count > 0)
            {
                lBattlePanel = mBattles[0];
                lBattlePanel.Clear();
                mBattles.Remove(lBattlePanel);
                Destroy(lBattlePanel.gameObject);
            }
        }
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Runs every frame, so typed codes and the translated status messages written by EnterCode
        // are all shown in upper case.
        codeField.text = codeField.text.ToUpper();
        ArrangeBattlePanels();
        MultiplayerBattlePanel lBattlePanel = null;
        
        // With a live connection, the list is left as it is and no panels are added or removed.
        if (NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0)
        {
            return;
        }
        
        List<NetworkGameDesc> lAllHosts = new List<NetworkGameDesc>();
        
        // if the host count has changed output the change to the console
        if (lastHostCount != lAllHosts.Count)
        {
            Debug.Log("HOST COUNT CHANGED TO: " + lAllHosts.Count.ToString());
            lastHostCount = lAllHosts.Count;
        }
        
        // With no hosts, every panel is cleared and destroyed, emptying the list.
        if (lAllHosts == null || lAllHosts.Count == 0)
        {
            while (mBattles.Count > 0)
            {
                Debug.Log("REMOVING BATTLE FROM LIST");
                lBattlePanel = mBattles[0];
                lBattlePanel.Clear();
                mBattles.Remove(lBattlePanel);
                Destroy(lBattlePanel.gameObject);
            }
        }
        else
        {
            // Removes panels whose Host no longer appears among the hosts (compared with ==). The
            // index is stepped back after each removal so the element that slid into slot i is
            // still checked.
            for (int i = 0; i < mBattles.Count; ++i)
            {
                bool lFound = false;
                for (int j = 0; j < lAllHosts.Count; ++j)
                {
                    if (lAllHosts[j] == mBattles[i].Host)
                    {
                        lFound = true;
                        break;
                    }
                }
                
                if (!lFound)
                {
                    lBattlePanel = mBattles[i];
                    lBattlePanel.Clear();
                    mBattles.Remove(lBattlePanel);
                    Destroy(lBattlePanel.gameObject);
                    --i;
                }
            }
            
            // Adds a panel for each host that has none yet. This pass runs after the removal pass,
            // so the list holds at most one panel per listed host.
            for (int i = 0; i < lAllHosts.Count; ++i)
            {
                bool lFound = false;
                for (int j = 0; j < mBattles.Count; ++j)
                {
                    if (lAllHosts[i] == mBattles[j].Host)
                    {
                        lFound = true;
                        break;
                    }
                }
                
                if (!lFound)
                {
                    lBattlePanel = Instantiate(battlePanelPrefab).GetComponent<MultiplayerBattlePanel>();
                    // mData must hold at least three comma-separated fields, in order player name,
                    // blade name and level. This matches the string MultiplayerLounge.SetIsHosting
                    // builds. Fewer fields make the indexing below throw.
                    string[] playerData = lAllHosts[i].mData.Split(',');
                    lBattlePanel.Init(playerData[0], playerData[1], playerData[2], lAllHosts[i], battlePanelContainer.transform);
                    mBattles.Add(lBattlePanel);
                }
            }
        }
    }

    /// <summary>
    /// Stacks panels downward from y = 0 in list order, with zero spacing. It then places the
    /// search panel and sets the scroll content height from the total stacked height.
    /// </summary>
    private void ArrangeBattlePanels()
    {
        if (mBattles == null)
        {
            return;
        }
        
        float lVerticalSpacing = 0.0f;
        float lCurrentYPos = 0.0f;
        
        for (int i = 0; i < mBattles.Count; ++i)
        {
            mBattles[i].transform.localPosition = new Vector3(0.0f, lCurrentYPos, 0.0f);
            // With two panels of height 100, they sit at y = 0 and y = -100, and lCurrentYPos ends
            // at -200.
            lCurrentYPos -= (lVerticalSpacing + mBattles[i].Height);
        }
        
        float lSearchPanelYPos = lCurrentYPos;
        if (mBattles.Count > 0)
        {
            // Continuing the example, the search panel goes to -200 + 100 = -100. With no panels
            // it stays at 0.
            lSearchPanelYPos += (mBattles[0].Height + lVerticalSpacing);
        }
        
        searchPanel.transform.localPosition = new Vector3(searchPanel.transform.localPosition.x, lSearchPanelYPos,
            0.0f);
        
        // Content height is 760 plus the negative stack offset; two 100-high panels give 560.
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x,
            (760 + lCurrentYPos));
    }
    
    public void StartClient()
    {
    }
    
    public void StopClient()
    {
    }
    
    public void OnEnterCodeClick()
    {
        codeField.text = string.Empty;
    }
    
    /// <summary>
    /// The field text is replaced either way, so the entered code is no longer in the field after
    /// this call.
    /// </summary>
    public void EnterCode()
    {           
        string enteredCode = codeField.text;                    
        
        // have to sanitize the code before we search for it
        if (NetworkUtility.IsShortGameIdValid(enteredCode)) {                
            codeField.text = Translator.Instance.Token("multiplayer_searching_for_battle");
        } else {
            codeField.text = Translator.Instance.Token("multiplayer_invalid_code");            
        }
    }
    
    public void CreateGame()
    {
        StopClient();
    }
}

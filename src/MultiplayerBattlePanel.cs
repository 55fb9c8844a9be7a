/*
 * Shows one joinable battle in the join list: the host player's name and a blade/level line. It
 * keeps the host description that JoinMultiplayerGame compares against when reconciling its list.
 * Height comes from the backing rect and drives the vertical stacking there.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiplayerBattlePanel : MonoBehaviour
{
    [SerializeField]
    private Text playerNameText = null;
    [SerializeField]
    private Text playerDetailsText = null;
    
    [SerializeField]
    private RectTransform backingRect = null;

    /// <summary>
    /// Reference to the host description passed to Init, compared with == by JoinMultiplayerGame to
    /// find stale panels.
    /// </summary>
    private NetworkGameDesc host;

    public NetworkGameDesc Host
    {
        get { return host; }
    }
    
    public void Init(string playerName, string playerBladeName, string playerLevel, NetworkGameDesc host, Transform container)
    {
        this.host = host;
        // Removes every '#' from the name. The details line is upper-cased as a whole, for example
        // "Storm • LEVEL 3" becomes "STORM • LEVEL 3".
        playerNameText.text = playerName.Replace("#", string.Empty);
        playerDetailsText.text = (playerBladeName + " • LEVEL " + playerLevel).ToUpper();
        
        // Scale and rotation are reset, then SetParent is called with worldPositionStays false.
        // That keeps these local values, so the panel does not take on a distorted transform from
        // its old parent.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        
        transform.SetParent(container, false);
    }
    
    public void OnClick()
    {
    }

    public void Clear()
    {
        // Detaches from the list container; JoinMultiplayerGame calls this just before destroying
        // the panel.
        transform.SetParent(null);
    }

    public float Height
    {
        get { return backingRect.sizeDelta.y; }
    }
}

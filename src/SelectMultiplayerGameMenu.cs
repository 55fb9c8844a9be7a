/*
 * Menu offering join, host and random battle buttons. Open shows it and subscribes one click
 * handler to all three buttons; Close hides it and removes those subscriptions, so Open and Close
 * should alternate to avoid duplicate handlers. Any click records in the save data that
 * multiplayer has been used.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectMultiplayerGameMenu : MonoBehaviour
{
    [SerializeField] private ChooseBladeDialog chooseBladeDialog = null;
    
    [SerializeField] private BattleModeSelect battleModeSelect = null;
    
    [SerializeField] private SnappyButton2 joinMultiplayerButton = null;
    [SerializeField] private SnappyButton2 hostMultiplayerButton = null;
    [SerializeField] private SnappyButton2 randomBattleButton = null;
    
    private List<SnappyButton2> _buttons = null;

    /// <summary>
    /// Built on first use from the three serialized buttons, so adding and removing listeners
    /// always covers the same three.
    /// </summary>
    private List<SnappyButton2> Buttons
    {
        get
        {
            if (_buttons == null)
            {
                _buttons = new List<SnappyButton2>();
                
                _buttons.Add(joinMultiplayerButton);
                _buttons.Add(hostMultiplayerButton);
                _buttons.Add(randomBattleButton);
            }
            
            return _buttons;
        }
    }
    
    private void AddButtonListeners()
    {
        foreach (SnappyButton2 lButton in Buttons)
        {
            lButton.AddEventListener("click", OnButtonClick);
        }
    }
    
    private void RemoveButtonListeners()
    {
        foreach (SnappyButton2 lButton in Buttons)
        {
            lButton.RemoveEventListener("click", OnButtonClick);
        }
    }
    
    public void Open()
    {
        gameObject.SetActive(true);
        
        AddButtonListeners();
    }
    
    public void Close()
    {
        gameObject.SetActive(false);
    
        RemoveButtonListeners();
    }
    
    private void OnButtonClick(string buttonID)
    {
        // Set for every button id before the switch.
        PlayerSaveDataManager.Instance.UsedMultiplayer = true;
        switch (buttonID)
        {
            case "random":
                break;
            default:
                break;
        }
    }
}

/*
 * Lets the player type a short game code to join a network game. It shows a placeholder,
 * uppercases the text every frame and enables the Enter button only while the code is valid. On
 * Enter it turns the code into an IP address, joins and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerCodeDialog : DialogController 
{
    [SerializeField]
    private OverlayPanelController overlay;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private GameObject enterButton;
	
    public override void Enter() 
    {
        base.Enter();

        overlay.Open();

        inputField.text = "ENTER CODE";
        enterButton.SetActive(false);

		Entered();
	}

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        overlay.Close();

        Exited();
    }
    
    public void Close() 
    {
        DialogManager.Instance.Hide("MultiplayerCodeDialog", null);
    }

    public void Update() 
    {
        if (NetworkUtility.IsShortGameIdValid(inputField.text)) 
        {
            enterButton.SetActive(true);
        }
        else 
        {
            enterButton.SetActive(false);
        }

        // Because uppercasing comes after the check, lowercase input is checked in its uppercase
        // form on the next frame.
        inputField.text = inputField.text.ToUpper();
    }

    public void OnEnterClick()
    {
        NetworkConnectionManager.Instance.JoinGame(NetworkUtility.GetIPAddressFromShortGameId(inputField.text));
        Close();
    }

    public void OnClickField() 
    {
        // Only the placeholder is cleared, so a code already typed is kept.
        if (inputField.text == "ENTER CODE") 
        {
            inputField.text = string.Empty;
        }
    }
}

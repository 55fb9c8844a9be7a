/*
 * Confirmation dialog for clearing saved data. Init fills the PromptController with a translated
 * headline and paragraph. Confirming clears the save and resets the tutorial before closing;
 * cancelling only closes.
 */
using UnityEngine;

public class ClearDataConfirmation : MonoBehaviour
{
    [SerializeField] PromptController prompt;

    public void Init()
	{
		prompt.Init(
			Translator.Instance.Token("settings_clear_data_headline"),
			Translator.Instance.Token("settings_clear_data_paragraph")
		);
	}
    
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnConfirmClick()
    {
        // Clear Data
        SaveLoadManager.Instance.ClearSave();
        // Reset tutorial
        PlayerSaveDataManager.Instance.ResetTutorial();

        Close();
    }

    public void OnCancelClick()
    {
        Close();
    }
}

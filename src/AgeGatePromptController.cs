/*
 * Shows a date-of-birth prompt before opening a URL. Open stores the URL, then shows either the
 * date fields or a lock-out message, based on the saved lock flag and unlock date in
 * PlayerSaveDataManager. Confirming checks month, day and year and marks bad fields red. An age of
 * 13 or more closes the prompt and opens the URL; a younger age saves a lock lasting 360 minutes.
 * The change handlers undo the red marking as the player edits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgeGatePromptController : MonoBehaviour
{
    [SerializeField] public InputField DayInput = null;
    [SerializeField] public InputField MonthInput = null;
    [SerializeField] public InputField YearInput = null;
    [SerializeField] public Color ValidTextColor;
    [SerializeField] public GameObject DOBContainer = null;
    [SerializeField] public Text InstructionsText = null;
    [SerializeField] public Text LockOutMessage = null;

    private bool monthSlashAdded;
    private bool daySlashAdded;
    private int lastCharCount;
    private bool deletedChar;

    private string url;
    
    public void Open(string url)
    {
        this.url = url;
        gameObject.SetActive(true);

        // INIT ENABLED OR DISABLED MENU STATE
        if(PlayerSaveDataManager.Instance.AgeGateLocked)
        {
            // An expired lock is cleared and saved before the fields are shown, so later opens go
            // straight to date entry.
            if(DateTime.Now > PlayerSaveDataManager.Instance.AgeGateUnlockDate)
            {
                PlayerSaveDataManager.Instance.AgeGateLocked = false;
                PlayerSaveDataManager.Instance.SavePlayerData(false);
                InitEnabled();
            }
            else
                InitLockOut();
        }
        else
            InitEnabled();
    }

    /// <summary>
    /// Empties all three fields and shows their placeholders, so no earlier entry is left on
    /// screen.
    /// </summary>
    private void InitEnabled()
    {
        InstructionsText.color = Color.white;
        InstructionsText.text = Translator.Instance.Token("age_gate_instructions");
        LockOutMessage.gameObject.SetActive(false);
        DOBContainer.SetActive(true);

        MonthInput.text     = string.Empty;
        DayInput.text       = string.Empty;
        YearInput.text      = string.Empty;

        MonthInput.placeholder.gameObject.SetActive(true);
        DayInput.placeholder.gameObject.SetActive(true);
        YearInput.placeholder.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the date fields, so nothing can be entered until the unlock date has passed.
    /// </summary>
    private void InitLockOut()
    {
        InstructionsText.color = Color.red;
        InstructionsText.text = Translator.Instance.Token("age_gate_access_denied");
        LockOutMessage.text = Translator.Instance.Token("age_gate_try_again");
        LockOutMessage.gameObject.SetActive(true);
        DOBContainer.SetActive(false);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnCancelClick()
    {
        Close();
    }

    public void OnConfirmClick()
    {
        // VALIDATE
        if( PlayerSaveDataManager.Instance.AgeGateLocked)
        {
            Close();
        }
        else
        {   
            ValidateDOB();
        }
    }

    private void ValidateDOB()
    {
        // All three fields are checked before returning, so every bad field turns red at once
        // rather than only the first.
        bool valid = true;

        if(MonthInput.text == string.Empty || Int32.Parse(MonthInput.text) < 1 || Int32.Parse(MonthInput.text) > 12)
        {
            MonthInput.textComponent.color = Color.red;
            MonthInput.placeholder.gameObject.GetComponent<Text>().color = Color.red;
            valid = false;
        }

        if(DayInput.text == string.Empty || Int32.Parse(DayInput.text) < 1 || Int32.Parse(DayInput.text) > 31)
        {
            DayInput.textComponent.color = Color.red;
            DayInput.placeholder.gameObject.GetComponent<Text>().color = Color.red;
            valid = false;
        }

        // The year must be at least 1900 and have at least four characters.
        if(YearInput.text == string.Empty || Int32.Parse(YearInput.text) < 1900 || YearInput.text.Length < 4)
        {
            YearInput.textComponent.color = Color.red;
            YearInput.placeholder.gameObject.GetComponent<Text>().color = Color.red;
            valid = false;
        }

        if(!valid)
            return;

        //DO VALIDATION
        int month = Int32.Parse(MonthInput.text);
        int day = Int32.Parse(DayInput.text);
        int year = Int32.Parse(YearInput.text);

        // The range check above accepts 31 for any month; this also rejects, for example, 31 for a
        // 30-day month or 29 for February in a non-leap year. Only the day is marked red.
        if (day > DateTime.DaysInMonth(year, month))
        {
            DayInput.textComponent.color = Color.red;
            DayInput.placeholder.gameObject.GetComponent<Text>().color = Color.red;
            return;
        }

        DateTime birthDate = new DateTime(year, month, day);
        DateTime today = DateTime.Now;
        
        int age = today.Year - birthDate.Year;

        // The year difference overcounts when this year's birthday is still ahead. For example,
        // someone whose thirteenth birthday is tomorrow gets 13 from the subtraction and 12 after
        // this step.
        if (birthDate.Date > today.Date.AddYears(-age)) age--;

        if (age >= 13)
        {
           Proceed();
        }
        else
        {
            LockOut();
        }
    }

    private void LockOut()
    {
        InstructionsText.color = Color.red;
        InstructionsText.text = Translator.Instance.Token("age_gate_access_denied");
        LockOutMessage.text = Translator.Instance.Token("age_gate_ask_parents");
        DOBContainer.SetActive(false);
        LockOutMessage.gameObject.SetActive(true);

        // SET DATE + SAVE
        DateTime now = DateTime.Now;
        // 360 minutes is six hours from now; Open compares DateTime.Now against this date.
        PlayerSaveDataManager.Instance.AgeGateUnlockDate = now.AddMinutes(360);
        PlayerSaveDataManager.Instance.AgeGateLocked = true;

        // The lock is saved together with its date so that Open finds both on later calls.
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    private void Proceed()
    {
        Close();
        // The prompt closes before the URL opens, so it does not stay on screen.
        Application.OpenURL(url);
    }

    /// <summary>
    /// Restores ValidTextColor on the field text and placeholder after ValidateDOB turned them red.
    /// </summary>
    public void OnMonthInputChange()
    {
        MonthInput.textComponent.color = ValidTextColor;
        MonthInput.placeholder.gameObject.GetComponent<Text>().color = ValidTextColor;
    }
    public void OnDayInputChange()
    {
        DayInput.textComponent.color = ValidTextColor;
        DayInput.placeholder.gameObject.GetComponent<Text>().color = ValidTextColor;
    }
    public void OnYearInputChange()
    {
        YearInput.textComponent.color = ValidTextColor;
        YearInput.placeholder.gameObject.GetComponent<Text>().color = ValidTextColor;
    }
}

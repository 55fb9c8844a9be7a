/*
 * Builds a player name from two generator panels. Update watches both panels and rebuilds the
 * combined display name whenever either one changes. SaveName stores the panels' values and saves
 * them, registers the user and starts analytics with the saved user name. It then closes into the
 * player profile state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorDialog : DialogController 
{
    [SerializeField]
    private OverlayPanelController2 overlay;
    [SerializeField]
    private NameGeneratorPanel firstNamePanel;
    [SerializeField]
    private NameGeneratorPanel secondNamePanel;
    [SerializeField]
    private NameGeneratorName generatorName;

    private string currFirstName = string.Empty;
    private string currSecondName = string.Empty;

	public override void Enter()
	{
		base.Enter();

        firstNamePanel.GenerateName();
        secondNamePanel.GenerateName();

        overlay.Open();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    /// <summary>
    /// Unlike OnBackClick, this also moves on to the player profile state.
    /// </summary>
    public void Close()
    {
        DialogManager.Instance.Hide("NameGeneratorDialog", null);
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.PLAYER_PROFILE, -1);
    }

    public void Update()
    {
        // Nothing is tracked until the dialog has finished entering.
        if (!IsEntered) return;

        // The cached copies make the display rebuild only on a change; rerolling just the first
        // name triggers one UpdateName.
        if (currFirstName != firstNamePanel.Name || currSecondName != secondNamePanel.Name) 
        {
            UpdateName();
        }
    }

    public void OnBackClick()
    {
        DialogManager.Instance.Hide("NameGeneratorDialog", null);
    }

    private void UpdateName() 
    {
        // The two parts are joined with no separator.
        generatorName.Name = firstNamePanel.Name + secondNamePanel.Name;
        
        currFirstName = firstNamePanel.Name;
        currSecondName = secondNamePanel.Name;
    }

    public void SaveName()
    {
        PlayerSaveDataManager.Instance.SetUserName(firstNamePanel.Value, secondNamePanel.Value);
        PlayerSaveDataManager.Instance.SavePlayerData(true);
        StartCoroutine(DoSave());
    }

    public IEnumerator DoSave()
    {
        // Analytics and Close wait until registration has finished.
        yield return StartCoroutine(DataManager.Instance.TryRegisterUser(true));

        AnalyticsManager.Instance.Initialize(PlayerSaveDataManager.Instance.UserName);

        Close();
    }
}

/*
 * Edits the player's profile icon, icon color and region on the shared PlayerProfileModel, and
 * saves them to PlayerSaveDataManager only when the dialog is left through Save. Enter snapshots
 * the model's values and subscribes to its change events. Exit unsubscribes and then either writes
 * the model into save data or restores the snapshot. When the model has no icon (Icon == -1),
 * Enter switches to setup mode: it picks a random unlocked icon, color and region, and after two
 * seconds starts a guided walkthrough that ContinueOnboarding advances one step at a time. Save
 * and Back are blocked during setup, and Save in setup mode moves on to blade selection.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerProfileDialog : DialogController
{
    [SerializeField]
    public RegionSelectController RegionSelect;

    [SerializeField]
    public ProfileController Profile;

    [SerializeField]
    public ProfileIconSelector IconSelector;

    [SerializeField]
    public Image QRButtonBacking;

    [SerializeField]
    public GameObject BackButton;

    [SerializeField]
    public Text RestoreCodeText;

    [SerializeField]
    public GameObject RestoreProgressPanel;

    [SerializeField]
    public GameObject OnboardingTint;

    [SerializeField]
    public GameObject OnboardingTintRegionSelect;

    [SerializeField]
    public GameObject RegionOnboarding;

    [SerializeField]
    public GameObject IconOnboarding;

    [SerializeField]
    public GameObject IconColorOnboarding;

    [SerializeField]
    public GameObject RestoreProgressOnboarding;

    private PlayerProfileModel model;

    private int originalIconId;
    private Color originalIconColor;
    private ProfileRegion originalRegion;

    private bool doSave;

    public Color[] IconColors;

    private bool hasCompletedOnboarding;
    private bool isSettingUp;

    //use this to track which part the player is currently configuring
    private OnboardingStep currOnboardingStep;

    public override void Enter()
    {
        base.Enter();

        RestoreCodeText.text = PlayerSaveDataManager.Instance.TransferCode.ToUpper();

        // Initialize runs only once per model. Later openings reuse the model as the previous Exit
        // left it.
        model = PlayerProfileModel.Instance;
        if (!model.Initialized)
        {
            model.Initialize();
        }

        // Set a random icon and color during the setup
        if (model.Icon == -1)
        {
            //set the setting up flag
            isSettingUp = true;
            //hide the back button during the onboarding process
            BackButton.SetActive(false);

            currOnboardingStep = OnboardingStep.RegionSelect;
            StartCoroutine(LaunchOnboarding());

            hasCompletedOnboarding = false;

            // At least one icon must be unlocked, because the first entry of the shuffled list is
            // taken. The shuffle makes that entry a random pick.
            var availableIcons = model.GetIconIds().Where(id => PlayerSaveDataManager.Instance.IsPlayerIconUnlocked(id)).ToList();
            Utility.ShuffleList(availableIcons);

            model.Icon = availableIcons[0];
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Length-1 can be chosen.
            model.IconColor = IconColors[Random.Range(0, IconColors.Length)];
            model.SelectedRegion = model.GetRandomRegion();
        }
        else
        {
            //we're not in setup mode, so set the appropritae flags
            isSettingUp = false;
            currOnboardingStep = OnboardingStep.Complete;
            hasCompletedOnboarding = true;

        }

        model.OnColorChange += OnProfileColorChange;
        model.OnIconChange += OnProfileIconChange;

        // The snapshot is taken after the setup defaults are applied, so cancelling during setup
        // restores the random picks and not -1.
        originalIconId = model.Icon;
        originalIconColor = model.IconColor;
        originalRegion = model.SelectedRegion;

        RegionSelect.Init();
        IconSelector.Init();
        Profile.Init(IconColors);

        // Called once directly so that every colored element shows the current color before any
        // change event fires.
        OnProfileColorChange(model.IconColor);

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        model.OnColorChange -= OnProfileColorChange;
        model.OnIconChange -= OnProfileIconChange;

        Profile.Kill();
        IconSelector.Kill();
        RegionSelect.Kill();

        // doSave is set to true only by OnSaveClick and to false only by OnBackButtonClick. Enter
        // leaves it as it is.
        if (doSave)
        {
            PlayerSaveDataManager.Instance.ProfileIcon = PlayerProfileModel.Instance.Icon;
            PlayerSaveDataManager.Instance.ProfileRegion = PlayerProfileModel.Instance.SelectedRegion;
            PlayerSaveDataManager.Instance.ProfileIconColor = PlayerProfileModel.Instance.IconColor;
            PlayerSaveDataManager.Instance.SavePlayerData();
        }
        else
        {
            model.Icon = originalIconId;
            model.IconColor = originalIconColor;
            model.SelectedRegion = originalRegion;
        }

        Exited();
    }

    /// <summary>
    /// Update profile when color is changed.
    /// </summary>
    /// <param name="color"></param>
    void OnProfileColorChange(Color color)
    {
        Profile.SetColor(color);

        IconSelector.SetThumbColor(color);

        QRButtonBacking.color = color;
    }

    /// <summary>
    /// Update profile when icon is changed.
    /// </summary>
    /// <param name="iconId"></param>
    void OnProfileIconChange(int iconId)
    {
        IconSelector.SelectIcon(iconId);
        Profile.SetIcon(iconId);
    }

    public void OnPlayerQRClick()
    {
        DialogManager.Instance.Show("PlayerProfileSummaryDialog");
    }

    public void OnBackButtonClick()
    {
        // Prevent back navigation during onboarding
        if (isSettingUp)
            return;

        // With doSave cleared, Exit restores the snapshot instead of saving.
        doSave = false;

        (GameStateManager.Instance.GetCurrentState() as PlayerProfileState).GoBack();
    }

    public void OnSaveClick()
    {
        // Prevent save increment during onboarding
        if (!hasCompletedOnboarding)
            return;

        doSave = true;

        // Exit saves in both branches, because doSave is set before the state changes. Setup
        // continues to blade selection, while a normal visit returns to the previous state.
        if (isSettingUp)
        {
            (GameStateManager.Instance.GetCurrentState() as PlayerProfileState).NextState(BaseState.StateType.CHOOSEBLADE);
        }
        else
        {
            (GameStateManager.Instance.GetCurrentState() as PlayerProfileState).GoBack();
        }
    }

    public void OnRestorePanelClick()
    {
        // Prevent restore panel change during onboarding
        if (!hasCompletedOnboarding)
            return;

        // Each SetAsLastSibling call moves its object to the top in turn. The tint ends up above
        // the rest of the dialog, the panel above the tint, and the hint above everything, so only
        // the panel and its hint stand out.
        OnboardingTint.transform.SetAsLastSibling();
        this.RestoreProgressPanel.transform.SetAsLastSibling();
        this.RestoreProgressOnboarding.transform.SetAsLastSibling();

        OnboardingTint.SetActive(true);
        RestoreProgressOnboarding.SetActive(true);
        // This reuses the RestoreProgress step, so the next ContinueOnboarding call hides this
        // tint and hint again.
        currOnboardingStep = OnboardingStep.RestoreProgress;
    }

    /// <summary>
    /// Runs only in setup mode. After two seconds it raises the region selector and its hint above
    /// a tint reserved for this step.
    /// </summary>
    IEnumerator LaunchOnboarding()
    {
        yield return new WaitForSeconds(2.0f);

        this.OnboardingTintRegionSelect.transform.SetAsLastSibling();
        this.RegionSelect.transform.SetAsLastSibling();
        this.RegionOnboarding.transform.SetAsLastSibling();

        this.RegionOnboarding.SetActive(true);
        OnboardingTintRegionSelect.SetActive(true);
    }

    /// <summary>
    /// Advances one step per call, in the order RegionSelect, IconSelect, IconColorSelect, and then
    /// RestoreProgress or finished. The choice at the last step depends on NameSuffix. A call while
    /// the step is Complete does nothing.
    /// </summary>
    public void ContinueOnboarding()
    {
        if (currOnboardingStep == OnboardingStep.RegionSelect)
        {
            //switch out the overlay visibilty
            OnboardingTintRegionSelect.SetActive(false);
            // Switches from the tint used for region selection to the shared tint that the
            // remaining steps use.
            OnboardingTint.SetActive(true);

            OnboardingTint.transform.SetAsLastSibling();
            this.IconSelector.transform.SetAsLastSibling();
            IconOnboarding.transform.SetAsLastSibling();

            RegionOnboarding.SetActive(false);
            IconOnboarding.SetActive(true);

            //change the current onboarding step flag to icon select
            currOnboardingStep = OnboardingStep.IconSelect;
        }
        else if (currOnboardingStep == OnboardingStep.IconSelect)
        {
            OnboardingTint.transform.SetAsLastSibling();
            this.Profile.transform.SetAsLastSibling();
            IconColorOnboarding.transform.SetAsLastSibling();

            IconOnboarding.SetActive(false);
            IconColorOnboarding.SetActive(true);

            currOnboardingStep = OnboardingStep.IconColorSelect;
        }
        else if (currOnboardingStep == OnboardingStep.IconColorSelect)
        {
            OnboardingTint.transform.SetAsLastSibling();
            this.RestoreProgressPanel.transform.SetAsLastSibling();
            this.RestoreProgressOnboarding.transform.SetAsLastSibling();

            IconColorOnboarding.SetActive(false);

            //if encrypted name is valid, provide optional flow to enter nanme code
            //otherwise configuration is complete
            if (PlayerSaveDataManager.Instance.NameSuffix != -1)
            {
                RestoreProgressOnboarding.SetActive(true);
                currOnboardingStep = OnboardingStep.RestoreProgress;
            }
            else
            {
                OnboardingTint.SetActive(false);
                // No restore step is offered, so the walkthrough ends here and Save and the
                // restore panel become usable.
                hasCompletedOnboarding = true;
            }
            
        }
        else if (currOnboardingStep == OnboardingStep.RestoreProgress)
        {
            OnboardingTint.SetActive(false);
            RestoreProgressOnboarding.SetActive(false);

            //this shows the player that they are complete with onboarding and lets them save/go back
            hasCompletedOnboarding = true;
        }
    }

    /// <summary>
    /// Steps of the setup walkthrough in the order ContinueOnboarding visits them. Complete marks a
    /// dialog opened for a profile that already has an icon.
    /// </summary>
    private enum OnboardingStep
    {
        RegionSelect,
        IconSelect,
        IconColorSelect,
        RestoreProgress,
        Complete
    }
}

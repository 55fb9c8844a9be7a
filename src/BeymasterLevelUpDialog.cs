using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog showing that you leveled up in the _Beymaster_ track.
/// </summary>
public class BeymasterLevelUpDialog : DialogController
{
    public ProfileIconController Icon;
    public Text LevelText;
    public Text BladerNameText;
    public OverlayPanelController2 Overlay; // UI Tweening/animation.

    public delegate void DialogClosed();
    public event DialogClosed OnDialogClosed;

    public override void Enter()
    {
        base.Enter();
        // Reads the level after it has been raised, so the icon and text show the new level.
        Icon.Init(PlayerSaveDataManager.Instance.ProfileIcon, PlayerSaveDataManager.Instance.ProfileIconColor, BeymasterManager.Instance.Level);
        LevelText.text = Translator.Instance.Token("common_level") + " " + BeymasterManager.Instance.Level;
        BladerNameText.text = BeymasterManager.Instance.GetBladerLevelName().ToUpper();

        // UI animation
        Overlay.Open();

        AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Minor", 200, true);

        Entered();
    }

    public override void Exit(bool terminate)
    {
        // Listeners are notified before teardown on every exit, including termination.
        OnDialogClosed?.Invoke();
        base.Exit(terminate);
        Exited();
    }

    public void OnConfirm()
    {
        // Levels that unlock a reward open the unlock dialog; otherwise any open achievements or
        // VELDAREX results dialog is told the level-up has closed.
        if (BeymasterManager.Instance.IsUnlockOnLevel(BeymasterManager.Instance.Level))
        {
            DialogManager.Instance.Show("RewardUnlockDialog");
        }
        else
        {
            var achievementsDialog = (AchievementsDialog)DialogManager.Instance.GetDialog("AchievementsDialog");
            if (achievementsDialog != null)
            {
                achievementsDialog.ResortFXLayers();
            }

            var resultsDialog = (VELDAREXResultsDialog)DialogManager.Instance.GetDialog("VELDAREXResultsDialog");
            if (resultsDialog != null)
            {
                resultsDialog.OnReturnFromBeymasterLevelUp();
            }
        }

        DialogManager.Instance.Hide("BeymasterLevelUpDialog");
    }
}

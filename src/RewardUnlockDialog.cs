/*
 * Shows the reward unlocked at the current Beymaster level: every panel is closed, then the one
 * matching the level unlock's type gets its unlock IDs and opens along with the main panel and a
 * level-up cue. Clicking lets the achievements and results dialogs, when found, react before this
 * dialog hides itself.
 */
using UnityEngine;
public class RewardUnlockDialog : DialogController
{
  public OverlayPanelController MainPanel;
  public BeymasterArenaUnlockPanel ArenaPanel;
  public BeymasterBladeSkinUnlockPanel SkinPanel;
  public BeymasterIconSetUnlockPanel IconPanel;

  public override void Enter()
  {
    base.Enter();

    // Closing every panel first means an unlock type matching none of the three checks leaves only
    // the main panel visible.
    MainPanel.Close();
    ArenaPanel.Close();
    SkinPanel.Close();
    IconPanel.Close();

    BeymasterLevelUnlock data = BeymasterManager.Instance.GetLevelUnlock(BeymasterManager.Instance.Level);

    if(data.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.Arena)
    {
      ArenaPanel.Init(data.UnlockIdList);
      ArenaPanel.Open();
    }

    if(data.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.Skin)
    {
      SkinPanel.Init(data.UnlockIdList, false);
      SkinPanel.Open();
    }

    if(data.UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.IconSet)
    {
      IconPanel.Init(data.UnlockIdList);
      IconPanel.Open();
    }

    AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Milestone", 0, true);

    MainPanel.Open();
    Entered();
  }

  public override void Exit(bool terminate)
  {
    base.Exit(terminate);
    MainPanel.Close();
    ArenaPanel.Close();
    SkinPanel.Close();
    IconPanel.Close();
    Exited();
  }

  public void OnClick()
  {
    // Each dialog is looked up by name and called only when the lookup returns non-null.
    AchievementsDialog achievementsDialog = (AchievementsDialog)DialogManager.Instance.GetDialog("AchievementsDialog");
    if(achievementsDialog != null)
    {
      achievementsDialog.ResortFXLayers();
    }

    VELDAREXResultsDialog resultsDialog = (VELDAREXResultsDialog)DialogManager.Instance.GetDialog("VELDAREXResultsDialog");
    if(resultsDialog != null)
    {
      resultsDialog.OnReturnFromBeymasterLevelUp();
    }

    DialogManager.Instance.Hide("RewardUnlockDialog");
  }
}

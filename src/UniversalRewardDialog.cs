/*
 * Shows a reward popup. Enter closes the main panel and all five unlock sub-panels, plays the
 * reward audio cues and reopens the main panel, and DoReward then opens the sub-panel that matches
 * the reward's type. OnClick hides the dialog by name, and Exit closes every panel and then runs
 * the callback given to DoReward.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UniversalRewardDialog : DialogController
{
    public OverlayPanelController MainPanel;

    public Text TitleText;

    public BeymasterArenaUnlockPanel ArenaPanel;
    public BeymasterBladeSkinUnlockPanel SkinPanel;
    public BeymasterPartUnlockPanel PartPanel;
    public BeymasterCoinsUnlockPanel CoinsPanel;
    public BeymasterLauncherUnlockPanel LauncherPanel;

    /// <summary>
    /// Set by each DoReward call, null when none is given, and invoked from Exit after the panels
    /// close.
    /// </summary>
    private Action m_DoneCallback;
    public override void Enter()
    {
        base.Enter();
        MainPanel.Close();

        ArenaPanel.Close();
        SkinPanel.Close();
        PartPanel.Close();
        CoinsPanel.Close();
        LauncherPanel.Close();
        
        AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Milestone", 0, true);
        AudioManager.Instance.PlayCue("Audio/Cues/FriendReward_Reward", 0, false);

        MainPanel.Open();
        Entered();
    }

    /// <summary>
    /// Enter closes every sub-panel, so this must run after Enter or the panel it opens is closed
    /// again.
    /// </summary>
    public void DoReward(UniversalReward reward, Action doneCallback = null)
    {
        m_DoneCallback = doneCallback;
        
        if (reward.RewardType == UniversalRewardType.ARENA_UNLOCK)
        {
            ArenaPanel.Init(reward.UnlockIdList);
            ArenaPanel.Open();
        }
        if (reward.RewardType == UniversalRewardType.BLADE_UNLOCK)
        {
            var showWear = true;
            SkinPanel.Init(reward.UnlockIdList, showWear);
            SkinPanel.Open();
        }
        
        if (reward.RewardType == UniversalRewardType.LAUNCHER_UNLOCK)
        {
            LauncherPanel.Init(reward.UnlockIdList);
            LauncherPanel.Open();
        }
        
        // A store unlock opens the part panel only when it carries a blade part id whose type is
        // top, middle or bottom; otherwise no sub-panel opens.
        if (reward.RewardType == UniversalRewardType.STORE_UNLOCK && reward.BladePartId != null)
        {
            if(reward.BladePartId.PartType == BladeManager.BladePartType.TOP ||
               reward.BladePartId.PartType == BladeManager.BladePartType.MIDDLE ||
               reward.BladePartId.PartType == BladeManager.BladePartType.BOTTOM) {
                PartPanel.Init(reward.BladePartId); PartPanel.Open();
            }
        }
        
        if (reward.RewardType == UniversalRewardType.COINS)
        {
            CoinsPanel.Init(reward.UnlockIdList);
            CoinsPanel.Open();
        }
    }

    public void OverrideTitle(string titleText)
    {
        var tText = TitleText.GetComponent<TextTranslator>();
        // The translator is run once and disabled only when it has no translated text yet; when
        // PostTranslation is already set, it stays enabled.
        if (tText != null && string.IsNullOrEmpty(tText.PostTranslation))
        {
            tText.Translate();
            tText.enabled = false;
        }
        TitleText.text = titleText;
    }
    
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        MainPanel.Close();

        ArenaPanel.Close();
        SkinPanel.Close();
        PartPanel.Close();
        CoinsPanel.Close();
        LauncherPanel.Close();

        if(m_DoneCallback != null) m_DoneCallback();
        
        Exited();
    }
    
    public void OnClick()
    {
        DialogManager.Instance.Hide("UniversalRewardDialog");
    }

}

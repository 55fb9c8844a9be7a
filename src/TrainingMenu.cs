/*
 * Offers four training panels and sends the player on to blade selection with a matching ability
 * requirement. Open clears the battle requirements and subscribes TrainingSelected to each panel's
 * Started event; Close and Kill unsubscribe, and Close also hides the menu. On selection, the
 * panel's type becomes the requirement and the mode becomes TRAINING. The player moves on only if
 * a saved blade has that type; otherwise a prompt names the missing ability.
 */
using UnityEngine;
using System.Collections.Generic;

// All three types of training...just lead the player to a blade select scene with the correct blade requirements and set the AI to correct
public class TrainingMenu : BattleMenu
{
	public TrainingPanel AttackPanel;
	
	public TrainingPanel StaminaPanel;

	public TrainingPanel DefensePanel;

	public TrainingPanel BalancePanel; 

    public PromptController NoCompatibleBladesPrompt;

	public override void Init ()
	{
		AttackPanel.Init();
		StaminaPanel.Init();
		DefensePanel.Init();
        BalancePanel.Init();
	}

	public override void Open ()
	{
		BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
		BattleMenuModel.Instance.LevelRequirement = 0;
		BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
		AttackPanel.Started += TrainingSelected;
		StaminaPanel.Started += TrainingSelected;
		DefensePanel.Started += TrainingSelected;
        BalancePanel.Started += TrainingSelected;
		gameObject.SetActive(true);
	}

	public override void Close ()
	{
		AttackPanel.Started -= TrainingSelected;
		StaminaPanel.Started -= TrainingSelected;
		DefensePanel.Started -= TrainingSelected;
        BalancePanel.Started -= TrainingSelected;
		gameObject.SetActive(false);
	}

    public override void Kill()
    {
        AttackPanel.Started -= TrainingSelected;
        StaminaPanel.Started -= TrainingSelected;
        DefensePanel.Started -= TrainingSelected;
        BalancePanel.Started -= TrainingSelected;
    }

    private void TrainingSelected(object sender, System.EventArgs e)
	{
        // All three requirements are cleared before the panel's type is applied, so values from
        // another mode do not carry over.
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        // The requirement comes from the panel that raised Started.
        BattleMenuModel.Instance.AbilityTypeRequirement = (sender as TrainingPanel).type;
		BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.TRAINING;
        if (PlayerHasBladeType(BattleMenuModel.Instance.AbilityTypeRequirement))
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE);
        }
        else
        {
            string headline = Translator.Instance.Token("incompatible_headline");
            string paragraph = Translator.Instance.Token("training_incompatible_paragraph_type");
            // The "#ability" placeholder in the translated text is replaced with the ability's
            // display string.
            paragraph = paragraph.Replace("#ability", Ability.GetAbilityString(BattleMenuModel.Instance.AbilityTypeRequirement));
            NoCompatibleBladesPrompt.Init(headline, paragraph);
            NoCompatibleBladesPrompt.Open();
            // Moving the prompt to the last sibling draws it above the other UI under the same
            // parent.
            NoCompatibleBladesPrompt.transform.SetAsLastSibling();
        }
	}

    /// <summary>
    /// Rebuilds stats from the three parts of each saved slot and returns true at the first slot
    /// whose blade type equals the given ability. With no slots it returns false.
    /// </summary>
    private bool PlayerHasBladeType(Ability.AbilityType ability)
    {
        List<PlayerSaveDataManager.BladeSlot> slots = PlayerSaveDataManager.Instance.mBladeSlots;
        for (int i = 0; i < slots.Count; ++i)
        {
            // For now we aren't concerned with the level other than it exists
            BladeManager.BladeStats bladeStats = new BladeManager.BladeStats();
            BladeLayer topPart = BladeManager.Instance.GetBladeTop(slots[i].mTop);
            BladeDisk middlePart = BladeManager.Instance.GetBladeMiddle(slots[i].mMiddle);
            BladeDriver bottomPart = BladeManager.Instance.GetBladeBottom(slots[i].mBottom);

            bladeStats.SetStats(topPart, middlePart, bottomPart);
            Ability.AbilityType type = bladeStats.GetBladeType();
            if (bladeStats.GetBladeType() == ability) return true;
        }
        return false;
    }
}

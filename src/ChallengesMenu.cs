/*
 * Shows the weekly tournament and the current challenges as a horizontal row of panels, and checks
 * a picked challenge before confirming it. Open resets the shared BattleMenuModel requirements and
 * starts a coroutine that, after a delay, builds the panels, subscribes to each panel's Started
 * event and sizes the container. Selecting a panel checks the player's points, then the
 * challenge's restriction against the saved blade slots, and opens either a refusal prompt or the
 * confirmation panel. Clear unsubscribes and destroys the panels, and both Close and Kill call it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesMenu : BattleMenu {

    public TournamentPanel PanelPrefab;
    public ConfirmChallengePanel ConfirmPrompt;
    public PromptController InsufficientFundsPrompt;
    public PromptController NoCompatibleBladesPrompt;
    public RectTransform ChallengesContainer;
    Tournament selectedChallenge;
    List<TournamentPanel> challengePanels;

    public override void Init()
    {
        // Open depends on this list existing, because BuildPanels adds to it; Clear returns early
        // if Init has not run. The container stays hidden until BuildPanels reveals it.
        challengePanels = new List<TournamentPanel>();
        ChallengesContainer.gameObject.SetActive(false);
        ConfirmPrompt.Close();
        InsufficientFundsPrompt.Close();
    }

    public override void Open()
    {
        // These are reset to no restriction so that a requirement stored by an earlier selection
        // does not carry into this visit.
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        gameObject.SetActive(true);
        StartCoroutine(BuildPanels());
    }

    public override void Close()
    {
        Clear();
        StopCoroutine(BuildPanels());
        gameObject.SetActive(false);
    }

    IEnumerator BuildPanels()
    {
        // Panels are built 0.85 seconds after Open, while the container is still hidden.
        yield return new WaitForSeconds(0.85f);

        Tournament[] tournamentChallenges = TournamentManager.Instance.GetChallenges();

        // Worked example: startX is 20 + 530 = 550. The weekly panel sits at x = 20, challenge 0
        // at 550 and challenge 1 at 1080. With two challenges the width is 550 + 530 + 512 + 20 =
        // 1612.
        const float buffer = 20f;
        const float spacing = 530f;
        float startX = buffer + spacing;
        float contentWidth = 0;

        // The weekly tournament always takes the first slot at x = buffer. Challenges start one
        // spacing further right.
        TournamentPanel weeklyTournamentPanel = Instantiate(PanelPrefab) as TournamentPanel;
        weeklyTournamentPanel.transform.SetParent(ChallengesContainer.transform, false);
        weeklyTournamentPanel.LoadTournament(TournamentManager.Instance.GetWeeklyTournament());
        weeklyTournamentPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(buffer, 0f);
        challengePanels.Add(weeklyTournamentPanel);

        for(int i = 0; i < tournamentChallenges.Length; i++)
        {
            TournamentPanel panel = Instantiate(PanelPrefab) as TournamentPanel;
            panel.transform.SetParent(ChallengesContainer, false);
            panel.LoadTournament(tournamentChallenges[i]);
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(startX + i * spacing, 0f);
            // Each pass overwrites the width, so the last challenge sets it. With no challenges it
            // stays 0.
            contentWidth = startX + i*spacing + 512 + buffer;
            challengePanels.Add(panel);
        }

        // Setup channgelpanel delegate 
        foreach(TournamentPanel panel in challengePanels)
        {
            // Handlers are attached only after every panel exists, including the weekly one, so a
            // Started event from any panel reaches ChallengePanelSelect. Clear removes each
            // handler.
            panel.Started += ChallengePanelSelect;
        }

        // Set content width
        ChallengesContainer.sizeDelta = new Vector2(contentWidth, 0f);

        yield return new WaitForSeconds(0.05f);

        // The container is shown one short wait after its size is set.
        ChallengesContainer.gameObject.SetActive(true);
    }

    public override void Kill()
    {
        Clear();
    }

    void Clear()
    {
        if(challengePanels == null)
        {
            return;
        }

        foreach(TournamentPanel panel in challengePanels)
        {
            panel.Started -= ChallengePanelSelect;
            // DestroyImmediate removes each panel at once rather than at the end of the frame.
            DestroyImmediate(panel.gameObject);
        }
        challengePanels.Clear();
        ChallengesContainer.sizeDelta = new Vector2(0f, 0f);
    }


    /// <summary>
    /// Runs when a panel raises Started. The sender must be a TournamentPanel, because its
    /// tournament is read from it.
    /// </summary>
    void ChallengePanelSelect(object sender, EventArgs e)
    {
        // Set up BattleMenuModel in case they choose the tournament
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        selectedChallenge = (sender as TournamentPanel).GetTournament();
        string headline, paragraph;
        
        // Points are checked before any restriction, so a shortage of points is reported ahead of
        // an incompatible loadout. On this path ChallengeRestrictionType stays None.
        if(PlayerSaveDataManager.Instance.GetNumPoints() < selectedChallenge.entryCost)
        {
            headline = Translator.Instance.Token("store_insufficient_funds");
            paragraph = Translator.Instance.Token("tournament_insufficient_funds");
            InsufficientFundsPrompt.Init(headline, paragraph);
            InsufficientFundsPrompt.Open();

            InsufficientFundsPrompt.transform.SetAsLastSibling();
            return;
        }

        // Each required value is written to the model before the ownership check, so it remains
        // set even when a refusal prompt opens.
        BattleMenuModel.Instance.ChallengeRestrictionType = selectedChallenge.restriction;

        if(selectedChallenge.restriction == TournamentManager.RestrictionType.Spirit)
        {
            BattleMenuModel.Instance.RequiredBlade = selectedChallenge.requiredSpirit;
            
            if(!PlayerHasBlade(selectedChallenge.requiredSpirit))
            {
                headline = Translator.Instance.Token("incompatible_headline");
                paragraph = Translator.Instance.Token("challenge_incompatible_paragraph_blade");
                // The placeholder token in the translated text is replaced with the required
                // spirit's name.
                paragraph = paragraph.Replace("#blade_name", selectedChallenge.requiredSpirit);
                NoCompatibleBladesPrompt.Init(headline, paragraph);
                NoCompatibleBladesPrompt.Open();
                NoCompatibleBladesPrompt.transform.SetAsLastSibling();
                return;
            }
        }
        else if(selectedChallenge.restriction == TournamentManager.RestrictionType.Level)
        {
            BattleMenuModel.Instance.LevelRequirement = selectedChallenge.requiredLevel;
            
            if(!PlayerHasBladeLevel(selectedChallenge.requiredLevel))
            {
                headline = Translator.Instance.Token("incompatible_headline");
                paragraph = Translator.Instance.Token("challenge_incompatible_paragraph_level");
                paragraph = paragraph.Replace("#level", selectedChallenge.requiredLevel.ToString());
                NoCompatibleBladesPrompt.Init(headline, paragraph);
                NoCompatibleBladesPrompt.Open();
                NoCompatibleBladesPrompt.transform.SetAsLastSibling();
                return;
            }
        }
        else if(selectedChallenge.restriction == TournamentManager.RestrictionType.BladeType)
        {
            BattleMenuModel.Instance.AbilityTypeRequirement = selectedChallenge.requiredType;
            
            if(!PlayerHasBladeType(selectedChallenge.requiredType))
            {
                headline = Translator.Instance.Token("incompatible_headline");
                paragraph = Translator.Instance.Token("challenge_incompatible_paragraph_type");
                paragraph = paragraph.Replace("#ability", Ability.GetAbilityString(selectedChallenge.requiredType));
                NoCompatibleBladesPrompt.Init(headline, paragraph);
                NoCompatibleBladesPrompt.Open();
                NoCompatibleBladesPrompt.transform.SetAsLastSibling();
                return;
            }
        }

        // Reached only when funds suffice and the restriction is met. Restriction types not listed
        // above skip the ownership checks.
        ConfirmPrompt.Open(selectedChallenge);

        // Moving the prompt to the last sibling draws it in front of the other children.
        ConfirmPrompt.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Compares the top part's PartName across every saved blade slot. It returns false when there
    /// are no slots.
    /// </summary>
    bool PlayerHasBlade(string blade)
    {
        List<PlayerSaveDataManager.BladeSlot> blades = PlayerSaveDataManager.Instance.mBladeSlots;
        for(int i = 0; i < blades.Count; i++)
        {
            if(BladeManager.Instance.GetBladeTop(blades[i].mTop).PartName == blade)
            {
                return true;
            }
        }

        return false;
    }

    bool PlayerHasBladeLevel(int level)
    {
        List<PlayerSaveDataManager.BladeSlot> blades = PlayerSaveDataManager.Instance.mBladeSlots;
        for(int i = 0; i < blades.Count; i++)
        {
            // A single top at or above the level is enough. With level 0, any slot passes.
            if(BladeManager.Instance.GetBladeTop(blades[i].mTop).Level >= level)
            {
                return true;
            }
        }

        return false;
    }

    bool PlayerHasBladeType(Ability.AbilityType ability)
    {
        List<PlayerSaveDataManager.BladeSlot> blades = PlayerSaveDataManager.Instance.mBladeSlots;
        for(int i = 0; i < blades.Count; i++)
        {
            // The type comes from combining the stats of all three parts, not from the top alone.
            BladeManager.BladeStats stats = new BladeManager.BladeStats();
            BladeLayer top = BladeManager.Instance.GetBladeTop(blades[i].mTop);
            BladeDisk middle = BladeManager.Instance.GetBladeMiddle(blades[i].mMiddle);
            BladeDriver bottom = BladeManager.Instance.GetBladeBottom(blades[i].mBottom);
            stats.SetStats(top, middle, bottom);
            if(stats.GetBladeType() == ability)
            {
                return true;
            }
        }

        return false;
    }

}

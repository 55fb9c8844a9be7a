/*
 * Shows one tournament as a selectable card: its title, rewards, cost, requirement, boss icon and
 * opponent icons. LoadTournament fills every widget from the given Tournament and can be called
 * again with another one, because the opponent icons it spawned last time are destroyed first.
 * Whether the tournament is completed decides which boss-icon variants and countdown appear and
 * whether the card is dimmed. Whether it has an expiry decides the countdown, the weekly header
 * and which container receives the opponent icons. StartClicked raises Started only for
 * tournaments that are not completed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TournamentPanel : MonoBehaviour
{
    public GameObject weeklyHeader;
    public GameObject requirementContainer;
    public GameObject disabler;
    public Text tournamentName;
    public Text experienceGain;
    public Text currencyGain;
    public Text requirement;
    public Text cost;
    public Image highlighter;
    public SpiritIcon bossSpirit;
    public SpiritIcon bossSpiritTint;
    public SpiritIcon bossSpiritMasked;
    public GameObject bossSpiritContainer;
    public GameObject bossSpiritTintContainer;
    public GameObject bossSpiritMaskedContainer;
    public Countdown countdown;
    public Countdown disabledCountdown;
    public Transform opponentsWithTimer;
    public Transform opponents;
    public SpiritIcon iconPrefab;

    private Tournament tournament;

    /// <summary>
    /// Opponent icons created by the last LoadTournament call, kept so a later call can destroy
    /// them.
    /// </summary>
    private List<SpiritIcon> loadedOpponents = new List<SpiritIcon>();
    public event EventHandler Started;

    public Tournament GetTournament()
    {
        return tournament;
    }

    public void LoadTournament(Tournament tournament)
    {
        this.tournament = tournament;
        tournamentName.text = tournament.GenerateTitle("\n");
        // N0 adds group separators and drops decimals in the current culture, so 12500 becomes
        // "+12,500 " with a trailing space.
        experienceGain.text = "+" + string.Format("{0:N0}", tournament.GetExperience(1)) + " ";
        currencyGain.text = "+" + string.Format("{0:N0}", tournament.GetPoints(1)) + " ";

        // Completion switches the plain boss icon off and the tinted and masked variants on, so
        // exactly one of the two looks shows.
        disabler.SetActive(tournament.completed);
        bossSpiritContainer.SetActive(tournament.completed == false);
        bossSpiritTintContainer.SetActive(tournament.completed == true);
        bossSpiritMaskedContainer.SetActive(tournament.completed == true);
        SnappyButton2 button = GetComponent<SnappyButton2>();
        // GetComponent returns null when no SnappyButton2 is attached, so a completed card without
        // one just skips disabling.
        if (tournament.completed && button != null)
        {
            button.Disable(false);
        }

        requirementContainer.SetActive(true);
        requirement.text = tournament.GenerateRequirementDescription();

        // The boss's top blade layer supplies both the highlight colour and the spirit thumbnail
        // used below.
        BladeLayer bossLayer = BladeManager.Instance.GetBladeTop(tournament.boss.Top);
        cost.text = string.Format("{0:N0}", tournament.entryCost);
        highlighter.color = bossLayer.UIColor2;

        Transform parent;
        // Timed tournaments show the live countdown while open and the disabled one once
        // completed, and their opponent icons go into the container laid out beside the timer.
        if (tournament.expires.HasValue == true)
        {
            countdown.SetTarget(tournament.expires.Value);
            countdown.gameObject.SetActive(tournament.completed == false);
            disabledCountdown.SetTarget(tournament.expires.Value);
            disabledCountdown.gameObject.SetActive(tournament.completed == true);
            weeklyHeader.SetActive(true);
            parent = opponentsWithTimer;
        }
        else
        {
            countdown.gameObject.SetActive(false);
            disabledCountdown.gameObject.SetActive(false);
            weeklyHeader.SetActive(false);
            parent = opponents;
        }
        bossSpirit.iconName = bossLayer.SpiritThumb;
        bossSpiritMasked.iconName = bossLayer.SpiritThumb;
        bossSpiritTint.iconName = bossLayer.SpiritThumb;

        foreach (var icon in loadedOpponents)
        {
            // Destroy is deferred until the end of the frame, but clearing the list now stops the
            // old icons from being touched again.
            Destroy(icon.gameObject);
        }
        loadedOpponents.Clear();

        foreach (var description in tournament.opponents)
        {
            var icon = Instantiate(iconPrefab);
            icon.iconName = BladeManager.Instance.GetBladeTop(description.Top).SpiritThumb;
            // Passing false keeps the prefab's local position and scale under the new parent
            // instead of preserving its world placement.
            icon.transform.SetParent(parent, false);
            loadedOpponents.Add(icon);
        }
    }

    public void StartClicked()
    {
        // Clicks on a completed tournament, or clicks with no subscriber, do nothing.
        if (tournament.completed == false && Started != null)
        {
            Started(this, EventArgs.Empty);
        }
    }
}

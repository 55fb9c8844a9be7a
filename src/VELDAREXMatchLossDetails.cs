/*
 * Init reads the active tournament's player record, hides and resets every part, sets the status
 * text and loads either the loss panel or the timeline depending on the format. Open then runs
 * Buildout, a coroutine that reveals those parts in timed steps and raises OnComplete at the end.
 * Close stops that coroutine before hiding, so OnComplete cannot fire after a close. Init must run
 * before Open, because Buildout reads the tournament Init stored.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of a lost tournament match, by format: the losses so far in a triple elimination, the
/// ten match timeline in a best of ten, and whether the player is out. OnComplete is raised once
/// everything is shown.
/// </summary>
public class VELDAREXMatchLossDetails : MonoBehaviour
{
    public Text StatusText;
    public GameObject EliminatedContainer;
    public VELDAREXTripleEliminationLossPanel TripleEliminationLosses;
    public VELDAREXTenMatchTimeline TenMatchTimeline;

    public event Action OnComplete;

    private VELDAREXTournamentData tournament;

    /// <summary>
    /// Reads the player's record from the active tournament.
    /// </summary>
    public void Init()
    {
        tournament = VELDAREXTournamentManager.Instance.ActiveTournament;

        EliminatedContainer.SetActive(false);
        TripleEliminationLosses.Close();
        TenMatchTimeline.Reset();
        TenMatchTimeline.Close();

        // With no active tournament the status is blanked and nothing is loaded; Buildout then
        // raises OnComplete right after its first wait.
        if (tournament == null)
        {
            StatusText.text = string.Empty;
            return;
        }

        VELDAREXPlayerData player = tournament.PlayerData;
        StatusText.text = Translator.Instance.Token(player.Eliminated ? "veldarex_eliminated" : "veldarex_active");

        switch (tournament.TournamentType)
        {
            case VELDAREXTournamentType.TripleElimination:
                // The count passed to the panel stays within 1 to 3, so a record of 0 losses still
                // shows one and a record of 5 shows three.
                TripleEliminationLosses.Init(Mathf.Clamp(player.Losses, 1, 3));
                break;
            case VELDAREXTournamentType.BestOfTen:
                // An empty history leaves the timeline reset and closed; Buildout makes the same
                // check, so it never opens a timeline that was not loaded.
                if (player.BattleHistory.Count > 0)
                {
                    TenMatchTimeline.Init(player.BattleHistory);
                }
                break;
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(Buildout());
    }

    public void Close()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private IEnumerator Buildout()
    {
        // The waits add up: a triple elimination takes 0.5 + 0.75 s, plus 0.5 s when the player is
        // eliminated, so 1.75 s before OnComplete.
        yield return new WaitForSeconds(0.5f);

        if (tournament != null)
        {
            VELDAREXPlayerData player = tournament.PlayerData;
            switch (tournament.TournamentType)
            {
                case VELDAREXTournamentType.TripleElimination:
                    TripleEliminationLosses.Open();
                    yield return new WaitForSeconds(0.75f);
                    break;
                case VELDAREXTournamentType.BestOfTen:
                    if (player.BattleHistory.Count > 0)
                    {
                        TenMatchTimeline.gameObject.SetActive(true);
                        TenMatchTimeline.MatchContainer.SetActive(true);
                        TenMatchTimeline.Open();
                        yield return new WaitForSeconds(1.0f);
                    }
                    break;
            }

            if (player.Eliminated)
            {
                EliminatedContainer.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}

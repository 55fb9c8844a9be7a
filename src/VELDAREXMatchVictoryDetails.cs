/*
 * Init stores the points and the tournament, writes all three texts up front but hides them, and
 * loads the timeline only for a best of ten with some history. Open runs Buildout, which reveals
 * the texts in half-second steps with a sound cue, then opens the timeline and raises OnComplete.
 * Close stops that coroutine and closes the timeline before hiding.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of a won tournament match: the points for the opponent, the burst bonus and their sum,
/// counted in one after another, with the ten match timeline in a best of ten. OnComplete is
/// raised once everything is shown.
/// </summary>
public class VELDAREXMatchVictoryDetails : MonoBehaviour
{
    public Text BasePointsText;
    public Text BonusPointsText;
    public GameObject BonusContainer;
    public Text TotalPointsText;
    public VELDAREXTenMatchTimeline TenMatchTimeline;

    public event Action OnComplete;

    private int basePoints;
    private int bonusPoints;
    private VELDAREXTournamentData tournament;

    public void Init(int basePoints, int bonusPoints, VELDAREXTournamentData data)
    {
        this.basePoints = basePoints;
        this.bonusPoints = bonusPoints;
        tournament = data;

        // "#,##0" groups thousands with no decimals in the current culture, so 12345 shows as
        // "+12,345" where commas are used; the total is the plain sum of the two.
        BasePointsText.text = "+" + basePoints.ToString("#,##0");
        BonusPointsText.text = "+" + bonusPoints.ToString("#,##0");
        TotalPointsText.text = "+" + (basePoints + bonusPoints).ToString("#,##0");
        BasePointsText.gameObject.SetActive(false);
        BonusContainer.SetActive(false);
        TotalPointsText.gameObject.SetActive(false);

        TenMatchTimeline.Reset();
        if (tournament != null && tournament.TournamentType == VELDAREXTournamentType.BestOfTen && tournament.PlayerData.BattleHistory.Count > 0)
        {
            TenMatchTimeline.Init(tournament.PlayerData.BattleHistory);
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
        TenMatchTimeline.Close();
        gameObject.SetActive(false);
    }

    private IEnumerator Buildout()
    {
        yield return new WaitForSeconds(0.5f);
        BasePointsText.gameObject.SetActive(true);
        AudioManager.Instance.PlayCue("Audio/Cues/GameSummary_XP", 0);

        // A bonus of zero or less skips the bonus row and its wait, so the total appears 0.5 s
        // after the base instead of 1 s.
        if (bonusPoints > 0)
        {
            yield return new WaitForSeconds(0.5f);
            BonusContainer.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/GameSummary_XP", 0);
        }

        yield return new WaitForSeconds(0.5f);
        TotalPointsText.gameObject.SetActive(true);

        // This repeats Init's test, so the timeline opens only when Init loaded it.
        if (tournament != null && tournament.TournamentType == VELDAREXTournamentType.BestOfTen && tournament.PlayerData.BattleHistory.Count > 0)
        {
            TenMatchTimeline.gameObject.SetActive(true);
            TenMatchTimeline.MatchContainer.SetActive(true);
            TenMatchTimeline.Open();
            yield return new WaitForSeconds(1.0f);
        }

        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}

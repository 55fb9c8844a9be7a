/*
 * Shows the outcome of the finished match and works out the league points it earned. The opponent
 * difficulty sets the base points. The winner value then picks the case: 1 is a win, 2 is a loss,
 * and anything else is a draw. Each case plays an audio cue, turns on one of the three result
 * objects and stores the points in TotalPoints. The burst row appears only for a win with a burst.
 * TotalPoints holds a meaningful value only after InitializeResults has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueDigitalResults : MonoBehaviour {

    [SerializeField] private GameObject _win;
    [SerializeField] private GameObject _lose;
    [SerializeField] private GameObject _draw;
    [SerializeField] private Text _points;
    [SerializeField] private Text _burstPoints;
    [SerializeField] private GameObject _burstPointContainer;

    public int TotalPoints { get; private set; }

    public void InitializeResults() {
        _win.gameObject.SetActive(false);
        _lose.gameObject.SetActive(false);
        _draw.gameObject.SetActive(false);

        // A difficulty that matches none of the cases leaves the base at 0, so every outcome then
        // scores 0.
        int basePoints = 0;
        switch (MatchManager.Instance.GetVELDAREXOpponentDifficulty()) {
            case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.EASY:
                basePoints = 25;
                break;
            case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.MEDIUM:
                basePoints = 50;
                break;
            case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.HARD:
                basePoints = 100;
                break;
            case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.NA:
                basePoints = 200;
                break;
        }

        int burstPoints = 0;


        if (MatchManager.Instance.GetMatchWinner() == 1) {
            AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary");
            _win.gameObject.SetActive(true);
            TotalPoints = basePoints;

            if (MatchManager.Instance.GetBurst()) {
                // Integer division gives a one-fifth bonus: HARD 100 gives 20 for a total of 120,
                // and EASY 25 gives 5 for a total of 30.
                burstPoints = basePoints / 5;
                TotalPoints += burstPoints;
            }
        } else if (MatchManager.Instance.GetMatchWinner() == 2) {
            AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_Defeat");
            _lose.gameObject.SetActive(true);
            // A loss earns one fifth of the base, for example MEDIUM 50 gives 10.
            TotalPoints = basePoints / 5;
        } else {
            AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary");
            _draw.gameObject.SetActive(true);
            // The division happens before the doubling, so EASY 25 gives 5 × 2 = 10 and HARD 100
            // gives 40.
            TotalPoints = (basePoints / 5) * 2;
        }

        _points.text = TotalPoints.ToString();

        // burstPoints can only be positive in the win-with-burst branch, so the container stays
        // hidden after a loss, a draw or a zero base.
        if (burstPoints > 0) {
            _burstPoints.text = burstPoints.ToString();
            _burstPointContainer.SetActive(true);
        } else {
            _burstPointContainer.SetActive(false);
        }
    }
}

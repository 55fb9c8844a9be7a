/*
 * Plays the score-increase cue and shows the new score and its gain with group separators, e.g.
 * 1200 to 1500 shows "1,500" and "+300".
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueScoreChange : MonoBehaviour
{
    [SerializeField]
    private Text _currentScore = null;
    [SerializeField]
    private Text _scoreChange = null;

    public void ShowNewScore(int oldScore, int newScore)
    {
        AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_ScoreIncrease", 100, true);
        _currentScore.text = newScore.ToString("#,##0");
        _scoreChange.text = "+" + (newScore - oldScore).ToString("#,##0");
    }
}

/*
 * Shows a league rank change. ShowNewRank fills the old rank, new rank and "of N" texts and
 * records the direction. OnShown then plays a cue and, 1.5 seconds later, sets the MoveUp or
 * MoveDown trigger on the animator; Dismiss only raises Dismissed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class BattleLeagueRankChange : MonoBehaviour
{
    public Animator _rankAnimator;
    public Text _oldRankText;
    public Text _newRankText;
    public Text _competitorCountText;

    private bool _shown;
    private bool _movedUp;

    public bool ShouldShow { get; set; }

    public event Action Dismissed;

    public void ShowNewRank(int oldRank, int newRank, int totalPlayers)
    {
        // A lower number is a better rank, so moving from 5 to 3 counts as up; an unchanged rank
        // is treated as down.
        _movedUp = newRank < oldRank;
        _newRankText.text = newRank.ToString();
        _oldRankText.text = oldRank.ToString();
        _oldRankText.color = Color.white;
        _competitorCountText.text = Translator.Instance.Token("common_of") + " " + totalPlayers.ToString();
    }

    public void OnShown()
    {
        _shown = true;
        StartCoroutine(DoRankChange());
    }

    private IEnumerator DoRankChange()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Minor", 200, true);
        yield return new WaitForSeconds(1.5f);
        if (_movedUp)
        {
            _rankAnimator.SetTrigger("MoveUp");
        }
        else
        {
            _rankAnimator.SetTrigger("MoveDown");
        }
    }

    public void Dismiss()
    {
        if (Dismissed != null)
            Dismissed();
    }
}

/*
 * Confirms a chosen challenge. Open fills the texts and creates one opponent widget per opponent
 * of the Tournament. Confirm stores the challenge and CHALLENGE mode in BattleMenuModel and moves
 * the game state to blade selection, while Cancel only closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmChallengePanel : MonoBehaviour {

    public Text HeadlineText;
    public Text ChallengeNameText;
    public Text ParagraphText;
    public Text XPRewardText;
    public Text CoinRewardText;
    public RectTransform OpponentContainer;
    public OpponentContainer OpponentPrefab;
    
    Tournament challenge;
    List<OpponentContainer> opponentsList;

    public void Open(Tournament challenge)
    {
        this.challenge = challenge;

        // Removes widgets left from a previous Open, so reopening does not stack opponents.
        ClearOpponents();

        BladeDescription[] opponents = challenge.GetOpponents();
        opponentsList = new List<OpponentContainer>();
        foreach(BladeDescription opp in opponents)
        {
            OpponentContainer panel = Instantiate(OpponentPrefab);
            panel.Load(opp);
            panel.transform.SetParent(OpponentContainer, false);
            opponentsList.Add(panel);
        }

        string paragraph = Translator.Instance.Token("tournament_confirm_paragraph");
        // N0 groups thousands and drops decimals; for example, 12500 becomes 12,500 in an English
        // culture.
        paragraph = paragraph.Replace("#tournament_cost", string.Format("{0:N0}", challenge.entryCost));

        ParagraphText.text = paragraph;
        ChallengeNameText.text = challenge.GenerateTitle("\n");
        
        CoinRewardText.text = challenge.GetPoints(1).ToString("N0");
        XPRewardText.text = challenge.GetExperience(1).ToString("N0");
        
        // The headline is shown only for challenges that have an expiry.
        if(challenge.expires.HasValue)
        {
            HeadlineText.gameObject.SetActive(true);
        }
        else
        {
            HeadlineText.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void Close()
    {
        ClearOpponents();
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        BattleMenuModel.Instance.SelectedChallenge = challenge;
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.CHALLENGE;
        // The model is written before Close and the state change, so the next state can read the
        // chosen challenge.
        Close();
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }

    public void Cancel()
    {
        Close();
    }

    void ClearOpponents()
    {
        if(opponentsList == null)
        {
            return;
        }
        foreach(OpponentContainer panel in opponentsList)
        {
            // Destroy takes effect at the end of the frame, while the list is emptied immediately.
            GameObject.Destroy(panel.gameObject);
        }
        opponentsList.Clear();
    }

}

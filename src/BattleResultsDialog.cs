/*
 * Shows a win, lose or draw banner after a round and moves the match on after five seconds. Enter
 * picks the banner from MatchManager's round winner and swaps in headline wording when a
 * tournament match is over. Update counts elapsed time and calls NextRound once. NextRound
 * launches another round while the match continues or hands a finished tournament match back to
 * BattleResultsState.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultsDialog : DialogController
{
    public GameObject Win;
    public GameObject Lose;
    public GameObject Draw;

    public Text      winText;
    public Text      loseText;
    public Text      drawText;

    private float counter;

    public override void Enter() 
    {
        base.Enter();

        winText.text = Translator.Instance.Token("battle_you_won");
        loseText.text = Translator.Instance.Token("battle_you_lost");
        drawText.text = Translator.Instance.Token("battle_you_tied");
        counter = 0;

        // The round texts are replaced by headline tokens only when a tournament is active and the
        // whole match has ended.
        if (MatchManager.Instance.GetCurrentTournament() != null && MatchManager.Instance.MatchIsOver()) 
        {
            winText.text = Translator.Instance.Token("battle_results_victory_headline");
            loseText.text = Translator.Instance.Token("battle_results_defeat_headline");
            drawText.text = Translator.Instance.Token("battle_results_draw_headline");
        }

        // Round winner 1 shows Win and 2 shows Lose; any other value, including 0, shows Draw.
        if (MatchManager.Instance.GetRoundWinner() == 1)
        {
            Win.SetActive(true);
            Lose.SetActive(false);
            Draw.SetActive(false);
        }
        else if (MatchManager.Instance.GetRoundWinner() == 2)
        {
            Win.SetActive(false);
            Lose.SetActive(true);
            Draw.SetActive(false);
        }
        else
        {
            Win.SetActive(false);
            Lose.SetActive(false);
            Draw.SetActive(true);
        }

        Entered();
    }

    private void Update()
    {
        // counter stops advancing once it reaches 5, so NextRound fires a single time per Enter;
        // Enter resets it to 0.
        if (counter < 5)
        {
            counter += Time.deltaTime;
            if (counter >= 5) 
            {
                NextRound();
            }
        }
    }

    public void NextRound()
    {
        // Only a single-player game or the multiplayer server advances the match here. A finished
        // match with no tournament takes neither branch.
        if ((NetworkConnectionManager.Instance.IsMultiplayer() == false) || (NetworkConnectionManager.Instance.IsServer() == true)) 
        {
            if(MatchManager.Instance.MatchIsOver() == false)
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
            }
            else if(MatchManager.Instance.MatchIsOver() && MatchManager.Instance.GetCurrentTournament() != null)
            {
               ((BattleResultsState)GameStateManager.Instance.GetCurrentState()).OnTournamentMatchComplete();
            }
        }
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }
}

/*
 * Runs the league screen as a game state: entering fades in over 0.25 seconds and shows the league
 * dialog with the state's parameter, leaving hides it, and switching away waits on a fade-out.
 */
using UnityEngine;

public class BattleLeagueState : BaseState
{
    public BattleLeagueState() { }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f);

        DialogManager.Instance.Show("LeagueDialog", null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("LeagueDialog");
    }

    public override void Update(float dTime)
    {
        // intentionally left blank
    }

    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            // The switch runs only after the fade-out completes, and then the new state is faded
            // back in.
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);

            UIManager.Instance.FadeIn(true, true, 0.25f);
        });

    }
}

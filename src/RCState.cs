/*
 * A game state that shows the RC dialog with a 0.25 second fade-in, then fades out before hiding
 * it and switching to the requested state.
 */
using UnityEngine;

public class RCState : BaseState
{
    ////////////////////////////////////////////////////////////////////
    public RCState()
    {
    }

    ////////////////////////////////////////////////////////////////////
    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("RCDialog");
        UIManager.Instance.FadeIn(true, true,0.25f);
    }

    ////////////////////////////////////////////////////////////////////
    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        // Hiding and switching wait for the fade-out callback, so the dialog stays on screen
        // during the fade.
        UIManager.Instance.FadeOut(true, true, 0.25f, () =>
        {
            DialogManager.Instance.Hide("RCDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }
}

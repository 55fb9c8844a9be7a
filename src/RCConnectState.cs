/*
 * A game state that shows the RC connect dialog with a 0.25 second fade-in. When leaving, it fades
 * out and only then hides the dialog and switches state.
 */
using UnityEngine;

public class RCConnectState : BaseState
{
    ////////////////////////////////////////////////////////////////////
    public RCConnectState()
    {
    }

    ////////////////////////////////////////////////////////////////////
    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("RCConnectDialog");
        UIManager.Instance.FadeIn(true, true,0.25f);
    }

    ////////////////////////////////////////////////////////////////////
    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        // The hide and the switch run in the fade-out callback, so the dialog stays visible until
        // the fade finishes.
        UIManager.Instance.FadeOut(true, true, 0.25f, () =>
        {
            DialogManager.Instance.Hide("RCConnectDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }
}

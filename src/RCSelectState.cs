/*
 * A game state for the blade select dialog. GoBack disconnects the RC controller and returns to
 * INTRO, Continue moves on to RC, and both leave through the same fade-out.
 */
using UnityEngine;

public class RCSelectState : BaseState
{
    ////////////////////////////////////////////////////////////////////
    public RCSelectState()
    {
    }

    ////////////////////////////////////////////////////////////////////
    public override void StartState(int parameter)
    {
        DialogManager.Instance.Show("BladeSelectDialog", null, 1);
        UIManager.Instance.FadeIn(true, true,0.25f);
    }

    ////////////////////////////////////////////////////////////////////
    public void GoBack()
    {
        // Disconnects before the fade starts, so the link is already closed while the screen fades
        // out.
        RCBladeController.Instance.Disconnect();
        NextState(BaseState.StateType.INTRO, -1);
    }
    
    ////////////////////////////////////////////////////////////////////
    public void Continue()
    {
        NextState(BaseState.StateType.RC, -1);
    }

    ////////////////////////////////////////////////////////////////////
    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        // The dialog is hidden and the state switched only after the 0.25 second fade-out
        // completes.
        UIManager.Instance.FadeOut(true, true, 0.25f, () =>
        {
            DialogManager.Instance.Hide("BladeSelectDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }
}

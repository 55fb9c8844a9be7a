/*
 * Game state for the profile dialog: it fades in and shows the dialog on start and saves player
 * data when it ends. It leaves either to a chosen state, fading in again, or back to the previous
 * state through the manager.
 */
using UnityEngine;

public class PlayerProfileState : BaseState
{
    public override void StartState( int parameter )
    {
        UIManager.Instance.FadeIn( true, true, 0.25f );
        DialogManager.Instance.Show("PlayerProfileDialog");
    }

    public override void EndState()
    {
        PlayerSaveDataManager.Instance.SavePlayerData(true);
        base.EndState();
    }

    public override void NextState( StateType nextState, int nextStateParameter = -1 )
    {
        UIManager.Instance.FadeOut( true, true, 0.25f, delegate()
        {
            DialogManager.Instance.Hide("PlayerProfileDialog");            
            GameStateManager.Instance.SwitchToState( nextState, nextStateParameter );
            UIManager.Instance.FadeIn( true, true, 0.25f );
        });
    }

    public void GoBack()
    {
        // Unlike NextState, no fade-in is started here; the callback only hides the dialog and
        // asks the manager to go back.
        UIManager.Instance.FadeOut( true, true, 0.25f, FadeOutForGoBackFinished );
    }

    void FadeOutForGoBackFinished()
    {
        DialogManager.Instance.Hide("PlayerProfileDialog");            
        GameStateManager.Instance.GoBack();
    }
}

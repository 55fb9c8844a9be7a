/*
 * Game state that shows the game-type dialog on entry; on leaving it fades out, hides the dialog,
 * switches state and fades back in.
 */
using UnityEngine;

public class MultiplayerSetupState : BaseState
{
    public MultiplayerSetupState()
    {
    }

    public override void Update( float dTime )
    {
    }

    public override void StartState( int parameter )
    {
        DialogManager.Instance.Show("GameTypeDialog");
        UIManager.Instance.FadeIn( true, true, 1f );
    }

    public override void EndState()
    {
    }

    public override void NextState( StateType nextState, int nextStateParameter )
    {
        // Hiding the dialog and switching state run only in the fade-out callback, so the dialog
        // stays on screen until the fade ends.
        UIManager.Instance.FadeOut( true, true, 0.25f, delegate()
        {
            DialogManager.Instance.Hide("GameTypeDialog");            
            GameStateManager.Instance.SwitchToState( nextState, nextStateParameter );
            UIManager.Instance.FadeIn( true, true, 0.25f );
        });
    }
}

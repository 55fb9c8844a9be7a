/// <summary>
/// A state that is just one screen: it shows its dialog (handing on the state parameter), and the
/// dialog moves the game on through NextState. Serves AVATARTRACKRESULTS, BATTLE_TRACKS and
/// BLADESELECTOR (see GameStateManager.CreateState).
/// </summary>
public class DialogState : BaseState
{
    private string mDialogName;

    public DialogState(string dialogName)
    {
        mDialogName = dialogName;
    }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show(mDialogName, null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide(mDialogName);
    }

    /// <summary>
    /// The dialog stays until the screen is dark, then the state is switched and faded back in.
    /// </summary>
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide(mDialogName);
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

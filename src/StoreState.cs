/// <summary>
/// The store (StoreDialog). Back returns to the state the store was opened from.
/// </summary>
public class StoreState : BaseState
{
    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        // The state's parameter is passed on unchanged to the StoreDialog.
        DialogManager.Instance.Show("StoreDialog", null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("StoreDialog");
    }

    public void GoBack()
    {
        // The dialog is hidden and the state changed only inside the fade-out callback, so the
        // change happens once the fade-out has finished; the fade-in after it then shows the state
        // that was returned to.
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("StoreDialog");
            GameStateManager.Instance.GoBack();
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    /// <summary>
    /// The same fade sequence as GoBack, but it switches to the given state and passes its
    /// parameter on.
    /// </summary>
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("StoreDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

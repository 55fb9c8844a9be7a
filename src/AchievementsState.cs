/// <summary>
/// Game state that shows the achievements dialog with a quarter-second fade-in. Leaving it fades
/// out first, then hides the dialog inside the fade callback and hands control to the state
/// manager, either to a named state or back to the previous one.
/// </summary>
public class AchievementsState : BaseState
{
    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, .25f, null);
        DialogManager.Instance.Show("AchievementsDialog");
    }

    public override void NextState(BaseState.StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, .25f, delegate
        {
            // Hiding happens only after the fade-out completes, so the dialog stays visible while
            // the fade runs.
            DialogManager.Instance.Hide("AchievementsDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, .25f, FadeOutForGoBackFinished);
    }

    private void FadeOutForGoBackFinished()
    {
        DialogManager.Instance.Hide("AchievementsDialog");
        GameStateManager.Instance.GoBack();
    }
}

/// <summary>
/// Scanning a blade, arena, launcher or accessory code with the camera (ScanBladeDialog). The
/// dialog moves on to a battle or back to the title itself; Back returns to where the scan was
/// opened from.
/// </summary>
public class ScanState : BaseState
{
    public override void StartState(int parameter)
    {
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        DialogManager.Instance.Show("ScanBladeDialog", null, parameter);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("ScanBladeDialog");
    }

    public void GoBack()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("ScanBladeDialog");
            GameStateManager.Instance.GoBack();
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("ScanBladeDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

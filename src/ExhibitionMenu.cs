/*
 * Drives the exhibition submenu: opening clears any ability, level or challenge restriction left
 * in the shared BattleMenuModel, then initialises and animates in three opponent buttons. Two
 * handlers record a battle mode in that model and advance the current game state, and the third
 * only opens a history dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExhibitionMenu : BattleMenu
{
    [Header("Exhibition Buttons")]
    public SnappyButton2 CustomOpponent;
    public SnappyButton2 RandomOpponent;
    public SnappyButton2 RecentOpponent;


    public override void Open()
    {
        // These restrictions are reset before the buttons are shown, so limits set for another
        // menu are not carried into an exhibition.
        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        CustomOpponent.Init();
        RandomOpponent.Init();
        RecentOpponent.Init();

        // The three scale animations differ only in their final argument (0, 0.1f and 0.2f), which
        // makes the buttons appear one after another.
        CustomOpponent.gameObject.AnimateScaleTo(new UnityEngine.Vector3(1, 1, 1), 0.5f,
                EaseMode.Out, EaseType.Exponential, new UnityEngine.Vector3(0, 0, 1), 0);
        RandomOpponent.gameObject.AnimateScaleTo(new UnityEngine.Vector3(1, 1, 1), 0.5f,
                EaseMode.Out, EaseType.Exponential, new UnityEngine.Vector3(0, 0, 1), 0.1f);
        RecentOpponent.gameObject.AnimateScaleTo(new UnityEngine.Vector3(1, 1, 1), 0.5f,
                EaseMode.Out, EaseType.Exponential, new UnityEngine.Vector3(0, 0, 1), 0.2f);

        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void CustomOpponentClick()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_CUSTOM;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEOPPONENT, 0);
    }

    public void RandomOpponentClick()
    {
        BattleMenuModel.Instance.Mode = BattleMenuModel.BattleMode.EXHIBITION_RANDOM;
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.SELECT_BLADE, -1);
    }

    public void RecentOpponentClick()
    {
        // Unlike the other two handlers, this one leaves Mode unchanged and does not advance the
        // game state.
        DialogManager.Instance.Show("BattleHistory", null, -99);
    }
}

using UnityEngine;

/// <summary>
/// Main page of the battle menu, opened by the Battle League button: leads on to the friends'
/// leagues, the VELDAREX tournaments and head-to-head battles.
/// </summary>
public class BattleLeagueMenu : BattleMenu
{
    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void LeaguesClicked()
    {
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_LEAGUE, -1);
    }

    /// <summary>
    /// The model shows the overview instead while a tournament is running.
    /// </summary>
    public void VELDAREXClicked()
    {
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_VELDAREX;
    }

    public void HeadToHeadClicked()
    {
        BattleMenuModel.Instance.Menu = BattleMenuModel.MenuType.MENU_HEAD_TO_HEAD;
    }
}

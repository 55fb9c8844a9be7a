using UnityEngine;

/// <summary>
/// The end of a tournament: the placing and trophy (TournamentResultsDialog) over the results
/// scene. Continue leaves the tournament and returns to the tournament menu.
/// </summary>
public class TournamentResultsState : BaseState
{
    TournamentResultsScene mBackgroundScene;
    bool mContinued;

    public override void StartState(int parameter)
    {
        mContinued = false;

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, Vector3.zero, Vector3.zero);
        UIManager.Instance.FadeIn(true, true, 0.25f, null);
        MusicManager.Instance.Play("Theme_General", true);

        GameObject backgroundSceneObject = Resources.Load("Scenes/TournamentResultsScene") as GameObject;
        if (backgroundSceneObject != null)
        {
            GameObject backgroundInstance = GameObject.Instantiate(backgroundSceneObject) as GameObject;
            mBackgroundScene = backgroundInstance.GetComponent<TournamentResultsScene>();
            if (mBackgroundScene != null)
            {
                mBackgroundScene.Init();
                mBackgroundScene.Open();
            }
        }

        AwardPlace();

        DialogManager.Instance.Show("TournamentResultsDialog", null, parameter);
    }

    /// <summary>
    /// Pays the coins and blader points of the place reached and tells the achievements the
    /// tournament is over (while MatchManager still holds it).
    /// </summary>
    void AwardPlace()
    {
        Tournament tournament = MatchManager.Instance.GetCurrentTournament();
        if (tournament == null)
            return;

        int place = MatchManager.Instance.GetTournamentPlace();
        PlayerSaveDataManager.Instance.ModifyPoints(tournament.GetPoints(place));
        BeymasterManager.Instance.AddPoints(tournament.GetExperience(place));
        AchievementManager.Instance.CompleteTournament(BladeManager.Instance.GetLocalBlade());
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("TournamentResultsDialog");
        if (mBackgroundScene != null)
        {
            mBackgroundScene.Close();
            mBackgroundScene = null;
        }
    }

    /// <summary>
    /// Runs once per entry: the tournament is finished, so it is cleared before going back to the
    /// tournament menu, or for a challenge chosen in the battle menu to its list of challenges.
    /// </summary>
    public void Continue()
    {
        if (mContinued)
            return;
        mContinued = true;

        BattleMenuModel model = BattleMenuModel.Instance;
        bool battleMenuChallenge = model.Mode == BattleMenuModel.BattleMode.CHALLENGE &&
            model.SelectedChallenge == MatchManager.Instance.GetCurrentTournament();

        BladeManager.Instance.ClearBlades();
        AIBrain.Instance.StopMatch();
        MatchManager.Instance.StartTournament(null, 0);

        if (battleMenuChallenge)
            NextState(StateType.BATTLE_MENU, (int)BattleMenuModel.MenuType.MENU_CHALLENGES);
        else
            NextState(StateType.TOURNAMENTMENU, 0);
    }

    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate
        {
            DialogManager.Instance.Hide("TournamentResultsDialog");
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f, null);
        });
    }
}

/*
 * Ends a round or a match. StartState sets an orbit camera around the remote blade if it is dying,
 * or around the local blade otherwise. After a fixed-step delay, Update either shows a results
 * dialog or fades out. FadeOutComplete resets the blades and sends play to tournament progress,
 * tournament results, training or a match-results scene. That scene is held in a static field so
 * it outlives the state: EndState closes it except in league modes, and GetScene and KillScene
 * give other code access to it.
 */
using UnityEngine;

public class BattleResultsState : BaseState
{
    private const float k_XOffset = 0.25f;
    private const float k_EnterPlayerDuration = 0.25f;

    /// <summary>
    /// This delay is measured in Update's fixed 0.02 steps, so the default of 2.0 is reached after
    /// about 100 calls.
    /// </summary>
    public float mOrbitTime = 2.0f;
    public float mETime;
    private bool mDialogShown = false;
    /// <summary>
    /// This is true only when StartState receives parameter 1. It sends Update down the fade-out
    /// path and lets FadeOutComplete return to training when the round winner is not 1.
    /// </summary>
    private bool mFromTraining = false;

    private static MatchResults scene;

    public override void StartState(int parameter)
    {
        // Camera
        if (CameraManager.Instance.GetActiveCamera().GetCameraType() != BaseCamera.CameraType.ORBIT)
        {
            if (BladeManager.Instance.GetRemoteBlade().IsDying)
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, BladeManager.Instance.GetRemoteBlade().transform, null, 2.0f, new Vector3(0, 3, 1), new Vector3(0.1f, 0f, 0f));
            else
                CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, BladeManager.Instance.GetLocalBlade().transform, null, 2.0f, new Vector3(0, 3, 1), new Vector3(0.1f, 0f, 0f));
        }

        mETime = 0;
        mDialogShown = false;
        mFromTraining = parameter == 1;
    }

    public override void EndState()
    {
        DialogManager.Instance.Hide("BattleDialog");
        DialogManager.Instance.Hide("BattleResultsDialog");
        DialogManager.Instance.Hide("MatchResultsDialog");
        DialogManager.Instance.Hide("VELDAREXMatchResultDialog");
        // The connection is dropped here only once the whole match is over.
        if (MatchManager.Instance.MatchIsOver())
        {
            NetworkConnectionManager.Instance.Disconnect();
            NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        }

        // League modes keep the scene open across the state change, because FadeOutComplete moves
        // straight to BATTLE_LEAGUE with the scene still open. KillScene can close it later.
        if( scene != null &&
            BattleMenuModel.Instance.Mode != BattleMenuModel.BattleMode.LEAGUE_EXHIBITION &&
            BattleMenuModel.Instance.Mode != BattleMenuModel.BattleMode.LEAGUE_CHALLENGED &&
            BattleMenuModel.Instance.Mode != BattleMenuModel.BattleMode.LEAGUE_CHALLENGER )
        {
            scene.Close();
            scene = null;
        }
    }

    public bool FromTraining()
    {
        return mFromTraining;
    }

	public override void Update (float dTime) 
	{
		// mDialogShown latches once mOrbitTime is reached, so the dialog or fade below is
		// triggered a single time.
		if( !mDialogShown )
        {
            mETime += 0.02f;
            if( mETime >= mOrbitTime)
            {
                mDialogShown = true;
                // In a tournament, a finished match or training round shows the results dialog;
                // OnTournamentMatchComplete provides the same fade-out for outside code. Outside a
                // tournament the state fades out directly. Rounds in a match that is still running
                // show the dialog.
                if (MatchManager.Instance.MatchIsOver() || mFromTraining )
                {
                    if (MatchManager.Instance.GetCurrentTournament() != null)
                    {
                        MusicManager.Instance.Play("Theme_BattleRoundIntro");
                        DialogManager.Instance.Show("BattleResultsDialog");
                    }
                    else
                    {
                        // During this fade, a lost connection only disconnects.
                        NetworkConnectionManager.Instance.SetConnectionLostDelegate(MultiplayerConnnectionLost);
                        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutComplete);
                    }
                }
                else
                {
                    MusicManager.Instance.Play("Theme_BattleRoundIntro");
                    DialogManager.Instance.Show("BattleResultsDialog");
                }
            }
        }
	}

    public void OnTournamentMatchComplete()
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutComplete);
    }

    private void FadeOutComplete()
    {
        bool isLeague = BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_EXHIBITION ||
                        BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGER ||
                        BattleMenuModel.Instance.Mode == BattleMenuModel.BattleMode.LEAGUE_CHALLENGED;

        if (NetworkConnectionManager.Instance.IsMultiplayer ())
        {
            NetworkConnectionManager.Instance.Disconnect ();
        }
        // Blades
        SelroTor blade = BladeManager.Instance.GetRemoteBlade();
        // The remote blade is hidden. The local blade is reset and shown in exhibit mode with both
        // tilt rotations zeroed and 0.05 hit points.
        blade.SetState(SelroTor.SelroTorState.INACTIVE);
        blade.gameObject.SetActive(false);
        SelroTor blade2 = BladeManager.Instance.GetLocalBlade();
        blade2.Reset();
        blade2.gameObject.SetActive(true);
        blade2.SetState(SelroTor.SelroTorState.EXHIBIT);
        blade2.TiltTransform.localRotation = Quaternion.identity;
        blade2.WobbleTiltTransform.localRotation = Quaternion.identity;
        blade2.Attributes.SetHitPoints(.05f);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0, 0, 0), new Vector3(0, 0, 0));

        ArenaManager.Instance.ShowArena(false);
        DialogManager.Instance.Hide("TutorialDialog");
        DialogManager.Instance.Hide("BattleDialog");

        AmbientAudioManager.Instance.Stop();
    
        // A tournament goes to TOURNAMENTPROGRESS when NextTournamentRound reports another round,
        // and to TOURNAMENTRESULTS otherwise.
        if (MatchManager.Instance.GetCurrentTournament() != null)
        {
            if (MatchManager.Instance.NextTournamentRound())
            {
                GameStateManager.Instance.SwitchToState(StateType.TOURNAMENTPROGRESS, 0);
            }
            else
            {
                GameStateManager.Instance.SwitchToState(StateType.TOURNAMENTRESULTS, 0);
            }
        }
        else
        {
            // A training round whose winner is not 1 clears the camera, the blades and the AI, and
            // returns to TRAINING with parameter 1. The early return skips the results scene.
            if( mFromTraining && MatchManager.Instance.GetRoundWinner() != 1 )
            {
                CameraManager.Instance.KillCamera();

                BladeManager.Instance.ClearBlades();
                AIBrain.Instance.StopMatch();

                UIManager.Instance.FadeIn(true, true, 0.25f);
                GameStateManager.Instance.SwitchToState(StateType.TRAINING, 1);
                return;
            }
            else
            {
                // Pass doesn't know what kind of match this was, so the state is setting up the values for the dialog
                MatchResultModel.Instance.Init(mFromTraining);

                // The prefab follows isLeague, which is worked out from the battle mode at the top
                // of this method.
                GameObject prefab = Resources.Load(isLeague ? "Scenes/LeagueMatchResults" : "Scenes/MatchResults") as GameObject;
                GameObject matchResults = GameObject.Instantiate(prefab);
                scene = matchResults.GetComponent<MatchResults>();
                MatchResultModel.Instance.results = scene;
                scene.Init();
                scene.Open();
                // The headline ID set by MatchResultModel.Init selects the defeat cue or the
                // normal cue, and the returned cue ID is kept on the model.
                if (MatchResultModel.Instance.Result.headlineID == "battle_results_defeat_headline")
                {
                    MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_Defeat", 0, false);
                }
                else
                {
                    MatchResultModel.Instance.summaryCueID = AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary", 0, false);
                }
                MusicManager.Instance.Play("Theme_General");

                // This runs after the results scene has been instantiated, so it frees only assets
                // that nothing references any more.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                
                if(isLeague)
                {
                    scene.HideStadium();
                    // League results hand over at once to BATTLE_LEAGUE with parameter 8192, with
                    // the stadium hidden and the scene left open, as EndState allows.
                    GameStateManager.Instance.SwitchToState(StateType.BATTLE_LEAGUE, 8192);
                }
                else if (MatchManager.Instance.IsVELDAREX)
                {
                    DialogManager.Instance.Show("VELDAREXMatchResultDialog");
                    // VELDAREX and standard results place the blade and glow at different heights.
                    scene.bladeY = -0.1f;
                    scene.glowY = 0.1f;
                }
                else
                {
                    DialogManager.Instance.Show("MatchResultsDialog");
                    scene.bladeY = -0.15f;
                    scene.glowY = 0f;
                }

            }
        }
    }

    private void MultiplayerConnnectionLost ()
    {
        NetworkConnectionManager.Instance.Disconnect ();
    }

    /// <summary>
    /// Returns the current results scene, or null if none has been created or it has been closed.
    /// </summary>
    public static MatchResults GetScene()
    {
        return scene;
    }

    /// <summary>
    /// Does nothing when no scene is held; otherwise it closes the scene and clears the field, so
    /// GetScene then returns null.
    /// </summary>
    public static void KillScene()
    {
        if (scene != null)
        {
            scene.Close();
            scene = null;
        }
    }

    /// <summary>
    /// The state switches inside the fade-out callback and the screen then fades back in, so the
    /// change happens while the screen is hidden.
    /// </summary>
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, () => {
            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
            UIManager.Instance.FadeIn(true, true, 0.25f);
        });
    }
}

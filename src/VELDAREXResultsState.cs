/*
 * Shows the results dialog over a background scene loaded from Resources, with a look-at camera
 * and general theme music. StartState creates and opens the scene, EndState closes it, and
 * NextState switches state behind a fade-out.
 */
using UnityEngine;

public class VELDAREXResultsState : BaseState
{
	
	TournamentResultsScene backgroundScene;
	
	public VELDAREXResultsState()
	{
		
	}
		
	public override void StartState( int parameter )
	{
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.LOOKAT, null, null, 0, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
		DialogManager.Instance.Show("VELDAREXResultsDialog", null);
		
		GameObject backgroundSceneObject = Resources.Load( "Scenes/TournamentResultsScene" ) as GameObject;
		MusicManager.Instance.Play("Theme_General", true);
		GameObject backgroundInstance = GameObject.Instantiate( backgroundSceneObject ) as GameObject;
		backgroundScene = backgroundInstance.GetComponent<TournamentResultsScene>();
		
		backgroundScene.Init();
		backgroundScene.Open();
	}

	public override void EndState()
	{
		// Needs StartState to have run first, since that is where the scene reference is set.
		backgroundScene.Close();
	}
	
	public override void NextState(BaseState.StateType nextState, int nextStateParameter)
	{
		UIManager.Instance.FadeOut(true, true, 0.25f, 
			delegate () 
			{								
				GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
				UIManager.Instance.FadeIn(true, true, 0.25f);
			});
	}
}

/*
 * Runs the intro screen: on start it clears old blades, fades the UI in, plays theme music and
 * ambience, spawns two random selrotors launched from just in front of the camera in mirrored
 * directions, starts the AI match and locks a flyby camera over the arena before showing the Intro
 * dialog. NextState fades out, hides the intro dialog, popups and arena, then switches state and
 * fades back in. InstantBattle builds the player's saved blade plus a random-part AI blade and
 * sets IsInstantBattle so EndState keeps those blades.
 */
using UnityEngine;

public class IntroState : BaseState
{
    /// <summary>
    /// Reset to false in StartState. When true, EndState skips ClearBlades so the blades built by
    /// InstantBattle carry into the next state.
    /// </summary>
    public bool IsInstantBattle;

    public IntroState()
    {
    }

    public override void StartState(int parameter)
    {
		IsInstantBattle = false;

		Resources.UnloadUnusedAssets();

		// Stop AI while starting
		AIBrain.Instance.StopMatch();
		BladeManager.Instance.ClearBlades ();

		NameGeneratorUtility.CheckForDuplicates ();

		UIManager.Instance.FadeIn(true, true, 0.25f, OnFadeInComplete);

		MusicManager.Instance.Play("Theme_General", true);
		AmbientAudioManager.Instance.Play ("Start_Ambience", true);

		ArenaType currentArena = PlayerSaveDataManager.Instance.CurrentArena;
		ArenaManager.Instance.SetCurrentArena (currentArena); 

		// Create and position selrotors
		SelroTor blade = BladeManager.Instance.CreateSelroTor(0, true, BladeManager.Instance.GetRandomBlade(1));
		BladeManager.Instance.SetLocalBlade (blade);
		SelroTor otherBlade = BladeManager.Instance.CreateSelroTor (1, true, BladeManager.Instance.GetRandomBlade(1));
		BladeManager.Instance.SetRemoteBlade (otherBlade);

		blade.Reset ();
		otherBlade.Reset ();

		// Prepare to launch selrotors, still under cameraman
		Vector3 cameraPos = Vector3.zero;
		Vector3 cameraDir = Vector3.forward;
		CameraManager.Instance.GetCameraPosAndAtDir (ref cameraPos, ref cameraDir);
		// Launch point sits 2 units ahead of the camera along its view direction and 0.5 units
		// lower.
		cameraPos += cameraDir * 2f;
		cameraPos.y -= 0.5f;

		blade = BladeManager.Instance.GetLocalBlade();
		blade.gameObject.SetActive (true);
		blade.SetState(SelroTor.SelroTorState.ACTIVE);
		Quaternion launchDir = new Quaternion();
		// Yaw of 229.18312 degrees. The second blade uses -229.18312, so both launch directions
		// are the camera direction turned by mirrored yaws and the blades head off to opposite
		// sides.
		float launchYaw1 = 180f + 49.18312f;
		launchDir.eulerAngles = new Vector3(0f,launchYaw1,0f);
		Vector3 orientation1 = launchDir * cameraDir;
		blade.MoveComponent.Launch(cameraPos,orientation1, 50f);

		otherBlade = BladeManager.Instance.GetRemoteBlade();
		otherBlade.gameObject.SetActive (true);
		otherBlade.SetState(SelroTor.SelroTorState.ACTIVE);
		float launchYaw2 = -180f - 49.18312f;
		launchDir.eulerAngles = new Vector3(0f,launchYaw2,0f);
		Vector3 orientation2 = launchDir * cameraDir;
		otherBlade.MoveComponent.Launch(cameraPos,orientation2, 50f);

		AIBrain.Instance.StartMatch();

		ArenaManager.Instance.ShowArena(true);
		ArenaManager.Instance.ShowVELDAREXLogo (false);

		// Setup camera
		Vector3 orbitPosition = ArenaManager.Instance.GetArenaDescs(currentArena).ArenaOrbitPosition;
		CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0f, new Vector3(-0.02f, 30f, 20.0f), new Vector3(-0.02f, 30f, 20.0f));
		FlyByCamera camera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		camera.ModifyParams(camera.GetCurrentParams(), new Vector3(-0.02f, 30f, 20.0f), 0.01f, 0f);
		// Stays locked for the whole intro until EndState unlocks it.
		CameraManager.Instance.Locked = true;

		// Show dialog
		DialogManager.Instance.Show("Intro", null, -1);
    }

	public void ZoomCamera()
	{
		// The as cast gives null if the active camera is no longer the FlyByCamera set in
		// StartState, and the next call would then throw.
		FlyByCamera camera = CameraManager.Instance.GetActiveCamera() as FlyByCamera;
		camera.ModifyParams (new Vector3(0.01f, 22.0f, 12.0f), new Vector3(0.02f, 9.0f, 2.5f), 0.3f, 0f);
	}

    public override void EndState()
    {
		AIBrain.Instance.StopMatch();
		if (IsInstantBattle == false)
		{
			BladeManager.Instance.ClearBlades ();
		}
		CameraManager.Instance.Locked = false;

        base.EndState();
    }

	public override void NextState(BaseState.StateType nextState, int nextStateParameter)
	{
		// The teardown and state switch run in the fade-out callback, so they happen only once the
		// fade-out completes.
		UIManager.Instance.FadeOut(true, true, 0.25f, new UIManager.FadeCompleteDelegate(() =>
		{
			DialogManager.Instance.Hide("Intro", null);
			ArenaManager.Instance.ShowArena(false);
			AmbientAudioManager.Instance.Stop (true);

			// Hide popups
			DialogManager.Instance.Hide("FriendsListDialog", null);
			DialogManager.Instance.Hide("LeaderboardDialog", null);

			GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
			UIManager.Instance.FadeIn(true, true, 0.25f, null);
		}));
	}

	public void InstantBattle()
	{
		BladeManager.Instance.ClearBlades();
		IsInstantBattle = true;

		DialogManager.Instance.Hide("Intro", null);
		ArenaManager.Instance.ShowArena(false);
		AmbientAudioManager.Instance.Stop (true);

		// Hide popups
		DialogManager.Instance.Hide("FriendsListDialog", null);
		DialogManager.Instance.Hide("LeaderboardDialog", null);

		// Setup blades
		BladeDescription player = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);

		// Generate AI blade
		BladePartId top = new BladePartId();
		BladePartId middle = new BladePartId();
		BladePartId bottom = new BladePartId();

		BladeManager.Instance.GetRandomParts(ref top, ref middle, ref bottom);

		// Only the parts are random; the AI's per-part levels copy the player's, which keeps the
		// two blades at the same levels.
		int randomTopLevel = player.TopLevel;
		int randomMiddleLevel = player.MiddleLevel;
		int randomBottomLevel = player.BottomLevel;

		BladeDescription ai = new BladeDescription (top, middle, bottom, randomTopLevel, randomMiddleLevel, randomBottomLevel);

		SelroTor playerBlade = BladeManager.Instance.CreateSelroTor(00, true, player);
		BladeManager.Instance.SetLocalBlade(playerBlade);

		SelroTor aiBlade = BladeManager.Instance.CreateSelroTor (01, true, ai);
		BladeManager.Instance.SetRemoteBlade (aiBlade);

		// Leaves through the same fade-out path as NextState. IsInstantBattle is already true, so
		// EndState keeps the blades just created.
		NextState(StateType.LAUNCH, -99);
	}

	private void OnFadeInComplete()
	{
		// Called when the StartState fade-in completes, so the arena intro animation starts after
		// the screen is visible.
		ArenaManager.Instance.PlayIntroAnim (1f);
	}

	/// <summary>
	/// Static, so its value is shared across all IntroState instances. Nothing in this class reads
	/// or sets it.
	/// </summary>
	public static bool HasPlayedSplash = false;
}

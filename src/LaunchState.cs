/*
 * Runs the pre-battle launch phase: an optional arena fly-by, the rip mini game, a launcher model
 * with an animated aiming arc parented to the main camera, a timed countdown, and finally the
 * launch of both blades. StartState resets the round and registers the LAUNCH_BLADES and
 * STATE_CHANGE handlers. Update then drives the countdown, tilt aiming and launcher animation each
 * frame. When the countdown ends, a LAUNCH_BLADES message is built from mCameraAngle and
 * mLaunchPower. Its handler calls LaunchTheBlades and leaves the state. In multiplayer,
 * STATE_CHANGE messages carry the ready handshake. EndState undoes the registration and destroys
 * the launcher.
 */
using UnityEngine;
using System;

public class LaunchState : BaseState 
{
	private const float k_showLauncherWaitTime = 0.5f;
	
	/// <summary>
	/// Seconds of countdown before the battle or tutorial dialog appears; GetTimeLeft counts down
	/// to this.
	/// </summary>
	public const float k_LaunchTime = 5f;
	/// <summary>
	/// Extra seconds after k_LaunchTime before the launch message is sent, so the launch happens at
	/// 6.9 s of countdown.
	/// </summary>
	public const float k_WaitTime = 1.9f;
	private const float k_LauncherYPos = -0.1f;
    private const float k_LauncherZPos = -0.4f;
	/// <summary>
	/// Texture offset change per second for the arc; being negative, the offset stays in (-1, 0].
	/// </summary>
	private const float k_UVAnimSpeed = -1.733130f;
	private const float k_LauncherArkDist = 32f;
	/// <summary>
	/// Final value of the line material's "_Dist" once the arc has finished growing in.
	/// </summary>
	private const float k_LauncherViewDistMax = 31.0f;
	private const float k_LauncherIntroAnimDuration = 0.25f;
	private const float k_LaunchLineIntroAnimDuration = 0.6f;

    private bool mActive = true;
	private bool mCountingDown = false;
	private bool mRemoteReady = false;
	private bool mLocalReady = false;
	private float mTime = 0f;
	private float mStartTiltX = 0f;
	private float mStartTiltY = 0f;
	
	float showLauncherWaitTime = 0f;
	bool launcherShowing = false;
	
	private int mParameter;
	bool cleaned = false;
	
	/// <summary>
	/// Kept in [-0.5, 0.5] by Update; scaled by 4 radians into a launch yaw and by 2 into the mini
	/// game's launch position.
	/// </summary>
	private float			mCameraAngle = 0f; // direction of the blades
	/// <summary>
	/// Set from outside via SetLaunchPower; a value of exactly 1 unlocks the perfect launch
	/// achievement in EndState.
	/// </summary>
	private float 			mLaunchPower = 0f;
	
	private GameObject		mLauncher;
	private GameObject		mLauncherObj;
	private GameObject 		mLauncherLine;
	private Material 		mLaucherLineMat;
	private float 			mLaunchArcUVOffset = 0f;
	private float 			mLauncherViewDist = 0f;
	private float 			mLauncherViewDistAnimTime = 0f;
	/// <summary>
	/// Launcher animation phase read by UpdateLauncherArc: 0 hidden, 1 launcher appearing, 2 arc
	/// line extending, 3 steady.
	/// </summary>
	private int 			mAnimateLauncherState = 0;

	private MeshRenderer 	mLaunchArcRenderer;
	
	private RipMiniGame mRipMiniGame;

	private bool mPlayingFlyBy = false;
	private bool mStartedBattleDialog = false;
	
	/// <summary>
	/// Runs only while mActive; the state goes inactive once the launch message is sent, so the
	/// countdown cannot fire twice.
	/// </summary>
	public override void Update(float dTime)
    {
        // Check for disconnections
        if( NetworkConnectionManager.Instance.IsMultiplayer() &&
            !DialogManager.Instance.mActiveDialogs.ContainsKey("BattleDialog") &&
            !DialogManager.Instance.mActiveDialogs.ContainsKey("RipMiniGame") )
        {
            // Set every frame while neither dialog is open, so a dropped connection sends the game
            // back to the intro.
            NetworkConnectionManager.Instance.SetConnectionLostDelegate( HandleDisconnect );
        }
			
		if(mActive == true)
		{
			if(mCountingDown)
			{
				mTime += dTime;
				// mStartedBattleDialog keeps the dialog from being shown again on later frames;
				// parameter 1 (scanning) shows no dialog.
				if(mTime >= k_LaunchTime && mStartedBattleDialog == false)
				{
					if(mParameter == 0)
					{
						DialogManager.Instance.Show("BattleDialog");
					}
					else if(mParameter == 2)
					{
						DialogManager.Instance.Show("TutorialDialog");
					}
					
					mStartedBattleDialog = true;
				}
				
				// A multiplayer server sends nothing here; its own angle and power are written
				// into the message by ValidateLaunchBladesMessage.
				if(mTime >= (k_WaitTime + k_LaunchTime))
				{
					if(NetworkConnectionManager.Instance.IsMultiplayer() == true && NetworkConnectionManager.Instance.IsClient() == true)
					{
						LaunchBladesMessage launchMessage = new LaunchBladesMessage();
						launchMessage.mServerBladeAngle = 0;
						launchMessage.mServerBladePower = 0;
						launchMessage.mClientBladeAngle = mCameraAngle;
						launchMessage.mClientBladePower = mLaunchPower;
						
						NetworkMessageManager.Instance.SendMessage(NetworkMessageInfo.eType.LAUNCH_BLADES, launchMessage, true);
					}
					else if(NetworkConnectionManager.Instance.IsMultiplayer() == false)
					{
						// Single player fakes the opponent: the client angle field gets a value of
						// 0.25 to 0.5 with a random sign, e.g. 0.4 becomes -0.4 half the time, and
						// the power is random in [0.5, 1].
						float remoteLaunchDelay = k_LauncherIntroAnimDuration + (UnityEngine.Random.value * k_LauncherIntroAnimDuration);
						if(UnityEngine.Random.value < 0.5f)
						{
							remoteLaunchDelay *= -1;
						}
						
						LaunchBladesMessage launchMessage = new LaunchBladesMessage();
						launchMessage.mServerBladeAngle = mCameraAngle;
						launchMessage.mServerBladePower = mLaunchPower;
						launchMessage.mClientBladeAngle = remoteLaunchDelay;
						launchMessage.mClientBladePower = UnityEngine.Random.Range(0.5f, 1.0f);
						
						NetworkMessageManager.Instance.SendMessage(NetworkMessageInfo.eType.LAUNCH_BLADES, launchMessage, true);
					}
					
					mActive = false;
				}
			}
			
			BaseCamera cam = CameraManager.Instance.GetActiveCamera();
			if(cam != null && mRipMiniGame != null)
			{
				if(cam.GetCameraType() == BaseCamera.CameraType.FLYBY || cam.GetCameraType() == BaseCamera.CameraType.ORBIT)
				{
					if(mRipMiniGame.CanMove() == true && mLocalReady == false)
					{
						Vector2 tiltDiff = InputManager.Instance.GetAxisDelta();
						// Horizontal input moves the aim slowly, e.g. a delta of 5 over 0.02 s
						// adds 0.01; aiming locks once the local player is ready.
						mCameraAngle += dTime*0.1f*tiltDiff.x;
						mCameraAngle = Mathf.Clamp(mCameraAngle, -0.5f, 0.5f);
						
						mRipMiniGame.SetLaunchPosition(mCameraAngle*2.0f);
					}
				}
			}

            // With no mini game yet and no fly-by running, the mini game starts without the
            // darkening fade.
            if (!mPlayingFlyBy && mRipMiniGame == null)
            {
                // Start for tutorial
                StartMiniGame(false);
            }

			if(!mPlayingFlyBy && mRipMiniGame != null && mRipMiniGame.ReadyForLauncher == true)
			{
                if (showLauncherWaitTime < k_showLauncherWaitTime)
                {
                    // Uses Time.deltaTime rather than dTime, so this 0.5 s delay ignores any time
                    // scaling passed into Update.
                    showLauncherWaitTime+=Time.deltaTime;
                }
                else
                {

                    // The launcher is built only once per StartState, because launcherShowing is
                    // reset there.
                    if (!launcherShowing)
                    {
                        mAnimateLauncherState = 1;
                        BuildLauncherArc();
                        mLaucherLineMat.SetFloat("_Dist", 0.0f);
                        mLauncherViewDistAnimTime = 0.0f;
                        AudioManager.Instance.PlayCue("Audio/Cues/LauncherAppear", 200, true);
                        launcherShowing = true;
                    }
                

				    mLaunchArcUVOffset += k_UVAnimSpeed*dTime;
				    // Subtracting the truncated integer part keeps only the fraction, e.g. -1.2 -
				    // (-1) = -0.2, so the offset never grows without bound.
				    mLaunchArcUVOffset = mLaunchArcUVOffset - (int)mLaunchArcUVOffset;

				    mLaunchArcRenderer.material.mainTextureOffset = new Vector2(0, mLaunchArcUVOffset);
                    UpdateLauncherArc();
                }
            }
            else if (((FlyByCamera)CameraManager.Instance.GetActiveCamera()).GetTimeFactor() >= 1.0f)
            {
                mPlayingFlyBy = false;
            }
		}
	}
	
	/// <summary>
	/// mParameter 2 selects the tutorial path: TutorialDialog and a launch buff regardless of
	/// power.
	/// </summary>
	public bool IsInTutorial()
	{
		return mParameter == 2;
	}
	
	/// <summary>
	/// mParameter 1 selects the scanning path: no battle dialog, a victory lap and the arena unlock
	/// dialog instead of a battle.
	/// </summary>
	public bool IsScanning()
	{
		return mParameter == 1;
	}
	
	public override void StartState(int parameter) 
	{
		// These per-round flags must be reset here, because the same instance is reused across
		// rounds.
		showLauncherWaitTime = 0f;
        launcherShowing = false;
		cleaned = false;

        // Start the Blade Battle theme
        MusicManager.Instance.Play("Theme_BattleRoundIntro", true);
        AmbientAudioManager.Instance.Play("Battle_Ambience", true);

		mParameter = parameter;
		mActive = true;
		mStartedBattleDialog = false;
        mTime = 0.0f;
        mRemoteReady = false;
        mLocalReady = false;
		
		ArenaManager.Instance.ShowArena(true);

        // Deactivates both blades until LaunchTheBlades turns them back on.
        SetupRound();

		// mStartTiltX and mStartTiltY record the tilt at state start; aiming in Update uses the
		// axis delta instead.
		Vector2 accel = InputManager.Instance.GetAccel();
		
		mStartTiltX = accel.x;
		mStartTiltY = accel.y;
		mCameraAngle = 0f;
		
		NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageInfo.eType.LAUNCH_BLADES,
											  			  	  new LaunchBladesMessage(),
											  			      HandleLaunchBladesMessage,
											                  ValidateLaunchBladesMessage );
		
		NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageInfo.eType.STATE_CHANGE, 
												 	  new StateChangeMessage(),
												 	  HandleStateChangeMessage, null);
			
		// Parameter -99 launches at once: the launch message is sent straight away with a centred
		// client angle and a random client power, skipping the countdown.
		if(parameter == -99)
		{
			StartCamera( false );
			DialogManager.Instance.Show( "BattleDialog" );
			
			LaunchBladesMessage launchMessage = new LaunchBladesMessage();
			launchMessage.mServerBladeAngle = mCameraAngle;
			launchMessage.mServerBladePower = mLaunchPower;
			launchMessage.mClientBladeAngle = 0f;
			launchMessage.mClientBladePower = UnityEngine.Random.Range(0.5f, 1.0f);
			
			NetworkMessageManager.Instance.SendMessage(NetworkMessageInfo.eType.LAUNCH_BLADES, launchMessage, true);
		}
		
		// Only the first round plays the fly-by camera; later rounds start the mini game at once
		// behind a darkened fade.
		if(MatchManager.Instance.GetCurrentRound() == 1 )
		{
			// Doing first match, show fly by cam
			StartCamera( true );

            // Start the launch sparkle
            AudioManager.Instance.PlayCue("Audio/Cues/Battle_Intro");
		}
		else
		{
			// Start without going through flyby
			StartCamera( false );
			StartMiniGame( true );
		}
	}
	
	private void HandleDisconnect()
	{
		// Cleared first so the delegate does not fire again while the state switches to INTRO with
		// parameter -2.
		NetworkConnectionManager.Instance.SetConnectionLostDelegate( null );
		MatchManager.Instance.StartTournament();
		GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, -2);
	}
	
	public override void EndState()
	{
		// The first call releases the launcher, the dialog and both handlers. A second call,
		// reached only after HandleLaunchBladesMessage has already ended a scanning round, instead
		// tears down the scan's power-ups, AI and unlock dialog.
		if( cleaned == false )
		{
            if( mLauncher != null )
            {
                // Detached from the camera before destruction so it is no longer part of the
                // camera's hierarchy.
                mLauncher.transform.parent = null;
                
                GameObject.Destroy(mLauncher);
                mLauncher = null;
            }
			
			DialogManager.Instance.Hide("RipMiniGame");
			
			NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageInfo.eType.LAUNCH_BLADES);	
			NetworkMessageManager.Instance.UnregisterMessageHandler(NetworkMessageInfo.eType.STATE_CHANGE);

			cleaned = true;
		}
		else if( IsScanning() )
		{
			PowerUpManager.Instance.Clear();
			AIBrain.Instance.StopMatch();
			
			DialogManager.Instance.Hide("ScanArenaUnlockDialog");
		}

        // Exact float comparison, so only a power set to exactly 1 counts.
        if (mLaunchPower == 1f)
        {
            AchievementManager.Instance.PerfectLaunch();
        }
	}
	
	/// <summary>
	/// Headless path: resets the round without camera, audio, dialogs or network handlers.
	/// </summary>
	public override void SimulateStartState(int parameter)
	{
		mActive = true;
        SetupRound();
	}

    public override void SimulateUpdate(float dTime)
    {
        if (mActive == true)
		{
			// Both blades use the same angle and zero power, so neither gets a launch buff and
			// both get 0.865 hit points.
			LaunchTheBlades(mCameraAngle, 0f, mCameraAngle, 0f);
			GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLE, 0);
			
			mActive = false;
		}
    }
	
	public float GetTimeLeft()
	{
		// Clamped at zero because mTime keeps running up to 6.9 s, e.g. mTime 3.2 gives 1.8 and
		// mTime 6 gives 0.
		return Mathf.Max(0f, k_LaunchTime - mTime);
	}
	
	public bool CountingDown()
	{
		return mCountingDown;
	}
	
	public void BeginCountdown()
	{
		mCountingDown = true;
	}
	
	/// <summary>
	/// Readiness handshake. Single player is ready at once, and a client sends state 1. The server
	/// sends state 2 once both sides are ready; receiving state 2 starts the mini game.
	/// </summary>
	public void SetPlayerReady()
	{
		mLocalReady = true;
		
		if(NetworkConnectionManager.Instance.IsMultiplayer() == false)
		{
			mRemoteReady = true;
			mRipMiniGame.BeginMinigame();
		}
		else if( NetworkConnectionManager.Instance.IsServer() )
		{
			if( mRemoteReady )
			{
				NetworkMessageManager.Instance.SendMessage( NetworkMessageInfo.eType.STATE_CHANGE, new StateChangeMessage(2, 0), true );
			}
		}
		else
		{
			NetworkMessageManager.Instance.SendMessage( NetworkMessageInfo.eType.STATE_CHANGE, new StateChangeMessage(1, 0) , true );
		}
	}
	
	public bool IsRemotePlayerReady()
	{
		return mRemoteReady;
	}
	
	public void SetLaunchPower( float power )
	{
		mLaunchPower = power;
	}
	
	/// <summary>
	/// State 2 means both sides are ready. Any other state reaching the server means the client is
	/// ready, and the server answers with state 2 if its own player is already ready.
	/// </summary>
	private void HandleStateChangeMessage(NetworkMessageBase message)
	{
		StateChangeMessage stateChangeMessage = (StateChangeMessage)message;
		if( stateChangeMessage.mState == 2 )
		{
			mRemoteReady = true;
			mRipMiniGame.BeginMinigame();
		}
		else if( NetworkConnectionManager.Instance.IsServer() )
		{
			mRemoteReady = true; 
			
			if(mLocalReady)
			{
				NetworkMessageManager.Instance.SendMessage( NetworkMessageInfo.eType.STATE_CHANGE, new StateChangeMessage(2, 0), true );
			}
		}
	}
	
	private void SetupRound()
	{
		// Blades are reset before the network variables are synced, so the synced values come from
		// reset blades.
		MatchManager.Instance.NewRound();

        // disable blades until launch (attached to tube)
		SelroTor localBlade  = BladeManager.Instance.GetLocalBlade();
		SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();

        localBlade.Reset();
        remoteBlade.Reset();

        NetworkVariableManager.Instance.ResetAndSync();

		localBlade.gameObject.SetActive(false);
		remoteBlade.gameObject.SetActive(false);
	}

    private void StartCamera(bool playFlyBy)
    {
		// The fly-by moves the camera from a start vector built from the intro duration, 90 and
		// the arena's fly-by height to the fixed launch view (0.01, 8.5, 2.15).
		if( playFlyBy )
		{
			float flyByHeight = ArenaManager.Instance.GetArenaDescs(ArenaManager.Instance.GetCurrentArenaId()).FlyByHeight;
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0f, new Vector3(k_LauncherIntroAnimDuration, 90f, flyByHeight), new Vector3(0.01f, 8.5f, 2.15f));
			
			UIManager.Instance.FadeIn(true, true, 0.3f, null);
			
			ArenaManager.Instance.DarkenArena();
			ArenaManager.Instance.PlayIntroAnim(0.85f);
			
			mPlayingFlyBy = true;
		}
		else
		{
			// Start and end vectors match, so the camera sits at the launch view; the launcher is
			// set to hidden (state 0) until the fade completes.
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FLYBY, ArenaManager.Instance.ArenaRoot.transform, null, 0f, new Vector3(0.01f, 8.5f, 2.15f), new Vector3(0.01f, 8.5f, 2.15f));
			
			if(mLaucherLineMat != null)
			{
				mLaucherLineMat.SetFloat("_Dist", 0.0f);
			}
			
			mLauncherViewDistAnimTime = 0.0f;
			mAnimateLauncherState = 0;
			mPlayingFlyBy = false;
		}
    }
	
	private void StartMiniGame(bool darkenArena)
	{
		mTime = 0f;
		mCountingDown = false;
		// Restarts the countdown fields, since BeginCountdown is what starts counting again.
		mRipMiniGame = DialogManager.Instance.Show("RipMiniGame") as RipMiniGame;
		
		if(darkenArena == true)
		{
			// Darken the arena for state transition
			ArenaManager.Instance.DarkenArena();
			CameraManager.Instance.SetLightToDark();
			
			// FadeInComplete runs after this 0.5 s fade and starts the intro animations and the
			// launcher.
			UIManager.Instance.FadeIn(true, true, 0.5f, FadeInComplete);
		}
	}
	
	private void FadeInComplete()
	{
		ArenaManager.Instance.PlayIntroAnim(0.85f);
		CameraManager.Instance.PlayLightIntro(0.85f);
		
        mAnimateLauncherState = 1;
	}

    private void HandleLaunchBladesMessage(NetworkMessageBase message)
    {
		LaunchBladesMessage launchMessage = (LaunchBladesMessage) message;
		
		// Each message holds server and client fields, so the server and single player treat the
		// server fields as local, while the client swaps them so its own blade comes first.
		if(NetworkConnectionManager.Instance.IsMultiplayer() == false || NetworkConnectionManager.Instance.IsServer() )
		{
            LaunchTheBlades(  launchMessage.mServerBladeAngle,
                              launchMessage.mServerBladePower,
                              launchMessage.mClientBladeAngle,
                              launchMessage.mClientBladePower );
		}
		else
		{
            LaunchTheBlades(  launchMessage.mClientBladeAngle,
                              launchMessage.mClientBladePower,
                              launchMessage.mServerBladeAngle,
                              launchMessage.mServerBladePower );
		}
		
		// Scanning ends the launch state here without switching to BATTLE, hiding the remote blade
		// so only the local blade runs its victory lap.
		if( mParameter == 1 )
		{
			BladeManager.Instance.GetRemoteBlade().gameObject.SetActive( false );
			EndState( );
		}
		else
		{
			GameStateManager.Instance.SwitchToState( StateType.BATTLE, mParameter );
		}
    }

    private bool ValidateLaunchBladesMessage(NetworkMessageBase message)
    {
		LaunchBladesMessage launchMessage = (LaunchBladesMessage) message;
		
		// Overwrites the server fields with this instance's aim and power and accepts every
		// message.
		launchMessage.mServerBladeAngle = mCameraAngle;
        launchMessage.mServerBladePower = mLaunchPower; 

		return true;
    }
	
    private Vector3 GetLaunchVector(Vector3 camPos, Vector3 camAt)
    {
        // Flattens the look direction to the ground plane, e.g. camPos (0,0,0) to camAt (3,4,4)
        // gives (0.6, 0, 0.8).
        Vector3 normVec = camAt - camPos;

        normVec.y = 0;
        normVec.Normalize();

        return normVec;
    }

    private void LaunchTheBlades(float localAngle, float localPower, float remoteAngle, float remotePower)
    {
		// Only the server or single player sends START_VFX, using the current tick count cut to an
		// int.
		if(NetworkConnectionManager.Instance.IsServer() || NetworkConnectionManager.Instance.IsMultiplayer() == false)
		{
			// Starts off battle sfx
			NetworkMessageManager.Instance.SendMessage(NetworkMessageInfo.eType.START_VFX, new GenericIntMessage((int)System.DateTime.Now.Ticks), true);
		}
        
        Vector3 camPos = Vector3.zero;
        Vector3 camAt  = Vector3.forward;
        
        // camAt is used as a direction: the start point is moved 2 units along it and lowered by
        // 0.5.
        CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref camAt );
        
		// update camera start pos to tip of tube
		camPos += (camAt * 2f); // some distance down the tube
		
		camPos.y -= 0.5f;
		
		// Get the local selrotor
		SelroTor blade = BladeManager.Instance.GetLocalBlade();
        blade.gameObject.SetActive(true);
        blade.SetState(SelroTor.SelroTorState.ACTIVE);

		Quaternion q = new Quaternion(); 
		// The angle in [-0.5, 0.5] becomes up to 2 radians of yaw, e.g. 0.5 * 4 * 57.2958 ≈ 114.6
		// degrees about the look direction.
		float angle = (localAngle)*(4.0f * Mathf.Rad2Deg);
		q.eulerAngles = new Vector3(0f, angle, 0f);
        
        Vector3 blah = q * camAt;
        
        blade.MoveComponent.Launch( camPos, 
                                    blah,
                                    50f );

		float hpScalar = 0.865f;
		// Power scales hit points from 0.865 to 1, e.g. power 0.5 gives 0.865 + 0.135 * 0.5 =
		// 0.9325.
		blade.Attributes.SetHitPoints(hpScalar + ((1f - hpScalar) * localPower));
        
        if (localPower >= 0.05f || IsInTutorial())
        {
            blade.AddBuff(BaseBuff.BuffType.LAUNCH, localPower, 8f); //no pow meter for tutorial
        }

        // Negating x and z of both the point and the direction rotates them 180 degrees about the
        // vertical axis, so the remote blade starts from the opposite side of the arena.
        camPos.x *= -1.0f;
        camPos.z *= -1.0f;
        camAt.x *= -1.0f;
        camAt.z *= -1.0f;
        
		blade = BladeManager.Instance.GetRemoteBlade();
		
        blade.gameObject.SetActive(true);
        blade.SetState(SelroTor.SelroTorState.ACTIVE);
		angle = (remoteAngle)*(4.0f * Mathf.Rad2Deg);
        q.eulerAngles = new Vector3(0f, angle, 0f);
        
        blah = q * camAt;
        
        blade.MoveComponent.Launch( camPos, 
                                    blah,
                                    50f );

		blade.Attributes.SetHitPoints(hpScalar + ((1f - hpScalar) * remotePower));

        if (remotePower >= 0.05f)
        {
            // The remote buff lasts longer with more power, e.g. power 1 gives 7 + 5 = 12 seconds,
            // while the local buff is fixed at 8.
            blade.AddBuff(BaseBuff.BuffType.LAUNCH, remotePower, 7f + 5f * remotePower);
        }
		
		if(IsScanning())
		{
			AIBrain.Instance.StartVictoryLap();
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, ArenaManager.Instance.ArenaRoot.transform, null, 2f, new Vector3(0f, 12f, 1f), new Vector3(0.01f, 0, 0));
			
			DialogManager.Instance.Show("ScanArenaUnlockDialog");
		}
		else
		{
			AIBrain.Instance.StartMatch();
		}
		
		AudioManager.Instance.PlayCue("Audio/Cues/Launch");
    }
    
    private void UpdateLauncherArc()
    {
        // Stops touching the launcher once EndState has destroyed it.
        if( cleaned )
			return;
		
		if(mAnimateLauncherState == 0)
		{
			mLauncher.SetActive(false);
		}
		
		if(mAnimateLauncherState == 1)
		{
			mLauncher.SetActive(true);
	
			mLauncherViewDistAnimTime += Time.deltaTime;
			// The end of phase 1 moves straight to phase 2, but phase 2's branch does not run
			// until the next call because of the else-if chain.
			float lerp = ((float)mLauncherViewDistAnimTime) / k_LauncherIntroAnimDuration;
			
			// Finish the show animation
			if(mLauncherViewDistAnimTime >= k_LauncherIntroAnimDuration)
			{
				mLauncherViewDistAnimTime = 0.0f;
				mAnimateLauncherState = 2;
				lerp = 1.0f;
			}
		
			Quaternion q = new Quaternion(); 
			// Pitch grows with the square of the aim, e.g. angle 0.5 gives (3.75)^2 ≈ 14.06
			// degrees tilted up; yaw and roll follow the angle in radians, 0.5 being about 28.6
			// degrees.
			float targetAngle = (mCameraAngle)*7.5f;
		
			targetAngle *= targetAngle;

			q.eulerAngles = new Vector3(-targetAngle, (mCameraAngle)*Mathf.Rad2Deg, (mCameraAngle)*Mathf.Rad2Deg*1.0f) ;
			mLauncher.transform.localRotation = q;
	
			// The launcher slides opposite the aim and sinks as it turns, e.g. angle 0.5 gives x =
			// -0.375 and y = -0.1 + 0.5 * (cos 1 - 1) ≈ -0.33.
			mLauncher.transform.localPosition = new Vector3(mCameraAngle*-0.75f,  k_LauncherYPos + 0.5f*(Mathf.Cos(Mathf.Abs(mCameraAngle*2.0f))-1.0f), k_LauncherZPos);
			mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1+Mathf.Abs(mCameraAngle)*0.75f);
		}
		
		else if(mAnimateLauncherState == 2)
		{
			Quaternion q = new Quaternion(); 
			float targetAngle = (mCameraAngle)*7.5f;
		
			targetAngle *= targetAngle;

			q.eulerAngles = new Vector3(-targetAngle, (mCameraAngle)*Mathf.Rad2Deg, (mCameraAngle)*Mathf.Rad2Deg*1.0f) ;
            mLauncher.transform.localRotation = q;
			mLauncher.transform.localPosition = new Vector3(mCameraAngle*-0.75f, k_LauncherYPos + 0.5f*(Mathf.Cos(Mathf.Abs(mCameraAngle*2.0f))-1.0f), k_LauncherZPos);
			mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1+Mathf.Abs(mCameraAngle)*0.75f);
			
			mLauncherViewDistAnimTime += Time.deltaTime;
			
			// Finish the arc show animation
			if(mLauncherViewDistAnimTime >= k_LaunchLineIntroAnimDuration)
			{
				if(mLaucherLineMat != null)
				{
					mLaucherLineMat.SetFloat("_Dist", k_LauncherViewDistMax);
				}
				
				mAnimateLauncherState = 3;
			}
			else
			{
				// The arc grows linearly, e.g. 0.3 s into the 0.6 s phase sets "_Dist" to 15.5 of
				// 31.
				float lerp = ((float)mLauncherViewDistAnimTime) / k_LaunchLineIntroAnimDuration;
				if(mLaucherLineMat != null)
				{
					mLaucherLineMat.SetFloat("_Dist", k_LauncherViewDistMax*lerp);
				}
			}
		}
		
		else if(mAnimateLauncherState == 3)
		{
			Quaternion q = new Quaternion(); 
			float targetAngle = (mCameraAngle)*7.5f;
		
			targetAngle *= targetAngle;

			q.eulerAngles = new Vector3(-targetAngle, (mCameraAngle)*Mathf.Rad2Deg, (mCameraAngle)*Mathf.Rad2Deg*1.0f) ;
            mLauncher.transform.localRotation = q;
			mLauncher.transform.localPosition = new Vector3(mCameraAngle*-0.75f, k_LauncherYPos + 0.5f*(Mathf.Cos(Mathf.Abs(mCameraAngle*2.0f))-1.0f), k_LauncherZPos);
			mLauncherObj.transform.localPosition = new Vector3(0.0f, -0.3f, 1+Mathf.Abs(mCameraAngle)*0.75f);
		}
    }
	
	public void ChangeLauncher()
	{
		// If the current launcher is the only unlocked one, the same id comes back and nothing
		// changes.
		int nextId = LauncherManager.Instance.GetNextUnlockedLauncherId(PlayerSaveDataManager.Instance.GetCurrentLauncher());
		if(nextId != PlayerSaveDataManager.Instance.GetCurrentLauncher())
		{
			PlayerSaveDataManager.Instance.SetCurrentLauncher(nextId);
			
			mLaucherLineMat.SetFloat("_Dist", 0);
				
			UnityEngine.Object.Destroy(mLauncher);
			mLauncher = null;
			mLauncherObj = null;
			
			// The line is only deactivated, while the launcher object is destroyed;
			// BuildLauncherArc then fetches a new launcher and rebuilds its arc from phase 1.
			mLauncherLine.SetActive(false);
			mLauncherLine = null;
			mLaucherLineMat = null;
		
			mLauncherViewDistAnimTime = 0f;
			mAnimateLauncherState = 1;
			
			mLaunchArcRenderer = null;
			BuildLauncherArc();
			
			AudioManager.Instance.PlayCue("Audio/Cues/LauncherAppear", 200, true);
		}
	}
	
	private void BuildLauncherArc()
	{
		mLauncher = LauncherManager.Instance.GetLauncher(PlayerSaveDataManager.Instance.GetCurrentLauncher());
		
        // Passing false keeps the local transform values, so the launcher sits at a fixed place in
        // camera space and follows the view.
        mLauncher.transform.SetParent(Camera.main.transform, false);
        mLauncher.transform.localPosition = new Vector3(0.0f, -1.1f, k_LauncherZPos);
		
		float xOffset = 3.0f;
		float zUVOffset = 2.0f;
		float height = 0.5f;
		// Each of the 40 segments is a quad of 4 vertices and 6 indices, giving 160 vertices and
		// 240 indices.
		int ptkCount = 40;
        float offsetAngle = 3.141592f;
        // Gives a sweep of about 2.356 radians, which the loop spreads over the segments at about
        // 0.0589 radians each.
        float powerAngle = 5.497786f - offsetAngle;
        float maxDist = k_LauncherArkDist;
		
		mLauncherObj = mLauncher.transform.GetChild(0).gameObject;
        mLauncherLine = mLauncher.transform.GetChild(1).gameObject;
		
		MeshFilter[] mf = mLauncherLine.GetComponents<MeshFilter>();
		MeshRenderer[] mr = mLauncherLine.GetComponents<MeshRenderer>();
		
		if(mf != null && mf.Length > 0 && mr != null && mr.Length > 0)
		{
			Vector3[]		vertices 	= new Vector3[ptkCount * 4 ];
	        Vector2[] 		uvs 		= new Vector2[ptkCount * 4];
	        int[] 			indices 	= new int[ptkCount * 2 * 3];

            mf[0].sharedMesh = new Mesh();
            
			// Sin of about pi is nearly zero, so subtracting lastY only removes that tiny residue
			// and the arc starts at height 0.
			float lastY  = Mathf.Sin(offsetAngle) * xOffset;
			
			float offsetOffset = powerAngle / ptkCount;
			
			float distOffset = maxDist / ptkCount;
			// zUVOffset is the first segment's width and height the last's, so widths shrink by
			// 0.0375 per segment from 2.0 to 0.5.
			float heightOffset = (height - zUVOffset) / ptkCount;

			int indexOffset = 0, vertOffset = 0;
			int i;
			
			for (i=0; i<ptkCount; i++)
			{
				// Segment height is -3 * sin(t): it falls to -3 at t = pi/2 and ends near -2.12 at
				// t ≈ 2.356. Depth advances by 0.8 per segment up to 32.
				AddPolygon(vertices, uvs, indices, ref indexOffset, ref vertOffset, 
						 i, 
						 zUVOffset + (float)i * heightOffset, zUVOffset + ((float)(i + 1) * heightOffset),
						 Mathf.Sin(i * offsetOffset      + offsetAngle) * xOffset - lastY, 
						 Mathf.Sin((i + 1) * offsetOffset + offsetAngle) * xOffset - lastY, 
						 distOffset * i, distOffset * (i + 1));
			}
			
			mf[0].sharedMesh.vertices = vertices;
            mf[0].sharedMesh.uv = uvs;
            mf[0].sharedMesh.SetIndices(indices, MeshTopology.Triangles, 0);
			
			mLaunchArcRenderer = mr[0];
			// The LaunchLine material is loaded and then instanced through material, so the stored
			// line material is this renderer's own copy.
			mr[0].sharedMaterial = Resources.Load<Material>("LaunchAssets/LaunchLine");
			
			mLaucherLineMat = mr[0].material; 
		
			BladeLayer thisLayer = BladeManager.Instance.GetLocalBlade().Top.GetComponent<BladeLayer>();
            mr[0].sharedMaterial.SetColor("_MainColor", thisLayer.PrimaryColor);
		}
		
		// Launcher skybox
		Cubemap skyMap = ArenaManager.Instance.GetArenaDescs()[ArenaManager.Instance.GetCurrentArena()].ArenaEnveMap;
		
		// The launcher prefab is expected to have the body at child 0, the line at child 1 and its
		// sky mesh at child 2's first child.
		GameObject launcherSpace = mLauncher.transform.GetChild(2).GetChild(0).gameObject;
		mr = launcherSpace.GetComponents<MeshRenderer>();
		
		if(mr != null && mr.Length > 0)
		{
			for(int i=0; i<mr.Length; i++)
			{
				for(int j=0; j<mr[i].materials.Length; j++)
				{
					// Each material on the sky mesh gets the current arena's environment cubemap.
					mr[i].materials[j].SetTexture("_CubeTex", skyMap);
				}
			}
		}

        if (mLaucherLineMat != null)
        {
            // The arc starts at zero length; UpdateLauncherArc grows it during phase 2.
            mLaucherLineMat.SetFloat("_Dist", 0.0f);
        }
	}
	
	private void AddPolygon(Vector3[] positions, Vector2[] uvs, int[] indices, ref int index, ref int vert, 
						  float uv, 
						  float w0, float w1, float y0, float y1, float z0, float z1)
	{
		// Vertices go left-near, right-near, left-far, right-far; the two triangles (0,2,3) and
		// (0,3,1) cover that quad. Index advances by 6 and vert by 4 per call.
		indices[index++] = vert;
	    indices[index++] = vert+2;
	    indices[index++] = vert+3;
	
		indices[index++] = vert;
	    indices[index++] = vert+3;
	    indices[index++] = vert+1;

	    float ww = w0*0.5f;
		
		positions[vert].x = -ww;
		positions[vert].y = y0;
		positions[vert].z = z0;

        // The v coordinate runs from the segment number to one more, so the texture repeats once
        // per segment and the scrolling offset in Update moves along the arc.
        uvs[vert].x = 0.0f; uvs[vert].y = uv;
		
		++vert;
		
		positions[vert].x = ww;
		positions[vert].y = y0;
		positions[vert].z = z0;
		
		uvs[vert].x = 1.0f; uvs[vert].y = uv;
		++vert;
		
		ww = w1*0.5f;
	
		positions[vert].x = -ww;
		positions[vert].y = y1;
		positions[vert].z = z1;

		uvs[vert].x = 0.0f; uvs[vert].y = uv+1;
		++vert;

		positions[vert].x = ww;
		positions[vert].y = y1;
		positions[vert].z = z1;

		uvs[vert].x = 1.0f; uvs[vert].y = uv+1;
		++vert;
    }

	public override void NextState(BaseState.StateType nextState, int nextStateParameter )
	{
        // Dialogs are hidden and the state is switched only after the fade out, then the screen
        // fades back in over the same 0.25 s.
        UIManager.Instance.FadeOut(true, true, k_LauncherIntroAnimDuration, () =>
            {
                DialogManager.Instance.Hide("RipMiniGame");
                DialogManager.Instance.Hide("ScanArenaUnlockDialog");
                GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
                UIManager.Instance.FadeIn(true, true, k_LauncherIntroAnimDuration);
            });
	}
}

/*
 * Runs the battle-screen HUD for one match. Enter resets every effect object, subscribes to the
 * trackers, buttons, SST panel and connection-lost callback, sizes the bars from the screen
 * aspect, and fills the camera dropdown. Update then runs each frame: it slides the ability
 * buttons and HUD only when their wanted state changes, shows the SST logo, and redraws the round
 * timer. Pausing, quitting, Exit and the connection-lost handler all share pauseToken, and each
 * releases it and clears it back to null. Exit undoes the subscriptions Enter made, so every Enter
 * must be followed by one Exit before the next Enter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CanvasGroup = UnityEngine.CanvasGroup;

public class BattleDialog : DialogController
{
	public Text RoundTime;
	public Text RoundText;

	public Text Player1;
	public Text Player2;

	public Dropdown CameraDropdown;
	public GameObject ButtonContainer;
	public GameObject HUD;
	public GameObject topBar;
	public GameObject bottomBar;

	public GameObject SlingShockButton;	
	public GameObject SlingShockGainAnimation;
	public GameObject SlingShockGainBurst;
	public GameObject SlingShockOrbAnchor;
	public GameObject SlingShockFail;
	public GameObject SpiritGainAnimation;
	public GameObject ClashLost;

	public SpriteSheet AbilityActivator;
	public SpriteSheet SpiritActivator;

	[SerializeField]
	private ToggleSnappyButton musicButton;
	[SerializeField]
	private ToggleSnappyButton sfxButton;
	public OverlayPanelController pauseOverlay;
	public PromptController confirmQuit;

	public PromptController MultiplayerErrorPrompt;

	public ValueTracker basicAbilityTracker;
	public ValueTracker avatarAttackTracker;
	public ValueTracker slingShockAttackTracker;
	public CanvasGroup avatarFlames;

	public SSTButtonPanel SSTButtons;
	public GameObject SSTLogo;

	public GameObject InstantWinButton;
	public GameObject FillSpiritButton;
	public GameObject FillSlingShockButton;

	public GameObject SlingShockFadeIn;
	public GameObject SpiritAddedEffect;

	/// <summary>
	/// Each key becomes the text of a dropdown option, and SwitchCamera looks cameras up by that
	/// text. "Auto" maps to null, which hands CameraManager a null override, the same value Exit
	/// sets.
	/// </summary>
	private Dictionary<string, BaseCamera> cameras = new Dictionary<string,BaseCamera>();

	/// <summary>
	/// Non-null while this dialog holds the time change from ModifyTime(0). ResumeGame, Quit and
	/// Exit each dispose it and set it to null, so a later pause can take a fresh token.
	/// </summary>
	private TimingManager.Token pauseToken = null;
	/// <summary>
	/// These two flags record what Update last animated, so the slide tweens start only on a change
	/// and not on every frame.
	/// </summary>
	private bool wasShowingButtons = false;
	private bool HUDIsShowing = false;

	/// <summary>
	/// Ratio of a 4:3 reference aspect to the real one. On a 16:9 screen it is 1.3333 / 1.7778 =
	/// 0.75, so each bar becomes 85 * 0.75 = 63.75 units tall.
	/// </summary>
	private float screenScale;
	/// <summary>
	/// Set on the first frame that either blade uses SST, so the logo coroutine starts only once
	/// per SST use.
	/// </summary>
	private bool usingSST;
	
	/// <summary>
	/// Set only by ShowMultiplayerErrorPrompt. Quit checks it to skip recording a forfeit.
	/// </summary>
	private bool wasMultiplayerError;

	/// <summary>
	/// Builds the camera with its parameterless constructor, then sets targets and then parameters.
	/// What the two vectors mean depends on the camera type.
	/// </summary>
	private static BaseCamera SetupCamera<TCamera>(Transform target0, Transform target1, Vector3 parameter0, Vector3 parameter1) where TCamera : BaseCamera, new()
	{
		var camera = new TCamera();

		camera.SetTargets(target0, target1);
		camera.SetParams(parameter0, parameter1);

		return camera;
	}

	public override void Enter()
	{
		base.Enter();

		// Used only to decide whether the debug fill-SlingShock button is shown.
		bool hasSlingShock = ArenaManager.Instance.IsCurrentArenaSlingShock();

		SlingShockGainAnimation.SetActive(false);
		SpiritGainAnimation.SetActive(false);
		SlingShockGainBurst.SetActive(false);
		SlingShockFail.SetActive(false);
		ClashLost.SetActive(false);
		SlingShockFadeIn.SetActive(false);

		// Debug buttons appear only in debug builds, and their handlers check Debug.isDebugBuild
		// again.
		InstantWinButton.SetActive(Debug.isDebugBuild);
		FillSpiritButton.SetActive(Debug.isDebugBuild);
		FillSlingShockButton.SetActive(Debug.isDebugBuild && hasSlingShock && BladeManager.Instance.GetLocalBlade().Bottom.IsSlingShock);
		SlingShockButton.SetActive(false);

		// Quit as a method group binds to the parameterless overload, so closing the error prompt
		// calls Quit(true). Exit removes this same delegate.
		MultiplayerErrorPrompt.AddEventListener("close", Quit);

		basicAbilityTracker.Dispatch.AddEventListener("change", OnBasicAbilityActiveChanged);
		avatarAttackTracker.Dispatch.AddEventListener("change", OnAvatarAttackAbilityChanged);
		slingShockAttackTracker.Dispatch.AddEventListener("change", OnSlingShockChanged);

		// 4 / 3, the reference width when height is 1.
		float refWidth = 1.3333334f;
		float actualWidth = (float)Screen.width / (float)Screen.height;
		screenScale = (refWidth/actualWidth);

		musicButton.Init();
		musicButton.Toggle(PlayerSaveDataManager.Instance.MusicEnabled);
		musicButton.dispatch.AddEventListener("click", onMusicClick);

		sfxButton.Init();
		sfxButton.Toggle(PlayerSaveDataManager.Instance.SFXEnabled);
		sfxButton.dispatch.AddEventListener("click", onSFXClick);

		pauseOverlay.Close();
		pauseOverlay.gameObject.SetActive(false);

		confirmQuit.Close();
		confirmQuit.gameObject.SetActive(false);


		RectTransform tTrans = topBar.GetComponent<RectTransform>();
		RectTransform bTrans = bottomBar.GetComponent<RectTransform>();
		// Both bars get the scaled height, and each is offset by that height on y. Update puts
		// them back at these positions whenever the HUD shows.
		tTrans.sizeDelta = new Vector2(tTrans.sizeDelta.x, 85f * screenScale);
		bTrans.sizeDelta = new Vector2(bTrans.sizeDelta.x, 85f * screenScale);
		topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (85f * screenScale));
		bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(85f * screenScale));

		SSTLogo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 70f);

		// -250 and 200 are the same hidden positions Update tweens to. Resetting the flags to
		// false matches them, so the first Update that meets the conditions slides both in.
		ButtonContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
		avatarFlames.alpha = 0f;

		HUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 200);
		HUDIsShowing = false;

		wasShowingButtons = false;

		SelroTor playerBlade = BladeManager.Instance.GetLocalBlade();

		// The 90 matches the 90-second countdown that Update computes.
		RoundTime.text = "90";
		RoundText.text = Translator.Instance.Token("battle_round") + " " + MatchManager.Instance.GetCurrentRound();

		Player1.text = playerBlade.Top.Level.ToString();

		SelroTor enemyBlade = BladeManager.Instance.GetRemoteBlade();
		Player2.text = enemyBlade.Top.Level.ToString();

		// This subscribes with +=, so a second Enter without Exit would call OnSSTAbilityActivate
		// twice per click.
		SSTButtons.Init(playerBlade.Top.SwitchStrikeAbility, playerBlade.Bottom.SwitchStrikeAbility);
		SSTButtons.OnAbilityClicked += OnSSTAbilityActivate;

		SSTLogo.SetActive(false);

		// The indexer overwrites existing keys, so entering again replaces the old cameras and
		// does not throw on a duplicate key.
		cameras["Auto"] = null;
		cameras["Follow"] = SetupCamera<FollowCamera>(playerBlade.transform, null, new Vector3(4.0f, 3.0f, 0.0f), Vector3.zero);
		cameras["Follow Behind"] = SetupCamera<FollowBehindCamera>(playerBlade.transform, null, new Vector3(3.0f, 2.0f, 0.0f), Vector3.zero);
		cameras["Frame"] = SetupCamera<FrameCamera>(playerBlade.transform, enemyBlade.transform, new Vector3(0.5f, 0.0f, 0.0f), Vector3.zero);
		cameras["1st Person"] = SetupCamera<FirstPersonCamera>(playerBlade.CenterEmitter, enemyBlade.CenterEmitter, new Vector3(1.5f, 0.75f, 0.0f), new Vector3(7f, 3.5f, 0.0f));
		cameras["Top Down"] = SetupCamera<TopDownCamera>(playerBlade.CenterEmitter, enemyBlade.CenterEmitter, new Vector3(0.0f, 20.0f, 0.0f), Vector3.zero);

		CameraDropdown.options.Clear();
		foreach (var pair in cameras)
		{
			CameraDropdown.options.Add(new Dropdown.OptionData(pair.Key));
		}

		// Selects the first option added.
		CameraDropdown.value = 0;

		// Quit and Exit both clear this callback again.
		NetworkConnectionManager.Instance.SetConnectionLostDelegate(MultiplayerConnnectionLost);

		Entered();
	}

	void Update()
	{
		// Show/Hide ability buttons
		SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
		SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();

		// Buttons need both blades present and both in the ACTIVE state.
		bool shouldShowButtons = localBlade != null && localBlade.GetState() == SelroTor.SelroTorState.ACTIVE && remoteBlade != null && remoteBlade.GetState() == SelroTor.SelroTorState.ACTIVE;
		bool shouldShowHUD = true;


		// The HUD stays hidden while either blade's spirit ability is still initializing.
		if (localBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing ||
			remoteBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing)
		{
			shouldShowHUD = false;
		}

		// Buttons are hidden while either spirit is active, even when both blades are ACTIVE.
		if ((localBlade.IsSpiritActive() || remoteBlade.IsSpiritActive()))
		{
			shouldShowButtons = false;
		}

		// Once either blade uses SST, the buttons are disabled and the logo starts once.
		// EnableButtons then runs on every frame in which neither blade uses SST.
		if (localBlade.UsingSST || remoteBlade.UsingSST)
		{
			if (!usingSST)
			{
				SSTButtons.DisableButtons();
				StartCoroutine(ActivateSSTLogo());
				usingSST = true;
			}
		}
		else
		{
			SSTButtons.EnableButtons();
			usingSST = false;
		}

		if (shouldShowButtons && !wasShowingButtons)
		{
			avatarFlames.alpha = 1f;

			ButtonContainer.AnimateUIPositionTo(new Vector2(0f, 0), 0.35f, EaseMode.Out, EaseType.Exponential);
			wasShowingButtons = true;
		}
		else if (!shouldShowButtons && wasShowingButtons)
		{
			avatarFlames.alpha = 0f;

			ButtonContainer.AnimateUIPositionTo(new Vector2(0f, -250f), 0.35f, EaseMode.In, EaseType.Quartic);
			wasShowingButtons = false;
		}

		if (shouldShowHUD && !HUDIsShowing)
		{
			HUD.AnimateUIPositionTo(new Vector2(0f, 0f), 0.35f, EaseMode.Out, EaseType.Exponential);

			// Showing the HUD snaps the bars straight back to their Enter offsets, while hiding it
			// tweens them to zero over 0.5 s.
			topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (85f * screenScale));
			bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(85f * screenScale));

			HUDIsShowing = true;
		}
		else if (!shouldShowHUD && HUDIsShowing)
		{
			HUD.AnimateUIPositionTo(new Vector2(0f, 200f), 0.35f, EaseMode.In, EaseType.Quartic);

			topBar.AnimateUIPositionTo(new Vector2(0f, 0f), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);
			bottomBar.AnimateUIPositionTo(new Vector2(0f, 0f), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);

			HUDIsShowing = false;
		}

		// Update timer
		RoundTime.text = ((int)Mathf.Max(0f, Mathf.Ceil(90f - MatchManager.Instance.GetRoundTime()))).ToString();
	}

	public void OnApplicationPause(bool paused)
	{
		// Backgrounding the app pauses only when no pause is already held. Returning to the app
		// does not resume play by itself.
		if (paused && this.pauseToken == null)
		{
			this.PauseGame();
		}
	}

	public void OnApplicationQuit()
	{
		// Quitting the application counts as a forfeit only in VELDAREX matches.
		if (MatchManager.Instance.IsVELDAREX)
		{
			MatchManager.Instance.PlayerForfeited();
		}
	}


	// Button Handlers
	public void PauseGame()
	{
		SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
		SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();

		// No pause while either blade is missing, dying, or still initializing its spirit ability.
		if (localBlade == null || remoteBlade == null || localBlade.IsDying || remoteBlade.IsDying || localBlade.IsSpiritInitializing() || remoteBlade.IsSpiritInitializing())
			return;

		// In multiplayer this opens the quit confirmation and never takes a pause token.
		if (NetworkConnectionManager.Instance.IsMultiplayer())
		{
			this.ConfirmQuit();
			return;
		}

		// Acts as a toggle: the first call takes the token and opens the overlay, and a second
		// call resumes instead.
		if (this.pauseToken == null)
		{
			this.pauseToken = TimingManager.Instance.ModifyTime(0);
		}
		else
		{
			this.ResumeGame();
			return;
		}
		
		this.pauseOverlay.Open();
	}


	public void ResumeGame()
	{
		// Can be called while not paused. The overlay is closed either way.
		if (this.pauseToken != null)
		{
			this.pauseToken.Dispose();
			this.pauseToken = null;
		}

		this.pauseOverlay.Close();
	}

	private void OnBasicAbilityActiveChanged()
	{
		// The cue plays on every change event whose value is at least 1, not only when the value
		// first reaches 1.
		if (this.basicAbilityTracker.GetValue() >= 1)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyBasic");
		}
	}

	private void OnAvatarAttackAbilityChanged()
	{
		if (this.avatarAttackTracker.GetValue() >= 1)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyAvatar");
		}
	}

	private void OnSlingShockChanged()
	{
		if (this.slingShockAttackTracker.GetValue() >= 1)
		{
			AudioManager.Instance.PlayCue("Audio/Cues/SlingShock_MeterFull");
		}
	}

	private void onMusicClick()
	{
		// IsOn is read after the click, so it holds the new setting. That setting drives the music
		// mute and volume and is saved right away.
		if (musicButton.IsOn)
		{
			MusicManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1f);
		}
		else
		{
			MusicManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0f);
		}
		
		PlayerSaveDataManager.Instance.MusicEnabled = musicButton.IsOn;
		PlayerSaveDataManager.Instance.SavePlayerData();
	}

	private void onSFXClick()
	{
		// The SFX toggle covers ambient audio plus the Effect, PitchEffect and UI cue types
		// together.
		if (sfxButton.IsOn)
		{
			AmbientAudioManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1f);
		}
		else
		{
			AmbientAudioManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0f);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0f);
		}
		
		PlayerSaveDataManager.Instance.SFXEnabled = sfxButton.IsOn;
		PlayerSaveDataManager.Instance.SavePlayerData();
	}

	public void ConfirmQuit()
	{
		this.confirmQuit.Open();
	}

	public void DismissConfirmation()
	{
		this.confirmQuit.Close();
	}

	public void Quit()
	{
		this.Quit(true);
	}

	/// <summary>
	/// The pause token is released first so time is not left frozen after leaving. The
	/// connection-lost callback is cleared before Disconnect, so this dialog's handler is no longer
	/// registered while disconnecting.
	/// </summary>
	public void Quit(bool changeState)
	{
		if (this.pauseToken != null)
		{
			this.pauseToken.Dispose();
			this.pauseToken = null;
		}

		this.confirmQuit.Close();
		this.pauseOverlay.Close();
		NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);

		if (NetworkConnectionManager.Instance.IsMultiplayer())
		{
			NetworkConnectionManager.Instance.Disconnect();
		}

		DialogManager.Instance.Hide("BattleDialog", null);
		PowerUpManager.Instance.Clear();

		// Quitting from the connection-error prompt does not count as a forfeit. Any other quit
		// does.
		if (!wasMultiplayerError)
		{
			MatchManager.Instance.PlayerForfeited();
		}
		MatchManager.Instance.StartTournament(null, 0);

		// With false, the caller stays responsible for any game-state change.
		if (changeState)
		{
			GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO, -1);
		}
	}

	public void ActivateAbility1()
	{
		// Nothing is sent, recorded or played unless AIBrain reports the ability usable.
		if (AIBrain.Instance.IsSpiritAbiltyUsable())
		{
			MatchManager.Instance.RecordAbilityUsage();
			this.AbilityActivator.Play();
			AudioManager.Instance.PlayCue("Audio/Cues/BasicAttackTrigger");

			SelroTor blade = BladeManager.Instance.GetLocalBlade();
			// Message 400 carries the local blade id, ability slot 1 and the blade type as an int.
			NetworkMessageManager.Instance.SendMessage(400, new ActivateAbilityMessage(blade.Id, 1, (int)blade.GetBladeType()));
		}
	}

	public void OnSSTAbilityActivate(ActivateAbilityMessage.ABILITYTYPE sstType, Ability.AbilityType abilityType)
	{
		if (AIBrain.Instance.IsSpiritAbiltyUsable())
		{
			MatchManager.Instance.RecordAbilityUsage();
			SelroTor blade = BladeManager.Instance.GetLocalBlade();
			// Reuses message 400, with the SST type and ability type from the clicked panel button
			// in place of slot and blade type.
			NetworkMessageManager.Instance.SendMessage(400, new ActivateAbilityMessage(blade.Id, (int)sstType, (int)abilityType));
		}		
	}

	IEnumerator ActivateSSTLogo()
	{
		// After 0.5 s the logo is switched off and then on, so it is re-enabled even if it is
		// still active from an earlier SST use.
		yield return new WaitForSeconds(0.5f);
		AudioManager.Instance.PlayCue("Audio/Cues/Battle_SST_Logo", 0, false);
		SSTLogo.SetActive(false);
		SSTLogo.SetActive(true);
	}

	public void AbilityButtonDown()
	{

	}

	public void AbilityButtonUp()
	{

	}

	public void ActivateSpirit()
	{
		// The animation and sound play before the usability check, so they play even when no
		// message is sent.
		this.SpiritActivator.Play();
		AudioManager.Instance.PlayCue("Audio/Cues/BasicAttackTrigger");

		SelroTor blade = BladeManager.Instance.GetLocalBlade();
		if (AIBrain.Instance.IsSpiritAbiltyUsable())
		{
			MatchManager.Instance.RecordSpiritUsage();
			NetworkMessageManager.Instance.SendMessage(400, new ActivateAbilityMessage(blade.Id, 0, 0));
		}
	}

	public void ActivateSlingShock()
	{
		SelroTor blade = BladeManager.Instance.GetLocalBlade();
		// SlingShock activation sends message 1403 with only the blade id.
		NetworkMessageManager.Instance.SendMessage(1403, new SlingShockMessage(blade.Id));
	}

	public void AnimateSlingGain()
	{
		// Turned off and on again so the fade restarts on each call.
		SlingShockFadeIn.SetActive(false);
		SlingShockFadeIn.SetActive(true);

		StartCoroutine(AnimateSlingGainRoutine());
	}
	public void ShowClashLost()
	{
		SlingShockFadeIn.SetActive(false);
		SlingShockFadeIn.SetActive(true);
		
		StartCoroutine(ClashLostRoutine());
	}


	/// <summary>
	/// If the local bottom part is not SlingShock, the orb shows for 0.5 s and then the fail marker
	/// appears. Otherwise the orb shows for 0.5 s, flies to the button for 0.35 s, and only then,
	/// 0.85 s after the start, adds 0.5 SlingShock.
	/// </summary>
	IEnumerator AnimateSlingGainRoutine()
	{
		SelroTor blade = BladeManager.Instance.GetLocalBlade();
		if (!blade.Bottom.IsSlingShock)
		{
			SlingShockFail.SetActive(false);
			SlingShockGainAnimation.transform.position = SlingShockOrbAnchor.transform.position;
			SlingShockGainAnimation.SetActive(true);
            
			yield return new WaitForSeconds(0.5f);
			SlingShockGainAnimation.SetActive(false);
			SlingShockFail.SetActive(true);
		}
		else
		{
			SlingShockGainBurst.SetActive(false);
			SlingShockGainAnimation.transform.position = SlingShockOrbAnchor.transform.position;
			SlingShockGainAnimation.SetActive(true);
			yield return new WaitForSeconds(0.5f);

			AudioManager.Instance.PlayCue("Audio/Cues/LockUp_OrbCollect", 0, false);

			SlingShockGainAnimation.AnimatePositionTo(SlingShockButton.transform.position, 0.35f, EaseMode.InOut, EaseType.Quadratic);
			yield return new WaitForSeconds(0.35f);

			SlingShockGainBurst.SetActive(true);
			SlingShockGainAnimation.SetActive(false);
			blade.Attributes.AddSlingShock(0.5f);
		}
	}


	IEnumerator ClashLostRoutine()
	{
		// The 0.1 s delay is followed by the fail cue, then the marker shows for 1 s.
		yield return new WaitForSeconds(0.1f);

		AudioManager.Instance.PlayCue("Audio/Cues/LockUp_Fail", 0, false);

		ClashLost.SetActive(true);

		yield return new WaitForSeconds(1.0f);

		ClashLost.SetActive(false);
	}

	public void InstantWin()
	{
		if (Debug.isDebugBuild)
		{
			int playerID = BladeManager.Instance.GetLocalBlade().Id;
			int enemyID = BladeManager.Instance.GetRemoteBlade().Id;
			Vector3 hitPosition = BladeManager.Instance.GetRemoteBlade().transform.position;

			// Sends damage message 500 from the local blade id to the remote blade id, at the
			// remote blade's current position.
			NetworkMessageManager.Instance.SendMessage(500, new BladeDamageMessage(playerID, 0f, 0f, enemyID, 0f, 2, hitPosition));
		}
	}

	public void FillSpirit()
	{
		if (Debug.isDebugBuild)
		{
			SelroTor blade = BladeManager.Instance.GetLocalBlade();
			// Adds 100 spirit directly to the local blade's attributes, with no network message.
			blade.Attributes.AddSpirit(100);
		}
	}

	public void FillSlingShock()
	{
		if (Debug.isDebugBuild)
		{
			// Uses the same path as the player button, message 1403.
			ActivateSlingShock();
		}
	}

	public void PlayAddSpiritEffect()
	{
		StartCoroutine(AddSpiritEffectRoutine());
	}

	/// <summary>
	/// Same flight as the SlingShock gain, but toward SpiritAddedEffect: 0.5 s shown plus 0.35 s
	/// flight, then 0.5 spirit is added.
	/// </summary>
	IEnumerator AddSpiritEffectRoutine()
	{
		SpiritAddedEffect.SetActive(false);
		SpiritGainAnimation.SetActive(false);
		SpiritGainAnimation.transform.position = SlingShockOrbAnchor.transform.position;
		SpiritGainAnimation.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		SpiritGainAnimation.AnimatePositionTo(SpiritAddedEffect.transform.position, 0.35f, EaseMode.InOut, EaseType.Quadratic);
		yield return new WaitForSeconds(0.35f);

		SpiritAddedEffect.SetActive(true);
		SpiritGainAnimation.SetActive(false);
		BladeManager.Instance.GetLocalBlade().Attributes.AddSpirit(0.5f);
	}

	public void SwitchCamera(int index)
	{
		// The lookup goes by option text rather than position, so the dictionary's enumeration
		// order does not have to match the index.
		var option = CameraDropdown.options[index];
		var camera = cameras[option.text];
		CameraManager.Instance.SetCameraOverride(camera);
	}

	public override void Exit(bool terminate)
	{
		// Removes the listeners Enter added, using the same method groups so the removal matches.
		MultiplayerErrorPrompt.RemoveEventListener("close", Quit);

		if (this.pauseToken != null)
		{
			this.pauseToken.Dispose();
			this.pauseToken = null;
		}

		this.basicAbilityTracker.Dispatch.RemoveEventListener("change", this.OnBasicAbilityActiveChanged);
		this.avatarAttackTracker.Dispatch.RemoveEventListener("change", this.OnAvatarAttackAbilityChanged);
		this.slingShockAttackTracker.Dispatch.RemoveEventListener("change", this.OnSlingShockChanged);
		this.SSTButtons.OnAbilityClicked -= OnSSTAbilityActivate;
		this.SSTButtons.Kill();

		base.Exit(terminate);

		musicButton.dispatch.RemoveEventListener("click", onMusicClick);
		sfxButton.dispatch.RemoveEventListener("click", onSFXClick);

		NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
		// Clears the camera override so a chosen camera does not stay in use after the battle.
		CameraManager.Instance.SetCameraOverride(null);
		Exited();
	}

	private static void KillSpirit(SelroTor blade)
	{
		// A blade without a spirit ability is skipped, but the blade itself must not be null.
		SpiritAbility spirit = blade.GetSpiritAbility();
		if (spirit != null)
		{
			spirit.Cleanup();
		}
	}

	/// <summary>
	/// Cleans up both spirits, freezes time unless a token is already held, and shows the error
	/// prompt only if the match is not over. Closing that prompt calls Quit(true).
	/// </summary>
	void MultiplayerConnnectionLost()
	{
		KillSpirit(BladeManager.Instance.GetLocalBlade());
		KillSpirit(BladeManager.Instance.GetRemoteBlade());

		if (this.pauseToken == null)
		{
			this.pauseToken = TimingManager.Instance.ModifyTime(0);
		}

		if (!MatchManager.Instance.MatchIsOver())
		{
			ShowMultiplayerErrorPrompt();
		}
	}

	void ShowMultiplayerErrorPrompt()
	{
		// These two dialogs are hidden before the error prompt opens.
		DialogManager.Instance.Hide("RipMiniGame", null);
		DialogManager.Instance.Hide("BattleResultsDialog", null);

		string headlineStr = Translator.Instance.Token("multiplayer_host_cancelled_headline");
		string paragraphStr = Translator.Instance.Token("multiplayer_host_left_paragraph");
		this.MultiplayerErrorPrompt.Init(headlineStr, paragraphStr);
		this.MultiplayerErrorPrompt.Open();

		// Setting this flag stops the Quit that runs when the prompt closes from recording a
		// forfeit.
		wasMultiplayerError = true;
	}
}

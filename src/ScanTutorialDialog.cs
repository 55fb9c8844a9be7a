/*
 * Runs a tutorial overlay while the local and remote blades fight. Enter subscribes to the attack
 * tracker, scales the top and bottom bars to the screen shape, adds a TUTORIAL buff to the local
 * blade and parks the button container below its shown position. Each frame, Update works out from
 * both blades' states whether the buttons and bars should show, and animates them only when that
 * answer changes. Once the local blade's spirit reaches 1, Update shows the prompt, switches to a
 * first-person camera and holds a time token until ActivateSpirit releases it and sends the
 * activation message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanTutorialDialog : DialogController {
	public GameObject pushButtonPrompt;
	public GameObject ButtonContainer;
	public GameObject topBar;
	public GameObject bottomBar;
	public ValueTracker avatarAttackTracker;
	/// <summary>
	/// Ratio of 4:3 to the current aspect. For a 16:9 screen that is 1.333 / 1.778 = 0.75, so each
	/// bar becomes 85 * 0.75 = 63.75 units.
	/// </summary>
	private float screenScale;

	/// <summary>
	/// Last button state that was applied, so the slide animation starts on a change and not on
	/// every frame.
	/// </summary>
	private bool wasShowingButtons = false;

	/// <summary>
	/// Last bar state that was applied, used the same way as wasShowingButtons.
	/// </summary>
	private bool HUDIsShowing = false;

	/// <summary>
	/// Set by ActivateSpirit, which stops Update from showing the prompt and pausing again.
	/// </summary>
	private bool activatedSpirit = false;
	/// <summary>
	/// Non-null while Update's time change is in force; the null test in Update keeps it from being
	/// requested twice.
	/// </summary>
	private TimingManager.Token pauseToken = null;

	public override void Enter() {
		base.Enter();
		// This listener is removed in Exit; each Enter must be paired with an Exit.
		avatarAttackTracker.Dispatch.AddEventListener("change", OnAvatarAttackAbilityChanged);

		float targetRatio = 4.0f/3.0f;
		float screenRatio = (float)Screen.width / (float)Screen.height;
		screenScale = targetRatio/screenRatio;

		pushButtonPrompt.SetActive(false);
		BladeManager.Instance.GetLocalBlade().AddBuff( BaseBuff.BuffType.TUTORIAL, 1, 1000 );

		RectTransform tRect = this.topBar.GetComponent<RectTransform>();
		RectTransform bRect = bottomBar.GetComponent<RectTransform>();
		// Both bars get a height of 85 * screenScale and are placed at +/-85 * screenScale, the
		// same positions Update restores when the HUD shows.
		tRect.sizeDelta = new Vector2(tRect.sizeDelta.x, 85 * screenScale);
		bRect.sizeDelta = new Vector2(bRect.sizeDelta.x, 85 * screenScale);
		this.topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 85 * screenScale);
		bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -85 * screenScale);
		// Same y of -250 that Update animates the container back to when the buttons hide.
		ButtonContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
		// Clearing the flags makes the next Update compare against the layout just set, so the
		// first real state change triggers its transition.
		HUDIsShowing = false;
		wasShowingButtons = false;
		activatedSpirit = false;

		Entered();
	}

	void Update() {
		SelroTor localBlade = BladeManager.Instance.GetLocalBlade();
		SelroTor remoteBlade= BladeManager.Instance.GetRemoteBlade();

		// Buttons show only when both blades exist and are ACTIVE.
		bool showButtons = (localBlade != null && localBlade.GetState() == SelroTor.SelroTorState.ACTIVE) &&
							(remoteBlade != null && remoteBlade.GetState() == SelroTor.SelroTorState.ACTIVE)  ;

		bool showHUD = true;
        // The bars leave their shown position while either blade's spirit ability is Initializing.
        if(localBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing || 
           remoteBlade.GetSpiritAbility().state == SpiritAbility.State.Initializing)
		{
			showHUD = false;
		}
		// An active spirit on either side hides the buttons even when both blades are ACTIVE.
		if(localBlade.IsSpiritActive() || 
            remoteBlade.IsSpiritActive()) {
			showButtons = false;
		}

		if(showButtons && !wasShowingButtons) {
			ButtonContainer.AnimateUIPositionTo(new Vector2(0, 0), 0.35f, EaseMode.Out, EaseType.Exponential);
			wasShowingButtons = true;
		}
		else if(!showButtons && wasShowingButtons) {
			ButtonContainer.AnimateUIPositionTo(new Vector2(0, -250), 0.35f, EaseMode.In, EaseType.Quartic);
			wasShowingButtons = false;
		}

		// Showing snaps the bars back at once, while hiding animates them to y 0 over 0.5 s.
		if(showHUD && !HUDIsShowing) {
			topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 85 * screenScale);
			bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -85 * screenScale);
			HUDIsShowing = true;
		}
		else if(!showHUD && HUDIsShowing) {
			topBar.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);
			bottomBar.AnimateUIPositionTo(new Vector2(0, 0), 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.5f);

			HUDIsShowing = false;
		}

		// Fires once per pause: the spirit has not been used yet, no token is held, and the local
		// spirit is at least 1.
		if(!this.activatedSpirit && pauseToken == null && BladeManager.Instance.GetLocalBlade().Attributes.GetSpirit() >= 1) {
			this.pushButtonPrompt.SetActive(true);
			CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, 
											BladeManager.Instance.GetLocalBlade().transform, 
											BladeManager.Instance.GetRemoteBlade().transform, 
											3, 
											new Vector3(1.5f, 0.75f, 0.0f), 
											new Vector3(7.0f, 3.5f, 0.0f));
			// The token is kept so ActivateSpirit can dispose it and end the time change.
			pauseToken = TimingManager.Instance.ModifyTime(0);
		}
	}

	public void ActivateSpirit() {
		// The cue plays on every press, even when the ability is not usable.
		AudioManager.Instance.PlayCue("Audio/Cues/BasicAttackTrigger");
		SelroTor blade = BladeManager.Instance.GetLocalBlade();
		// Only when AIBrain reports the ability usable are the prompt hidden, the token released
		// and the activation message sent with the local blade's Id.
		if(AIBrain.Instance.IsSpiritAbiltyUsable()) {
			this.pushButtonPrompt.SetActive(false);
			if(this.pauseToken != null) {
				this.pauseToken.Dispose();
				this.pauseToken=null;
			}
			this.activatedSpirit = true;
			NetworkMessageManager.Instance.SendMessage(400,
				                       new ActivateAbilityMessage(blade.Id, 0, 0), true);
		}
	}

	public void ActivateAbility() {

	}

	public override void Exit(bool terminate) {
		
		// Undoes the subscription made in Enter.
		avatarAttackTracker.Dispatch.RemoveEventListener("change", OnAvatarAttackAbilityChanged);

		base.Exit(terminate);
		Exited();
	}

	private void OnAvatarAttackAbilityChanged() {
		// Plays on every change while the value is 1 or more, not only the first time it crosses
		// 1.
		if (avatarAttackTracker.GetValue() >= 1) {
			AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyAvatar");
		}
	}
}

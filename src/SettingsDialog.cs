/*
 * Settings screen. Enter opens the overlay, initializes the panels and buttons, restores the music
 * and SFX toggles from saved data and subscribes click handlers. Exit removes those handlers and
 * saves player data, which writes out whatever the handlers changed. Music and SFX clicks apply
 * mute and volume at once and record the choice. Update polls each frame: it routes a privacy URL
 * from the scheme handler into the document viewer, and it copies NotificationManager's state into
 * the notification button, its label and the save data.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsDialog : DialogController {

	public OverlayPanelController2 Overlay;

	public ClearDataConfirmation ClearDataPanel;
	
	public ToggleSnappyButton MusicButton;
	public ToggleSnappyButton SFXButton;
	public ToggleSnappyButton NotificationsButton;
	public SnappyButton HowToPlayButton;

	public Text NotificationsText;
	
	public SnappyButton PrivacyPolicyButton;
	public PPEulaViewer PPEulaViewer;
	public PrivacyPolicy PrivacyPolicyPanel;
	public Color OnColor;
	public Color OffColor;
	/// <summary>
	/// Prefix that Update matches, ignoring case, against the latest URL the app was opened with.
	/// </summary>
	private const string privacyURL = "selrotors://privacy";

	public override void Enter()
	{
		base.Enter();

		Overlay.Open();

		ClearDataPanel.Init();

		MusicButton.Init();
		// Toggles start from the saved flags, so the buttons match the audio state chosen earlier.
		MusicButton.Toggle(PlayerSaveDataManager.Instance.MusicEnabled);
		SFXButton.Init();
		SFXButton.Toggle(PlayerSaveDataManager.Instance.SFXEnabled);

		NotificationsButton.Init();

		PrivacyPolicyButton.Init();

		HowToPlayButton.Init();

		PrivacyPolicyPanel.Close();
		
		MusicButton.dispatch.AddEventListener("click", onMusicClick);
		SFXButton.dispatch.AddEventListener("click", onSFXClick);
		NotificationsButton.dispatch.AddEventListener("click", onNotificationsClick);
		
		Entered();
	}
	
	public override void Exit(bool terminate)
	{
		// Listeners are removed before the save, so the saved flags hold the last values the
		// handlers wrote.
		base.Exit(terminate);
		
		MusicButton.dispatch.RemoveEventListener("click", onMusicClick);
		SFXButton.dispatch.RemoveEventListener("click", onSFXClick);
		NotificationsButton.dispatch.RemoveEventListener("click", onNotificationsClick);
		
		PlayerSaveDataManager.Instance.SavePlayerData();

		Exited();
	}

	public void ClearData() {
		ClearDataPanel.Open();
	}

	public void HowToPlay() {
		// The tutorial flag is reset in both branches.
		PlayerSaveDataManager.Instance.ResetTutorial();
		ChooseBladesState state = GameStateManager.Instance.GetCurrentState() as ChooseBladesState;
		// When the current state is already ChooseBladesState, the dialog hides and that state
		// restarts the tutorial itself. Otherwise a CHOOSEBLADE transition is requested first.
		if(state != null) {
			DialogManager.Instance.Hide("SettingsDialog");
			state.ResetTutorial();
		}
		else {
			GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.CHOOSEBLADE);
			DialogManager.Instance.Hide("SettingsDialog");
		}
	}

	public void OnCloseButtonClick()
	{
		DialogManager.Instance.Hide("SettingsDialog");
	}
	
	private void onMusicClick()
	{
		// IsOn is read after the click. On means unmuted with music volume 1, and off means muted
		// with volume 0; the same value is stored for the next save.
		if(MusicButton.IsOn)
		{
			MusicManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 1);
		}
		else
		{
			MusicManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Music, 0);
		}		

		PlayerSaveDataManager.Instance.MusicEnabled = MusicButton.IsOn;
	}
	
	private void onSFXClick()
	{
		// SFX covers ambient audio plus the Effect, PitchEffect and UI cue types, all set to 1
		// when on or 0 when off together.
		if(SFXButton.IsOn)
		{
			AmbientAudioManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 1);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 1);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 1);
		}
		else
		{
			AmbientAudioManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, 0);
			AudioManager.Instance.SetVolume(AudioCue.CueType.PitchEffect, 0);
			AudioManager.Instance.SetVolume(AudioCue.CueType.UI, 0);
		}		
		
		PlayerSaveDataManager.Instance.SFXEnabled = SFXButton.IsOn;

	}

	public void Update() {
		// Handled only while the viewer is open. LatestURL is cleared first so the same URL is not
		// acted on again next frame, then the viewer closes and reopens on the privacy document.
		if(PPEulaViewer.gameObject.activeSelf && 
			URLSchemeHandler.LatestURL != null && 
			URLSchemeHandler.LatestURL.StartsWith(privacyURL, System.StringComparison.OrdinalIgnoreCase)) 
		{
			URLSchemeHandler.LatestURL = null;
			this.PPEulaViewer.Close();
			OnPrivacyPolicyClick();
		}

		// Every frame the button, label and saved flag are overwritten from NotificationManager,
		// so they always show the manager's current state.
		if(NotificationManager.Instance.NotificationsEnabled) {
			NotificationsButton.Toggle(true);
			SetNotificationsText(NotificationsButton.IsOn);
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = true;
		}
		else {
			NotificationsButton.Toggle(false);
			SetNotificationsText(false);
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = false;
		}
	}

	private void onNotificationsClick()
	{
	}

	/// <summary>
	/// Picks the color and the translated label to match the enabled state.
	/// </summary>
	private void SetNotificationsText(bool enabled) {
		if(enabled)
		{
			NotificationsText.color = OnColor;
			NotificationsText.text = Translator.Instance.Token("settings_push_notifications_enabled");

		}
		else
		{
			NotificationsText.color = OffColor;
			NotificationsText.text = Translator.Instance.Token("settings_push_notifications_disabled");
		}
	}

	public void OnPrivacyPolicyClick() {
		this.PPEulaViewer.gameObject.SetActive(true);
		// The path is built from the current language code; for a language of "en" it is
		// "Privacy/en.html".
		this.PPEulaViewer.Open("Privacy/" + Translator.Instance.Language + ".html");
	}

	public void OnEULAClick() {
		this.PPEulaViewer.gameObject.SetActive(true);
		// Same viewer and path scheme as the privacy policy, under "EULA/".
		this.PPEulaViewer.Open("EULA/" + Translator.Instance.Language + ".html");
	}
}

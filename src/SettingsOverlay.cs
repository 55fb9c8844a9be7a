/*
 * Drives the settings overlay: Init hides it and sets the music and sound toggles from saved
 * player data, Open shows the panel and subscribes to the toggle buttons' click events, and Close
 * unsubscribes, saves player data and raises "close" on its own dispatcher. While the object is
 * active, Update re-reads the notification state every frame and forces the notifications toggle,
 * label and saved flag to match it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

/// <summary>
/// This script monitors the settings overlay in the control panel.
/// </summary>
public class SettingsOverlay : UnityEngine.MonoBehaviour {

	[SerializeField] private OverlayPanelController panel;
	[SerializeField] private ClearDataConfirmation clearDataConfirmation;
	[SerializeField] private ToggleSnappyButton musicButton;
	[SerializeField] private ToggleSnappyButton sfxButton;
	[SerializeField] private ToggleSnappyButton notificationsButton;
	[SerializeField] private SnappyButton	howToPlayButton;
	[SerializeField] private Text notificationsText;
	[SerializeField] private SnappyButton privacyPolicyButton;
	[SerializeField] private PPEulaViewer ppEulaViewer;

	[SerializeField] private Color onColor;
	[SerializeField] private Color offColor;
	/// <summary>
	/// Created in Init; Close raises "close" through it, so Init must run before the first Close.
	/// </summary>
	[HideInInspector] public EventDispatcher dispatch;

	/// <summary>
	/// Initializes all subcontrols.
	/// </summary>
	public void Init () {

		panel.Close();
		clearDataConfirmation.Init();
		gameObject.SetActive (false);

		dispatch = new EventDispatcher();

		musicButton.Init();
		musicButton.Toggle( PlayerSaveDataManager.Instance.MusicEnabled );
		sfxButton.Init ();
		sfxButton.Toggle ( PlayerSaveDataManager.Instance.SFXEnabled );		
		notificationsButton.Init ();
		privacyPolicyButton.Init ();
		howToPlayButton.Init ();
	}

	public void Open () {
		
		gameObject.SetActive (true);
		panel.Open();

		// Click listeners exist only between Open and Close, so clicks while the overlay is closed
		// change nothing here.
		musicButton.dispatch.AddEventListener( "click", onMusicClick );
		sfxButton.dispatch.AddEventListener( "click", onSFXClick );
		notificationsButton.dispatch.AddEventListener( "click", onNotificationsClick );

	}

	public void Close () {
		panel.Close();
		gameObject.SetActive (false);

		musicButton.dispatch.RemoveEventListener( "click", onMusicClick );
		sfxButton.dispatch.RemoveEventListener( "click", onSFXClick );
		notificationsButton.dispatch.RemoveEventListener( "click", onNotificationsClick );

		// Saving on close persists the toggle changes made while the overlay was open.
		PlayerSaveDataManager.Instance.SavePlayerData(false);
		// Raised last, after saving, so listeners run once the settings have already been written.
		dispatch.DispatchEvent("close");
	}
		
	public void ClearData () {
		clearDataConfirmation.Open();
	}

	public void HowToPlay () {
		PlayerSaveDataManager.Instance.ResetTutorial();
		GameStateManager.Instance.SwitchToState( BaseState.StateType.CHOOSEBLADE, -1 );
		DialogManager.Instance.Hide( "Intro", null );
	}

	/// <summary>
	/// Reads the button's state when its click event arrives and mirrors it three ways: the music
	/// manager's mute flag, the Music cue volume (1 when on, 0 when off) and the saved MusicEnabled
	/// setting.
	/// </summary>
	private void onMusicClick () {
		if ( musicButton.IsOn ) {
			MusicManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume (AudioCue.CueType.Music, 1);
		} else {
			MusicManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume (AudioCue.CueType.Music, 0);
		}
		PlayerSaveDataManager.Instance.MusicEnabled = musicButton.IsOn;
	}

	/// <summary>
	/// Same pattern as music, but one toggle covers ambient audio plus the Effect, PitchEffect and
	/// UI cue volumes, all set to 1 or 0 together before SFXEnabled is saved.
	/// </summary>
	private void onSFXClick () {
		if ( sfxButton.IsOn ) {
			AmbientAudioManager.Instance.Mute = false;
			AudioManager.Instance.SetVolume (AudioCue.CueType.Effect, 1);
			AudioManager.Instance.SetVolume (AudioCue.CueType.PitchEffect, 1);
			AudioManager.Instance.SetVolume (AudioCue.CueType.UI, 1);
		} else {
			AmbientAudioManager.Instance.Mute = true;
			AudioManager.Instance.SetVolume (AudioCue.CueType.Effect, 0);
			AudioManager.Instance.SetVolume (AudioCue.CueType.PitchEffect, 0);
			AudioManager.Instance.SetVolume (AudioCue.CueType.UI, 0);
		}
		PlayerSaveDataManager.Instance.SFXEnabled = sfxButton.IsOn;
	}

	/// <summary>
	/// Polls every frame while active, so the notifications toggle follows NotificationManager
	/// rather than user clicks, and the saved PushNotificationsEnabled flag is rewritten each frame
	/// with the same value.
	/// </summary>
	public void Update () {

		if ( NotificationManager.Instance.NotificationsEnabled ) {
			notificationsButton.Toggle( true );
			SetNotificationsText( notificationsButton.IsOn );
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = true;
		} else {
			notificationsButton.Toggle( false );
			SetNotificationsText( false );
			PlayerSaveDataManager.Instance.PushNotificationsEnabled = false;
		}
	}

	private void onNotificationsClick () {

	}

	private void SetNotificationsText (bool enabled) {
		if ( enabled ) {
			notificationsText.color = onColor;
			notificationsText.text = Translator.Instance.Token("settings_push_notifications_enabled");
		} else {
			notificationsText.color = offColor;
			notificationsText.text = Translator.Instance.Token("settings_push_notifications_disabled");
		}

	}


	/// <summary>
	/// Builds the page path from the current language, e.g. a language of "fr" opens
	/// "Privacy/fr.html"; the viewer is activated before Open is called on it.
	/// </summary>
	public void OnPrivacyPolicyClick () {
		ppEulaViewer.gameObject.SetActive (true);
		ppEulaViewer.Open ("Privacy/" + Translator.Instance.Language + ".html");
	}

	public void OnEULAClick () {
		ppEulaViewer.gameObject.SetActive (true);
		ppEulaViewer.Open ("EULA/" + Translator.Instance.Language + ".html");
	}

}

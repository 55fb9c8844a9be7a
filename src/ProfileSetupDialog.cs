/*
 * Drives a profile setup screen that either hands off to the name generator dialog or restores an
 * existing profile from a code. The private CurrentState setter is the one place that opens one
 * prompt, closes the other three and toggles the back button; the click handlers and the restore
 * coroutine only assign it. Entering Restore subscribes to the restore panel's confirm and cancel
 * events, and whichever handler fires unsubscribes both before acting. A confirm packs the name
 * indices and profile ID into a user name, runs DataManager's restore, and lands on RestoreSuccess
 * or CodeInvalid.
 */
using System.Collections;
using UnityEngine;

public class ProfileSetupDialog : DialogController {

	private enum ProfileSetupState {
		Setup,
		Restore,
		CodeInvalid,
		RestoreSuccess,
	}

	public PromptController		SetupPrompt;
	public RestoreProgressPanel	RestorePrompt;
	public PromptController		CodeInvalidPrompt;
	public PromptController		RestoreSuccessPrompt;
	public GameObject			BackButton;

	private ProfileSetupState currentState;

	public override void Enter() {
		base.Enter();

		// RestorePrompt is initialised before the first state assignment, so the panel is ready
		// before the setter closes it.
		RestorePrompt.Init();

		CurrentState = ProfileSetupState.Setup;

		Entered();
	}

	public override void Exit( bool terminate ) {
		base.Exit( terminate );
		Exited();
	}

	public void OnSetupClick() {
		DialogManager.Instance.Hide( "ProfileSetupDialog" );
		DialogManager.Instance.Show( "NameGeneratorDialog" );
	}

	public void OnRestoreClick() {
		CurrentState = ProfileSetupState.Restore;
	}

	public void OnCodeInvalidClick() {
		CurrentState = ProfileSetupState.Restore;
	}

	public void OnRestoreSuccessClick() {
		DialogManager.Instance.Hide( "ProfileSetupDialog" );
		DialogManager.Instance.Show( "NameGeneratorDialog" );
	}

	public void OnBackClick() {
		// Only Setup and Restore react here; in CodeInvalid and RestoreSuccess the setter hides
		// the back button, and those states fall through the switch.
		switch( CurrentState ) {
		case ProfileSetupState.Setup:
			DialogManager.Instance.Hide( "ProfileSetupDialog" );
			break;
		case ProfileSetupState.Restore:
			CurrentState = ProfileSetupState.Setup;
			break;
		}
	}

	private ProfileSetupState CurrentState {
		get {
			return currentState;
		}
		set {
			switch( value ) {
			case ProfileSetupState.Setup:
				SetupPrompt.Open();
				RestorePrompt.Close();
				CodeInvalidPrompt.Close();
				RestoreSuccessPrompt.Close();
				BackButton.SetActive( true );
				break;
			case ProfileSetupState.Restore:
				SetupPrompt.Close();
				RestorePrompt.Open();
				CodeInvalidPrompt.Close();
				RestoreSuccessPrompt.Close();
				RestorePrompt.OnRestoreProgressConfirm	+= OnRestoreConfirm;
				RestorePrompt.OnRestoreProgressCancel	+= OnRestoreCancel;
				BackButton.SetActive( false );
				break;
			case ProfileSetupState.CodeInvalid:
				SetupPrompt.Close();
				RestorePrompt.Close();
				CodeInvalidPrompt.Open();
				RestoreSuccessPrompt.Close();
				BackButton.SetActive( false );
				break;
			case ProfileSetupState.RestoreSuccess:
				SetupPrompt.Close();
				RestorePrompt.Close();
				CodeInvalidPrompt.Close();
				RestoreSuccessPrompt.Open();
				BackButton.SetActive( false );
				break;
			}

			// The field is written after the prompts are switched, so while the switch runs the
			// getter still returns the previous state.
			currentState = value;
		}
	}

	private void OnRestoreCancel() {
		RestorePrompt.OnRestoreProgressConfirm -= OnRestoreConfirm;
		RestorePrompt.OnRestoreProgressCancel -= OnRestoreCancel;

		CurrentState = ProfileSetupState.Setup;
	}

	private void OnRestoreConfirm() {
		RestorePrompt.OnRestoreProgressConfirm	-= OnRestoreConfirm;
		RestorePrompt.OnRestoreProgressCancel	-= OnRestoreCancel;

		int		firstName	= RestorePrompt.GetFirstName();
		int		secondName	= RestorePrompt.GetSecondName();
		int		profileID	= RestorePrompt.GetProfileID();
		string	restoreCode	= RestorePrompt.GetRestoreCode();

		// The first name fills the low 16 bits and the second name the bits above, then "#" and
		// the profile ID follow; for example firstName 3, secondName 2 and profileID 57 give 3 |
		// 131072 = 131075, so "131075#57".
		string userName = ( firstName | ( secondName << 16 ) ) + "#" + profileID;

		StartCoroutine( Restore( userName, restoreCode ) );
	}

	private IEnumerator Restore( string userName, string restoreCode ) {
		DataManager.RestoreData restore = DataManager.Instance.TryRestoreData( userName, restoreCode );
		// Waits until the restore request finishes before its Error flag is read.
		yield return restore.Run();
		
		if( !restore.Error ) {
			CurrentState = ProfileSetupState.RestoreSuccess;
		} else {
			CurrentState = ProfileSetupState.CodeInvalid;
		}
	}
}

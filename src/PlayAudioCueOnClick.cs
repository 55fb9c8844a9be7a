using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only hooks a Button found on this same object at Start; without one, clicks play nothing.
/// </summary>
[AddComponentMenu("Audio/Play Audio Cue On Click")]
public class PlayAudioCueOnClick : MonoBehaviour {
	public string mAudioCue;
	private Button mButton;

	// Use this for initialization
	void Start() {
		// get button
		mButton = this.gameObject.GetComponent<Button>();

		// if you get one, add a listener for a button click
		if ( mButton != null ) {
			mButton.onClick.AddListener( ButtonClicked );
		}
	}

	/// <summary>
	/// Plays mAudioCue with a second argument of 0 through the shared AudioManager.
	/// </summary>
	private void ButtonClicked() {
		// play the audio cue
		AudioManager.Instance.PlayCue( mAudioCue, 0 );
	}
}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Fires on pointer down, before release, so the sound plays even if the press is cancelled.
/// </summary>
[AddComponentMenu("Audio/Play Audio Cue On Press")]
public class PlayAudioCueOnPress : MonoBehaviour, IPointerDownHandler {
	public string mAudioCue;

	// Use this for initialization
	void Start() {
		
	}

	// Pointer down event
	public void OnPointerDown( PointerEventData data ) {
		// play the audio cue
		AudioManager.Instance.PlayCue( mAudioCue, 0 );
	}
}

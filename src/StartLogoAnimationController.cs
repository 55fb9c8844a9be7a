/*
 * Exposes parameterless hooks that shake the camera, show the headline or burst flare and play the
 * start logo audio cue. Exit hides both flares again.
 */
using UnityEngine;
using UnityEngine.Events;

public class StartLogoAnimationController : MonoBehaviour {

	public void ShakeCamera() {
		CameraManager.Instance.PlayCameraImpact(true);
	}

	[SerializeField]
	private SpriteSheet whiteFire;

	public void PlayHeadlineFlare() {
		headlineFlare.SetActive(true);
	}

	public void PlayBurstFlare() {
		burstFlare.SetActive(true);
	}

	[SerializeField]
	private GameObject headlineFlare;

	[SerializeField]
	private GameObject burstFlare;

	public void PlaySFX() {
		AudioManager.Instance.PlayCue("Audio/Cues/StartLogo", 0, true);
	}
	public void Exit() {
		headlineFlare.SetActive(false);
		burstFlare.SetActive(false);
	}
}

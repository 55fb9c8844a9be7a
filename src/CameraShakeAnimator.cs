using UnityEngine;

/// <summary>
/// Helper class used to impart a camera impact from an impact animation event.
/// </summary>
public class CameraShakeAnimator : MonoBehaviour {

	public enum CameraShakeState {
		SHAKE_OFF = 0,
		SHAKE_LIGHT,
		SHAKE_HARD
	}
	public CameraShakeState		ShakeState;



	// Update is called once per frame
	void Update () {
		// The impact is requested every frame while the state is not off, so an animation must set
		// it back to off to stop the shaking.
		if ( ShakeState != CameraShakeState.SHAKE_OFF ) {
			CameraManager.Instance.PlayCameraImpact( ShakeState == CameraShakeState.SHAKE_HARD );
		}
	}
}

using UnityEngine;

/// <summary>
/// A static camera that looks top-down at the rest of the scene.
/// Orientation is assumed to be 0, 0, 0 for the camera's rotation.
/// The height of the camera is adjustable.
/// </summary>
public class TopDownCamera : BaseCamera {

	private float height;
	
	public TopDownCamera() {
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
		// Only the y component is kept, as the height.
		height = vParam1.y;
	}
}

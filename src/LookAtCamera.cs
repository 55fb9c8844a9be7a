using UnityEngine;

/// <summary>
/// A static camera that looks at a given point.  The camera will either directly
/// target the position of target0, or towards a static input position.
/// </summary>
public class LookAtCamera : BaseCamera {

	private Vector3	mPos;
	private Vector3 mAt;
	private bool	mUseAt;

	public LookAtCamera() {
	}

	/// <summary>
	/// Set the parameters that will drive the camera's movement.
	/// </summary>
	/// <param name="vParam1">
	/// The first parameter for the camera, corresponds to a position value (x, y, z)
	/// that the camera will be located at.
	/// </param>
	/// <param name="vParam2">
	/// The second parameter for the camera, corresponds to a target position value
	/// that the camera will constantly target.  If the position is empty (0, 0, 0), the camera
	/// will instead target target0.
	/// </param>
	public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
		mPos = vParam1;
		mAt = vParam2;

		// A target of about zero on all axes is the flag for "follow target0", so a look point at
		// the world origin cannot be used.
		if ( Mathf.Abs( mAt.x ) > 0.001f || Mathf.Abs( mAt.y ) > 0.001f || Mathf.Abs( mAt.z ) > 0.001f ) {
			mUseAt = true;
		}
		else {
			mUseAt = false;
		}
	}

	/// <summary>
	/// Get the position and target of the camera.
	/// </summary>
	/// <param name="dTime">
	/// delta time between frames, used to keep the camera movement independent
	/// of frame rate.
	/// </param>
	/// <param name="pos">
	/// Vector3 that will be filled with the camera's position.
	/// </param>
	/// <param name="rotation">
	/// Quaternion that will be filled with the camera's rotation
	/// </param>
	/// <param name="roll">The roll for the camera.</param>
	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) {
		Vector3 at;
		if ( mUseAt ) {
			at = mAt;
		}
		else {
			at = mTarget0.position;
		}

		pos = mPos;
		roll = mRoll;

		// Looking from a point at itself gives no direction, so the target is nudged along +z to
		// keep the rotation defined.
		if ( pos == at ) {
			at.z += 1.0f;
		}

		rotation = ConvertAtToQuaternion( pos, at );
	}
}

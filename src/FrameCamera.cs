using UnityEngine;

/// <summary>
/// Camera that follows a fixed distance from the midpoint between two points.
/// The camera's spring functions are simulated, rather than using Unity's
/// built-in spring, to mantain frame rate independence between players.
/// </summary>
public class FrameCamera : BaseCamera {

	private float	mDistVelocity;
	private float	mCurrentDist;
	private float 	mTargetDist;
	private float	mCurrentRotation;
	private float	mAngularVelocity;
	
	private float	mDistSpringK = 30.0f;
	private float	mDistSpringDamp = 15.0f;

	private float	mAngularSpringK = 10.0f;
	private float	mAngularSpringDamp = 5.0f;

	public FrameCamera() {
	}

	/// <summary>
	/// Set the parameters that will drive the camera's movement.
	/// </summary>
	/// <param name="vParam1">
	/// The first parameter for the camera (unused for this type of camera).
	/// </param>
	/// <param name="vParam2">
	/// The second parameter for the camera (unused for this type of camera).
	/// </param>
	public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
		Vector3 center = Vector3.zero;
		Vector3 fromOneToTwo = Vector3.zero;
		float dist = 0.0f;
		GetCenter( ref center, ref fromOneToTwo, ref dist );
		Vector3 camDir = GetCameraVec( center );

		// Rotation and distance are seeded here, and velocities start from rest on each call.
		mCurrentRotation = GetVectorAngleOld( camDir );
		mTargetDist = CalculateCameraDistBasedOnTargetSeparation( dist );
		mCurrentDist = mTargetDist;
		mDistVelocity = 0.0f;
		mAngularVelocity = 0.0f;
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
		Vector3 center = Vector3.zero;
		Vector3 fromOneToTwo = Vector3.zero;
		float dist = 0.0f;
		GetCenter( ref center, ref fromOneToTwo, ref dist );
		
		// The wanted distance grows with the players' separation, so both stay in frame.
		mTargetDist = CalculateCameraDistBasedOnTargetSeparation( dist );
		
		UpdateDist( dTime, center );
		UpdateRotation( dTime, center, fromOneToTwo );
		
		Vector3 camDir = GetRotatedVector( mCurrentRotation );
		
		pos = center + camDir * mCurrentDist;
		// Height uses target0 only, one unit above it or one unit above the ground.
		pos.y = Mathf.Max( mTarget0.position.y + 1.0f, ArenaManager.Instance.GetGroundYValueAtLocation( pos ) + 1.0f );
		
		Vector3 at = center;
		roll = mRoll;
		rotation = ConvertAtToQuaternion( pos, at );
	}

	/// <summary>
	/// Update the distance from the camera to the focal point of the camera.
	/// </summary>
	/// <param name="dTime">
	/// Delta time between renders, used to keep movement smooth.
	/// </param>
	/// <param name="center">The focal point of the camera.</param>
	private void UpdateDist(float dTime, Vector3 center) {
		Vector3 camPos = Vector3.zero, camDir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref camDir );
		
		float dX = ( camPos.x - center.x );
		float dZ = ( camPos.z - center.z );
		
		// Like the follow camera, the spring error uses the live camera distance from the
		// midpoint, not mCurrentDist.
		float thrust = mDistSpringK * ( mTargetDist - Mathf.Sqrt( ( dX * dX ) + ( dZ * dZ ) ) ) - mDistVelocity * mDistSpringDamp;
		mCurrentDist += ( mDistVelocity * dTime );
		mDistVelocity += ( thrust * dTime );
	}

	/// <summary>
	/// Update the camera's angle around a target point.
	/// </summary>
	/// <param name="dTime">
	/// Delta time between renders, used to keep movement smooth.
	/// </param>
	/// <param name="center">The focal point of the camera.</param>
	/// <param name="fromOneToTwo">The movement vector between the two targets.</param>
	private void UpdateRotation(float dTime, Vector3 center, Vector3 fromOneToTwo) {
		Vector3 targetDir = Vector3.zero, camDir = Vector3.zero;
		
		if ( GetTargetAndCameraVectors( ref targetDir, ref camDir, center, fromOneToTwo ) ) {
			mCurrentRotation = GetVectorAngleOld( camDir );
			float heading = GetVectorAngleOld( targetDir );
			float difference = heading - mCurrentRotation;
			
			// Wrapping into -180..180 keeps the orbit turning the shorter way around.
			if ( difference > 180.0f ) {
				difference -= 360.0f;
			}
			else if ( difference < -180.0f ) {
				difference = 360.0f + difference;
			}
			
			float thrust = mAngularSpringK * ( difference ) - mAngularVelocity * mAngularSpringDamp;
			mCurrentRotation = ClampRotation(mCurrentRotation + (mAngularVelocity * dTime));
			mAngularVelocity += ( thrust * dTime );
		}
		else {
			float thrust = -1.0f * ( mAngularVelocity * mAngularSpringDamp );
			mCurrentRotation = ClampRotation(mCurrentRotation + (mAngularVelocity * dTime));
			mAngularVelocity += ( thrust * dTime );
		}
	}

	/// <summary>
	/// Gets the vectors of the movement for the character's target and their camera vector.
	/// </summary>
	/// <returns>
	/// true if the target is moving, false if they are stationary.
	/// </returns>
	/// <param name="target">Target.</param>
	/// <param name="camera">Camera.</param>
	/// <param name="center">The focal point of the camera.</param>
	/// <param name="fromOneToTwo">The movement vector between the two targets.</param>
	private bool GetTargetAndCameraVectors(ref Vector3 target, ref Vector3 camera, Vector3 center, Vector3 fromOneToTwo) {
		camera = GetCameraVec( center );

		// Rotating the separation direction 90 degrees in the ground plane gives a heading
		// perpendicular to the line between the players, a side-on view.
		target.x = fromOneToTwo.z;
		target.y = 0.0f;
		target.z = -fromOneToTwo.x;

		float dot = ( camera.x * target.x + camera.z * target.z );

		// The perpendicular is flipped to the camera's side, so the camera never swings across to
		// the far side.
		if ( dot < 0.0f ) {
			target = target * -1.0f;
		}

		// When the camera is already almost perpendicular, the method reports no target. Rotation
		// then only damps, which avoids jitter from tiny corrections.
		if ( dot > 0.999f || dot < -0.999f ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gets a normalized vector given an angle in degress (0-360).
	/// </summary>
	/// <returns>
	/// The normalized vector.
	/// </returns>
	/// <param name="angle">The angle, in degrees (0.0 is (1, 0, 0))</param>
	private Vector3 GetRotatedVector(float angle) {
		return new Vector3( Mathf.Cos( angle * Mathf.Deg2Rad ), 0.0f, Mathf.Sin( angle * Mathf.Deg2Rad ) );
	}

	/// <summary>
	/// Clamps the angle of a vector between to 0-360 degrees.
	/// </summary>
	/// <returns>
	/// The clamped angle.
	/// </returns>
	/// <param name="angle">The angle, in degrees.</param>
	private float ClampRotation(float angle) {
		while ( angle >= 360.0f ) {
			angle -= 360.0f;
		}
		while ( angle < 0.0f ) {
			angle += 360.0f;
		}

		return angle;
	}

	/// <summary>
	/// Gets the midpoint and vector between two targets.
	/// </summary>
	/// <param name="center">Center.</param>
	/// <param name="fromOneToTwo">From one to two.</param>
	/// <param name="dist">Dist.</param>
	void GetCenter(ref Vector3 center, ref Vector3 fromOneToTwo, ref float dist) {
		fromOneToTwo = mTarget1.position - mTarget0.position;
		fromOneToTwo.y = 0.0f;
		// If the targets share an x/z position, dist is 0 and invDist is infinite, which makes the
		// center NaN.
		dist = Mathf.Sqrt( fromOneToTwo.x * fromOneToTwo.x + fromOneToTwo.z * fromOneToTwo.z );
		float invDist = 1.0f / dist;
		fromOneToTwo.x *= invDist;
		fromOneToTwo.z *= invDist;
		
		center.x = mTarget0.position.x + fromOneToTwo.x * dist * 0.5f;
		// The center sits at ground level, y = 0, regardless of the targets' heights.
		center.y = 0.0f;
		center.z = mTarget0.position.z + fromOneToTwo.z * dist * 0.5f;
	}

	/// <summary>
	/// Calculates the distance the camera needs to base focus on the midpoint of
	/// two targets, based on the field of view.
	/// </summary>
	/// <param name="separation">Separation.</param>
	private float CalculateCameraDistBasedOnTargetSeparation( float separation ) {
		float fov = CameraManager.Instance.GetCameraFOV();
		// Separation divided by tan(fov) sets the distance, with a floor of 3. For example,
		// separation 4 at fov 45 gives 4 / 1 = 4.
		return Mathf.Max( 3.0f, separation / Mathf.Tan( fov * Mathf.Deg2Rad ) );
	}
}

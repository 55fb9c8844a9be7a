using UnityEngine;

/// <summary>
/// Camera that follows behind the player, adhering to a fixed distance.
/// The camera's spring functions are simulated, rather than using Unity's
/// built-in spring, to mantain frame rate independence between players.
/// </summary>
public class FollowBehindCamera : BaseCamera {

	private float	mDistVelocity;
	private float	mCurrentDist;
	private Vector3 mLastTargetPos;
	private float	mCurrentRotation;
	private float	mAngularVelocity;
	
	private float	mDistSpringK = 30.0f;
	private float	mDistSpringDamp = 15.0f;
	private float	mTargetDist = 4.0f;
	private float	mAboveDist = 3.0f;
	
	private float	mAngularSpringK = 10.0f;
	private float	mAngularSpringDamp = 5.0f;

	public FollowBehindCamera() {
	}

	/// <summary>
	/// Set the parameters that will drive the camera's movement.
	/// </summary>
	/// <param name="vParam1">
	/// The first parameter for the camera, corresponds to the distance (x) and height (y)
	/// that the camera will follow from either the position of target0 or the target0/target1
	/// midpoint (dependending on the type of camera).
	/// </param>
	/// <param name="vParam2">
	/// The second parameter for the camera (unused for this type of camera).
	/// </param>
	public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
		// Only x and y of vParam1 are read; x is the horizontal follow distance and y the height
		// above target0.
		mTargetDist = vParam1.x;
		mAboveDist = vParam1.y;

		// Seeding the last position stops the first frame from reading a large bogus movement
		// delta from a stale value.
		mLastTargetPos = mTarget0.position;

		Vector3 camPos = Vector3.zero, camDir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref camDir );
		camDir.y = 0.0f;
		camDir.Normalize();
		// Flipping the look direction gives the direction from the target back toward the camera,
		// which is what the rotation angle measures.
		camDir *= -1.0f;

		float dX = ( camPos.x - mTarget0.position.x );
		float dZ = ( camPos.z - mTarget0.position.z );

		// Starting from the camera's present ground-plane distance lets the spring ease in from
		// wherever the previous camera left off, with no jump.
		mCurrentDist = Mathf.Sqrt( dX * dX + dZ * dZ );
		mDistVelocity = 0.0f;

		mCurrentRotation = GetVectorAngle( camDir );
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
		UpdateDist( dTime );
		UpdateRotation( dTime );

		Vector3 camDir = GetRotatedVector( mCurrentRotation );

		pos = ( mTarget0.position + ( camDir * mCurrentDist ) );
		// The camera never drops below target height plus mAboveDist, nor within 0.025 of the
		// ground under it.
		pos.y = Mathf.Max( mTarget0.position.y + mAboveDist, ArenaManager.Instance.GetGroundYValueAtLocation( pos ) + 0.025f );
		
		Vector3 at	= mTarget0.position;
		// This must run after the position is computed, because the next frame's movement delta is
		// measured against it.
		mLastTargetPos = mTarget0.position;

		roll		= mRoll;
		rotation	= ConvertAtToQuaternion( pos, at );
	}

	/// <summary>
	/// Update the distance from the camera to the focal point of the camera.
	/// </summary>
	/// <param name="dTime">
	/// Delta time between renders, used to keep movement smooth.
	/// </param>
	private void UpdateDist(float dTime) {
		Vector3 camPos = Vector3.zero, camDir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref camDir );
		
		float dX = ( camPos.x - mTarget0.position.x );
		float dZ = ( camPos.z - mTarget0.position.z );

		// The spring compares against the live camera distance rather than mCurrentDist. With
		// K=30, target 4 and distance 3, thrust starts at 30.
		float thrust = mDistSpringK * ( mTargetDist - Mathf.Sqrt( ( dX * dX ) + ( dZ * dZ ) ) ) - mDistVelocity * mDistSpringDamp;
		// Position is advanced with the old velocity before the velocity is updated (explicit
		// Euler), so a very large dTime can overshoot.
		mCurrentDist += ( mDistVelocity * dTime );
		mDistVelocity += ( thrust * dTime );
	}

	/// <summary>
	/// Update the camera's angle around a target point.
	/// </summary>
	/// <param name="dTime">
	/// Delta time between renders, used to keep movement smooth.
	/// </param>
	private void	UpdateRotation(float dTime) {
		Vector3 targetDir = Vector3.zero, camDir = Vector3.zero;

		if ( GetTargetAndCameraVectors( ref targetDir, ref camDir ) ) {
			// The angle is re-read from the live camera each frame, so the spring always starts
			// from the rendered heading.
			mCurrentRotation = GetVectorAngle( camDir );
			float heading = GetVectorAngle( targetDir );
			float difference = heading - mCurrentRotation;
			
			// Wrapping the difference into -180..180 makes the camera turn the short way. For
			// example, 350 minus 10 becomes -20, not 340.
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
			// With no movement to chase, only damping acts, so any angular velocity decays toward
			// zero.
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
	private bool GetTargetAndCameraVectors(ref Vector3 target, ref Vector3 camera) {
		target = mTarget0.position - mLastTargetPos;
		target.y = 0;
		float speed = target.magnitude;

		if ( speed > 0.001f ) {
			// Dividing by the negative speed normalizes the vector and reverses it, so it points
			// behind the direction of travel.
			float f = -1.0f / speed;
			target = target * f;

			Vector3 camPos = Vector3.zero;
			CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref camera );
			
			camera.y = 0.0f;
			camera.Normalize();
			camera = camera * -1.0f;
			return true;
		}
		else {
			Vector3 camPos = Vector3.zero;
			// When the target is stationary, both outputs are the current camera-to-target
			// direction, so the heading error is zero.
			CameraManager.Instance.GetCameraPosAndAtDir( ref camPos, ref target );

			target.y = 0.0f;
			target.Normalize();
			target = target * -1.0f;

			camera = target;
		}

		return false;
	}

	/// <summary>
	/// Retrieves the angle of a direction vector.
	/// </summary>
	/// <returns>
	/// The vector angle.
	/// </returns>
	/// <param name="vec">The direction.</param>
	private float GetVectorAngle(Vector3 vec) {
		// Acos assumes vec.x is within -1..1, so the input must be normalized. A negative z maps
		// the angle to 180..360; Rad2Deg converts radians to degrees.
		float angle = Mathf.Acos( vec.x ) * Mathf.Rad2Deg;

		if ( vec.z < 0 ) {
			angle = 360 - angle;
		}

		return angle;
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
		// Loops rather than a modulo; each frame's step is small, so one pass is typical.
		while ( angle >= 360.0f ) {
			angle -= 360.0f;
		}
		while ( angle < 0.0f ) {
			angle += 360.0f;
		}

		return angle;
	}
	
}

using UnityEngine;

/// <summary>
/// Camera that follows directly behind the player, adhering to a fixed distance.
/// The camera's spring functions are simulated, rather than using Unity's
/// built-in spring, to mantain frame rate independence between players.
/// </summary>
public class FollowCamera : BaseCamera {

	private Vector3 mVel;
	
	//These vars control how the camera behaves.
	private float mSpringK = 40.0f;
	private float mSpringDamp = 15.0f;
	private float mTargetDist = 4.0f;
	private float mAboveDist = 3.0f;
	
	public FollowCamera()
	{
	}
	
	public override void SetParams( Vector3 vParam1, Vector3 vParam2 )
	{
		mTargetDist = vParam1.x;
		mAboveDist = vParam1.y;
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
		Vector3 toPos = mTarget0.position;
		
		// This camera keeps no position of its own; it starts each frame from the current camera
		// transform.
		pos = mCamera.position;
		Vector3 distToTarg = toPos - pos;
		
		float distToTargNorm = Mathf.Sqrt( distToTarg.x * distToTarg.x + distToTarg.z * distToTarg.z );
		
		// When the camera is horizontally on top of the target, the direction is undefined, so it
		// returns early. rotation and roll are left unchanged.
		if ( distToTargNorm < 0.001f )
		{
			//Just get out - they are too close together
			CameraManager.Instance.GetCameraPosAndAtDir( ref pos, ref toPos );
			toPos += pos;
			return;
		}
		
		float invDistNorm = 1.0f / distToTargNorm;
		distToTarg.x *= invDistNorm;
		distToTarg.z *= invDistNorm;
		
		//This is a spring function
		Vector3 thrust = distToTarg * ( mSpringK * ( distToTargNorm - mTargetDist ) ) - mVel * mSpringDamp;

		pos = pos + mVel * dTime;
		mVel += thrust * dTime;
		
		// Height is clamped to target y plus mAboveDist, or 0.025 above the ground, whichever is
		// higher.
		pos.y = Mathf.Max( toPos.y + mAboveDist, ArenaManager.Instance.GetGroundYValueAtLocation( pos ) + 0.025f );
		
		roll = mRoll;
		rotation = ConvertAtToQuaternion( pos, toPos );
	}
}

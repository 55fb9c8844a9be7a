using UnityEngine;

/// <summary>
/// A camera that orbits a target at a given angle and fixed height.
/// </summary>
public class HighOrbitCamera : BaseCamera {

	private float 		mAngle = 0.0f;

	private float		mRadius = 3.0f;
	private float		mHeight = 1.0f;

	private float 		mSpeed = 1.0f;
	private float		mZoomSpeed = 0.0f;
	private float		mHeightAdjustSpeed = 0.0f;

	private Transform	mTransform;
	private bool		mClamp = false;

	public HighOrbitCamera() {
		// Each instance creates its own scene GameObject, only to turn the yaw into a forward
		// vector.
		mTransform =  new GameObject( "OrbitCamTransform" ).transform;
	}

	/// <summary>
	/// Set the parameters that will drive the camera's movement.
	/// </summary>
	/// <param name="vParam1">
	/// The first parameter for the camera, corresponds to the angle (x), 
	/// radius (y) and height (z) from the target.
	/// </param>
	/// <param name="vParam2">
	/// The second parameter for the camera, corresponds to the speed of rotation (x),
	/// the zoom speed (y) and the height adjust speed (z).
	/// </param>
	public override void SetParams( Vector3 vParam1, Vector3 vParam2 ) {
		mAngle	= vParam1.x;
		mRadius	= vParam1.y;
		mHeight	= vParam1.z;

		// vParam2.x is in turns per second; multiplying by 360 gives degrees per second.
		mSpeed	= vParam2.x * 360.0f;
		mZoomSpeed = vParam2.y;
		mHeightAdjustSpeed = vParam2.z;

		mClamp = false;

		// A negative angle means "start from where the camera is now", using the camera's present
		// bearing to the target.
		if ( mAngle < -0.001f ) {
			Vector3 toAt = GetCameraVec( mTarget0.position ) * -1.0f;
			mAngle = GetVectorAngle( toAt );
		}

		// Radius and height only change, and get clamped, when a zoom or height speed is actually
		// set.
		if ( Mathf.Abs( mZoomSpeed ) > 0.0001f || Mathf.Abs( mHeightAdjustSpeed ) > 0.0001f ) {
			mClamp = true;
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
		
		// The angle decreases over time and is only wrapped on the negative side, so a negative
		// speed lets it grow unbounded.
		mAngle -= dTime * mSpeed;
		while ( mAngle <= -360 ) {
			mAngle += 360.0f;
		}

		if ( mClamp ) {
			mRadius += mZoomSpeed * dTime;
			mHeight += mHeightAdjustSpeed * dTime;

			mRadius = Mathf.Clamp( mRadius, 0.0f, 8.0f );
			mHeight = Mathf.Clamp( mHeight, 0.0f, 8.0f );
		}
		
		Quaternion q = new Quaternion();
		q.eulerAngles = new Vector3( 0.0f, mAngle, 0.0f );
		
		mTransform.rotation = q;
		Matrix4x4 mat = mTransform.localToWorldMatrix;
		
		// The third matrix column is the rotated forward axis, so the camera sits mRadius behind
		// the target along it.
		Vector3 from = new Vector3( mat.m02, mat.m12, mat.m22 );
		
		pos = mTarget0.position - from * mRadius;
		pos.y += mHeight;

		float groundHeight = ArenaManager.Instance.GetGroundYValueAtLocation( pos );
		// The camera is kept at least 0.5 above the ground under it.
		pos.y = Mathf.Max( groundHeight + 0.5f, pos.y );

		Vector3 at = mTarget0.position;
		roll = mRoll;
		rotation = ConvertAtToQuaternion( pos, at );
	}
}

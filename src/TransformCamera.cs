using UnityEngine;

/// <summary>
/// Manually tranform the main camera to a position that is lerped from one frame to next,
/// using Unitys Lerp functions.  This allows for un-eased camera motion that is not much
/// capable of using the spring functions used in other camera types.
/// </summary>
public class TransformCamera : BaseCamera {

	public enum LerpType {
		LINEAR = 0,
		EASEIN,
		EASEOUT,
		EASEINOUT
	}

	private Vector3		mPos;
	private Quaternion 	mRot;
	private float		mFOV;

	private Vector3		mStartPos;
	private Vector3		mEndPos;
	private Quaternion	mStartRot;
	private Quaternion	mEndRot;
	private float		mStartFOV;
	private float		mEndFOV;

	private Quaternion	mXRot;
	private Quaternion	mYRot;
	private Quaternion	mZRot;

	private float		mMoveDuration;
	private float		mMoveTime;

	private LerpType 	mLerpType;

	public TransformCamera() {
	}

	/// <summary>
	/// Set the parameters that will drive the camera's movement.
	/// </summary>
	/// <param name="vParam1">
	/// The first parameter for the camera, corresponds to the position
	/// (x, y, z) that the camera will be located at.
	/// </param>
	/// <param name="vParam2">
	/// The second parameter for the camera, corresponds to the euler angles
	/// (x, y, z, in degrees) that the camera will be directed towards.
	/// </param>
	public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
		mPos = vParam1;
		ConvertEulerToQuaternion( ref mRot, vParam2 );
		mMoveDuration = 0.0f;
		mMoveTime = 0.0f;
		// Each SetParams resets the FOV to 50 and cancels any move in progress.
		mFOV = 50.0f;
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
		// A duration of zero means no move is active, so the stored pose is returned unchanged.
		if ( mMoveDuration > 0.0001f ) {
			mMoveTime += dTime;
			if ( mMoveTime >= mMoveDuration ) {
				mPos = mEndPos;
				mRot = mEndRot;
				mFOV = mEndFOV;
				// Snapping to the end values on the final step means the move lands exactly on its
				// target.
				mMoveDuration = 0.0f;
			}
			else {
				float f = mMoveTime / mMoveDuration;
				if ( mLerpType == LerpType.EASEIN ) {
					float halfPI = Mathf.PI * 0.5f;
					// Ease-in is sin(-π/2 + fπ/2) + 1, which starts slowly. f = 0.5 gives about
					// 0.29.
					f = Mathf.Sin( -halfPI + f * halfPI ) + 1.0f;
				}
				else if ( mLerpType == LerpType.EASEOUT ) {
					float halfPI = Mathf.PI * 0.5f;
					f = Mathf.Sin( f * halfPI );
				}
				else if ( mLerpType == LerpType.EASEINOUT ) {
					float halfPI = Mathf.PI * 0.5f;
					// Ease-in-out follows a half cosine. f = 0.25 gives about 0.15, and f = 0.5
					// gives 0.5.
					f = Mathf.Sin( -halfPI + f * Mathf.PI ) * 0.5f + 0.5f;
				}

				mPos = Vector3.Lerp( mStartPos, mEndPos, f );
				mRot = Quaternion.Lerp( mStartRot, mEndRot, f );

				// Squaring the weight changes the FOV slowly at the start when widening. When
				// narrowing, squaring 1-f makes it change fast at the start and settle at the end.
				if ( mStartFOV < mEndFOV ) {
					f *= f;
					mFOV = Mathf.Lerp( mStartFOV, mEndFOV, f );
				}
				else {
					f = 1.0f - f;
					f *= f;
					mFOV = Mathf.Lerp( mEndFOV, mStartFOV, f );
				}
			}			
		}

		pos = mPos;
		roll = mRoll;
		rotation = mRot;
	}

	/// <summary>
	/// Move the camera to a given position/rotation/fov over a given time with a 
	/// given lerp function.
	/// </summary>
	/// <param name="pos">the target position for the camera</param>
	/// <param name="rot">the target rotation for the camera</param>
	/// <param name="FOV">the target field of view for the camera</param>
	/// <param name="length">the amount of time to get to the target</param>
	/// <param name="lerpType">the lerp function to use</param>
	public void MoveCamera(Vector3 pos, Vector3 rot, float FOV, float length, LerpType lerpType) {
		// A near-zero length applies the pose at once and cancels any move in progress.
		if ( length <= 0.0001f ) {
			mPos = pos;
			ConvertEulerToQuaternion( ref mRot, rot );
			mFOV = FOV;
			mMoveDuration = 0.0f;
		}
		else {
			// The move starts from the current pose, including a pose partway through a previous
			// move.
			mStartPos = mPos;
			mStartRot = mRot;
			mStartFOV = mFOV;

			mEndPos = pos;
			ConvertEulerToQuaternion( ref mEndRot, rot );
			mEndFOV = FOV;

			mMoveDuration = length;
			mMoveTime = 0.0f;
			mLerpType = lerpType;
		}
	}

	/// <summary>
	/// Move the camera to a given position/rotation/fov over a given time with a 
	/// given lerp function.
	/// </summary>
	/// <param name="pos">the target position for the camera</param>
	/// <param name="rot">the target quaternion for the camera</param>
	/// <param name="FOV">the target field of view for the camera</param>
	/// <param name="length">the amount of time to get to the target</param>
	/// <param name="lerpType">the lerp function to use</param>
	public void MoveCamera(Vector3 pos, Quaternion rot, float FOV, float length, LerpType lerpType) {
		if ( length <= 0.0001f ) {
			mPos = pos;
			mRot = rot;
			mFOV = FOV;
			mMoveDuration = 0.0f;
		}
		else {
			mStartPos = mPos;
			mStartRot = mRot;
			mStartFOV = mFOV;
			
			mEndPos = pos;
			mEndRot = rot;
			mEndFOV = FOV;
			
			mMoveDuration = length;
			mMoveTime = 0.0f;
			mLerpType = lerpType;
		}
	}

	/// <summary>
	/// Converts a given euler angle to a quaternion.
	/// </summary>
	/// <param name="rot">the quaternion to be filled with the euler angle</param>
	/// <param name="euler">the euler angle</param>
	private void ConvertEulerToQuaternion(ref Quaternion rot, Vector3 euler) {
		Quaternion xRot = Quaternion.AngleAxis( euler.x, Vector3.right );
		Quaternion yRot = Quaternion.AngleAxis( euler.y, Vector3.up );
		Quaternion zRot = Quaternion.AngleAxis( euler.z, Vector3.forward );

		// The order z*y*x applies x first, then y, then z, to the vector being rotated.
		rot = zRot * yRot * xRot;
	}
}

/*
 * Base for camera modes: it stores the camera transform, a mode tag, two targets and a roll value,
 * and its virtual hooks do nothing or return a default here. Its helpers write a pose onto the
 * camera, with roll folded in as a rotation about X composed on the left, blend between two poses,
 * and turn the live camera position from CameraManager into a flat direction or heading.
 */
using UnityEngine;

public class BaseCamera
{
	public enum CameraType
	{
		FOLLOW = 0,
		FOLLOWBEHIND = 1,
		LOOKAT = 2,
		ORBIT = 3,
		CIRCLE = 4,
		FRAME = 5,
		FIRSTPERSON = 6,
		TOPDOWN = 7,
		TRANSFORM = 8,
		FLYBY = 9,
		CONSTRAINTFOLLOW = 10,
		HIGH_ORBIT = 11,
		COPYCAMERA = 12,
		NUMTYPES = 13
	}

	public const float kDefaultFOV = 50f;

	private CameraType mType;

	protected Transform mTarget0;

	protected Transform mTarget1;

	protected Transform mCamera;

	protected float mRoll;

	public BaseCamera mNext;

	public CameraType GetCameraType()
	{
		return mType;
	}

	/// <summary>
	/// SetCamera must run before any of the Set or Blend helpers, since they all write to mCamera.
	/// </summary>
	public virtual void SetCamera(Transform camera, CameraType type)
	{
		mCamera = camera;
		mType = type;
	}

	public virtual void SetTargets(Transform target0, Transform target1)
	{
		mTarget0 = target0;
		mTarget1 = target1;
	}

	public virtual void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
	}

	public virtual void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
	}

	public virtual float GetFOV()
	{
		// Scales 50 degrees by 4:3 over the screen aspect: at 4:3 it returns 50, and at 16:9 it
		// returns 1.3333/1.7778*50 = 37.5.
		return 1.3333334f / ((float)Screen.width / (float)Screen.height) * 50f;
	}

	public void SetPositionAndRotationDirectly(Vector3 pos, Quaternion rotation, float roll)
	{
		Quaternion quaternion = new Quaternion();
		quaternion.eulerAngles = new Vector3(roll, 0f, 0f);
		mCamera.transform.position = pos;
		mCamera.transform.rotation = quaternion * rotation;
	}

	public void SetPositionAndRotation(Vector3 pos, Quaternion rotation, float roll, ref Quaternion rRotation)
	{
		Quaternion quaternion = new Quaternion();
		quaternion.eulerAngles = new Vector3(roll, 0f, 0f);
		rRotation = quaternion * rotation;
		mCamera.transform.position = pos;
		mCamera.transform.rotation = rRotation;
	}

	public void SetRollValue(float x)
	{
		mRoll = x;
	}

	public void BlendToPositionAndRotation(Vector3 pos0, Quaternion rot0, float roll0, Vector3 pos1, Quaternion rot1, float roll1, float blend, ref Vector3 rPos, ref Quaternion rRot, ref float rRoll)
	{
		Quaternion roll0Rotation = new Quaternion();
		roll0Rotation.eulerAngles = new Vector3(roll0, 0f, 0f);
		Quaternion roll1Rotation = new Quaternion();
		roll1Rotation.eulerAngles = new Vector3(roll1, 0f, 0f);
		Vector3 offset = pos1 - pos0;
		// Position moves linearly and rotation is a normalized Lerp between the two rolled
		// rotations, so blend 0 gives pose 0 and blend 1 gives pose 1.
		rRot = Quaternion.Lerp(roll0Rotation * rot0, roll1Rotation * rot1, blend);
		rPos = pos0 + offset * blend;
		mCamera.transform.position = rPos;
		mCamera.transform.rotation = rRot;
	}

	protected Vector3 GetCameraVec(Vector3 center)
	{
		Vector3 pos = Vector3.zero;
		Vector3 dir = Vector3.zero;
		CameraManager.Instance.GetCameraPosAndAtDir(ref pos, ref dir);
		// Only the camera's height is zeroed; center is used as given.
		pos.y = 0f;
		Vector3 normalized = (pos - center).normalized;
		return normalized;
	}

	protected float GetVectorAngle(Vector3 vec)
	{
		// Heading measured from +Z toward +X, in -180..180; (1,0,0) gives 90.
		return Mathf.Atan2(vec.x, vec.z) * Mathf.Rad2Deg;
	}

	protected float GetVectorAngleOld(Vector3 vec)
	{
		// Measured from +X and needs a unit vector; the z sign picks the far half of the circle,
		// so (0,0,-1) gives 360 - 90 = 270.
		float angle = Mathf.Acos(vec.x) * Mathf.Rad2Deg;
		if (vec.z < 0f)
		{
			angle = 360f - angle;
		}
		return angle;
	}

	protected Quaternion ConvertAtToQuaternion(Vector3 pos, Vector3 at)
	{
		Vector3 forward = at - pos;
		Quaternion quaternion = new Quaternion();
		quaternion.SetLookRotation(forward.normalized, Vector3.up);
		return quaternion;
	}
}

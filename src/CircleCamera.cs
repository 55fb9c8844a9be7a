/*
 * Orbits the camera around its first target at a set radius and at a height above the arena
 * ground, turning at a constant rate. It looks along the circle's tangent, tilted inward or
 * outward by a forward angle. SetParams loads start angle, radius, height and speed. Each
 * GetPositionAndRotation call advances the angle and rebuilds the pose through the static helper.
 */
using UnityEngine;

public class CircleCamera : BaseCamera
{
	private float mRadius = 3.0f;
	private float mHeight = 1.0f;
	private float mSpeed = 1.0f;
    private float mForwardAngle = -0.25f;

    private float mAngle = 0;

	private Transform mTransform; 

	public CircleCamera()
	{
		mTransform = (new GameObject("CircleCamTransform")).transform;
    }
	

	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		mAngle = vParam1.x;
		mRadius = vParam1.y;
		mHeight = vParam1.z;
		// vParam2.x is in turns per second, and multiplying by 360 gives degrees per second. For
		// example, 0.5 means one full circle every two seconds.
		mSpeed = vParam2.x * 360.0f;
	}
	
	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
	{
		mAngle += dTime * mSpeed;
		while (mAngle >= 360.0f)
		{
			mAngle -= 360.0f;
		}


        Vector3 at = Vector3.zero;
        GetPositionAndLookAt(mTarget0.position, mHeight, mAngle, mForwardAngle, mRadius, ref pos, ref at);
        rotation = ConvertAtToQuaternion(pos, at);

		roll = mRoll;
	}

    // Sets the position and at position of a circlecam looking at CENTER with a given RADIUS and VERTICAL POSITION (height)
    public static void GetPositionAndLookAt(Vector3 center, float height, float angle, float forwardAngle, float radius, ref Vector3 pos, ref Vector3 at)
    {
        Quaternion rotation = new Quaternion();
        rotation.eulerAngles = new Vector3(0.0f, angle, 0.0f);

        Matrix4x4 m = new Matrix4x4();
        m.SetTRS(Vector3.zero, rotation, Vector3.one);

        // The third row of this yaw-only matrix is (-sin a, 0, cos a), the horizontal direction
        // from the centre out to the camera. At angle 0 it is (0, 0, 1).
        Vector3 dirToCamera = new Vector3(m.m20, m.m21, m.m22);

        pos = center + dirToCamera * radius;
       // Height is measured from the arena ground under the camera, not from the centre's height.
       pos.y = ArenaManager.Instance.GetGroundYValueAtLocation(pos) + height;
        

        // invDir is dirToCamera turned 90 degrees about the vertical, so it runs along the circle.
        // A forwardAngle of 0 looks straight along it, negative values mix in the inward
        // direction, and positive values mix in the outward one. The default of -0.25 weights the
        // tangent 0.75 and inward 0.25.
        Vector3 invDir = new Vector3(-dirToCamera.z, 0.0f, dirToCamera.x);
        Vector3 directionToLook = Vector3.zero;
        if (forwardAngle < 0.0f)
        {
            directionToLook = invDir * (1.0f + forwardAngle) - dirToCamera * (-forwardAngle);
        }
        else
        {
            directionToLook = invDir * (1.0f - forwardAngle) + dirToCamera * (forwardAngle);
        }

        // The look point lies one unit from pos along the normalized direction.
        at =  pos + directionToLook.normalized;
    }

    public void SetRadius(float value)
    {
        mRadius = value;
    }

    public void SetForwardAngle(float value)
    {
        mForwardAngle = value;
    }
}

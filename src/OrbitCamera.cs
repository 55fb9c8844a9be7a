/*
 * Moves a camera in a circle around mTarget0 at a set radius and height, aiming it at the target
 * each frame. SetParams unpacks two vectors: the start angle, radius and height, then the spin,
 * zoom and height-change rates. A negative start angle means the angle is instead derived from the
 * camera's current direction. GetPositionAndRotation then advances the angle, optionally grows and
 * clamps the radius and height, keeps the camera above the ground, and builds the look rotation.
 */
using UnityEngine;

public class OrbitCamera : BaseCamera
{
    float mAngle;
    float mRadius = 3;
    float mHeight = 1;
    float mSpeed = 1;
    float mZoomSpeed;
    float mHeightAdjustSpeed;
    Transform mTransform;
    bool mClamp;

    public OrbitCamera() : base()
    {
        mTransform = new GameObject("OrbitCamTransform").transform;
    }

    public override void SetParams(Vector3 vParam1, Vector3 vParam2)
    {
        mAngle = vParam1.x;
        mRadius = vParam1.y;
        mHeight = vParam1.z;

        // vParam2.x is in turns per second; for example, 0.5 gives 180 degrees per second.
        mSpeed = vParam2.x * 360;
        mZoomSpeed = vParam2.y;
        mHeightAdjustSpeed = vParam2.z;

        mClamp = false;

        // A value under -0.001 asks to start from the angle of the reversed GetCameraVec result.
        if (mAngle < -0.001f)
        {
            Vector3 posAt = GetCameraVec(mTarget0.position) * -1;
            mAngle = GetVectorAngle(posAt);
        }

        // Radius and height change only when either rate is non-zero.
        if (Mathf.Abs(mZoomSpeed) > 0.0001f || Mathf.Abs(mHeightAdjustSpeed) > 0.0001f)
        {
            mClamp = true;
        }
    }

    public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
    {
        mAngle -= dTime * mSpeed;

        // Whole turns are added back, so a decreasing angle stays above -360.
        while (mAngle <= -360)
        {
            mAngle += 360;
        }

        if (mClamp)
        {
            mRadius += mZoomSpeed * dTime;
            mHeight += mHeightAdjustSpeed * dTime;

            // The 0 to 8 range applies only in this branch, so values from SetParams stay
            // unclamped otherwise.
            mRadius = Mathf.Clamp(mRadius, 0, 8);
            mHeight = Mathf.Clamp(mHeight, 0, 8);
        }

        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0, mAngle, 0);
        mTransform.rotation = q;

        Matrix4x4 m = mTransform.localToWorldMatrix;

        // This is the third matrix column, the yawed forward axis; angle 0 gives (0,0,1), so the
        // camera sits mRadius behind the target on -z.
        Vector3 dir = new Vector3(m.m02, m.m12, m.m22);

        pos = mTarget0.position - dir * mRadius;
        pos.y += mHeight;

        float groundY = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
        // Keeps the camera at least 0.5 above the ground height at its position.
        pos.y = Mathf.Max(groundY + 0.5f, pos.y);

        Vector3 atPos = mTarget0.position;

        roll = mRoll;

        rotation = ConvertAtToQuaternion(pos, atPos);
    }
}

/*
 * Circles the first target while easing speed, radius and height from start values to end values.
 * SetParams resets the move. ModifyParams restarts it from given or current values. With a
 * positive dampening factor it switches from the fixed four-second sine curves to SmoothDamp,
 * which also eases the look-height offset. Each GetPositionAndRotation call advances time and
 * angle, then places the camera on the circle looking at the target raised by height times the
 * at-offset.
 */
using UnityEngine;

public class FlyByCamera : BaseCamera
{
	private float kDuration = 4.0f;

	private float mRadius = 3.0f;
	private float mHeight = 1.0f;
	private float mSpeed = 1.0f;

	private float mAngle = 0;
	private float mAtOffset = 0;

	private float mEndSpeed = 0;
	private float mEndRadius = 0;
	private float mEndHeight = 0;
	private float mEndAtOffset = 0;

	private float mStartSpeed = 0;
	private float mStartRadius = 0;
	private float mStartHeight = 0;
	private float mStartAtOffset = 0;

	private float mTime = 0;
    private float mDampeningFactor;

    private float mSpeedVelocity;
    private Vector3 mDampeningVelocity;

    /// <summary>
    /// One helper transform shared by all instances and created by the first constructor. It
    /// carries only the yaw so its matrix can be read.
    /// </summary>
    private static Transform mTransform;

    public FlyByCamera()
	{
        if (mTransform == null)
        {
            mTransform = (new GameObject("FlyByCamTransform")).transform;
        }
    }


	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
    {
        // Clients start on the opposite side of the circle, 180 degrees from where others start.
        if (NetworkConnectionManager.Instance.IsClient())
        {
            mAngle = 180; 
        }
        else
        {
            mAngle = 0;
        }

        mSpeed = mStartSpeed = vParam1.x * 360.0f;
        mRadius = mStartRadius = vParam1.y;
        mHeight = mStartHeight = vParam1.z;

        // Start and end at-offset are both 0.5, so the timed mode aims at half the camera height
        // until SetAtOffset or ModifyParams changes it.
        mAtOffset = mStartAtOffset = mEndAtOffset = 0.5f;

        mEndSpeed = vParam2.x * 360.0f;
        mEndRadius = vParam2.y;
        mEndHeight = vParam2.z;

        kDuration = 4.0f;
        mTime = 0.0f;
        // A zero factor selects the timed sine easing in GetPositionAndRotation.
        mDampeningFactor = 0.0f; 
    }

    public void SetAtOffset(float atOffset)
    {
        mAtOffset = atOffset;
    }

    public void ModifyParams(Vector3 vParam1, Vector3 vParam2, float dampeningFactor, float atOffset)
    {
        mSpeed = mStartSpeed = vParam1.x * 360.0f;
        mRadius = mStartRadius = vParam1.y;
        mHeight = mStartHeight = vParam1.z;
        mEndAtOffset = atOffset;
        // Velocities are reset so SmoothDamp starts from rest instead of carrying motion over from
        // the previous move.
        mDampeningVelocity = new Vector3();
        mSpeedVelocity = 0;


        mEndSpeed = vParam2.x * 360.0f;
        mEndRadius = vParam2.y;
        mEndHeight = vParam2.z;

        mTime = 0.0f;
        mDampeningFactor = dampeningFactor;
    }
    /// <summary>
    /// Continues from the current speed, radius and height. GetCurrentParams divides speed by 360,
    /// and the overload above multiplies it back to the same degrees per second.
    /// </summary>
    public void ModifyParams(Vector3 vParam2, float dampeningFactor, float atOffset)
    {
        ModifyParams(GetCurrentParams(), vParam2, dampeningFactor, atOffset);
    }

    public Vector3 GetCurrentParams()
    {
        return new Vector3(mSpeed / 360.0f, mRadius, mHeight);
    }

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll)
    {
        mTime += dTime;

        if(mDampeningFactor > 0.0f)
        {
            // Packed as (at-offset, height, radius) so one SmoothDamp call eases all three, with
            // mDampeningFactor as the smoothing time.
            Vector3 currentDampeningParams = new Vector3(mAtOffset, mHeight, mRadius);
            Vector3 endDampeningParams = new Vector3(mEndAtOffset, mEndHeight, mEndRadius);
            Vector3 output = Vector3.SmoothDamp(currentDampeningParams, endDampeningParams, ref mDampeningVelocity, mDampeningFactor);
            mAtOffset = output.x;
            mHeight = output.y;
            mRadius = output.z;
            mSpeed = Mathf.SmoothDamp(mSpeed, mEndSpeed, ref mSpeedVelocity, mDampeningFactor);
        }
        else
        {
            if (mTime > kDuration)
            {
                mTime = kDuration;
            }

            // t runs from 0 to 1 over the duration and holds at 1. percentFast, equal to sin(pi/2
            // * (t - 1)) + 1, changes slowly at first and fastest at the end. percentSlow, equal
            // to sin(pi/2 * t), changes fastest at first. At t = 0.5, speed is 0.29 of the way to
            // its end value while radius and height are 0.71.
            float t = mTime / kDuration;

            float interpAngle = Mathf.PI * 0.5f;
            float percentFast = Mathf.Sin(-interpAngle + interpAngle * t) + 1.0f;
            float percentSlow = (Mathf.Sin(interpAngle * t)); 


            mSpeed = Mathf.Lerp(mStartSpeed, mEndSpeed, percentFast);
            mRadius = Mathf.Lerp(mStartRadius, mEndRadius, percentSlow);
            mHeight = Mathf.Lerp(mStartHeight, mEndHeight, percentSlow);
        }
		mAngle += dTime * mSpeed;
		while (mAngle >= 360.0f)
		{
			mAngle -= 360.0f;
		}

        Quaternion rot = new Quaternion();
        rot.eulerAngles = new Vector3(0.0f, mAngle, 0.0f);
        mTransform.rotation = rot; 

        Matrix4x4 m = mTransform.localToWorldMatrix;
        // Row 2 of the yaw matrix, (-sin a, 0, cos a), points horizontally from the target to the
        // camera.
        Vector3 dirToCamera = new Vector3(m.m20, m.m21, m.m22);
        
        pos = mTarget0.position + dirToCamera * mRadius;
		// Height is added to the target's own height, not measured from the ground.
		pos.y += mHeight;

        Vector3 at = mTarget0.position; 
		// With height 2 and at-offset 0.5, the camera aims 1 unit above the target.
		at.y += mHeight * mAtOffset;

        roll = mRoll;
        rotation = ConvertAtToQuaternion(pos, at);

	}

    /// <summary>
    /// Gives the fraction of the timed ease completed, which stays at 1 once clamped. In dampened
    /// mode mTime is not clamped, so the value can exceed 1.
    /// </summary>
    public float GetTimeFactor()
    {
        return mTime / kDuration;
    }
}

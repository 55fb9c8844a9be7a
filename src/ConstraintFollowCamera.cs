using UnityEngine;

/// <summary>
/// Keeps targets in constant view. 
/// </summary>
public class ConstraintFollowCamera : BaseCamera {
    private Vector3 mVel;
    private Vector3 mConstraint;

    private Vector3 mPosition;
    private float mSpringK = 60.0f;
    private float mSpringDamp = 15.0f;

    /// <summary>
    /// Set the parameters with Vector3. 1st Vector3 is the position constraint to the target 1, position "Of" target 1.
    /// </summary>
    public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
        mConstraint = vParam1;
        // Requires mTarget0 to be set first. Starts the stored position exactly at the offset so
        // the first frame does not jump.
        mPosition = mTarget0.position + mConstraint;
    }

    /// <summary>
    /// Get default camera position and rotation.
    /// </summary>
    public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) {
        Vector3 t0Pos = mTarget0.position;
        Vector3 t1Pos = mTarget0.position + mConstraint;
        // Returns the position stored by the previous call, so a target move shows up in the
        // camera one frame later.
        pos = mPosition;

        // Tension
        Vector3 diff_p = t1Pos - mPosition;
        float currDist = Mathf.Sqrt(diff_p.x * diff_p.x + diff_p.y * diff_p.y + diff_p.z * diff_p.z);
        // When already at the goal, this returns before rotation and roll are written, so the
        // caller's values stay.
        if (currDist < 0.001f) {
            return; // too close to the goal.
        }

        float invDist = 1.0f / currDist;
        diff_p.x *= invDist;
        diff_p.z *= invDist;

        Vector3 vSpringAccel = (diff_p * (mSpringK * currDist)) - mVel * mSpringDamp;
        mPosition += mVel * dTime;
        mVel += (vSpringAccel * dTime);

        roll = mRoll;

        // Snaps the stored position to the exact offset every call.
        mPosition = t1Pos;
        rotation = ConvertAtToQuaternion(mPosition, t0Pos);
    }
}

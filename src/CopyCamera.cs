using UnityEngine;

/// <summary>
/// Copies camera from target.
/// </summary>
public class CopyCamera : BaseCamera {
    private Camera mSourceCamera;

    /// <summary>
    /// Find the main camera from children.
    /// </summary>
    public override void SetTargets(Transform target0, Transform target1) {
        base.SetTargets(target0, target1);
        // Only the first Camera found under target0 is used.
        mSourceCamera = target0.GetComponentInChildren<Camera>();
        if (mSourceCamera != null) {
            // The source camera stops rendering, so only this camera draws that view.
            mSourceCamera.enabled = false;
        }
    }

    /// <summary>
    /// Set the parameters with Vector3. Not used in this class.
    /// </summary>
    public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
        base.SetParams(vParam1, vParam2);
    }

    /// <summary>
    /// Copy FOV.
    /// </summary>
    public override float GetFOV() {
        if (mSourceCamera == null) {
            // Without a source camera, the base field of view is used.
            return base.GetFOV();
        }

        return mSourceCamera.fieldOfView;
    }

    /// <summary>
    /// Copy camera position and rotation.
    /// </summary>
    public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) {
        // Without a source camera, pos and rotation keep the caller's values and only roll is set.
        if (mSourceCamera != null) {
            pos = mSourceCamera.transform.position;
            rotation = mSourceCamera.transform.rotation;
        }
        roll = mRoll;
    }
}

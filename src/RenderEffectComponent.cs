/*
 * Moves the blade for rendering only. OnPreCull saves the blade's position and rotates it about
 * the world Y axis through the origin, by an angle that grows by the step on each call.
 * OnPostRender then puts the saved position back. Initialize must supply the blade before rotation
 * is activated.
 */
using UnityEngine;

public class RenderEffectComponent
{
    private SelroTor mBlade;
    private bool mRotationActive = false;
    private float mRotation;
    private float mAngleStep;
    private Vector3 mPosition;



    public RenderEffectComponent()
    {

    }


    public void Initialize(SelroTor blade)
    {
        mBlade = blade;
    }

    public void ActivateRotation(bool activate, float angleStep = 0f)
    {
        // Each activation restarts the angle at zero, so a new rotation never continues from an
        // old one.
        mRotationActive = activate;
        mAngleStep = angleStep;
        mRotation = 0;
    }

    public void OnPreCull()
    {
        if (mRotationActive)
        {
            mPosition = mBlade.transform.position;
            mRotation += mAngleStep;
            // Keeps the angle at or below 360, e.g. 350 + 20 = 370 becomes 10; only values above
            // 360 are wrapped.
            while (mRotation > 360.0f)
            {
                mRotation -= 360.0f;
            }
            Quaternion rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, mRotation, 0);
            mBlade.transform.position = rot * mPosition;
        }
    }

    public void OnPostRender()
    {
        if (mRotationActive)
        {
            // Restores the saved position, so code after rendering sees the blade where it really
            // is.
            mBlade.transform.position = mPosition;
        }
    }



}

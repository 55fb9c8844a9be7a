/*
 * Spins Target about its local x axis at Speed degrees per second. It keeps its own angle and
 * writes the whole local rotation every frame.
 */
using UnityEngine;

public class RotatorX : MonoBehaviour
{
    public float Speed = 360; // Degrees per second
    public Transform Target;

    float mCurrentRotation = 0;
    Quaternion mRotQuat;
    Vector3 mRotVec;


    // Use this for initialization
    void Start()
    {
        mCurrentRotation = 0;
        mRotQuat = new Quaternion();
        mRotVec = new Vector3();
        // With no Target assigned, the component rotates its own transform.
        if (Target == null)
            Target = transform;
    }

    // Update is called once per frame
    void Update()
    {
        mCurrentRotation += Speed * Time.deltaTime;
        // The angle wraps in the direction of Speed. For example, at Speed -360 an angle of -350
        // minus 20 gives -370, which wraps to -10.
        if (Speed < 0)
        {
            while (mCurrentRotation < -360)
                mCurrentRotation += 360;
        }
        else
        {
            while (mCurrentRotation > 360)
                mCurrentRotation -= 360;
        }
        // y and z stay zero, so any other local rotation on Target is overwritten each frame.
        mRotVec.x = mCurrentRotation;
        mRotQuat.eulerAngles = mRotVec;
        Target.localRotation = mRotQuat;
    }
}

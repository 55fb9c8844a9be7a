/*
 * Resets the attached SkeletonAnimation each time the object is enabled.
 */
using UnityEngine;

public class SpineResetOnAwake : MonoBehaviour
{
    void OnEnable()
    {
        SkeletonAnimation skeleton = GetComponent<SkeletonAnimation>();
        skeleton.Reset();
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the path a blade follows (MoveComponent.FollowPath): samples the path's frames into a
/// line of points, and removes itself once the path time is over.
/// </summary>
public class PathVisualizer : MonoBehaviour
{
    private const int k_numSamples = 32;

    public PathMovement Path;

    private PathMovement mSampledPath;
    private List<Vector3> mPoints = new List<Vector3>();
    private float mTime;

    public List<Vector3> GetPoints()
    {
        Sample();
        return mPoints;
    }

    void Update()
    {
        Sample();

        if (Path != null)
        {
            mTime += Time.deltaTime;
            if (mTime > Path.TotalTime)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Sample()
    {
        if (Path == mSampledPath)
        {
            return;
        }

        mSampledPath = Path;
        mPoints.Clear();
        mTime = 0.0f;
        if (Path == null)
        {
            return;
        }

        for (int i = 0; i <= k_numSamples; i++)
        {
            float t = Path.TotalTime * i / k_numSamples;
            mPoints.Add(Path.GetFrame(t).position);
        }
    }
}

using UnityEngine;

/// <summary>
/// One piece of the roller-coaster track. Its points (in order) are the path along the piece;
/// the last point, with its rotation, is where the next piece joins on.
/// </summary>
public class RollerCoasterTrackPart : MonoBehaviour
{
    public Transform[] Points = new Transform[0];

    private RollerCoasterTrackPart mNextTrack;

    /// <summary>
    /// Joins the next piece on at this piece's end.
    /// </summary>
    public void SetNextTrack(RollerCoasterTrackPart next)
    {
        mNextTrack = next;
        if (next == null)
        {
            return;
        }

        Transform end = GetEnd();
        next.transform.position = end.position;
        next.transform.rotation = end.rotation;
    }

    public RollerCoasterTrackPart GetNextTrack()
    {
        return mNextTrack;
    }

    /// <summary>
    /// World positions of the track points; a piece without points gives its own position.
    /// </summary>
    public Vector3[] GetPoints()
    {
        if (Points == null || Points.Length == 0)
        {
            return new Vector3[] { transform.position };
        }

        Vector3[] points = new Vector3[Points.Length];
        for (int i = 0; i < Points.Length; i++)
        {
            points[i] = Points[i] != null ? Points[i].position : transform.position;
        }
        return points;
    }

    private Transform GetEnd()
    {
        if (Points != null && Points.Length > 0 && Points[Points.Length - 1] != null)
        {
            return Points[Points.Length - 1];
        }
        return transform;
    }
}

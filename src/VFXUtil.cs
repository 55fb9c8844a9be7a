/*
 * Samples points along a sine-shaped bow between two points flattened onto the XY plane.
 */
using UnityEngine;

public static class VFXUtil
{
    public static Vector3[] Create2DCurve(Vector3 start, Vector3 end, float radius, int numPoints)
    {
        // Counts become odd and at least three, e.g. 4 becomes 5, so one sample sits at the
        // midpoint where the bow peaks.
        if(numPoints < 2)
        {
            numPoints = 3;
        }
        if(numPoints % 2 == 0)
        {
            numPoints++;
        }
        start.z = end.z = 0;
        Vector3[] points = new Vector3[numPoints];
        
        Vector3 diff = end - start;
        float length = diff.x*diff.x + diff.y*diff.y;
        // Endpoints under 0.01 apart make every point equal to end rather than dividing by a
        // near-zero length.
        if(length > 0.0001f)
        {
            length = Mathf.Sqrt(length);
            float invLength = 1.0f/length;
            diff.x *= invLength;
            diff.y *= invLength;
            // Crossing with +z gives the in-plane perpendicular, e.g. direction +x yields -y.
            Vector3 perpendicular = Vector3.Cross(diff, new Vector3(0,0,1));
            int numSegments = numPoints-1;
            float segInc = 1.0f/(numSegments);
            points[0] = start;
            points[numSegments] = end;
            for(int i = 1; i < numSegments; ++i)
            {
                float s = segInc*i;
                // The bulge uses sin(s*pi) for s from 0 to 1, so the offset peaks in the middle
                // and falls back to zero at both ends.
                points[i] = start + (diff * length * s) + (Mathf.Sin(s*Mathf.PI)*radius*perpendicular);
            }
        }
        else
        {
            for(int i = 0; i < numPoints; ++i)
            {
                points[i] = end;
            }
        }
        return points;
    }

}

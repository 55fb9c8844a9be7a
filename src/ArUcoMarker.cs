/*
 * Holds one quadrilateral candidate for the detector: its corners as both an array and a
 * MatOfPoint2f, an id, a validity flag and a squared closeness threshold.
 */
using OpenCVForUnity;
using UnityEngine;

public class ArUcoMarker
{
    public int id = -1;
	public readonly float distanceFactor;
	public bool isValid = true;
	public readonly MatOfPoint2f corners;
	//The order is clockwise from top left.
	public Vector2[] cornerPoints;

	public ArUcoMarker(int contourCount, float minMarkerDistanceRate, Vector2[] corners)
	{
		distanceFactor = contourCount * minMarkerDistanceRate;
		distanceFactor = distanceFactor * distanceFactor * 4;

		// CW order check
		float dx1 = corners[1].x - corners[0].x;
		float dy1 = corners[1].y - corners[0].y;
		float dx2 = corners[2].x - corners[0].x;
		float dy2 = corners[2].y - corners[0].y;
		// The sign of this cross product gives the turn direction; when it is negative, swapping
		// corners 1 and 3 reverses the winding.
		float cross = dx1 * dy2 - dy1 * dx2;

		if (cross < 0.0)
		{
			var tmp = corners[1];
			corners[1] = corners[3];
			corners[3] = tmp;
		}

		this.corners = corners.toMatOfPoint2f();
		this.cornerPoints = corners;
	}
}

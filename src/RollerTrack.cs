/*
 * Drives a RollerContainer along baked track points. Pressing R rebuilds those points from child
 * RollMarker objects, and pressing S starts the ride. Each physics step advances the index by two
 * points. At the end of the points the ride hands off to the next track with the overshoot, or it
 * holds on the last point. Update sends the current point and velocity to the container every
 * frame while this track owns it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RollerTrack : MonoBehaviour
{
	[SerializeField]
	private Vector3[] _points = new Vector3[0];
	[SerializeField]
	private Vector3[] _velocities = new Vector3[0];

	[SerializeField]
	private RollerContainer _rollerContainer = null;

	private bool _started = false;

	[SerializeField]
	private RollerTrack _nextTrack = null;

	private int _fixedCount = 0;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.R))
		{
			// Generate points
			ReadMarkers();
		}

		if (_rollerContainer != null)
		{
			if (Input.GetKeyDown(KeyCode.S))
			{
				_started = true;
			}

			// Stored points are local offsets added to this track's position.
			Vector3 position = _points[_fixedCount] + transform.position;
			Vector3 targetVelocity = _velocities[_fixedCount];

			_rollerContainer.SetTarget(position, targetVelocity, 0);
		}
	}

	public void HandOff(int overflow, RollerContainer rollerContainer)
	{
		_started = true;
		_fixedCount = overflow;
		_rollerContainer = rollerContainer;
	}

	private void FixedUpdate()
	{
		if (_started && _rollerContainer != null)
		{
			_fixedCount++;
			// Advances two points per physics step.
			_fixedCount++;

			if (_fixedCount >= _points.Length)
			{
				if (_nextTrack != null)
				{
					// Overshoot carries over. Example: with 10 points, index 9 becomes 11, so the
					// next track starts at 1. Dropping the container stops this track from driving
					// it.
					_nextTrack.HandOff(_fixedCount - _points.Length, _rollerContainer);
					_rollerContainer = null;
				}
				else
				{
					_fixedCount = _points.Length - 1;
				}
			}
		}
	}

	private void ReadMarkers()
	{
		// Markers are ordered by object name, so their names set the path order.
		List<RollMarker> markers = GetComponentsInChildren<RollMarker>().OrderBy(m => m.gameObject.name).ToList();
		// The array holds an outbound half and a return half, so each is twice the number of
		// markers.
		_points = new Vector3[markers.Count * 2];
		_velocities = new Vector3[markers.Count * 2];

		int i = 0;
		for (int markerIndex = 0; markerIndex < markers.Count; markerIndex++)
		{
			_points[i] = markers[markerIndex].transform.localPosition;
			_velocities[i] = markers[markerIndex]._velocity;
			i++;
		}

		markers.Reverse();

		for (int markerIndex = 0; markerIndex < markers.Count; markerIndex++)
		{
			Vector3 initial = markers[markerIndex].transform.localPosition;
			// The return leg mirrors the reversed markers across z, and each point snaps down to
			// the surface hit by a ray cast from 0.5 above.
			initial.z *= -1;

			Physics.Raycast(initial + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit);
			_points[i] = hit.point;
			_velocities[i] = markers[markerIndex]._velocity;
			// x and y of the velocity are negated for the mirrored return leg.
			_velocities[i].x *= -1;
			_velocities[i].y *= -1;
			i++;
		}
	}
}

/*
 * Builds a random track from part prefabs and drives a RollerContainer along it. StartScene stores
 * the glass material, builds the track, and loads the blade into the container. Build joins every
 * part's points into one path, accumulates segment lengths and places orbs at even steps along the
 * point list. Each frame Update turns elapsed time into distance along the path, finds the
 * segment, interpolates a position and a bank angle, and hands them to the container. It also
 * collects an orb when the current segment starts at an orb's point.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollerCoaster : MonoBehaviour
{
	[SerializeField]
	private RollerContainer _container;
	private List<RollerCoasterTrackPart> _parts = new List<RollerCoasterTrackPart>();
	[SerializeField]
	private RollerCoasterTrackPart[] _partPrefabs = new RollerCoasterTrackPart[0];
	[SerializeField]
	private int _partCount = 10;

	[SerializeField]
	private Transform _orbCollectPrefab;
	[SerializeField]
	private Transform _orbPrefab;
	[SerializeField]
	private int _orbCount = 3;

	private List<Vector3> _points;
	private List<float> _distances;
	private bool[] _orbPoints;
	private List<Transform> _orbs;

	private bool _started;
	private float _time;
	[SerializeField]
	private float _totalTime = 5;
	private float _totalDistance;

	[SerializeField]
	private float _orbHeight = 0.2f;
	[SerializeField]
	private float _bladeHeight = 0.005f;

	private Material _glassMaterial;

	public void StartScene(SelroTor selrotor, Material glassMaterial)
	{
		// Must be set before Build, which applies it to each part.
		_glassMaterial = glassMaterial;
		Build();

		_started = true;
		_time = 0;
		_container.LoadSelrotor(selrotor);
	}

	private void OnDisable()
	{
		foreach (RollerCoasterTrackPart part in _parts)
		{
			if (part)
			{
				Destroy(part.gameObject);
			}
		}
		_parts.Clear();
	}

	public void Build()
	{
		_points = new List<Vector3>();
		// The path starts at this object's position, followed by the points of every part in
		// order.
		_points.Add(transform.position);

		RollerCoasterTrackPart previousPart = null;
		for(int i = 0; i < _partCount; i++)
		{
			RollerCoasterTrackPart part = Instantiate(
				_partPrefabs[Random.Range(0, _partPrefabs.Length)]);

			MeshRenderer renderer = part.GetComponentInChildren<MeshRenderer>();
			Material[] materials = renderer.materials;
			// Replaces the fourth material slot, so each part prefab's first child MeshRenderer
			// needs at least four materials.
			materials[3] = _glassMaterial;
			renderer.materials = materials;

			if (previousPart != null)
			{
				previousPart.SetNextTrack(part);
			}
			_parts.Add(part);
			previousPart = part;
			_points.AddRange(previousPart.GetPoints());
		}

		_distances = new List<float>();
		_totalDistance = 0;
		// _distances[k] is the path length from the first point to point k+1. Example: points
		// (0,0,0), (3,0,4) and (3,0,10) give [5, 11] and a total of 11.
		for (int i = 0; i < _points.Count - 1; i++)
		{
			_totalDistance += Vector3.Distance(_points[i], _points[i + 1]);
			_distances.Add(_totalDistance);
		}

		_orbPoints = new bool[_points.Count];
		_orbs = new List<Transform>();

		// Orbs are spaced by point index, not by distance. Example: 41 points and 3 orbs give a
		// step of 10, so orbs sit at indices 10, 20 and 30.
		int orbStep = _points.Count / (_orbCount + 1);

		int orbPosition = 0;
		for (int i = 0; i < _orbCount; i++)
		{
			orbPosition += orbStep;
			Vector3 position = _points[orbPosition] + Vector3.up * _orbHeight;
			Transform orb = Instantiate(_orbPrefab);
			orb.position = position;
			_orbs.Add(orb);
			_orbPoints[orbPosition] = true;
		}
	}

	private void Update()
	{
		if (_started)
		{
			_time += Time.deltaTime;
			// Once _totalTime passes, no new targets are set, so the container settles on the last
			// one.
			if (_time < _totalTime)
			{
				float t = _time / _totalTime;
				float currentDistance = t * _totalDistance;

				float previousDistance = 0;
				int i = 0;
				// Stops at the first segment whose cumulative end reaches the current distance.
				// With the example above and a distance of 7.7, i is 1 and previousDistance is 5,
				// so the local t is 2.7 / 6, or 0.45.
				for (; i < _distances.Count && currentDistance > _distances[i]; i++)
				{
					previousDistance = _distances[i];
				}

				t = (currentDistance - previousDistance) / (_distances[i] - previousDistance);

				Vector3 start = _points[i];
				Vector3 end = _points[i + 1];

				float bank = 0;
				if (i + 2 < _points.Count)
				{
					Vector3 delta = end - start;
					float forwardAngle = Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg;
					Vector3 lookAhead = _points[i + 2] - start;
					float nextAngle = Mathf.Atan2(lookAhead.z, lookAhead.x) * Mathf.Rad2Deg;

					// Signed difference in degrees, from -180 to 180, between this segment's
					// heading and the heading from start to the point after end.
					bank = Mathf.DeltaAngle(nextAngle, forwardAngle);
				}

				Vector3 position = Vector3.Lerp(start, end, t);
				position += Vector3.up * _bladeHeight;
				Vector3 targetVelocity = (end - start);

				_container.SetTarget(position, targetVelocity, bank);

				if (_orbPoints[i])
				{
					// Orbs were added in increasing index order and the ride moves forward, so the
					// first orb in the list is the one being reached. Clearing the flag makes each
					// orb collect only once.
					Destroy(_orbs[0].gameObject);
					_orbs.RemoveAt(0);
					_orbPoints[i] = false;

					Transform collectTransform = Instantiate(_orbCollectPrefab);
					_container.ShowCollection(collectTransform);
				}
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// AnimatePosition will animate a specific position from one Vector3 coordinate to another.
/// </summary>
public class AnimatePosition : AnimateProperty<Vector3> {
	public bool worldPosition = false;
	//HandleValue: The transform's position will be set to a new value based on the interpolation
	//between 'start' and 'end' Vector3 positions
	protected override void HandleValue(Vector3 newValue) {
		// False uses localPosition, so start and end are in parent space; true treats them as
		// world coordinates.
		if (worldPosition) {
			transform.position = newValue;
		} else {
			transform.localPosition = newValue;
		}
	}

	//InterpolateValue will evenly interpolate the 'start' and 'end' values
	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t) {
		return Interpolate(start, end, t);
	}
}

using UnityEngine;

/// <summary>
/// Animates this transform between two reference transforms; start and end have no default and must
/// be assigned.
/// </summary>
public class AnimateBetween : AnimateProperty<Transform> {
	public AnimateBetween() {
		start = null;
		end = null;
	}
	//HandleValue:  A transform's position and rotation will be assigned to the
	//current value of the 'newValue' Transform.
	protected override void HandleValue(Transform newValue) {
		transform.position = newValue.position;
		transform.rotation = newValue.rotation;
	}

	//InterpolateValue:  A transform's position and rotation will be evenly interpolated 
	//between the 'start' and 'end' transform's position and rotation
	protected override Transform InterpolateValue(Transform start, Transform end, float t) {
		// This moves the transform itself and returns it, so the value passed on to HandleValue is
		// this same transform and copying it back changes nothing.
		transform.rotation = Quaternion.Lerp(start.rotation, end.rotation, t);
		transform.position = Vector3.Lerp(start.position, end.position, t);
		return transform;
	}

	//OnBeforeTime:  if initializeToStart is true, then the position
	//and rotation of 'start' transform will be set (so there is no snap).
	protected override void OnBeforeTime() {
		// Without this, the transform keeps its current pose until the first interpolated frame
		// and then jumps.
		if (initializeToStart) {
			transform.position = start.position;
			transform.rotation = start.rotation;
		}
	}

	//OnPastTime:  if the end time has elapsed
	//then the position and rotation will intentionally
	//match the final 'end' transform's position and rotation
	protected override void OnPastTime() {
		// Snaps exactly onto end so the finishing pose does not depend on the last t reached.
		transform.position = end.position;
		transform.rotation = end.rotation;
	}
}

/*
 * Animates the transform's local Euler angles between start and end, both zero by default, writing
 * each interpolated vector directly.
 */
using UnityEngine;

public class AnimateRotation : AnimateProperty<Vector3>{

	public AnimateRotation(){
		start = new Vector3 (0, 0, 0);
		end = new Vector3 (0, 0, 0);
	}


	protected override void HandleValue(Vector3 newValue){
		this.transform.localEulerAngles = newValue;
	}

	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t){
		return Interpolate (start, end, t);
	}
}

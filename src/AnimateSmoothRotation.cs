/*
 * Animates local Euler angles by blending quaternions instead of interpolating each angle
 * component on its own.
 */
using UnityEngine;

public class AnimateSmoothRotation : AnimateProperty<Vector3>{

	public AnimateSmoothRotation(){
		start = new Vector3 (0, 0, 0);
		end = new Vector3 (0, 0, 0);
	}


	protected override void HandleValue (Vector3 newValue){
		this.transform.localEulerAngles = newValue;
	}

	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t){
		Quaternion startQuat = Quaternion.Euler (start);
		Quaternion endQuat = Quaternion.Euler (end);
		// Quaternion.Lerp normalizes the blend, and eulerAngles gives each angle within 0 to 360,
		// so -90 comes back as 270.
		return Quaternion.Lerp (startQuat, endQuat, t).eulerAngles;
	}
}

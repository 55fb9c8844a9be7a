/*
 * Animates the transform's local scale, by default from (0,0,1) to (1,1,1), writing each
 * interpolated vector straight to localScale.
 */
using UnityEngine;

public class AnimateScale : AnimateProperty<Vector3>{

	public AnimateScale(){
		start = new Vector3 (0, 0, 1);
		end = new Vector3 (1, 1, 1);
	}


	protected override void HandleValue(Vector3 newValue){
		this.transform.localScale = newValue;
	}

	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t){
		return Interpolate (start, end, t);
	}
}

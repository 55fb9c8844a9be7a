/*
 * Animates a RectTransform's sizeDelta, by default growing from 0 to 100 on both axes.
 */
using UnityEngine;

public class AnimateSize : AnimateProperty<Vector3>{

	public AnimateSize(){
		start = new Vector3 (0, 0, 1);
		end = new Vector3 (100, 100, 1);
	}


	protected override void HandleValue (Vector3 newValue){
		// Only x and y reach sizeDelta, so z is dropped.
		this.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (newValue.x, newValue.y);
	}

	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t){
		return Interpolate (start, end, t);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// AnimateColor will animate a generic Graphic type's color.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class AnimateColor : AnimateProperty<Color> {
	//because we don't use a reference to another transform, we can
	//initialize default values here which can be useful in some rare
	//cases to create adjustable color transitions without a target reference.
	public AnimateColor() {
		start = Color.white;
		end = Color.black;
	}
	//the graphic component to adjust
	Graphic graphic;

	Graphic GetGraphic() {
		// Fetches the Graphic again if Awake has not run yet or the reference is null.
		if (graphic == null) {
			graphic = GetComponent<Graphic>();
		}
		return graphic;
	}

	void Awake() {
		//don't have to wait for an OnInit() to access a component on the same
		//gameobject because we know it should be there.
		graphic = GetComponent<Graphic>();
	}

	//HandleValue will set the color of the graphic component
	protected override void HandleValue(Color newValue) {
		GetGraphic().color = newValue;
	}

	//InterpolateValue will interpolate the color between 'start' and 'end' colors 
	protected override Color InterpolateValue(Color start, Color end, float t) {
		return Color.Lerp(start, end, t);
	}
}

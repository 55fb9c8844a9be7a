using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// AnimateFill will animate an Image's fill amount.
/// </summary>
[RequireComponent(typeof(Image))]
public class AnimateFill : AnimateProperty<float> {
	//because we don't use a reference to another transform, we can
	//initialize default values here which can be useful in some rare
	//cases to create adjustable fill transitions without a target reference.
	public AnimateFill() {
		// Fill runs from empty (0) to full (1) by default.
		start = 0f;
		end = 1f;
	}

	Image _image;

	/// <summary>
	/// _image is only set in Awake, so HandleValue must not run before it; RequireComponent makes
	/// sure the Image exists.
	/// </summary>
	void Awake() {
		_image = GetComponent<Image>();
	}
	//HandleValue will set the fill amount of the image component
	protected override void HandleValue(float newValue) {
		_image.fillAmount = newValue;
	}

	//InterpolateValue will interpolate the fill amount between 'start' and 'end' values 
	protected override float InterpolateValue(float start, float end, float t) {
		return Interpolate(start, end, t);
	}
}

/*
 * Fades a sprite's alpha, by default from 0 to 1, while keeping its RGB unchanged.
 */
using UnityEngine;

//require a GameObject with sprite renderer to work
[RequireComponent(typeof(SpriteRenderer))]
public class AnimateSpriteAlpha : AnimateProperty<float>{

	SpriteRenderer sprite;

	public AnimateSpriteAlpha(){
		start = (float)0;
		end = (float)1;
	}

	/// <summary>
	/// Caches the renderer, so HandleValue relies on Awake having run first.
	/// </summary>
	void Awake(){
		sprite = GetComponent<SpriteRenderer>();
	}

	protected override void HandleValue(float newValue){
		// Color is a struct, so it is copied, its alpha changed, then assigned back.
		Color c = sprite.color;
		c.a = newValue;
		sprite.color = c;
	}

	protected override float InterpolateValue(float start, float end, float t){
		return Interpolate (start, end, t);
	}
}

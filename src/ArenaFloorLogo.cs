/*
 * Tints a floor logo's material and fades it in from near-black to the stored tint. SetTint
 * records the colour that Darken and the intro fade blend toward, so it should be set before
 * either is used.
 */
using UnityEngine;

public class ArenaFloorLogo : MonoBehaviour {

	public MeshRenderer Mesh;

	private Color currLogoTint;

	private BasicTween introTween;

	private static EaseFuntion sineEase;

	public ArenaFloorLogo (){
	}

	public void SetTint (Color tint){
		Mesh.material.SetColor ("_Color", tint);
		currLogoTint = tint;
	}

	public void PlayIntroAnimation (float duration){
		introTween = new BasicTween (0.25f, 1f, duration, new EaseFuntion (Ease.SineEaseIn), 0f);
	}

	public void Darken(){
		Mesh.material.SetColor ("_Color", Color.Lerp (Color.black, currLogoTint, 0.25f));
	}

	public void Update(){
		if (introTween != null) {
			introTween.Update();
			// The tween value is the black-to-tint blend factor. On completion the exact tint is
			// written once, and the tween is cleared so the fade stops.
			Mesh.material.SetColor ("_Color", Color.Lerp (Color.black, currLogoTint, introTween.value));
			if (introTween.IsComplete) {
				Mesh.material.SetColor ("_Color", currLogoTint);
				introTween = null;
			}
		}
	}
}

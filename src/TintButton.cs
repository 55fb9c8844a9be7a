/*
 * Highlights a button while it is pressed by turning its image white and its group fully opaque,
 * then restores the colour and alpha captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TintButton : MonoBehaviour {
	[SerializeField] private Image buttonImage;
	[SerializeField] private Color tintColor;
	[SerializeField] private CanvasGroup canvasGroup;

	private float nativeAlpha;
	private Color nativeColor;


	void Start() {
		nativeColor = buttonImage.color;
		nativeAlpha = canvasGroup.alpha;
	}

	public void OnPress() {
		buttonImage.color = Color.white;
		canvasGroup.alpha = 1f;
	}

	public void OnRelease() {
		buttonImage.color = nativeColor;
		canvasGroup.alpha = nativeAlpha;
	}
}

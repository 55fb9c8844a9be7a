/*
 * Each frame, sizes the image to the text's width plus buffer and keeps the image's current
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBackgroundImage : MonoBehaviour
{
	public RectTransform textRect;
	public RectTransform imageRect;

	public float buffer = 10;

	private void Update()
	{
		imageRect.sizeDelta = new Vector2(textRect.rect.width + buffer, imageRect.rect.height);
	}
}

/*
 * Scrolls a tiled RawImage texture by moving its UV offset each frame at a serialized speed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (RawImage))]
public class TilingScroller : MonoBehaviour
{
	[SerializeField] private Vector2 _scrollSpeed;

	private RawImage _rawImage;
	private RectTransform _rectTransform;
	private Vector2 _currentOffset;

	private void Awake () {
		_rawImage = GetComponent<RawImage>();
		_rectTransform = GetComponent<RectTransform>();
	}

	void Update () {
		// Example: a 200-wide rect over a 100-wide texture gives a UV width of 200 / 100 * 2 = 4.
		float animW = _rectTransform.rect.width / _rawImage.texture.width * 2;
		float animH = _rectTransform.rect.height / _rawImage.texture.height * 2;

		// The offset keeps growing and is never wrapped.
		_currentOffset += (_scrollSpeed * Time.deltaTime);
		_rawImage.uvRect = new Rect (_currentOffset, new Vector2 (animW, animH));
	}
}

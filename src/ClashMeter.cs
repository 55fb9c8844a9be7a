/*
 * Drives a horizontal meter whose fill eases toward a target set by SetFill. Each frame, Update
 * smooths the current value toward that target and maps it onto the filler's width, the fill
 * line's position and the backing image's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClashMeter : MonoBehaviour {

	[SerializeField]
	private RectTransform _filler;

	[SerializeField]
	private RectTransform _fillLine;

	[SerializeField]
	private Image _background;

	[SerializeField]
	private Image _fillImage;

	[SerializeField]
	private Image _fillBackingImage;

	private float _targetValue;
	private float _currentValue;
	private float _velocity;

	[SerializeField]
	private float _smoothTime = 0.2f;

	// Update is called once per frame
	void Update () {
		// The velocity field is carried between frames so that the easing stays continuous. Reset
		// clears it along with both values.
		_currentValue = Mathf.SmoothDamp(_currentValue, _targetValue, ref _velocity, _smoothTime);

		// A value of 0 gives a width of 42, 1 gives 291 and 0.5 gives 166.5. The unclamped lerp
		// lets any overshoot or out-of-range target stretch the filler past these ends.
		_filler.sizeDelta = new Vector2(Mathf.LerpUnclamped(42f, 291f, _currentValue), _filler.sizeDelta.y);
		_fillLine.anchoredPosition = new Vector2(Mathf.LerpUnclamped(-22.50f, -272.5f, _currentValue), _fillLine.anchoredPosition.y);
		// The backing stays visible until the meter is effectively full, at 0.999 or more.
		_fillBackingImage.gameObject.SetActive(_currentValue < 0.999f);
	}

	public void Reset()
	{
		_currentValue = 0f;
		_targetValue = 0f;
		_velocity = 0f;
	}

	public void SetFill(float value)
	{
		_targetValue = value;
	}

	public void SetColor(Color color)
	{
		_background.color = color;
		_fillImage.color = color;
		_fillBackingImage.color = color;
	}
}

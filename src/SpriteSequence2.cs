/*
 * Steps an Image through a serialized sprite array at a fixed rate, restarting from the first
 * sprite each time it is enabled. Past the last sprite it loops, destroys its object, holds the
 * last sprite or clears the image, checked in that order.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpriteSequence2 : MonoBehaviour 
{
	[SerializeField] private bool _destroyOnComplete = false;
	[SerializeField] private bool _loop = false;
	[SerializeField] private bool _holdLastFrame = false;

	[SerializeField] private Sprite[] _sprites = new Sprite[]{};
	[SerializeField] private float _framesPerSecond = 12;

	private Image _image;
	private float _time = 0;
	private int _frame = 0;

	void Awake()
	{
		_image = GetComponent<Image>();
	}

	void OnEnable()
	{
		_time = 0;
		_frame = 0;

		if (_sprites != null && _sprites.Length > 0)
			_image.sprite = _sprites[0];
	}

	void Update()
	{
		if (_sprites == null || _sprites.Length == 0)
			return;

		_time += Time.deltaTime;
		// Elapsed time is converted to a frame index. For example, at 12 fps, 0.5 s gives frame 6.
		int frame = Mathf.FloorToInt (_time / (1.0f / _framesPerSecond));
		// The sprite is only touched when the index changes.
		if (frame != _frame)
		{
			_frame = frame;

			if (frame >= _sprites.Length)
			{
				// Looping wraps by modulo. For example, with 8 sprites, frame 10 shows sprite 2.
				if (_loop)
					_image.sprite = _sprites[frame % _sprites.Length];

				else if (_destroyOnComplete)
					Destroy(gameObject);

				else if(_holdLastFrame)
					_image.sprite = _sprites[_sprites.Length - 1];

				else
					_image.sprite = null;
			}
			else
			{
				_image.sprite = _sprites[frame];
			}
		}
	}
}

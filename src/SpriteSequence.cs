/*
 * Plays a numbered sprite sequence loaded from Resources on a full-size Image. It also runs in
 * edit mode, where it shows only the first frame. Frames are reloaded whenever the name format or
 * frame count changes, and playback advances a fractional frame counter by FPS each Update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteSequence : MonoBehaviour
{
	public string fileNameFormat;
	public bool startAt1 = true;
	public Color color = Color.white;

	public int frames = 9;
	public bool loop;
	public int FPS = 24;
	public bool playOnEnable;

	// Cached
	private int lastFrames;
	private string lastFileNameFormat;

	List<Sprite> frameSprites = new List<Sprite>();
	Image image;

	int frame;
	bool playing;
	float currentFrame;

	void OnEnable()
	{
		// The Image is stretched to fill its parent, with full anchors and zero offset and size.
		image = gameObject.FindOrAddHidden<Image> ("Image");
        image.rectTransform.anchorMin = new Vector2 (0.0f, 0.0f);
        image.rectTransform.anchorMax = new Vector2 (1.0f, 1.0f);
        image.rectTransform.anchoredPosition = new Vector2 (0.0f, 0.0f);
        image.rectTransform.sizeDelta = new Vector2 (0.0f, 0.0f);
		EnsureFramesAreLoaded ();

		Stop ();

		if (playOnEnable)
			Play ();
	}

	void Start()
	{
		image = gameObject.FindHidden<Image>("Image");
		EnsureFramesAreLoaded ();

		Stop ();

		if (playOnEnable)
			Play ();
	}

	void EnsureFramesAreLoaded()
	{
		// Update calls this every frame, so changes made in the inspector reload the frames, but
		// an unchanged setup costs only a comparison.
		if(lastFileNameFormat != fileNameFormat || lastFrames != frames)
		{
			lastFileNameFormat = fileNameFormat;
			lastFrames = frames;

			frameSprites.Clear ();

			for (int i = 0; i < frames; ++i) 
			{
				if (string.IsNullOrEmpty (fileNameFormat))
					frameSprites.Add (null);
				else
				{
					// For example, with startAt1 set, 9 frames load indices 1 to 9 through the
					// format string.
					int spriteIndex = (startAt1 ? i + 1 : i);
					frameSprites.Add (Resources.Load<Sprite> (string.Format(fileNameFormat, spriteIndex)));
				}
			}
		}
	}

	void SetFrame(int frame)
	{
		image.sprite = frameSprites [frame];
	}

	void Update()
	{
		EnsureFramesAreLoaded ();
		image.color = color;

		// In the editor outside play mode, the first frame is shown statically.
		if(Application.isEditor && !Application.isPlaying)
		{
			SetImageEnabled (true);
			SetFrame (0);
			return;
		}

		if(playing && frames > 0)
		{
			// For example, at FPS 24 a 0.05 s frame adds 1.2. With 9 frames and loop on, 9.6 wraps
			// to 0.6, which shows frame 0.
			currentFrame += Time.deltaTime * FPS;

			if(currentFrame >= frames)
			{
				if (loop)
					currentFrame = currentFrame % frames;
				else
				{
					// A non-looping sequence stops at its end, which also hides the image.
					Stop ();
					return;
				}
			}

			SetFrame (Mathf.FloorToInt (currentFrame));
		}
	}

	public void Reset()
	{
		currentFrame = 0;
		Play ();
	}

	public void Play()
	{
		playing = true;
		SetImageEnabled (true);
	}

	public void Pause()
	{
		playing = false;
	}

	public void Stop()
	{
		playing = false;
		currentFrame = 0;
		SetImageEnabled (false);
	}

	private void SetImageEnabled(bool enabled)
	{
		image.enabled = enabled;
	}
}

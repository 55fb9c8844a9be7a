using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that animates in by scaling/fading
/// </summary>
public class CircleButton : MonoBehaviour
{
	/// <summary>
	/// Negative, so the inner ring turns clockwise: -0.333 × 360 is about -120 degrees per second.
	/// </summary>
	private float INNER_ROTATION = -0.333f; // 1/3 Rotation per second
	private float PULSE_SPEED = 0.6666f; // 2/3 Pulse cycles per second
	/// <summary>
	/// The core alpha swings between 0.85 and 1.15; values above 1 show as fully opaque, so the
	/// visible dip is only down to 0.85.
	/// </summary>
	private float PULSE_VARIANCE = 0.15f; // 15%
	private float ANIMATION_TIME = 0.333f; // How long the animation should play
	
	// Timer for scale/fade animation
	private float timer = 0;

	// Keep track of the current pulse for the core
	private float pulse = 0;

	// The alpha controller to be disabled by default
	private CanvasGroup alphaController;
	
	// The rect transform for the pivot
	private RectTransform rectTransform;

	// The core of the button
	public Image Core;

	// The dots at the rim
	public RectTransform Dots;

	// The inner ring to rotate
	public RectTransform InnerRing;

	// The outer ring to rotate
	public RectTransform OuterRing;

	// The delay in seconds to animate in
	public float Delay;
	
	// When this object is activated...
	private void OnEnable()
	{
		// Reset the timer
		this.timer = 0;
		
		// Fetch the alpha controller
		this.alphaController = this.GetComponent<CanvasGroup>();
		
		// Fetch the rect transform
		this.rectTransform = this.GetComponent<RectTransform>();
		
		// Make this button invisible at the start
		this.alphaController.alpha = 0;
	}

	// Update is called once per frame
	void Update()
	{
		// Rotate the inner ring
		this.InnerRing.localEulerAngles = new Vector3(0,
			0,
			(this.InnerRing.localEulerAngles.z + Time.deltaTime * this.INNER_ROTATION * 360.0f) % 360.0f);
		
		// Update the pulse
		this.pulse = (this.pulse + Time.deltaTime * this.PULSE_SPEED) % 1.0f;
	
		// Animate a pulse
		EasingFunctions.ChangeAlpha(this.Core, (1.0f - this.PULSE_VARIANCE) + this.PULSE_VARIANCE * Mathf.Sin(this.pulse * Mathf.PI * 2.0f));
		
		// If the animation is finished...
		if (this.timer >= this.Delay + this.ANIMATION_TIME)
			// Don't do anything else
			return;

		// Update the timer
		this.timer += Time.deltaTime;
		
		// Determine what percentage of the animation is complete
		var percentComplete = Mathf.Clamp01((this.timer - this.Delay) / this.ANIMATION_TIME);

		// Ease the scale animation
		var scale = EasingFunctions.EaseIn(percentComplete, 2f);
		// Scale and alpha stay at 0 until Delay seconds pass, because percentComplete clamps to 0
		// before then; e.g. Delay 0.5 finishes at 0.833 seconds.
		this.rectTransform.localScale = new Vector3(scale, scale, 1f);
		
		// Ease the alpha animation
		this.alphaController.alpha = EasingFunctions.EaseIn(percentComplete, 2f);
		
		// Arch the outer ring in
		this.OuterRing.localEulerAngles = new Vector3(0,
			0,
			-180 + 180 * EasingFunctions.EaseIn(percentComplete, 1.5f));
	}
}

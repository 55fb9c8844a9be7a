/*
 * Fades, scales and unrotates a UI element into view each time it is enabled. A counter advances
 * by frame time in Update until it passes delay plus time, and each step calls ApplyCounter, which
 * turns the counter into an eased progress value used for scale and rotation and a separate
 * later-starting value used for alpha. OnEnable resets the counter, so the animation replays on
 * every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateIn : MonoBehaviour {

    public bool fade = true;
    public bool scale;
    public float scaleStart;
    public float scaleEnd = 1.0f;
    public float time = 0.5f;
    public float rotation;
    public float delay;
    public float easing = 2f;

    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;
    private Image image;

    private float counter;

	// Use this for initialization
	void Start () 
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        image = GetComponent<Image>();

        // On the first enable, OnEnable runs before Start, while the component references are
        // still null, so this call is what applies the starting pose.
        ApplyCounter();
	}

    void OnEnable()
    {
        counter = 0.0f;
        ApplyCounter();
    }

    /// <summary>
    /// Example with time 0.5, delay 0, easing 2 and counter 0.25: progress is 0.5 and eases to 1 -
    /// 0.5² = 0.75. Alpha waits out the first quarter of time, giving (0.25 - 0.125) / 0.375 ≈
    /// 0.33.
    /// </summary>
    void ApplyCounter()
    {
        float timeAmount = Mathf.Clamp01((counter - delay) / time);
        float fadeAmount = Mathf.Clamp01((counter - delay - time * 0.25f) / (time * 0.75f));
        timeAmount = 1.0f - Mathf.Pow(1.0f - timeAmount, easing);
        // A CanvasGroup takes priority, and the Image is faded only when none is present.
        if (fade && canvasGroup != null)
        {
            canvasGroup.alpha = fadeAmount;
        }
        else if (fade && image != null)
        {
            EasingFunctions.ChangeAlpha(image, fadeAmount);
        }
        if (scale && rectTransform != null)
        {
             float scaleAmount = scaleStart + (scaleEnd - scaleStart) * timeAmount;
             rectTransform.localScale = new Vector3(scaleAmount, scaleAmount, 1.0f);
        }
        if (rotation != 0 && rectTransform != null)
        {
            
            // Rotation runs from the full rotation value down to zero as progress reaches 1.
            rectTransform.localEulerAngles = new Vector3(0, 0, (1.0f - timeAmount) * rotation);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        // The counter is incremented before being applied, so the last frame overshoots and the
        // clamps settle every value exactly at its end state.
        if (counter < delay + time)
        {
            counter += Time.deltaTime;
            ApplyCounter();
        }
	}
}

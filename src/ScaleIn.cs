/*
 * Scales a UI element uniformly in x and y from scaleStart to scaleEnd over time seconds after
 * delay, and restarts on each enable.
 */
using UnityEngine;

public class ScaleIn : MonoBehaviour {
	public float scaleStart = 0;
	public float scaleEnd = 1.0f;
	
	public float delay = 0;
	public float time = 0.5f;
	
	public float easing = 2.0f;
	
	private float counter = 0;
	private RectTransform rectTransform = null;
	
	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		
		ApplyCounter();
	}
	
	void OnEnable()
	{
		counter = 0f;
		ApplyCounter();
	}
	
	/// <summary>
	/// Progress is eased out by the easing exponent; an easing of 1 gives linear progress.
	/// </summary>
	void ApplyCounter()
	{
		float factor = Mathf.Clamp01((counter - delay) / time);
		// Halfway with easing 2 gives 1 - 0.5² = 0.75.
		factor = 1.0f - Mathf.Pow(1.0f - factor, easing);
		
		// On the first enable, OnEnable runs before Start has cached the RectTransform, so nothing
		// is applied until Start.
		if (rectTransform != null)
		{
			float scale = scaleStart + (scaleEnd - scaleStart) * factor;
			rectTransform.localScale = new Vector3(scale, scale, 1.0f);
		}
		
	}
	
	void Update ()
	{
		if (counter < delay + time)
		{
			counter += Time.deltaTime;
			ApplyCounter();
		}
	}
}

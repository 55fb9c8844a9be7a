/*
 * Eases the local rotation from fromRotation to toRotation over time seconds after delay, and
 * restarts on each enable.
 */
using UnityEngine;

public class RotateIn3D : MonoBehaviour {
	public float delay = 0;
	public Vector3 fromRotation = new Vector3(0,0,0);
	public Vector3 toRotation = new Vector3(0,0,0);
	
	public float time = 0.5f;
	
	public float easing = 2.0f;
	
	private float counter = 0;
	
	void Start()
	{
		ApplyCounter();
	}
	
	void OnEnable()
	{
		counter = 0f;
		ApplyCounter();
	}
	
	void ApplyCounter()
	{
		// Progress is raised to the easing power, so halfway with easing 2 gives 0.25.
		float factor = Mathf.Clamp01((counter - delay) / time);
		
		factor = Mathf.Pow(factor, easing);
		
		transform.localEulerAngles = Vector3.Lerp(fromRotation, toRotation, factor);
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

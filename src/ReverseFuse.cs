/*
 * When enabled, shows all children if delay is positive and hides them all once delay seconds have
 * passed; with a delay of zero or less they are hidden at once.
 */
using UnityEngine;

public class ReverseFuse : MonoBehaviour {
	public float delay = 0;

	private float timer = 0;

	void OnEnable()
	{
		Reset();
	}

	public void Reset()
	{
		timer = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(delay > 0);
		}
	}

	void Update ()
	{
		if (timer < delay)
		{
			timer += Time.deltaTime;

			if(timer >= delay)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(false);
				}
			}
		}
	}
}

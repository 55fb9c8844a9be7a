/*
 * Keeps this object active in development builds only; disables it otherwise.
 */
using UnityEngine;

public class DebugActivateObject : MonoBehaviour 
{
	// Use this for initialization
	void Start() 
	{
		if (Debug.isDebugBuild)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}

/*
 * Spawns an offscreen meter from a Resources prefab at start, mirrors this component's enabled
 * state onto it, and triggers spirit use on the local blade.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrimaryMeter : MonoBehaviour
{
	private GameObject offscreenMeter;

	// Use this for initialization
	void Start()
	{
		offscreenMeter = Instantiate(Resources.Load<GameObject>("UI/PrimaryMeter/OffscreenMeter"));
	}

	private void OnEnable()
	{
		// The meter is still null on the first enable, because OnEnable runs before Start.
		if(offscreenMeter != null)
			offscreenMeter.SetActive(true);
	}

	private void OnDisable()
	{
		if(offscreenMeter != null)
			offscreenMeter.SetActive(false);
	}

	public void ActivateSpirit()
	{
		Debug.LogWarning("Activating spirit...");
		BladeManager.Instance.GetLocalBlade().Attributes.SpiritUsed();
	}
}

/*
 * Animates a headline. Each frame it steps every wrapped lightning graphic, pulses two glow alphas
 * and pulses the headline container's scale. The sine waves are driven by angle counters that grow
 * a fixed amount per frame, so their speed follows the frame rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadlineLightningVFX : MonoBehaviour {
	[SerializeField] private GameObject glow0;
	[SerializeField] private GameObject glow1;

	[SerializeField] private GameObject[] lightningGraphics;
	[SerializeField] private GameObject headlineContainer;

	private float angleGlow0;
	/// <summary>
	/// Starting one radian ahead puts the second glow out of phase with the first.
	/// </summary>
	private float angleGlow1 = 1.0f;
	private float angleHeadline;
	private List<LightningVFX> lightningVFX;

	void Start () {
		lightningVFX = new List<LightningVFX>();

		for (int i = 0; i < lightningGraphics.Length; i++) {
			LightningVFX vfx = new LightningVFX(lightningGraphics[i], Random.Range(0.05f, 0.1f));
			lightningVFX.Add(vfx);
		}
	}

	void Update () {
		for (int i = 0; i < lightningVFX.Count; i++) {
			lightningVFX[i].Update();
		}

		// Alpha swings between 0.4 and 0.6; the headline scale below swings between 0.95 and 1.05.
		glow0.GetComponent<CanvasGroup>().alpha = 0.5f + (Mathf.Sin(angleGlow0) * 0.1f);
		glow1.GetComponent<CanvasGroup>().alpha = 0.5f + (Mathf.Sin(angleGlow1) * 0.1f);

		float headlineScale = 1.0f + (Mathf.Sin(angleHeadline) * 0.05f);

		headlineContainer.transform.localScale = new Vector3(headlineScale, headlineScale, 1.0f);

		angleGlow0 += 0.3f;
		angleGlow1 += 0.3f;
		angleHeadline += 0.05f;
	}
}

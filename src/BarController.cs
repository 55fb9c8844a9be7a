/*
 * Frames the screen with a top and a bottom bar that stay hidden until ShowBars sizes them to the
 * screen's aspect ratio, offsets them and starts their slide animation. HideBars only switches
 * them off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarController : MonoBehaviour {

	public GameObject topBar;
	public GameObject bottomBar;

	private float screenScale;

	void Awake()
	{
		topBar.SetActive(false);
		bottomBar.SetActive(false);
	}

	
	public void ShowBars()
	{

		float maxRatio = 4f/3f;
		float ratio = (float)Screen.width/(float)Screen.height;
		// The scale is 4:3 divided by the screen ratio, so a 4:3 screen gives 1 (85-unit bars) and
		// a 16:9 screen gives 0.75 (63.75-unit bars).
		screenScale = maxRatio/ratio;

		RectTransform topBarRect = topBar.GetComponent<RectTransform>();
		RectTransform bottomBarRect = bottomBar.GetComponent<RectTransform>();

		topBarRect.sizeDelta = new Vector2(topBarRect.sizeDelta.x, 85f * screenScale);
		bottomBarRect.sizeDelta = new Vector2(bottomBarRect.sizeDelta.x, 85f * screenScale);


		// Each bar starts one bar height away from its anchor, the top one above and the bottom
		// one below.
		topBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 85f * screenScale);
		bottomBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -85f * screenScale);

		topBar.SetActive(true);
		bottomBar.SetActive(true);

		// Both tweens target the anchored origin, with half a second of duration and half a second
		// of delay.
		topBar.AnimateUIPositionTo(new Vector2(0f, 0f), 0.5f, EaseMode.Out, EaseType.Exponential, delay: 0.5f);
		bottomBar.AnimateUIPositionTo(new Vector2(0f, 0f), 0.5f, EaseMode.Out, EaseType.Exponential, delay: 0.5f);
	}

	public void HideBars()
	{
		topBar.SetActive(false);
		bottomBar.SetActive(false);

	}
}

/*
 * Animates a stat meter's fill toward a new value and, through Init, attaches a SlidePanel to the
 * stat object. SetStat starts each tween from the current fill, so a new call continues from
 * wherever the meter is, and Update applies it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomStatController : MonoBehaviour
{
	[HideInInspector]
	public SlidePanel slideTween;

	[SerializeField]
	private Image meterFill;

	private bool _init;

	private BasicTween fillTween;

	public void Init()
	{
		// The guard keeps repeated Init calls from adding more SlidePanel components.
		if (!_init)
		{
			base.gameObject.AddComponent<SlidePanel>();
			slideTween = base.gameObject.GetComponent<SlidePanel>();
			slideTween.Init(0f, 613f, base.transform.localPosition.y, base.transform.localPosition.y);
			_init = true;
		}
	}

	public void SetStat(float value)
	{
		fillTween = new BasicTween(meterFill.fillAmount, value, 0.35f, Ease.QuartEaseOut, 0f);
		meterFill.fillAmount = fillTween.value;
	}

	public void Update()
	{
		if (fillTween != null)
		{
			float fillAmount = fillTween.Update();
			meterFill.fillAmount = fillAmount;
		}
	}
}

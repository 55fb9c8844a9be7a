/*
 * Animates a panel opening. Open takes the panel's current width as the target and collapses it to
 * zero. Update then widens it along an ExpoEaseInOut tween and keeps the two border rects on its
 * left and right edges.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayPanelController2 : MonoBehaviour
{
	public RectTransform PanelRect;
	public RectTransform LeftBorderRect;
	public RectTransform RightBorderRect;

	private BasicTween openTween;

	public OverlayPanelController2()
	{
	}

	public void Open()
	{
		// start width at 0
		openTween = new BasicTween(0, PanelRect.sizeDelta.x, 0.5f, Ease.ExpoEaseInOut, 0.2f);
		PanelRect.sizeDelta = new Vector2(0, PanelRect.sizeDelta.y);
	}

	public void Update()
	{
		if(openTween != null)
		{
			PanelRect.sizeDelta = new Vector2(openTween.value, PanelRect.sizeDelta.y);
			LeftBorderRect.anchoredPosition = new Vector2(-PanelRect.sizeDelta.x / 2, 0);
			RightBorderRect.anchoredPosition = new Vector2(PanelRect.sizeDelta.x / 2, 0);

			openTween.Update();
			if(openTween.IsComplete)
			{
				// This snaps to the exact target width, because each frame applies the tween value
				// from before that frame's tween update, so the final value would otherwise never
				// be applied.
				PanelRect.sizeDelta = new Vector2(openTween.to, PanelRect.sizeDelta.y);
				openTween = null;
			}
		}
	}

	public float GetLeftSideX()
	{
		return LeftBorderRect.anchoredPosition.x;
	}
}

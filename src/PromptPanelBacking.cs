using UnityEngine;
using UnityEngine.UI;

// The PromptPanel is a non-uniform scalable object, which means the "backing" needs
// to scale with the panel size to maintain the desired "bleed" area.
[ExecuteInEditMode()]
public class PromptPanelBacking : MonoBehaviour
{
	public RectTransform PanelRect;
	public RectTransform BackingRect;
	public RectTransform BackingContainerRect;

	private float backingAspectRatio = 1.3f;

	public PromptPanelBacking()
	{
	}

	public void Update()
	{
		// Width never drops below 700. Above that, height follows width at 1.3, e.g. 800 wide
		// gives 1040 high.
		if(BackingContainerRect.rect.width > 700)
		{
			float panelWidth = BackingContainerRect.rect.width;
			float panelHeight = panelWidth * backingAspectRatio;

			BackingRect.sizeDelta = new Vector2(panelWidth, panelHeight);
		}
		else
		{
			// 910 is 700 × 1.3, so the size is continuous at the threshold.
			BackingRect.sizeDelta = new Vector2(700, 910);
		}

	}
}

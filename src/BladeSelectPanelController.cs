/*
 * Base class for the blade select panels. Init adds a PopOutPanel to the details panel and a
 * SlidePanel to each arrow, and Open, Close, SetModifyEnabled and Exit drive these components
 * together. Init must run before the other methods, because they use the components it creates.
 * The part selector overrides Open and Close to add its own steps.
 */
using UnityEngine;

public class BladeSelectPanelController : MonoBehaviour
{
	[SerializeField]
	private GameObject detailsPanel;

	[SerializeField]
	private GameObject leftArrow;

	[SerializeField]
	private GameObject rightArrow;

	protected PopOutPanel detailsPopOut;

	private SlidePanel leftArrowSlide;

	private SlidePanel rightArrowSlide;

	public void Init()
	{
		detailsPanel.AddComponent<PopOutPanel>();
		detailsPopOut = detailsPanel.GetComponent<PopOutPanel>();
		leftArrow.AddComponent<SlidePanel>();
		leftArrowSlide = leftArrow.GetComponent<SlidePanel>();
		Vector3 localPosition = leftArrow.transform.localPosition;
		// The left arrow is set up between its placed x and 100 units further left, and the right
		// arrow between its x and 100 units further right, with y unchanged.
		leftArrowSlide.Init(localPosition.x, localPosition.x - 100f, localPosition.y, localPosition.y);
		rightArrow.AddComponent<SlidePanel>();
		rightArrowSlide = rightArrow.GetComponent<SlidePanel>();
		Vector3 localPosition2 = rightArrow.transform.localPosition;
		rightArrowSlide.Init(localPosition2.x, localPosition2.x + 100f, localPosition2.y, localPosition2.y);
	}

	public virtual void Open()
	{
		base.gameObject.SetActive(true);
		detailsPopOut.Open(0.5f, 0f);
		leftArrowSlide.Open(0.25f, 0f);
		rightArrowSlide.Open(0.25f, 0f);
	}

	/// <summary>
	/// Close snaps all three shut instead of animating them, so the next Open starts from the
	/// closed state.
	/// </summary>
	public virtual void Close()
	{
		base.gameObject.SetActive(false);
		detailsPopOut.SnapClose();
		leftArrowSlide.SnapClose();
		rightArrowSlide.SnapClose();
	}

	/// <summary>
	/// Only the details pop-out responds to this; the arrows keep their current state.
	/// </summary>
	public void SetModifyEnabled(bool enabled)
	{
		if (enabled)
		{
			detailsPopOut.Open(0.5f, 0f);
		}
		else
		{
			detailsPopOut.SnapClose();
		}
	}

	public void Exit()
	{
		detailsPopOut.Exit();
		leftArrowSlide.Exit();
		rightArrowSlide.Exit();
	}
}

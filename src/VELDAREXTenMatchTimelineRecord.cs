/*
 * Displays one slot in a match timeline: an empty marker, or a win, loss or draw marker joined by
 * two lines. Reset returns the slot to its empty state, Init shows a result at once or holds back
 * the newest one, and SetResult either switches the markers or plays a staged reveal. Result codes
 * are -1 for a loss, 0 for a draw and 1 for a win.
 */
using UnityEngine;

public class VELDAREXTenMatchTimelineRecord : MonoBehaviour 
{
	public GameObject EmptyContainer;

	public GameObject WinContainer;
	public GameObject WinIcon;

	public GameObject LossContainer;
	public GameObject LossIcon;

	public GameObject DrawContainer;
	public GameObject DrawIcon;

	public GameObject MainLine;
	public GameObject SecondaryLine;

	/// <summary>
	/// Restores the empty marker, hides the result markers and lines, resets every scale to 1, and
	/// destroys the animation components that an earlier reveal left behind, so that a reused
	/// record starts clean.
	/// </summary>
	public void Reset()
	{
		EmptyContainer.SetActive(true);
		WinContainer.SetActive(false);
		LossContainer.SetActive(false);
		DrawContainer.SetActive(false);
		MainLine.SetActive(false);
		SecondaryLine.SetActive(false);
		EmptyContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		WinContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		WinIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		DrawContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		DrawIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		LossContainer.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		LossIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// Each destroy matches a component type that SetResult adds to that object with animate
		// true; the main line gets a scale animation and the secondary line a size animation.
		Destroy(MainLine.GetComponent<AnimateScale>());
		Destroy(SecondaryLine.GetComponent<AnimateSize>());
		Destroy(EmptyContainer.GetComponent<AnimateScale>());

		Destroy(LossContainer.GetComponent<AnimateScale>());
		Destroy(LossContainer.GetComponent<AnimateAlpha>());
		Destroy(LossIcon.GetComponent<AnimateScale>());
		Destroy(LossIcon.GetComponent<AnimateAlpha>());

		Destroy(DrawContainer.GetComponent<AnimateScale>());
		Destroy(DrawContainer.GetComponent<AnimateAlpha>());
		Destroy(DrawIcon.GetComponent<AnimateScale>());
		Destroy(DrawIcon.GetComponent<AnimateAlpha>());

		Destroy(WinContainer.GetComponent<AnimateScale>());
		Destroy(WinContainer.GetComponent<AnimateAlpha>());
		Destroy(WinIcon.GetComponent<AnimateScale>());
		Destroy(WinIcon.GetComponent<AnimateAlpha>());
	}

	/// <summary>
	/// For the newest match the lines stay hidden and the empty marker stays visible until
	/// SetResult is called with animate true; any other match shows its result straight away.
	/// </summary>
	public void Init(int result, bool isMostRecent)
	{
		if(isMostRecent)
		{
			MainLine.SetActive(false);
			SecondaryLine.SetActive(false);
		}
		else
		{
			SetResult(result);
		}
	}

	/// <summary>
	/// Both lines are always switched on, even when the result code is not one of -1, 0 or 1; such
	/// a value shows only the lines and, without animation, also hides the empty marker.
	/// </summary>
	public void SetResult(int result, bool animate = false)
	{
		MainLine.SetActive(true);
		SecondaryLine.SetActive(true);

		// When animated, the main line grows from zero width to full over 1 s and the secondary
		// line grows from width 0 to 54 (height 40) after a 0.2 s delay.
		if(animate)
		{
			MainLine.gameObject.AnimateScaleTo(new Vector3(1,1,1), 1, EaseMode.Out, EaseType.Exponential, new Vector3(0,1,1));
			SecondaryLine.gameObject.AnimateSizeTo(new Vector2(54,40), 1, EaseMode.Out, EaseType.Exponential, new Vector2(0,40), 0.2f);
		}
		else
		{
			// Without animation the empty marker is simply hidden; with animation it stays active
			// and is shrunk to zero below instead.
			EmptyContainer.SetActive(false);
		}

		switch(result)
		{
			// For every result code the reveal is staggered the same way: the empty marker shrinks
			// to 0 from 0.2 s, the container grows from 0.3 scale and fades in from 0.4 s, and the
			// icon does the same from 0.6 s.
			case -1:
				LossContainer.SetActive(true);
				if(animate)
				{
					EmptyContainer.gameObject.AnimateScaleTo(new Vector3(0,0,0), 0.5f, EaseMode.In, EaseType.Quartic, null, 0.2f);
					LossContainer.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.4f);
					LossContainer.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.4f);
					LossIcon.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.6f);
					LossIcon.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.6f);
				}
				break;
			case 0:
				DrawContainer.SetActive(true);
				if(animate)
				{
					EmptyContainer.gameObject.AnimateScaleTo(new Vector3(0,0,0), 0.5f, EaseMode.In, EaseType.Quartic, null, 0.2f);
					DrawContainer.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.4f);
					DrawContainer.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.4f);
					DrawIcon.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.6f);
					DrawIcon.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.6f);
				}
				break;
			case 1:
				WinContainer.SetActive(true);
				if(animate)
				{
					EmptyContainer.gameObject.AnimateScaleTo(new Vector3(0,0,0), 0.5f, EaseMode.In, EaseType.Quartic, null, 0.2f);
					WinContainer.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.4f);
					WinContainer.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.4f);
					WinIcon.gameObject.AnimateScaleTo(new Vector3(1,1,1), 0.35f, EaseMode.Out, EaseType.Quartic, new Vector3(0.3f, 0.3f, 1), 0.6f);
					WinIcon.gameObject.AnimateAlphaTo(1, 0.1f, EaseMode.Out, EaseType.Exponential, 0, 0.6f);
				}
				break;
		}
	}
}

/*
 * Drives two touch-point markers and two trail renderers that follow positions passed in through
 * MoveTrail. Init hides everything and starts the color at blue. Show grows the touch points and
 * turns the trails on once the frame ends, and Hide shrinks them and turns everything off after
 * 0.2 s. Each frame, Update moves the object and picks the color from the direction of the last
 * step.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a two-layer trail that is red while moving right and blue while moving left, as the
/// blade's LEDs light on a swipe.
/// </summary>
public class RCSwipeTrail : MonoBehaviour
{
	public TrailRenderer OuterTrail;
	public TrailRenderer InnerTrail;
	public GameObject OuterTouchPoint;
	public GameObject InnerTouchPoint;
	public SpriteRenderer OuterTouchPointSprite;
	public Color RedColor;
	public Color BlueColor;

	/// <summary>
	/// Holds the previous position minus the newest one, so its x is negative when the point moves
	/// right.
	/// </summary>
	private Vector3 mMoveSpeed;
	private Vector3 mLastPosition;
	private bool mIsShowing;
	private Coroutine mShowRoutine;
	private Coroutine mHideRoutine;

	private Material mTrailMaterial;

	public void Init()
	{
		OuterTouchPoint.transform.localScale = Vector3.zero;
		InnerTouchPoint.transform.localScale = Vector3.zero;

		// The trail color is changed through this material alone, and it is read only from
		// OuterTrail.
		mTrailMaterial = OuterTrail.material;

		OuterTouchPoint.SetActive(false);
		InnerTouchPoint.SetActive(false);
		OuterTrail.gameObject.SetActive(false);
		InnerTrail.gameObject.SetActive(false);


		OuterTouchPointSprite.color = BlueColor;
		mTrailMaterial.SetColor("_Color", BlueColor);

	}

	public void Show()
	{
		DestroyAnimations();

		OuterTouchPoint.SetActive(true);
		InnerTouchPoint.SetActive(true);

		OuterTouchPoint.AnimateScaleTo(new Vector3(0.04f, 0.04f, 1f), 0.25f, EaseMode.Out, EaseType.Exponential, new Vector3(0f, 0f, 1f));
		InnerTouchPoint.AnimateScaleTo(new Vector3(0.02f, 0.02f, 1f), 0.25f, EaseMode.Out, EaseType.Exponential, new Vector3(0f, 0f, 1f), 0.05f);


		// Zeroing the step keeps Update from offsetting the object by the movement left over from
		// the previous swipe.
		mMoveSpeed = Vector3.zero;
		mIsShowing = true;
		mShowRoutine = StartCoroutine(DoShowTrail());
	}

	private IEnumerator DoShowTrail()
	{
		// Cancels the hide started by Hide, if one is still pending.
		if (mHideRoutine != null)
		{
			StopCoroutine(mHideRoutine);
		}
		OuterTrail.Clear();
		InnerTrail.Clear();

		yield return new WaitForEndOfFrame();

		OuterTrail.gameObject.SetActive(true);
		InnerTrail.gameObject.SetActive(true);
	}

	public void Hide()
	{
		DestroyAnimations();

		OuterTouchPoint.AnimateScaleTo(new Vector3(0f, 0f, 1f), 0.25f, EaseMode.In, EaseType.Exponential, new Vector3(0.04f, 0.04f, 1f));
		InnerTouchPoint.AnimateScaleTo(new Vector3(0f, 0f, 1f), 0.25f, EaseMode.In, EaseType.Exponential, new Vector3(0.02f, 0.02f, 1f));
		mIsShowing = false;

		mHideRoutine = StartCoroutine(DoHideTrail());
	}

	private IEnumerator DoHideTrail()
	{
		// Stopping a pending DoShowTrail keeps its end-of-frame step from switching the trails
		// back on after they are turned off here.
		if (mShowRoutine != null)
		{
			StopCoroutine(mShowRoutine);
		}

		yield return new WaitForSeconds(0.2f);

		OuterTrail.gameObject.SetActive(false);
		InnerTrail.gameObject.SetActive(false);
		OuterTrail.Clear();
		InnerTrail.Clear();

		OuterTouchPoint.SetActive(false);
		InnerTouchPoint.SetActive(false);
	}

	public void MoveTrail(Vector3 position)
	{
		if (mIsShowing)
		{
			// Example: a move from x 1.0 to x 1.3 gives a step of -0.3. Update then places the
			// object back at x 1.0 and, since -0.3 is below -0.01, turns it red.
			mMoveSpeed = mLastPosition - position;
			mLastPosition = position;
		}
	}

	public void Update()
	{
		gameObject.transform.position = mLastPosition + mMoveSpeed;
		// Steps within ±0.01 in x fall through to the last branch, so a nearly still point keeps
		// its color.
		if (mMoveSpeed.x > 0.01f)
		{
			OuterTouchPointSprite.color = BlueColor;
			// The touch-point sprite follows the direction even while hidden, but the trail
			// material changes only while showing.
			if (mIsShowing)
			{
				mTrailMaterial.SetColor("_Color", BlueColor);
			}
		}
		else if (mMoveSpeed.x < -0.01f)
		{
			OuterTouchPointSprite.color = RedColor;
			if (mIsShowing)
			{
				mTrailMaterial.SetColor("_Color", RedColor);
			}
		}
		else 
		{
			//Stay the last color
		}
	}

	public void ClearTrail()
	{
		OuterTrail.Clear();
		InnerTrail.Clear();
	}

	private void DestroyAnimations()
	{
		DestroyImmediate(OuterTouchPoint.GetComponent<AnimateScale>());
		DestroyImmediate(InnerTouchPoint.GetComponent<AnimateScale>());
	}
}

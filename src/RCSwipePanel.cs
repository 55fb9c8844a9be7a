/*
 * Turns a quick horizontal press-drag-release on this UI element into a left or right swipe for
 * the dialog. A press shows the blade's swipe trail and starts tracking, Update adds up movement
 * as a fraction of screen width plus the elapsed time, and release hides the trail and judges the
 * swipe. Init must run first, because both pointer handlers use the references it stores.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RCSwipePanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private bool mIsSwiping;
	private float mSwipeTime;
	private float mSwipeDistance;
	private float mLastTouchPointX;

	private RCBladeScene mRCBlade;
	private RCDialog mDialog;

	public void Init(RCDialog dialog, RCBladeScene rcBlade)
	{
		mDialog = dialog;
		mRCBlade = rcBlade;
		mRCBlade.SwipeTrail.Hide();
	}

	public void OnPointerDown(PointerEventData data)
	{
		mRCBlade.SwipeTrail.Show();

		mIsSwiping = true;
		mSwipeTime = 0f;
		mSwipeDistance = 0f;
		mLastTouchPointX = GetNormalizedTouchX();
	}

	public void OnPointerUp(PointerEventData data)
	{
		mRCBlade.SwipeTrail.Hide();

		mIsSwiping = false;

		// Example: a drag from 0.40 to 0.60 of screen width in 0.2 s gives a distance of 0.2,
		// which is above 0.15, and a time under 0.25, so SwipeRight runs. The same drag over 0.3 s
		// does nothing.
		if (Mathf.Abs(mSwipeDistance) > 0.15f && mSwipeTime < 0.25f)
		{
			if (mSwipeDistance > 0)
			{
				mDialog.SwipeRight();
			}
			else
			{
				mDialog.SwipeLeft();
			}
			PlaySwipe();
		}
	}
		
	public void PlaySwipe(){
		// The integer Random.Range excludes its upper bound, so only 0, 1 or 2 come back, and each
		// case plays one cue.
		switch(UnityEngine.Random.Range(0,3)){
			case 0: AudioManager.Instance.PlayCue("Audio/Cues/Swipe01", 0, true); break;
			case 1: AudioManager.Instance.PlayCue("Audio/Cues/Swipe02", 0, true); break;
			case 2: AudioManager.Instance.PlayCue("Audio/Cues/Swipe03", 0, true); break;
		}
	}


	public void Update()
	{
		if (mIsSwiping)
		{
			float newTouchPointX = GetNormalizedTouchX();
			mSwipeDistance += newTouchPointX - mLastTouchPointX;
			mLastTouchPointX = newTouchPointX;
			mSwipeTime += Time.deltaTime;
		}
	}

	private float GetNormalizedTouchX()
	{
		return Input.mousePosition.x / Screen.width;
	}
}

/*
 * Drives a spin meter bar: SetFill sets a target level, and each frame Update eases the shown fill
 * toward it and slides the fill graphic into place. When the target is above 0.99, the meter
 * switches to its max state, plays a sound once on entering it and fades its glow out. Dropping
 * below that level undoes the max state.
 */
using UnityEngine;

public class RCSpinMeter : MonoBehaviour
{
    public RectTransform FillRect;
    public GameObject MaxIcon;
    public GameObject MaxMeter;
    public GameObject FillFX;
    public CanvasGroup MeterGlowAlpha;

    private float mTargetFill;
    private float mCurrentFill;

    private bool mFull;

    private float mTargetGlowAlpha = 1f;

    public void Init()
    {
        mTargetFill = 0f;
        mCurrentFill = 0f;

        mFull = false;

        FillMax(false);
    }
    
    public void SetFill(float fill)
    {
        mTargetFill = fill;
    }

    public void Update()
    {
        // Closes 20% of the gap each frame, so the bar's speed depends on frame rate.
        mCurrentFill += (mTargetFill - mCurrentFill) * .2f;

        // Slides the fill from -530 (empty) to 0 (full); for example a fill of 0.5 sits at -265.
        // Mathf.Lerp clamps the fill to 0..1.
        FillRect.anchoredPosition = new Vector2(Mathf.Lerp(-530, 0f, mCurrentFill), 0f);

        if(mTargetFill > .99f)
        {
            // mFull makes the cue play once when the meter becomes full, and it is cleared as soon
            // as the target drops.
            if(!mFull)
            {
                mFull = true;
                AudioManager.Instance.PlayCue("Audio/Cues/SpinMeter_Full", 0, true);
            }

            FillMax(true);
        }
        else
        {
            mFull = false;
            FillMax(false);
        }

        // Glow alpha eases toward 0 while full and toward 1 otherwise.
        MeterGlowAlpha.alpha += (mTargetGlowAlpha - MeterGlowAlpha.alpha) * .2f;
    }

    private void FillMax(bool doFill)
    {
        MaxMeter.SetActive(doFill);

        if(doFill)
        {
            FillFX.SetActive(true);
            mTargetGlowAlpha = 0f;
        }
        else
        {
            FillFX.SetActive(false);
            mTargetGlowAlpha = 1f;
        }
    }
}

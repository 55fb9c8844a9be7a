/*
 * Drives one scene light through a small state machine and relays camera render callbacks to the
 * blades. Start records the light's colour and intensity as the baseline that the animations
 * restore. PlayLightIntro and PlayLightFlash set the state, and Update then plays that animation
 * frame by frame until it settles in the resting state. The Unity camera callbacks OnPreCull and
 * OnPostRender are passed on to the local and remote blades.
 */
using UnityEngine;

public class RenderEffect : MonoBehaviour
{
    public Light MainLight;
    public Color DefaultLightColor;

    /// <summary>
    /// These are fallbacks when MainLight is unassigned; otherwise Start overwrites them.
    /// </summary>
    Color mLightColor = Color.white;
    float mLightIntensity = 0.7f;

    Color mLightFlashColor = Color.white;
    float mLightFlashIntensity = 1;

    /// <summary>
    /// 0 is dark and idle (SetLightToDark), 1 is the intro, 2 is resting after an animation, and 3
    /// is a flash.
    /// </summary>
    int mAnimState;
    float mLightAnimTime;
    float mFlashTimeMultiplier = 1;

    float mLightIntroAnimDuration = 1;
    
    void Start()
    {
        if (MainLight != null)
        {
            mLightColor = MainLight.color;
            mLightIntensity = MainLight.intensity;
        }
    }

    void Update()
    {
        if (mAnimState == 1)
        {
            mLightAnimTime += Time.deltaTime;

            if (mLightAnimTime >= mLightIntroAnimDuration)
            {
                mAnimState = 2;
                // The curve does not use the baseline, so the intensity snaps to it when the intro
                // ends.
                MainLight.intensity = mLightIntensity;
            }
            else
            {
                float value = mLightAnimTime / mLightIntroAnimDuration;
                // At value 0.5 this gives 0.25 + sin(0) = 0.25, rising to about 0.96 at the end.
                MainLight.intensity = 0.25f + Mathf.Sin(-Mathf.PI / 4 + (value * Mathf.PI * 0.5f));
            }
        }
        else if (mAnimState == 3)
        {
            // Scaling by 1/duration makes every flash run over normalised time 0 to 1.
            mLightAnimTime += Time.deltaTime * mFlashTimeMultiplier;

            if (mLightAnimTime >= 1)
            {
                mAnimState = 2;
                MainLight.color = mLightColor;
                MainLight.intensity = mLightIntensity;
            }
            else
            {
                // At t = 0.25, f = 5*0.75*1 = 3.75, and the lerps clamp that to the full flash.
                // Past t = 0.5 the sine is negative, so f clamps to 0 and the baseline shows.
                float f = 5 * (1 - mLightAnimTime) * Mathf.Sin(mLightAnimTime * 2 * 3.141592f);

                MainLight.color = Color.Lerp(mLightColor, mLightFlashColor, f);
                MainLight.intensity = Mathf.Lerp(mLightIntensity, mLightFlashIntensity, f);
            }
        }
    }

    void OnPreCull()
    {
        SelroTor bbLocal = BladeManager.Instance.GetLocalBlade();
        SelroTor bbRemote = BladeManager.Instance.GetRemoteBlade();

        // If either blade is null, neither blade gets the call.
        if (bbLocal != null && bbRemote != null)
        {
            bbLocal.OnPreCull();
            bbRemote.OnPreCull();
        }
    }

    void OnPostRender()
    {
        SelroTor bbLocal = BladeManager.Instance.GetLocalBlade();
        SelroTor bbRemote = BladeManager.Instance.GetRemoteBlade();

        if (bbLocal != null && bbRemote != null)
        {
            bbLocal.OnPostRender();
            bbRemote.OnPostRender();
        }
    }

    public void PlayLightFlash(Color color, float intensity, float duration)
    {
        // Retriggering during a flash keeps its current time and changes only its colour,
        // intensity and speed.
        if (mAnimState != 3)
        {
            mLightAnimTime = 0;
        }

        mAnimState = 3;
        mLightFlashColor = color;
        mLightFlashIntensity = intensity;
        // A duration of 0 gives an infinite multiplier, so the flash ends on the next Update.
        mFlashTimeMultiplier = 1 / duration;
    }

    public void SetLightToDark()
    {
        MainLight.intensity = 0;

        // In state 0 Update leaves the light untouched until another Play call.
        mAnimState = 0;
    }

    public void PlayLightIntro(float duration)
    {
        mAnimState = 1;
        mLightAnimTime = 0;
        MainLight.intensity = 0;
        mLightIntroAnimDuration = duration;
    }

    public void SetLightColor(Color color)
    {
        // mLightColor is not updated, so the end of a flash restores the colour captured in Start.
        MainLight.color = color;
    }

    public void SetLightColorToDefault()
    {
        MainLight.color = DefaultLightColor;
    }

    public void SetUILighting(bool value)
    {
        if (value)
        {
            MainLight.transform.localEulerAngles = new Vector3(20, 80, 0);
        }
        else
        {
            MainLight.transform.localEulerAngles = new Vector3(35, 198, 0);
        }
    }

}

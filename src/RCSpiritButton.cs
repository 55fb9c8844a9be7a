/*
 * Runs the spirit ability button: a meter fills over 10 seconds, then the button lights up, plays
 * a ready sound and accepts a click. A click raises OnRCSpiritClick, replays the activation effect
 * and resets the meter so it fills again. Init must run first to set the icon and reset the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RCSpiritButton : MonoBehaviour
{
    public delegate void RCSpiritClick();
    public event RCSpiritClick OnRCSpiritClick;

    public GameObject FlameAnimation;
    public GameObject SpiritActivator;
    public GameObject FillExplode;

    public Image FillMeterBack;
    public Image FillMeterFront;
    public Image DisabledSpiritIcon;
    public Image EnabledSpiritIcon;

    private const float FILL_TIME = 10f;
    private float mFillTimer;
    private bool mFilled;

    public void Init(Texture2D spiritIcon)
    {
        // Wraps the whole texture in a sprite with a centred pivot and 100 pixels per unit, shared
        // by the enabled and disabled icons.
        Sprite sprite = Sprite.Create(spiritIcon,
            new Rect(0, 0, spiritIcon.width, spiritIcon.height), new Vector2(0.5f, 0.5f), 100f);

        DisabledSpiritIcon.sprite = sprite;
        EnabledSpiritIcon.sprite = sprite;

        Reset();
    }

    public void Update()
    {
        // Once filled the button waits for a click; the timer stops until Reset.
        if(mFilled)
        {
            return;
        }

        mFillTimer += Time.deltaTime;

        // For example 4 s into the fill the back meter shows 0.4.
        FillMeterBack.fillAmount = mFillTimer / FILL_TIME;

        if(mFillTimer >= FILL_TIME)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Battle_AttackReadyAvatar", 0, true);

            EnabledSpiritIcon.gameObject.SetActive(true);
            FlameAnimation.SetActive(true);

            // Switching off and then on makes the effect activate again even if it was left active
            // by an earlier fill.
            FillExplode.SetActive(false);
            FillExplode.SetActive(true);

            FillMeterFront.gameObject.SetActive(true);

            mFilled = true;
        }
    }

    public void OnClick()
    {
        // Clicks before the meter is full are ignored.
        if(!mFilled)
        {
            return;
        }
        
        SpiritActivator.SetActive(false);
        SpiritActivator.SetActive(true);
        

        if(OnRCSpiritClick != null)
        {
            OnRCSpiritClick();
        }

        // Starts a new 10 s fill; the back meter's fillAmount is rewritten from the reset timer on
        // the next Update.
        Reset();
    }

    private void Reset()
    {
        EnabledSpiritIcon.gameObject.SetActive(false);
        DisabledSpiritIcon.gameObject.SetActive(true);
        FlameAnimation.SetActive(false);

        FillMeterFront.gameObject.SetActive(false);

        mFilled = false;
        mFillTimer = 0f;
    }
}

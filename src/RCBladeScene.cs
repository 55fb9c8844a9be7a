/*
 * Runs the scene of a spinning top built from three blade parts, and keeps a remote device's spin
 * in step with the on-screen spin. Init assembles the parts and a spin-blur effect, and must be
 * called before Update, which uses what it sets up. Swipes and the SpinSpeed property change a
 * clamped target speed and send spin commands through RCBladeController. Each frame Update eases
 * the shown speed toward that target, rotates the models, fades the blur and moves the swipe
 * trail. The eased speed also drives the percentage, alpha and heat-map colour getters used by
 * other UI.
 */
using UnityEngine;

public class RCBladeScene : MonoBehaviour
{
    public Transform ScaleContainer;
    public GameObject BladeContainer;
    public GameObject SpinContainer;

    public Color LeftSpinColor;
    public Color RightSpinColor;

    public RCSwipeTrail SwipeTrail;
    public Camera Cam;

    /// <summary>
    /// Displayed speed in degrees per frame; Update eases it toward mTargetSpinSpeed, so the
    /// getters below lag behind swipes.
    /// </summary>
    private float mSpinSpeed;
    private float mTargetSpinSpeed;

    private GameObject mSpinMotion;
    private Transform mSpin0;
    private Transform mSpin1;

    private Material mSpinMotionMaterial0;
    private Material mSpinMotionMaterial1;

    private BladeLayer mBladeLayer;
    /// <summary>
    /// Seconds left before Update resends a plain spin command; swipes set it to 0.25 and
    /// ClearReset cancels it.
    /// </summary>
    private float mResetTime;
    public float TrailZ = 1f;

    public const float MAX_SPEED = 40f;

    private BasicTween slideTween;

    public void Init(BladeDescription blade)
    {
        // Scales the scene by how the screen's aspect compares to 16:9; for example a 4:3 screen
        // gives 1.333 / 1.778 = 0.75.
        float aspect = (float)Screen.width / (float)Screen.height;
        float optimum = 16f / 9f;
        float scale = aspect / optimum;
        ScaleContainer.localScale = new Vector3(scale, scale, scale);

        GameObject bladeTop = BladeManager.Instance.GetBladeTopObj(blade.Top);
        GameObject bladeMid = BladeManager.Instance.GetBladeMiddleObj(blade.Middle);
        GameObject bladeBtm = BladeManager.Instance.GetBladeBottomObj(blade.Bottom);

        // The top part's BladeLayer supplies the counter-spin flag, spirit name, UI colour and
        // crest icon returned by the getters below.
        mBladeLayer = bladeTop.GetComponent<BladeLayer>();

        Vector3 posTop = Vector3.zero;
        Vector3 posMid = Vector3.zero;
        Vector3 posBtm = Vector3.zero;

        // Fills the three local positions by ref; each part is then moved under SpinContainer on
        // its layer with scale and rotation reset, so they turn together.
        ModelComponent.GetPositions(bladeTop.transform, bladeMid.transform, bladeBtm.transform,
            ref posTop, ref posMid, ref posBtm);

        Utility.SetLayer(bladeTop.transform, SpinContainer.layer);
        bladeTop.transform.SetParent(SpinContainer.transform);
        bladeTop.transform.localScale = Vector3.one;
        bladeTop.transform.localRotation = Quaternion.identity;
        bladeTop.transform.localPosition = posTop;

        Utility.SetLayer(bladeMid.transform, SpinContainer.layer);
        bladeMid.transform.SetParent(SpinContainer.transform);
        bladeMid.transform.localScale = Vector3.one;
        bladeMid.transform.localRotation = Quaternion.identity;
        bladeMid.transform.localPosition = posMid;

        Utility.SetLayer(bladeBtm.transform, SpinContainer.layer);
        bladeBtm.transform.SetParent(SpinContainer.transform);
        bladeBtm.transform.localScale = Vector3.one;
        bladeBtm.transform.localRotation = Quaternion.identity;
        bladeBtm.transform.localPosition = posBtm;

        // The blur effect goes under BladeContainer rather than SpinContainer, so SpinContainer's
        // rotation does not carry it and Update turns it on its own.
        mSpinMotion = Instantiate(Resources.Load<GameObject>("VFX/Models/BladeSpinMotion"));
        Utility.SetLayer(mSpinMotion.transform, BladeContainer.layer);
        mSpinMotion.transform.SetParent(BladeContainer.transform);
        mSpinMotion.transform.localPosition = new Vector3(0f, .13f, 0f);
        mSpinMotion.transform.localRotation = Quaternion.identity;

        GameObject child = mSpinMotion.transform.GetChild(0).gameObject;
        mSpin0 = child.transform;
        // Unity's renderer.material returns an instance for this renderer, so the tint set in
        // SetSpinMotionEffects changes only this effect's meshes.
        mSpinMotionMaterial0 = child.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;

        child = mSpinMotion.transform.GetChild(1).gameObject;
        mSpin1 = child.transform;
        mSpinMotionMaterial1 = child.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;

        SwipeTrail.gameObject.SetActive(false);

        // The setter clamps the value and also sends a spin command of 0 to the device.
        SpinSpeed = 0f;
        if(mBladeLayer.CounterSpin)
        {
            SpinSpeed *= -1f;
        }
     }

    public void BeginTrail()
    {
        SwipeTrail.Init();
        SwipeTrail.gameObject.SetActive(true);
       }

    public string GetSpiritName()
    {
        return mBladeLayer.SpiritAbilityName;
    }

    public Color GetSpiritColor()
    {
        return mBladeLayer.UIColor1;
    }

    public Texture2D GetSpiritIcon()
    {
        return mBladeLayer.CrestTexture;
    }

    public float SpinSpeed
    {
        get
        {
            return mTargetSpinSpeed;
        }
        set
        {
            // Clamps the target to [-MAX_SPEED, MAX_SPEED] while keeping its sign; for example -55
            // becomes -40 and 60 becomes 40. Every assignment also sends the new speed to the
            // device.
            mTargetSpinSpeed = value;

            if(mTargetSpinSpeed < 0f)
            {
                mTargetSpinSpeed = Mathf.Clamp(mTargetSpinSpeed, -MAX_SPEED, 0f);
            }

            if(mTargetSpinSpeed >= 0f)
            {
                mTargetSpinSpeed = Mathf.Clamp(mTargetSpinSpeed, 0f, MAX_SPEED);
            }

            UpdateBlade();
        }
    }

    public void SwipeRight()
    {
        // Right swipes lower the speed, so repeated right swipes build negative spin down to -40.
        // The setter sends a plain command first, then the LED command below follows it.
        SpinSpeed -= 5f;
        // Speed as a truncated percentage of MAX_SPEED; for example a target of -15 gives -37.5,
        // cast to -37.
        int spin = (int)((mTargetSpinSpeed / MAX_SPEED) * 100f);

        // After 0.25 s Update calls UpdateBlade, which sends a command carrying only the spin.
        mResetTime = .25f;

        RCBladeController.Instance.SendCommand(new RCBladeController.Command(
            spin, RCBladeController.LED.Off, RCBladeController.LED.On, RCBladeController.LED.Off));
    }

    public void SwipeLeft()
    {
        // Mirrors SwipeRight: raises the speed and sends the same percentage with the third LED on
        // instead of the second.
        SpinSpeed += 5f;
        int spin = (int)((mTargetSpinSpeed / MAX_SPEED) * 100f);

        mResetTime = .25f;

        RCBladeController.Instance.SendCommand(new RCBladeController.Command(
            spin, RCBladeController.LED.Off, RCBladeController.LED.Off, RCBladeController.LED.On));
    }
    
    public void ClearReset()
    {
        mResetTime = 0f;
    }

    public void UpdateBlade()
    {
        // Percentage from -100 to 100 because the target is clamped to ±MAX_SPEED.
        int spin = (int)((mTargetSpinSpeed / MAX_SPEED) * 100f);
        RCBladeController.Instance.SendCommand(new RCBladeController.Command(spin));
    }

    public float GetRightSpinPerc()
    {
        // Returns 0 for negative spin and otherwise a 0..1 fraction of MAX_SPEED taken from the
        // eased speed.
        if(mSpinSpeed < 0f)
        {
            return 0f;
        }

        return mSpinSpeed / MAX_SPEED;
    }

    public float GetLeftSpinPerc()
    {
        // Mirrors GetRightSpinPerc for negative spin, returning its magnitude as a 0..1 fraction.
        if (mSpinSpeed > 0f)
        {
            return 0f;
        }

        return Mathf.Abs(mSpinSpeed) / MAX_SPEED;
    }

    public void Update()
    {
        if(mResetTime > 0f)
        {
            // Counts down the delay set by a swipe; once it crosses zero the plain spin command is
            // sent a single time.
            mResetTime -= Time.deltaTime;

            if(mResetTime <= 0f)
            {
                UpdateBlade();
            }
        }

        // Closes 20% of the gap each frame, so the rate depends on frame rate; from 0 toward 40 it
        // goes 8, 14.4, 19.5 and so on.
        mSpinSpeed += (mTargetSpinSpeed - mSpinSpeed) * .2f;

        // mSpinSpeed is applied as degrees per frame around the local Y axis.
        SpinContainer.transform.Rotate(0f, mSpinSpeed, 0f);

        if (mSpinMotion != null)
        {
            mSpinMotion.transform.Rotate(0f, mSpinSpeed * .5f, 0f);
            // mSpin0 and mSpin1 are children of mSpinMotion, so their local rotations add to the
            // parent's half-speed turn.
            mSpin0.Rotate(0f, mSpinSpeed * .75f, 0f);
            mSpin1.Rotate(0f, mSpinSpeed * 1f, 0f);
            SetSpinMotionEffects();
        }

        Vector3 mousePos = Input.mousePosition;
        // Projects the mouse onto a plane TrailZ units in front of Cam so the trail follows the
        // pointer in world space.
        SwipeTrail.MoveTrail(Cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, TrailZ)));

        if(slideTween != null)
        {
            // While a slide tween exists it drives only BladeContainer's local Y; on completion
            // the end value is written exactly and the tween is dropped.
            slideTween.Update();

            BladeContainer.transform.localPosition = new Vector3(BladeContainer.transform.localPosition.x,
                slideTween.value, BladeContainer.transform.localPosition.z);

            if(slideTween.IsComplete)
            {
                BladeContainer.transform.localPosition = new Vector3(BladeContainer.transform.localPosition.x,
                    slideTween.to, BladeContainer.transform.localPosition.z);

                slideTween = null;
            }
        }
    }

    public void Hide()
    {
        BladeContainer.gameObject.SetActive(false);
        // Also hides the trail, which only BeginTrail switches back on; Show re-enables only the
        // blade.
        SwipeTrail.gameObject.SetActive(false);
    }

    public void Show()
    {
        BladeContainer.gameObject.SetActive(true);
    }

    private void SetSpinMotionEffects()
    {
        float alpha = GetSpinAlpha();

        mSpinMotionMaterial0.SetColor("_TintColor", new Color(1f, 1f, 1f, alpha));
        mSpinMotionMaterial1.SetColor("_TintColor", new Color(1f, 1f, 1f, alpha));
    }

    private float GetSpinAlpha()
    {
        float alpha = 0f;

        // Maps the magnitude of the eased speed from 10..40 onto 0..0.75 alpha, and holds it at
        // the ends of that range.
        float spin = Mathf.Abs(mSpinSpeed);

        float spinStart = 10f;
        float spinEnd = MAX_SPEED;
        float spinRange = spinEnd - spinStart;

        float alphaStart = 0f;
        float alphaEnd = .75f;
        float alphaRange = alphaEnd - alphaStart;

        if (spin <= spinStart)
        {
            alpha = alphaStart;
        }
        else if (spin >= spinEnd)
        {
            alpha = alphaEnd;
        }
        else
        {
            // Linear step; for example a speed of 25 gives (15 × 0.75) / 30 = 0.375.
            alpha = (((spin - spinStart) * alphaRange) / spinRange) + alphaStart;
        }

        return alpha;
    }

    public Color GetHeatMapColor()
    {
        float alpha = 0f;
        Color color = Color.white;

        // Uses the same speed-to-alpha mapping as GetSpinAlpha, then uses that alpha as the blend
        // amount away from white.
        float spin = Mathf.Abs(mSpinSpeed);

        float spinStart = 10f;
        float spinEnd = MAX_SPEED;
        float spinRange = spinEnd - spinStart;

        float alphaStart = 0f;
        float alphaEnd = .75f;
        float alphaRange = alphaEnd - alphaStart;
        
        if (spin <= spinStart)
        {
            alpha = alphaStart;
        }
        else if (spin >= spinEnd)
        {
            alpha = alphaEnd;
        }
        else
        {
            alpha = (((spin - spinStart) * alphaRange) / spinRange) + alphaStart;
        }

        // Negative (right-swipe) spin blends toward RightSpinColor, positive toward LeftSpinColor,
        // and an exact 0 stays white.
        if(mSpinSpeed < 0f)
        {
            color = Color.Lerp(Color.white, RightSpinColor, alpha);
        }
        else if(mSpinSpeed == 0f)
        {
            color = Color.white;
        }
        else
        {
            color = Color.Lerp(Color.white, LeftSpinColor, alpha);
        }

        return color;
    }
}

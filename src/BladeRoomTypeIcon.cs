/*
 * Animates one type icon and its glow by easing a size toward a target each frame: the size sets
 * the layout element's preferred width and height, and a hundredth of it is the uniform scale of
 * both the glow and the icon. Start and Reset put the size at zero so the icon grows in from
 * nothing, while SetAsActive picks the target size and the icon's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomTypeIcon : MonoBehaviour
{
    public GameObject mGlow;
    public Image mIcon;
    private float mScale;
    private float mScaleTarget = 70f;
    private LayoutElement mLayout;

	void Start ()
    {
        mScale = 0;
        mLayout = GetComponent<LayoutElement>();
        mLayout.preferredHeight = mScale;
        mLayout.preferredWidth = mScale;

        mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        mGlow.SetActive(false);
        mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
    }
	
	void Update ()
    {
        // Closes 35% of the remaining gap each frame: growing from 0 toward 70 the size goes 24.5,
        // 40.4, 50.8 and so on.
        mScale = mScale + (mScaleTarget - mScale) * 0.35f;
        mLayout.preferredHeight = mScale;
        mLayout.preferredWidth = mScale;

        mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
    }

    public void SetAsActive(bool active)
    {
        if (active)
        {
            // Active means size 100 (scale 1) and opaque; inactive means size 70 (scale 0.7) at
            // 20% alpha.
            mScaleTarget = 100f;
            mIcon.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            mScaleTarget = 70f;
            mIcon.color = new Color(1f, 1f, 1f, .2f);
        }
    }

    public void Reset()
    {
        mScale = 0;
        // mLayout is only set in Start, so a Reset before Start just zeroes the size, which Start
        // then zeroes again.
        if (mLayout != null)
        {
            mLayout.preferredHeight = mScale;
            mLayout.preferredWidth = mScale;

            mGlow.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
            mIcon.gameObject.transform.localScale = new Vector3(mScale * 0.01f, mScale * 0.01f, mScale * 0.01f);
        }
    }
}

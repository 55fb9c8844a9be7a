/*
 * One colour-variant button with a colour swatch, a selection border, a lock icon and a glow. Each
 * frame the glow copies the button's scale and CanvasGroup alpha. Call Init first so the glow has
 * a CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariantButton : MonoBehaviour
{
	public GameObject mSelectedBorder;

	public Image mColor;

	public GameObject mLockIcon;

	public GameObject mGlow;

	public SnappyButton mButton;

	public CanvasGroup glowAlpha;

	public void Init()
	{
		mButton.Init();
		if (glowAlpha == null)
		{
			glowAlpha = mGlow.AddComponent<CanvasGroup>();
		}
	}

	public void SetColor(Color color)
	{
		mColor.color = color;
	}

	public void Update()
	{
		// Below full size, the glow follows the button's transform scale; otherwise it uses the
		// button's Scale property with z fixed at 1.
		if (mButton.gameObject.transform.localScale.x < 1f)
		{
			mGlow.transform.localScale = mButton.gameObject.transform.localScale;
		}
		else
		{
			mGlow.transform.localScale = new Vector3(mButton.Scale.x, mButton.Scale.y, 1f);
		}
		if (glowAlpha != null)
		{
			glowAlpha.alpha = mButton.gameObject.GetComponent<CanvasGroup>().alpha;
		}
	}

	public void Lock(bool locked)
	{
		if (locked)
		{
			mButton.Disable(false);
			mLockIcon.SetActive(true);
			mGlow.SetActive(false);
			return;
		}
		mButton.Enable();
		mLockIcon.SetActive(false);
		mGlow.SetActive(true);
		// Unlocking starts the glow fully transparent until the next Update copies the button's
		// alpha.
		if (glowAlpha != null)
		{
			glowAlpha.alpha = 0f;
		}
	}

	public void SelectVariant(bool selected)
	{
		mSelectedBorder.SetActive(selected);
	}
}

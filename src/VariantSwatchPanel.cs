/*
 * Displays one blade variant as a colored swatch with optional lock overlays and effects that
 * depend on the skin type. Init sets the color at full opacity, clears the locks and effects, and
 * turns on the ultimate effect or the premium sparkle and sheen. For premium swatches, Update
 * restarts the sheen every 3.5 seconds. Lock and the Selected setter share the button's enabled
 * state: a selected or locked swatch keeps its button disabled, and only a swatch that is neither
 * gets it back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class VariantSwatchPanel : MonoBehaviour
{
	public Image Frame;
	public Image ColorImage;

	public GameObject SelectedPanel;

	public GameObject LockedDigital;
	public GameObject LockedConfig;

	public SnappyButton2 Button;

	public SpriteSheet UltimateFX;
	public SpriteSheet PremiumSparkleFX;
	public SpriteSheet PremiumSheenFX;


	public Action<VariantSwatchPanel> OnSwatchClick;

	private bool _selected;
	private BladeVariant _variant;
	private bool _locked;

	private bool _loopSheen;
	private float _sheenTimer;

	public void Init(BladeVariant variant)
	{
		_variant = variant;

		Color color = variant.SwatchColor;
		// Alpha is forced to 1 so that a swatch color stored with lower alpha still shows solid.
		color.a = 1;
		ColorImage.color = color;
		Selected = false;

		LockedDigital.SetActive(false);
		LockedConfig.SetActive(false);

		UltimateFX.gameObject.SetActive(false);
		PremiumSparkleFX.gameObject.SetActive(false);
		PremiumSheenFX.gameObject.SetActive(false);

		if(variant.Type == BladeVariant.SkinType.Ultimate)
		{
			UltimateFX.gameObject.SetActive(true);
			UltimateFX.color = color;
		}
		if(variant.Type == BladeVariant.SkinType.Premium)
		{
			PremiumSparkleFX.color = color;
			PremiumSheenFX.color = color;
			PremiumSparkleFX.gameObject.SetActive(true);
			PremiumSheenFX.gameObject.SetActive(true);
			_loopSheen = true;
		}
	}

	public void Update()
	{
		if(_loopSheen)
		{
			// Turning the object off and on restarts the sheen. Because the timer starts at 0, the
			// first restart comes on the second Update.
			if(_sheenTimer < 0)
			{
				PremiumSheenFX.gameObject.SetActive(false);
				PremiumSheenFX.gameObject.SetActive(true);

				_sheenTimer = 3.5f;
			}
			else
			{
				_sheenTimer -= Time.deltaTime;
			}
		}
	}

	public void Open(float delay)
	{
		this.gameObject.AnimateScaleTo(new Vector3(.5f, .5f, 0), .35f, EaseMode.Out, EaseType.Exponential, new Vector3(.3f, .3f, 0), delay);
		this.gameObject.AnimateAlphaTo(1, .01f, EaseMode.Out, EaseType.Exponential, 0, delay);
	}

	public void Lock(bool digital)
	{
		Button.Disable(false);

		_locked = true;

		if(digital)
		{
			LockedDigital.SetActive(true);
		}
		else
		{
			LockedConfig.SetActive(true);
		}
	}

	public void OnClick()
	{
		if (OnSwatchClick != null)
			OnSwatchClick(this);
	}

	public bool Selected
	{
		get
		{
			return _selected;
		}
		set
		{
			_selected = value;
			SelectedPanel.SetActive(_selected);

			if(_selected)
			{
				Button.Disable(false);
			}
			else if(!_locked)	// if we're not selected and not locked reenable
			{
				Button.Enable();
			}
		}
	}

	public BladeVariant Variant
	{
		get{return _variant;}
	}
}

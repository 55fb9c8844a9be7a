using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows up to six colour swatches for one blade part and keeps the part's chosen variant in step
/// with the highlighted button.
/// </summary>
public class VariantGroup : MonoBehaviour
{
	// Member Variables
    public VariantButton[]	variantButtons; 

	// What underlying abstract variant do the member variables refer to
	private BladeVariant[]	mVariants;

    private BladePart mPart;

	public void Init()
	{
		// Init swatches
		for (int i = 0;  i < variantButtons.Length; ++i)
		{
			variantButtons[i].Init();
		}
	}

    /// <summary>
    /// The index is used both as the part's variant index and as the button index, so it must be
    /// below variantButtons.Length.
    /// </summary>
    public void SelectVariant(int index)
    {
        // Inform the part we'd like to use the variant
        mPart.SetVariant(index);

        DeSelectButtons();

        variantButtons[index].SelectVariant(true);
    }

    private void DeSelectButtons()
    {
        for (int i = 0; i < variantButtons.Length; ++i)
        {
            variantButtons[i].SelectVariant(false);
        }
    }

    public void Initialize(BladePart part)
	{
        mPart = part;

		// Get List of variants to fill out
		mVariants = part.GetVariants();

		HideVariants();

		// Setup Colors dynamically for every layer prefab
		for( int i = 0; i < mVariants.Length && i < 6; ++i)
		{
			SetupVariant(variantButtons[i], mVariants[i]);
		}

		// Highlight the currently active variant
        // Only do this for the first 6 variants
		if( mPart.GetCurrentVariant() < 6)
		{
			SelectVariant( mPart.GetCurrentVariant() );
		}
	}

	// Deactivate all variant buttons
	private void HideVariants()
	{
		for( int i = 0; i < variantButtons.Length; ++i)
		{
			variantButtons[i].gameObject.SetActive(false);
			variantButtons[i].mGlow.SetActive(false);
            if (variantButtons[i].glowAlpha != null)
                variantButtons[i].glowAlpha.alpha = 0.0f;
		}
	}

	// Color in this particular button
	private void SetupVariant(VariantButton button, BladeVariant variant)
	{
		button.gameObject.SetActive(true);
        if (button.glowAlpha != null)
            button.glowAlpha.alpha = 0.0f;

        // Initialize the BladePartId with the variant we're adding
        var bladePartId = mPart.GetBladePartId();
        // The id is changed only to query the unlock state of this one variant.
        bladePartId.VariantId = variant.Id;

		// Tint the button the color it should be
		Color color = variant.SwatchColor;
		button.SetColor(new Color(color.r, color.g, color.b, 1f));

		button.SelectVariant(false);

        // Lock the button if the variant isn't unlocked
        if (PlayerSaveDataManager.Instance.IsPartUnlocked(bladePartId))
            button.Lock(false);
        else
            button.Lock(true);
	}
}

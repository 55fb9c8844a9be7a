/// <summary>
/// Wraps a blade part with an ordered list of variant ids that holds no duplicates, and builds part
/// ids from it: TOP for a BladeLayer, MIDDLE for a BladeDisk and BOTTOM for any other part.
/// </summary>
public class BladePartDef
{
	private BladePart mPart; 
	private System.Collections.Generic.List<int> mVariants; 

	public BladePart Part
	{
		get
		{
			return mPart;
		}
	}

	public string ObjectName
	{
		get
		{
			return mPart.name;
		}
	}

	public int NumVariants
	{
		get
		{
			return mVariants.Count;
		}
	}

	public BladePartDef()
	{
		mVariants = new System.Collections.Generic.List<int>();
	}

	public BladePartDef(BladePart part)
	{
		mVariants = new System.Collections.Generic.List<int>();
		mPart = part;
	}

	public void AddVariant(int variantId)
	{
		// Duplicates are skipped, so a variant's index follows the order in which each id was
		// first added.
		if (!mVariants.Contains(variantId))
			mVariants.Add(variantId);
	}

	public BladePartId GetPartIdWithVariantIndex(int variantIndex)
	{
		int variant = 0; 
		// An index past the end falls back to variant id 0, while a negative index throws from the
		// list indexer.
		if (variantIndex < mVariants.Count)
			variant = mVariants[variantIndex];
		return GetPartIdWithVariantId(variant);
	}

	public BladePartId GetPartIdWithVariantId(int variantId)
	{
		if (mPart is BladeLayer)
		{
			return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.TOP);
		}
		else if (mPart is BladeDisk)
		{
			return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.MIDDLE);
		}
		else
		{
			return new BladePartId(mPart.name, variantId, BladeManager.BladePartType.BOTTOM);
		}
	}
}

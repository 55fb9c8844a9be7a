using UnityEngine;

/// <summary>
/// A blade as sold or scanned: a layer, disk and driver with the variant of each. Loaded from
/// Resources/BladeConfigurations. An RC blade also names the alternate disk and driver that the
/// player keeps after scanning it.
/// </summary>
public class BladeConfiguration : MonoBehaviour
{
    public int Id;
    public string ProjectNumItemName = string.Empty;

    public BladeLayer Layer;
    public BladeDisk Disk;
    public BladeDriver Driver;

    public int TopVariant;
    public int MiddleVariant;
    public int BottomVariant;

    // RC blades are saved with these in place of Disk and Driver
    public BladeDisk AlternateDisk;
    public BladeDriver AlternateDriver;
    public int AlternateMiddleVariant;
    public int AlternateBottomVariant;

    public bool IsRC;
    public bool TimeLocked;
    public int UnlockCost;

    // NONE means the type comes from the stats of the parts
    public Ability.AbilityType OverrideBladeType = Ability.AbilityType.NONE;

    public BladePartId GetTopPartId()
    {
        return new BladePartId(Layer.name, TopVariant, BladeManager.BladePartType.TOP);
    }

    public BladePartId GetMiddlePartId()
    {
        return new BladePartId(Disk.name, MiddleVariant, BladeManager.BladePartType.MIDDLE);
    }

    public BladePartId GetBottomPartId()
    {
        return new BladePartId(Driver.name, BottomVariant, BladeManager.BladePartType.BOTTOM);
    }

    /// <summary>
    /// The alternate disk, or the regular one when the configuration has none.
    /// </summary>
    public BladePartId GetAlternateMiddlePartId()
    {
        if (AlternateDisk == null)
        {
            return GetMiddlePartId();
        }
        return new BladePartId(AlternateDisk.name, AlternateMiddleVariant, BladeManager.BladePartType.MIDDLE);
    }

    /// <summary>
    /// The alternate driver, or the regular one when the configuration has none.
    /// </summary>
    public BladePartId GetAlternateBottomPartId()
    {
        if (AlternateDriver == null)
        {
            return GetBottomPartId();
        }
        return new BladePartId(AlternateDriver.name, AlternateBottomVariant, BladeManager.BladePartType.BOTTOM);
    }
}

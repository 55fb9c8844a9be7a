/*
 * Pairs a blade part with the scene object that shows it and a tilt and vertical offset, picking
 * the object from BladeManager by the part's runtime type.
 */
using UnityEngine;

public class LevelUpPartObject
{
    public BladePartId id;
    public float offsetY;
    public float tilt;
    public GameObject gameObject;
    public BladePart bladePart;

    public LevelUpPartObject(BladePart bladePart)
    {
        this.bladePart = bladePart;
        this.id = bladePart.GetBladePartId();
        this.offsetY = 0;
        this.tilt = 0;

        // A part that matches none of the three types keeps a null gameObject, a tilt of 0 and an
        // offsetY of 0.
        if (bladePart is BladeLayer)
        {
            this.gameObject = BladeManager.Instance.GetBladeTopObj(id);
            this.tilt = -30;
        }

        if (bladePart is BladeDisk)
        {
            this.gameObject = BladeManager.Instance.GetBladeMiddleObj(id);
            this.tilt = -20;
        }
        if (bladePart is BladeDriver)
        {
            this.gameObject = BladeManager.Instance.GetBladeBottomObj(id);
            this.tilt = -10;
            this.offsetY = -57;
        }

    }
}

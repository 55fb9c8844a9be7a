/*
 * Lays out one clickable preview per blade configuration in a row under this object, and reacts to
 * a click by throwing an exception carrying that preview's Name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BladeSelector : MonoBehaviour
{
    public const Single BLADE_WIDTH = 0.55f;

    private List<BladePreview> _configurations = new List<BladePreview>();

    void Start()
    {
        // Starts at half of BLADE_WIDTH, so the slots sit at 0.275, 0.825, 1.375 and so on.
        float slotX = 0.275f;

        foreach (BladeConfiguration config in BladeManager.Instance.GetBladeConfigurations())
        {
            BladePreview preview = GameObject.Instantiate(Resources.Load<BladePreview>("BladeParts/SelroTorPreview"));
            preview.Load(config);
            preview.transform.SetParent(this.transform, false);
            preview.transform.localPosition = new Vector3(slotX, 0, 0);
            slotX += BLADE_WIDTH;

            // Setup click handler
            preview.Clicked += PreviewClicked;
        }
    }

    private void PreviewClicked(System.Object sender, EventArgs args)
    {
        BladePreview clickedPreview = sender as BladePreview;
        throw new Exception(clickedPreview.Name);
    }

    void Update()
    {

    }


}

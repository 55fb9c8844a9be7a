/*
 * Shows either one assembled blade or up to three drivers side by side. LoadDescription swaps in
 * new layer, disk and driver objects from BladeManager, parents them to their containers, stacks
 * them using each part's bounds, and adds a sparks effect when the driver has RipFire. LoadDrivers
 * hides the assembled blade, destroys its parts and places drivers under the tip containers.
 * Update turns the three part containers every frame, reversed for a counter-spin layer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BladeIntro : MonoBehaviour
{
    public GameObject configContainer;
    public GameObject layerContainer;
    public GameObject diskContainer;
    public GameObject driverContainer;
    public GameObject triTip;
    public GameObject tip1Container;
    public GameObject tip2Container;
    public GameObject tip3Container;
    public GameObject ripfireContainer;

    GameObject layer;
    GameObject disk;
    GameObject driver;
    Ripfire ripfire;
    /// <summary>
    /// Degrees per second passed to Transform.Rotate in Update; at 60 frames a second each
    /// container turns about 0.17 degrees a frame.
    /// </summary>
    float rotationSpeed = 10f;
    /// <summary>
    /// LoadDescription sets this to -1 for a counter-spin layer so every container turns the other
    /// way; LoadDrivers leaves it at its last value.
    /// </summary>
    float rotationMultiplier = 1f;

    public void LoadDescription(BladePartId layerId, BladePartId diskId, BladePartId driverId)
    {
        // Config
        configContainer.SetActive(true);

        // Layer
        if (layer != null)
        {
            // Each part from a previous call is destroyed before its replacement is fetched, so
            // repeated calls keep a single assembled blade.
            Destroy(layer);
        }

        layer = BladeManager.Instance.GetBladeTopObj(layerId);
        layer.transform.SetParent(layerContainer.transform, false);
        layer.transform.localPosition = Vector3.zero;

        Utility.SetLayer(layer.transform, layerContainer.layer);

        BladeLayer layerComp = layer.GetComponent<BladeLayer>();
        if (layerComp.CounterSpin)
        {
            rotationMultiplier = -1f;
        }
        else
        {
            rotationMultiplier = 1f; ;
        }

        // Disk
        if (disk != null)
        {
            Destroy(disk);
        }

        disk = BladeManager.Instance.GetBladeMiddleObj(diskId);
        disk.transform.SetParent(diskContainer.transform, false);
        disk.transform.localPosition = Vector3.zero;

        Utility.SetLayer(disk.transform, diskContainer.layer);

        // Driver
        if (driver != null)
        {
            Destroy(driver);
        }

        driver = BladeManager.Instance.GetBladeBottomObj(driverId);
        driver.transform.SetParent(driverContainer.transform, false);
        driver.transform.localPosition = Vector3.zero;

        Utility.SetLayer(driver.transform, driverContainer.layer);

        // Stacking
        float driverLift = 0.21f;
        float diskLift = 0.14f;

        // The driver stays at its container's origin. The disk is raised by the driver's TopBound
        // minus the disk's BottomBound, less 0.14. The layer adds the disk's TopBound minus the
        // layer's BottomBound, less 0.21. For example, driver top 0.5, disk bottom -0.1, disk top
        // 0.2 and layer bottom -0.3 put the disk at 0.46 and the layer at 1.1 - 0.21 = 0.89.
        float driverHeight = BladeManager.Instance.GetBladeBottom(driverId).TopBound - BladeManager.Instance.GetBladeMiddle(diskId).BottomBound;
        float diskHeight = driverHeight + BladeManager.Instance.GetBladeMiddle(diskId).TopBound - BladeManager.Instance.GetBladeTop(layerId).BottomBound;

        float driverZ = driverHeight;
        float diskZ = diskHeight;
        driverZ -= diskLift;
        diskZ -= driverLift;

        disk.transform.localPosition = new Vector3(0, driverZ, 0f);
        layer.transform.localPosition = new Vector3(0, diskZ, 0f);

        // Ripfire
        BladeDriver driverComp = BladeManager.Instance.GetBladeBottom(driverId);
        // The old effect is removed even when the new driver lacks RipFire, so a plain driver is
        // shown with no sparks.
        if (ripfire != null)
        {
            Destroy(ripfire.gameObject);
        }

        if (driverComp.RipFire)
        {
            // A RipFire driver gets a new effect in place of the last one, and it takes the driver
            // container's layer.
            var ripfireObj = Instantiate<Ripfire>(Resources.Load<Ripfire>("VFX/RipfireSparks"));
            ripfireObj.SetColor(driverComp.RipfireColor);
            ripfireObj.transform.SetParent(ripfireContainer.transform, false);

            Utility.SetLayer(ripfireObj.transform, driverContainer.layer);
            ripfire = ripfireObj;
        }
    }

    public void LoadDrivers(List<BladePartId> driverIds)
    {
        // Switches to the tip view: the assembled blade is hidden and its parts destroyed before
        // the tip containers receive new drivers.
        configContainer.SetActive(false);

        if (layer != null)
        {
            Destroy(layer);
        }

        if (disk != null)
        {
            Destroy(disk);
        }

        if (driver != null)
        {
            Destroy(driver);
        }

        for (int i = 0; i < driverIds.Count; i++)
        {
            var driverObj = BladeManager.Instance.GetBladeBottomObj(driverIds[i]);

            // Only ids 0, 1 and 2 get a tip container; any later driver is created but not
            // parented or moved here.
            GameObject parent = null;
            if (i == 0)
                parent = tip1Container;

            if (i == 1)
                parent = tip2Container;

            if (i == 2)
                parent = tip3Container;

            if (parent != null)
            {
                driverObj.transform.SetParent(parent.transform, false);
                driverObj.transform.localPosition = Vector3.zero;
                Utility.SetLayer(driverObj.transform, parent.layer);
            }
        }

        triTip.SetActive(true);
    }

    public void Update()
    {
        // All three containers share one angle step, so the stacked parts turn as one.
        layerContainer.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
        diskContainer.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
        driverContainer.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
    }
}

/*
 * Builds a spinning preview of a blade from three part prefabs and raises Clicked when the object
 * is clicked. Load sets TotalHeight before calling Attach, because Attach uses it to stack the
 * parts top-down around this object's origin. Once loaded, Update turns every part by a shared
 * angle whose speed grows with agility.
 */
using System;
using UnityEngine;

public class BladePreview : MonoBehaviour
{
    public float TotalHeight { get; private set; }
    public string Name { get; private set; }

    BladeLayer layer;
    BladeDisk disk;
    BladeDriver driver;

    float agility;
    float rotation;
    bool isLoaded;

    public event EventHandler Clicked;

    public void Load(BladeConfiguration configuration)
    {
        Load(configuration.Layer, configuration.Disk, configuration.Driver);
    }

    public void Load(BladeLayer layerPrefab, BladeDisk diskPrefab, BladeDriver driverPrefab)
    {
        // Agility sums the layer's Attack with the disk and driver Agility values and sets the
        // spin speed in Update.
        agility = layerPrefab.Attack + diskPrefab.Agility + driverPrefab.Agility;

        TotalHeight = layerPrefab.Height + diskPrefab.Height + driverPrefab.Height;
        // The three prefab names are joined with no separator.
        Name = layerPrefab.name + diskPrefab.name + driverPrefab.name;

        float offset = 0f;

        layer = Attach(layer, layerPrefab, ref offset);
        disk = Attach(disk, diskPrefab, ref offset);
        driver = Attach(driver, driverPrefab, ref offset);

        isLoaded = true;
    }

    TPart Attach<TPart>(TPart existingPart, TPart prefab, ref float offset)
        where TPart : BladePart
    {

        if (existingPart != null)
        {
            Destroy(existingPart.gameObject);
        }

        var instance = Instantiate<TPart>(prefab);
        instance.transform.SetParent(this.transform, false);

        // Each part's top bound is put offset units below the top of the stack. With TotalHeight 3
        // and three parts of Height 1 and TopBound 0.5, the parts land at 1, 0 and -1, centred on
        // the origin.
        var localY = ((TotalHeight / 2f) - offset) - instance.TopBound;

        instance.transform.localPosition = new Vector3(0f, localY, 0f);

        offset += instance.Height;

        var transforms = instance.GetComponentsInChildren<Transform>();

        foreach (var t in transforms)
        {
            // Every transform in the new part goes to the UI layer.
            t.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        return instance;
    }
 
    void OnMouseDown()
    {
        Clicked?.Invoke(this, EventArgs.Empty);
    }

    void Update()
    {
        if (isLoaded)
        {
            // Spin speed is (1 + agility/10) full turns a second: agility 5 gives 540 degrees a
            // second, and the modulo keeps the angle below 360.
            float rotationDegrees = (1 + agility / 10.0f) * 360f;
            rotation = (rotation + rotationDegrees * Time.deltaTime) % 360;

            layer.transform.localEulerAngles = new Vector3(0, rotation, 0);
            disk.transform.localEulerAngles = new Vector3(0, rotation, 0);
            driver.transform.localEulerAngles = new Vector3(0, rotation, 0);
        }
    }
}

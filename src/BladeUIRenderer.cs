/*
 * Assembles a blade from its top, middle and bottom parts under BladeContainer, renders it once
 * with Cam into a square off-screen texture and passes the pixels on. The pixels go to the
 * thumbnail manager for a save slot or a configuration, to a PNG file, or back to the caller.
 * Every render clears the container first, places the parts through SetUpBlade, and reads the
 * pixels while the render texture is active. It then resets RenderTexture.active and the camera
 * target before releasing and destroying the render texture.
 */
using System;
using System.IO;
using UnityEngine;

public class BladeUIRenderer : MonoBehaviour
{
    public Camera Cam;
    public Transform BladeContainer;

    private Texture2D loadedBladeTexture;

    /// <summary>
    /// When topOnly is set, the disk and driver are still placed but then hidden, so only the top
    /// layer is drawn; the flag is also passed to SaveSlotThumb.
    /// </summary>
    public void RenderBladeSlot(PlayerSaveDataManager.BladeSlot bladeSlot, bool topOnly)
    {
        this.Clear();
        GameObject layer = BladeManager.Instance.GetBladeTopObj(bladeSlot.mTop);
        GameObject disk = BladeManager.Instance.GetBladeMiddleObj(bladeSlot.mMiddle);
        GameObject driver = BladeManager.Instance.GetBladeBottomObj(bladeSlot.mBottom);
        this.SetUpBlade(layer, disk, driver);
        if (topOnly)
        {
            disk.SetActive(false);
            driver.SetActive(false);
        }
        // 256 by 256 pixels with a 24-bit depth buffer, so the three parts sort correctly against
        // each other.
        RenderTexture renderTexture = new RenderTexture(256, 256, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        // ReadPixels copies from whichever render texture is active, so this assignment must come
        // before it, and it is set back to null afterwards.
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height), 0, 0, false);
        BladeThumbManager.Instance.SaveSlotThumb(texture, bladeSlot, topOnly);
        RenderTexture.active = null;
        this.Cam.targetTexture = null;
        renderTexture.Release();
        UnityEngine.Object.Destroy(renderTexture);
    }

    public void RenderBladeConfig(BladeConfiguration config)
    {
        this.Clear();
        // The configuration keeps each part and its variant apart, so the variant is written into
        // each part id before the objects are looked up.
        BladePartId layerId = config.Layer.GetBladePartId();
        layerId.VariantId = config.TopVariant;
        BladePartId diskId = config.Disk.GetBladePartId();
        diskId.VariantId = config.MiddleVariant;
        BladePartId driverId = config.Driver.GetBladePartId();
        driverId.VariantId = config.BottomVariant;
        GameObject layer = BladeManager.Instance.GetBladeTopObj(layerId);
        GameObject disk = BladeManager.Instance.GetBladeMiddleObj(diskId);
        GameObject driver = BladeManager.Instance.GetBladeBottomObj(driverId);
        this.SetUpBlade(layer, disk, driver);
        RenderTexture renderTexture = new RenderTexture(256, 256, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height), 0, 0, false);
        BladeThumbManager.Instance.SaveConfigThumb(texture, config.Id);
        RenderTexture.active = null;
        this.Cam.targetTexture = null;
        renderTexture.Release();
        UnityEngine.Object.Destroy(renderTexture);
    }

    /// <summary>
    /// The output size is size by size pixels; File.WriteAllBytes replaces any file already at
    /// path.
    /// </summary>
    public void RenderBladeConfig(BladeConfiguration config, string path, int size)
    {
        this.Clear();
        BladePartId layerId = config.Layer.GetBladePartId();
        layerId.VariantId = config.TopVariant;
        BladePartId diskId = config.Disk.GetBladePartId();
        diskId.VariantId = config.MiddleVariant;
        BladePartId driverId = config.Driver.GetBladePartId();
        driverId.VariantId = config.BottomVariant;
        GameObject layer = BladeManager.Instance.GetBladeTopObj(layerId);
        GameObject disk = BladeManager.Instance.GetBladeMiddleObj(diskId);
        GameObject driver = BladeManager.Instance.GetBladeBottomObj(driverId);
        this.SetUpBlade(layer, disk, driver);
        RenderTexture renderTexture = new RenderTexture(size, size, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height), 0, 0, false);
        File.WriteAllBytes(path, texture.EncodeToPNG());
        RenderTexture.active = null;
        this.Cam.targetTexture = null;
        renderTexture.Release();
        UnityEngine.Object.Destroy(renderTexture);
    }

    /// <summary>
    /// Renders at 512 by 512 and returns the new texture to the caller instead of handing it to the
    /// thumbnail manager.
    /// </summary>
    public Texture2D GetBladeTexture(BladeDescription description)
    {
        this.Clear();
        GameObject layer = BladeManager.Instance.GetBladeTopObj(description.Top);
        GameObject disk = BladeManager.Instance.GetBladeMiddleObj(description.Middle);
        GameObject driver = BladeManager.Instance.GetBladeBottomObj(description.Bottom);
        this.SetUpBlade(layer, disk, driver);
        RenderTexture renderTexture = new RenderTexture(512, 512, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, renderTexture.width, renderTexture.height), 0, 0, false);
        // Apply uploads the pixels copied by ReadPixels, so the returned texture shows the blade
        // when it is drawn.
        texture.Apply();
        RenderTexture.active = null;
        this.Cam.targetTexture = null;
        renderTexture.Release();
        UnityEngine.Object.Destroy(renderTexture);
        return texture;
    }

    /// <summary>
    /// ModelComponent.GetPositions fills the three local offsets that stack the parts. Each part is
    /// moved onto this object's layer, parented to BladeContainer with unit scale, and turned 180
    /// degrees about Y.
    /// </summary>
    private void SetUpBlade(GameObject layer, GameObject disk, GameObject driver)
    {
        Vector3 pos1 = Vector3.zero;
        Vector3 pos2 = Vector3.zero;
        Vector3 pos3 = Vector3.zero;
        ModelComponent.GetPositions(layer.transform, disk.transform, driver.transform, ref pos1, ref pos2, ref pos3);
        Utility.SetLayer(layer.transform, this.gameObject.layer);
        layer.transform.SetParent(this.BladeContainer);
        layer.transform.localScale = Vector3.one;
        layer.transform.localPosition = pos1;
        Utility.SetLayer(disk.transform, this.gameObject.layer);
        disk.transform.SetParent(this.BladeContainer);
        disk.transform.localScale = Vector3.one;
        disk.transform.localPosition = pos2;
        Utility.SetLayer(driver.transform, this.gameObject.layer);
        driver.transform.SetParent(this.BladeContainer);
        driver.transform.localScale = Vector3.one;
        driver.transform.localPosition = pos3;
        layer.transform.localEulerAngles = new Vector3(0.0f, 180f, 0.0f);
        disk.transform.localEulerAngles = new Vector3(0.0f, 180f, 0.0f);
        driver.transform.localEulerAngles = new Vector3(0.0f, 180f, 0.0f);
    }

    /// <summary>
    /// Goes backwards because each destroy removes a child and shifts the indices. DestroyImmediate
    /// removes the old parts before the new ones are added in the same call, whereas Destroy would
    /// leave them until the end of the frame and inside the render.
    /// </summary>
    public void Clear()
    {
        for (int i = this.BladeContainer.childCount - 1; i >= 0; --i)
            GameObject.DestroyImmediate(this.BladeContainer.GetChild(i).gameObject);
    }
}

using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Renders assembled top parts through a dedicated camera into a texture; each render first
/// destroys whatever the container already holds.
/// </summary>
public class BladeUIRenderer : MonoBehaviour
{
    public Camera Cam;
    public Transform BladeContainer;

    private Texture2D loadedBladeTexture;

    /// <summary>
    /// With topOnly, the middle and bottom parts are still positioned so the top part lands where
    /// it would in the full assembly, then hidden before rendering.
    /// </summary>
    public void RenderBladeSlot(PlayerSaveDataManager.BladeSlot bladeSlot, bool topOnly)
    {
        this.Clear();
        GameObject blade1 = BladeManager.Instance.GetBladeTopObj(bladeSlot.mTop);
        GameObject blade2 = BladeManager.Instance.GetBladeMiddleObj(bladeSlot.mMiddle);
        GameObject blade3 = BladeManager.Instance.GetBladeBottomObj(bladeSlot.mBottom);
        this.SetUpBlade(blade1, blade2, blade3);
        if (topOnly)
        {
            blade2.SetActive(false);
            blade3.SetActive(false);
        }
        // The render texture is square (256 by 256) with a 24-bit depth buffer so the parts
        // occlude each other correctly.
        RenderTexture renderTexture = new RenderTexture(256, 256, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        // ReadPixels copies from the active render texture, so it must be set as active after
        // Render and before the read.
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, (float) renderTexture.width, (float) renderTexture.height), 0, 0, false);
        BladeThumbManager.Instance.SaveSlotThumb(texture, bladeSlot, topOnly);
        // Resetting the active texture afterwards stops later ReadPixels calls elsewhere from
        // reading this thumbnail.
        RenderTexture.active = (RenderTexture) null;
        this.Cam.targetTexture = (RenderTexture) null;
        renderTexture.Release();
        UnityEngine.Object.Destroy((UnityEngine.Object) renderTexture);
    }

    public void RenderBladeConfig(BladeConfiguration config)
    {
        this.Clear();
        BladePartId bladePartId1 = config.Layer.GetBladePartId();
        // Each part id takes its variant from the configuration, so one part shape can render in
        // different variants.
        bladePartId1.VariantId = config.TopVariant;
        BladePartId bladePartId2 = config.Disk.GetBladePartId();
        bladePartId2.VariantId = config.MiddleVariant;
        BladePartId bladePartId3 = config.Driver.GetBladePartId();
        bladePartId3.VariantId = config.BottomVariant;
        GameObject local1 = BladeManager.Instance.GetBladeTopObj(bladePartId1);
        GameObject local2 = BladeManager.Instance.GetBladeMiddleObj(bladePartId2);
        GameObject local3 = BladeManager.Instance.GetBladeBottomObj(bladePartId3);
        this.SetUpBlade(local1, local2, local3);
        RenderTexture renderTexture = new RenderTexture(256, 256, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, (float) renderTexture.width, (float) renderTexture.height), 0, 0, false);
        BladeThumbManager.Instance.SaveConfigThumb(texture, config.Id);
        RenderTexture.active = (RenderTexture) null;
        this.Cam.targetTexture = (RenderTexture) null;
        renderTexture.Release();
        UnityEngine.Object.Destroy((UnityEngine.Object) renderTexture);
    }

    public void RenderBladeConfig(BladeConfiguration config, string path, int size)
    {
        this.Clear();
        BladePartId bladePartId1 = config.Layer.GetBladePartId();
        bladePartId1.VariantId = config.TopVariant;
        BladePartId bladePartId2 = config.Disk.GetBladePartId();
        bladePartId2.VariantId = config.MiddleVariant;
        BladePartId bladePartId3 = config.Driver.GetBladePartId();
        bladePartId3.VariantId = config.BottomVariant;
        GameObject local1 = BladeManager.Instance.GetBladeTopObj(bladePartId1);
        GameObject local2 = BladeManager.Instance.GetBladeMiddleObj(bladePartId2);
        GameObject local3 = BladeManager.Instance.GetBladeBottomObj(bladePartId3);
        this.SetUpBlade(local1, local2, local3);
        RenderTexture renderTexture = new RenderTexture(size, size, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, (float) renderTexture.width, (float) renderTexture.height), 0, 0, false);
        // Writes PNG bytes to the given path, overwriting any existing file there.
        File.WriteAllBytes(path, texture.EncodeToPNG());
        RenderTexture.active = (RenderTexture) null;
        this.Cam.targetTexture = (RenderTexture) null;
        renderTexture.Release();
        UnityEngine.Object.Destroy((UnityEngine.Object) renderTexture);
    }

    public Texture2D GetBladeTexture(BladeDescription description)
    {
        this.Clear();
        GameObject local1 = BladeManager.Instance.GetBladeTopObj(description.Top);
        GameObject local2 = BladeManager.Instance.GetBladeMiddleObj(description.Middle);
        GameObject local3 = BladeManager.Instance.GetBladeBottomObj(description.Bottom);
        this.SetUpBlade(local1, local2, local3);
        RenderTexture renderTexture = new RenderTexture(512, 512, 24);
        this.Cam.targetTexture = renderTexture;
        this.Cam.Render();
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0.0f, 0.0f, (float) renderTexture.width, (float) renderTexture.height), 0, 0, false);
        // Apply uploads the read pixels to the GPU so the returned texture can be drawn; the other
        // paths hand the texture over without this call.
        texture.Apply();
        RenderTexture.active = (RenderTexture) null;
        this.Cam.targetTexture = (RenderTexture) null;
        renderTexture.Release();
        UnityEngine.Object.Destroy((UnityEngine.Object) renderTexture);
        return texture;
    }

    /// <summary>
    /// Positions come from ModelComponent before any reparenting, so they are computed on the
    /// parts' own transforms.
    /// </summary>
    private void SetUpBlade(GameObject layer, GameObject disk, GameObject driver)
    {
        Vector3 pos1 = Vector3.zero;
        Vector3 pos2 = Vector3.zero;
        Vector3 pos3 = Vector3.zero;
        ModelComponent.GetPositions(layer.transform, disk.transform, driver.transform, ref pos1, ref pos2, ref pos3);
        // The parts take this object's layer so that this camera, and not others, renders them.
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
        float returnValue1 = 180f;
        float returnValue2 = 180f;
        float returnValue3 = 180f;
        // All three parts turn 180 degrees about Y so the same side faces the camera in every
        // render.
        layer.transform.localEulerAngles = new Vector3(0.0f, returnValue1, 0.0f);
        disk.transform.localEulerAngles = new Vector3(0.0f, returnValue2, 0.0f);
        driver.transform.localEulerAngles = new Vector3(0.0f, returnValue3, 0.0f);
    }

    /// <summary>
    /// DestroyImmediate is used so the removed parts are gone before the next render in the same
    /// frame; plain Destroy would leave them in the shot.
    /// </summary>
    public void Clear()
    {
        for (int i = this.BladeContainer.childCount - 1; i >= 0; --i)
            GameObject.DestroyImmediate((UnityEngine.Object) this.BladeContainer.GetChild(i).gameObject);
    }
}

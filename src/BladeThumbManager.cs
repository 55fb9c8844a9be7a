/*
 * Stores blade-slot and configuration thumbnails as PNG files under
 * Application.persistentDataPath. One instance is created on first access to Instance. The Sync
 * methods create a BladeUIRenderer from its prefab, render only the thumbnails whose files are
 * missing and destroy the renderer again. Load methods return a 256 × 256 texture that stays blank
 * when no file exists. The path helpers create their folder on every call, so callers need not.
 */
using UnityEngine;
using System.IO;

public class BladeThumbManager
{
    #region Consts

    private const string BLADE_SLOT_THUMB_PATH = "/BladesSlotThumbs/";
    private const string BLADE_SLOT_PREFIX = "Slot_";

    private const string BLADE_CONFIG_THUMB_PATH = "/BladeConfigThumbs/";
    private const string BLADE_CONFIG_PREFIX = "Config_";

    #endregion

    #region Statics

    private static BladeThumbManager _instance;
    public static BladeThumbManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BladeThumbManager();
            }
            return _instance;
        }
    }

    #endregion

    #region Blade Slots
    /// <summary>
    /// A single renderer serves every slot that lacks a file and is cleared after each render;
    /// slots that already have a file are skipped.
    /// </summary>
    public void SyncSlotThumbs(bool topOnly)
    {
        // Render slots that don't have thumbs
        GameObject rendererPref = GameObject.Instantiate(Resources.Load<GameObject>("Utils/BladeUIRenderer")) as GameObject;
        BladeUIRenderer renderer = rendererPref.GetComponent<BladeUIRenderer>();
        for (int i = 0; i < PlayerSaveDataManager.Instance.mBladeSlots.Count; ++i)
        {
            if (!HasSlotThumb(PlayerSaveDataManager.Instance.mBladeSlots[i].mIndex, topOnly))
            {
                renderer.RenderBladeSlot(PlayerSaveDataManager.Instance.mBladeSlots[i], topOnly);
                renderer.Clear();
            }
        }
        GameObject.DestroyImmediate(renderer.gameObject);
    }

    /// <summary>
    /// The renderer is created only when the configuration has no thumbnail yet.
    /// </summary>
    public void SyncConfigThumb(BladeConfiguration config)
    {
        if (!HasConfigThumb(config.Id))
        {
            GameObject rendererPref = GameObject.Instantiate(Resources.Load<GameObject>("Utils/BladeUIRenderer")) as GameObject;
            BladeUIRenderer renderer = rendererPref.GetComponent<BladeUIRenderer>();
            renderer.RenderBladeConfig(config);
            renderer.Clear();
            GameObject.DestroyImmediate(renderer.gameObject);
        }
    }

    public void SaveSlotThumb(Texture2D texture, PlayerSaveDataManager.BladeSlot bladeSlot, bool topOnly)
    {
        File.WriteAllBytes(GetSlotThumbPath(bladeSlot.mIndex, topOnly), texture.EncodeToPNG());
    }

    public void SaveConfigThumb(Texture2D texture, int configID)
    {
        File.WriteAllBytes(GetConfigThumbPath(configID), texture.EncodeToPNG());
    }

    /// <summary>
    /// Renders even if a thumbnail exists, unlike SyncSlotThumbs.
    /// </summary>
    public void UpdateSlotThumb(PlayerSaveDataManager.BladeSlot slot, bool topOnly)
    {
        GameObject rendererPref = GameObject.Instantiate(Resources.Load<GameObject>("Utils/BladeUIRenderer")) as GameObject;
        BladeUIRenderer rendererTemp = rendererPref.GetComponent<BladeUIRenderer>();
        rendererTemp.RenderBladeSlot(slot, topOnly);
        GameObject.DestroyImmediate(rendererTemp.gameObject);
    }

    public Texture2D LoadSlotThumb(PlayerSaveDataManager.BladeSlot bladeSlot, bool topOnly)
    {
        string path = GetSlotThumbPath(bladeSlot.mIndex, topOnly);
        // If the file loads, LoadImage replaces this placeholder's size and contents with the
        // PNG's.
        Texture2D entryTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        if (File.Exists(path))
        {
            entryTexture.LoadImage(File.ReadAllBytes(path));
        }
        return entryTexture;
    }

    public Texture2D LoadConfigThumb(int configID)
    {
        string path = GetConfigThumbPath(configID);
        Texture2D entryTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        if (File.Exists(path))
        {
            entryTexture.LoadImage(File.ReadAllBytes(path));
        }
        return entryTexture;
    }

    public bool HasSlotThumb(int slotIndex, bool topOnly)
    {
        string path = GetSlotThumbPath(slotIndex, topOnly);
        return File.Exists(path);
    }

    private string GetSlotThumbPath(int slotIndex, bool topOnly)
    {
        // CreateDirectory does nothing when the folder exists; slot 3 with topOnly gives the file
        // name Slot_3_t.png, and without it Slot_3.png.
        DirectoryInfo dir = Directory.CreateDirectory(Application.persistentDataPath + BLADE_SLOT_THUMB_PATH);
        return dir.FullName + BLADE_SLOT_PREFIX + slotIndex.ToString() + (topOnly ? "_t.png" : ".png");
    }

    public bool HasConfigThumb(int configID)
    {
        string path = GetConfigThumbPath(configID);
        return File.Exists(path);
    }

    private string GetConfigThumbPath(int configID)
    {
        DirectoryInfo dir = Directory.CreateDirectory(Application.persistentDataPath + BLADE_CONFIG_THUMB_PATH);
        // Configuration 7 gives the file name Config_7.png.
        return dir.FullName + BLADE_CONFIG_PREFIX + configID.ToString() + ".png";
    }

    #endregion
}

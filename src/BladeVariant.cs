using UnityEngine;

/*
 * This Represents the a variety of materials for a blade part that can be changed dynamically
 */
public class BladeVariant : MonoBehaviour 
{
    // the type of skin from normal to premium to ultimate
    public enum SkinType
    {
        Normal = 0,
        Premium = 1,
        Ultimate = 2,
    }

	/// <summary>
	/// Null or empty means SetVariant only recolors the existing materials.
	/// </summary>
	public Material[]   Materials;
	public Color        MainColor;
	public Color        ReflectColor;
	public Color        SwatchColor;
	/// <summary>
	/// The value SetVariant matches, not the position among the components.
	/// </summary>
	public int          Id;
	public bool         Unlocked;
	public int          UnlockCost;
	public SkinType     Type;
    public string EffectName;
    /// <summary>
    /// Empty means the part's own GeoName is loaded.
    /// </summary>
    public string GeoName = string.Empty;
}

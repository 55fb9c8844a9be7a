/*
 * A swatch button that shows a part colour and, when clicked, opens the variant selection dialog
 * with its part type as an int (Layer 0, Disk 1, Driver 2).
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomSwatchButton : MonoBehaviour
{
	public enum SwatchPartType
	{
		Layer,
		Disk,
		Driver
	}

	public Image ColorImage;

	public SwatchPartType PartType;

	public void Open()
	{
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	public void SetSwatchColor(Color swatchColor)
	{
		// Alpha is forced to 1 so that a transparent source colour still shows as a solid swatch.
		swatchColor.a = 1f;
		ColorImage.color = swatchColor;
	}

	public void OnClick()
	{
		DialogManager.Instance.Show("VariantSelectionDialog", null, (int)PartType);
	}
}

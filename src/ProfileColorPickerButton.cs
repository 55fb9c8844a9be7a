/*
 * One colour swatch in the profile colour picker. Init paints its three images with the colour and
 * starts listening for clicks, and a click writes that colour to the player profile model. Select
 * and DeSelect show or hide the selection marker and disable or enable the button. Kill removes
 * the listener that Init added.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileColorPickerButton : MonoBehaviour
{
    public GameObject Selected;
    public Image SelectedCorner;
    public SnappyButton2 Button;
    public Image BackingColor;
    public Image SelectedColor;

    Color _color;

    public void Init(Color color)
    {
        _color = color;

        SelectedCorner.color = color;
        BackingColor.color = color;
        SelectedColor.color = color;

        DeSelect();

        Button.AddEventListener("click", OnClick);
    }

    public void Kill()
    {
        Button.RemoveEventListener("click", OnClick);
    }

    public Color PickerColor
    {
        get { return _color; }
    }

    private void OnClick(string id)
    {
        PlayerProfileModel.Instance.IconColor = _color;
    }

    public void Select()
    {
        Selected.SetActive(true);
        Button.Disable(false);
    }

    public void DeSelect()
    {
        Selected.SetActive(false);
        Button.Enable();
    }
}

/*
 * Runs six colour swatches as one picker. Init gives each swatch its colour, then selects the one
 * that matches the profile's current icon colour. SelectColor marks matching swatches as selected
 * and the rest as deselected. When none matches, it writes a random swatch colour to the profile
 * model instead of selecting a swatch itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileColorPickerController : MonoBehaviour
{
    public ProfileColorPickerButton Picker1;
    public ProfileColorPickerButton Picker2;
    public ProfileColorPickerButton Picker3;
    public ProfileColorPickerButton Picker4;
    public ProfileColorPickerButton Picker5;
    public ProfileColorPickerButton Picker6;

    List<ProfileColorPickerButton> buttons;

    public void Init(Color[] pickerColors)
    {
        buttons = new List<ProfileColorPickerButton>();
        buttons.Add(Picker1);
        buttons.Add(Picker2);
        buttons.Add(Picker3);
        buttons.Add(Picker4);
        buttons.Add(Picker5);
        buttons.Add(Picker6);

        var i = 0;
        // pickerColors needs at least six entries, because i runs from 0 to 5 in the fixed Picker1
        // to Picker6 order.
        foreach (var button in buttons)
        {
            button.Init(pickerColors[i]);
            i++;
        }

        SelectColor(PlayerProfileModel.Instance.IconColor);
    }

    public void Kill()
    {
        foreach (var button in buttons)
        {
            button.Kill();
        }
    }

    public void SelectColor(Color color)
    {
        bool selected = false;
        foreach (var button in buttons)
        {
            // If several swatches share the colour, all of them are selected.
            if (button.PickerColor == color)
            {
                button.Select();
                selected = true;
            }
            else
            {
                button.DeSelect();
            }
        }

        // select a default color if the color is not one of the pickers
        if (!selected)
        {
            // Only the model changes here, so every swatch stays deselected unless something
            // reacting to the new colour calls SelectColor again. Integer Random.Range excludes
            // the upper bound, so any of the six swatches can be picked.
            PlayerProfileModel.Instance.IconColor = buttons[Random.Range(0, buttons.Count)].PickerColor;
        }
    }
}

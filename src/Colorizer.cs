/*
 * Tints the attached Image every frame with a colour from the top part of a blade. Player 1 uses
 * the local blade and Player 2 the remote one. Any other player number, a missing blade or an
 * unmatched source gives white.
 */
using UnityEngine;
using UnityEngine.UI;

public class Colorizer : MonoBehaviour
{
    // Player for colors
    public int Player = 1;
    
    // Which color to use
    public ColorSource Source;
    
    // Cached image
    private Image image;
    
    // Use this for initialization
    private void Start()
    {
        this.image = this.GetComponent<Image>();
        // Calling Update here applies the colour as soon as the image is cached instead of on the
        // next frame.
        Update();
    }

    private SelroTor GetBlade()
    {
        if (Player == 1)
        {
            return BladeManager.Instance.GetLocalBlade();
        }
        else if (Player == 2)
        {
            return BladeManager.Instance.GetRemoteBlade();
        }

        return null;
    }
    
    private Color GetValue()
    {
        SelroTor blade = GetBlade();
        if (blade == null)
        {
            return Color.white;
        }
        // SecondaryColor has no case here, so it falls through to white.
        switch (this.Source)
        {
            case ColorSource.PrimaryColor:
                return blade.Top.PrimaryColor;
            case ColorSource.UIColor1:
                return blade.Top.UIColor1;
            case ColorSource.UIColor2:
                return blade.Top.UIColor2;
            case ColorSource.UIColor3:
                return blade.Top.UIColor3;
            case ColorSource.UIColor4:
                return blade.Top.UIColor4;
            case ColorSource.UIColor5:
                return blade.Top.UIColor5;
        }

        return Color.white;
    }

	// Update is called once per frame
	void Update ()
	{
		// GetComponent gives null when no Image is attached, and tinting is then skipped.
		if (this.image == null)
			return;

		this.image.color = GetValue();
	}
	
	public enum ColorSource
	{
		PrimaryColor,
		SecondaryColor,
		UIColor1,
		UIColor2,
		UIColor3,
		UIColor4,
		UIColor5
	}
}

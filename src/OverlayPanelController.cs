using UnityEngine;

/// <summary>
/// An overlay panel (pause menu, settings, reward panels) that is shown by Open and hidden by Close:
/// OverlayPanelController2's opening animation (the panel grows out from its middle), with the
/// panel's object switched on and off around it.
/// </summary>
public class OverlayPanelController : OverlayPanelController2
{
    private float mFullWidth = -1f;

    /// <summary>
    /// Shows the panel and plays the opening animation up to the panel's full width.
    /// </summary>
    public new void Open()
    {
        gameObject.SetActive(true);

        // The animation opens to the width the panel has when Open is called, so the full width
        // is remembered the first time and put back before every later opening.
        if (mFullWidth < 0f)
            mFullWidth = PanelRect.sizeDelta.x;
        else
            PanelRect.sizeDelta = new Vector2(mFullWidth, PanelRect.sizeDelta.y);

        base.Open();
    }

    /// <summary>
    /// Hides the panel, leaving it at full width for the next opening.
    /// </summary>
    public void Close()
    {
        if (mFullWidth >= 0f)
            PanelRect.sizeDelta = new Vector2(mFullWidth, PanelRect.sizeDelta.y);

        gameObject.SetActive(false);
    }
}

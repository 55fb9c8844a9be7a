using UnityEngine;

/// <summary>
/// Asks how to add a friend: by scanning their code or by entering their blader ID. The choices
/// are the friends list dialog's buttons.
/// </summary>
public class AddFriendModePanel : MonoBehaviour
{
    public OverlayPanelController2 Overlay;

    private bool _open;

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        if (Overlay != null)
        {
            Overlay.Open();
        }
        _open = true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _open = false;
    }
}

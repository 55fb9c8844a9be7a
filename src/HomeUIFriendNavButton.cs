/*
 * Nav button variant whose Width copies its container rect's width each frame.
 */
using UnityEngine;

public class HomeUIFriendNavButton : HomeUINavButton
{
    public HomeUIFriendNavButton ()
    {
    }

    public void Update ()
    {
        this._containerWidth = this.ContainerRect.rect.width;
    }
}

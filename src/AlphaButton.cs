/*
 * Dims the CanvasGroup to half opacity on press and restores it on release.
 */
using UnityEngine;

public class AlphaButton : MonoBehaviour 
{
    [SerializeField] private CanvasGroup canvasGroup;

    public void OnPress()
    {
        canvasGroup.alpha = 0.5f;
    }

    public void OnRelease()
    {
        canvasGroup.alpha = 1.0f;
    }
}

/*
 * Renders a snapshot of the globe as seen by a dedicated camera. GetCapture first turns the globe
 * to the region's left or right orientation. It then renders the camera once into a temporary
 * 1024x1024 target, copies the pixels into a new texture and restores the camera's previous
 * target.
 */
using UnityEngine;

public class GlobeCapture : MonoBehaviour 
{
        
    public event GlobeCaptureCompleteDelegate OnCaptureComplete;
    public Camera GlobeCamera;
    public GameObject Globe;

    public Texture2D GetCapture( RegionDesc region, string side )
    {
        // Any side other than exactly "right", null included, uses the left coordinates.
        if(side == "right")
        {
            Globe.transform.eulerAngles = region.ScreenRightCoordinates;
        }
        else
        {
            Globe.transform.eulerAngles = region.ScreenLeftCoordinates;
        }

        RenderTexture rt = new RenderTexture(1024, 1024, 24);
        RenderTexture.active = rt;
        // The camera's previous target is restored after the capture, and this render texture
        // is released.
        RenderTexture previousTarget = GlobeCamera.targetTexture;
        GlobeCamera.targetTexture = rt;
        GlobeCamera.Render();
        Texture2D texture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0, false);
        texture.Apply();
        RenderTexture.active = null;
        GlobeCamera.targetTexture = previousTarget;
        rt.Release();
        Destroy(rt);
        return texture;
    }

    public delegate void GlobeCaptureCompleteDelegate();
}

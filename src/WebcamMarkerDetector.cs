/*
 * Opens a webcam, shows its live texture on the attached RawImage, and runs ArUco marker detection
 * on every new frame. Start chooses and starts the device. Update sizes the buffers once from the
 * first delivered frame, then converts each frame to an RGBA Mat, detects markers, and stores an
 * id that GetDetectedId exposes.
 */
using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// WebCamTextureToMat Example
/// Referring to https://github.com/EnoxSoftware/OpenCVForUnityExample/blob/master/Avoidables/WebCamTextureToMatExample.cs.
///
/// </summary>
public class WebcamMarkerDetector : MonoBehaviour
{
    /// <summary>
    /// Holds a marker id only when exactly one marker was seen in the latest processed frame; null
    /// otherwise.
    /// </summary>
    int? detectedId;

    //Resolution to be requested by webcam, since actual value
    //obtained might differ from requested one. Set to 640x480 by default.
    public int requestWidth = 640;
    public int requestHeight = 480;

    bool isInitialized;
    int actualWidth;
    int actualHeight;
    Texture2D texture;
    Mat rgbaMat;
    Color32[] colorBuffer;

    // Use this for initialization
    void Start ()
    {
        detector = new ArUcoDetector ();

        // Setup Webcam display
        for (int cameraIndex = 0; cameraIndex < WebCamTexture.devices.Length; cameraIndex++) {
            // Prefers the first camera that is not front facing.
            if (!WebCamTexture.devices [cameraIndex].isFrontFacing) {
                webCamDevice = WebCamTexture.devices [cameraIndex];
                webCamTexture = new WebCamTexture (webCamDevice.name, requestWidth, requestHeight);

                break;
            }
        }

        // Falls back to the first listed device when every camera is front facing; with no
        // devices, nothing starts and Update does nothing.
        if (webCamTexture == null && WebCamTexture.devices.Length > 0) {
            webCamDevice = WebCamTexture.devices [0];
            webCamTexture = new WebCamTexture(webCamDevice.name, requestWidth, requestHeight);
        }

        if (webCamTexture != null)
            webCamTexture.Play ();
    }

    void SetupCamera ()
    {
        float cameraAspect = (float)Mathf.Min(Screen.height, Screen.width) / Mathf.Max(Screen.height, Screen.width);
    }

    void Update ()
    {
        if (webCamTexture != null && webCamTexture.didUpdateThisFrame) {
            // Sizes come from the texture after it delivers a frame, since the device may not
            // honor the requested 640x480.
            if (!isInitialized) {
                actualWidth = webCamTexture.width;
                actualHeight = webCamTexture.height;

                colorBuffer = new Color32[actualWidth * actualHeight];

                rgbaMat = new Mat (actualHeight, actualWidth, CvType.CV_8UC4);

                texture = new Texture2D (actualWidth, actualHeight, TextureFormat.RGBA32, false);

                float width = Screen.width;
                float height = Screen.height;

                float aspect = width / height;
                float halfWidth = (float)actualWidth / actualHeight;
                RawImage webcamImage = gameObject.GetComponent<RawImage>();

                webcamImage.texture = webCamTexture;
                webcamImage.material.mainTexture = webCamTexture;
                // Scales the image width by camera aspect over screen aspect; a 640x480 camera on
                // a 1920x1080 screen gives 1.333 / 1.778 = 0.75.
                webcamImage.rectTransform.localScale = new Vector3(halfWidth/aspect, 1, 1);

                isInitialized = true;
            }

            SetupCamera ();

            Utils.webCamTextureToMat (webCamTexture, rgbaMat, colorBuffer);
            List<ArUcoMarker> markers = detector.detectMarkers(rgbaMat);

            if (markers.Count == 1)
            {
                detectedId = markers [0].id;
            }
            else
            {
                detectedId = null;
            }
			
            // Copies the processed Mat into texture, which is separate from the webCamTexture
            // shown by the RawImage.
            Utils.matToTexture2D(rgbaMat, texture, colorBuffer);
        }
    }

    private ArUcoDetector detector;
    private WebCamTexture webCamTexture;
    private WebCamDevice webCamDevice;

    /// <summary>
    /// Returns the value from the last frame processed; it is not cleared on frames that bring no
    /// new camera data.
    /// </summary>
    public int? GetDetectedId()
    {
        return detectedId;
    }
}

/*
 * Keeps a separately created 3D blade preview placed over a UI rect and sized to it, so the
 * preview appears inside that element. Awake creates the preview from a resource, and Start finds
 * the parent canvas and scaler. Each Update recomputes the element's center and size and turns
 * them into the preview's local position and scale. Load passes the three part prefabs to the
 * preview and zeroes its scale until the next Update resizes it. Enabling and disabling this
 * component shows and hides the preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeDisplay : MonoBehaviour {

    RectTransform rectTransform;
    CanvasScaler scaler;
    Canvas canvas;
    BladePreview preview;
    
    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        preview = UnityEngine.Object.Instantiate(Resources.Load<BladePreview>("BladeParts/SelroTorPreview"));
    }

    void Start()
    {
        scaler = GetComponentInParent<CanvasScaler>();
        canvas = GetComponentInParent<Canvas>();
    }

    void Update()
    {
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        Vector2 referenceResolution = scaler == null ? screenSize : scaler.referenceResolution;
        float cameraYScale = UIManager.Instance.UICamera.orthographicSize*2;

        Vector2 pivot = rectTransform.pivot;
        Vector2 elementSize = rectTransform.rect.size;
        elementSize = new Vector2( rectTransform.localScale.x * elementSize.x, rectTransform.localScale.y * elementSize.y );
        // Offsets from the pivot to the rect's middle: with pivot (0,0) and a 200x100 element the
        // offset is (100,50) before it is transformed to world space.
        Vector2 center = rectTransform.TransformPoint(new Vector3( (0.5f - pivot.x)*elementSize.x, (0.5f - pivot.y)*elementSize.y, 0 ));
        switch(canvas.renderMode)
        {
            case RenderMode.ScreenSpaceOverlay:
                // In overlay mode the center is in screen pixels. It is shifted so the screen
                // middle is zero, divided by screen height and multiplied by the camera's full
                // vertical extent. A point 540 px right of the middle on a 1080-high screen with
                // orthographic size 5 lands at x=5.
                Vector2 pos = ((center-(screenSize/2))/screenSize.y)*cameraYScale;
                preview.transform.localPosition = new Vector3(pos.x, pos.y, 10);
                break;
            default:
                Vector2 screenSpace = center;
                preview.transform.localPosition = new Vector3(screenSpace.x, screenSpace.y, 10);
                break;
        }

        float scale = 0.525f;
        // Takes the smaller of width and height, each over the reference height, so the preview
        // fits the shorter side; the result is then divided by a fixed 0.525.
        float pixelSize = Mathf.Min(elementSize.x / referenceResolution.y, elementSize.y / referenceResolution.y) * cameraYScale;
        float bladePreviewScale = pixelSize / scale;
        preview.transform.localScale = new Vector3(bladePreviewScale, bladePreviewScale, bladePreviewScale);
    }

    void OnDisable()
    {
        // Unity's null check also catches a preview that has already been destroyed.
        if (preview != null)
            preview.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        preview.gameObject.SetActive(true);
    }
	
	public void Load(BladeLayer layerPrefab, BladeDisk diskPrefab, BladeDriver driverPrefab)
    {
        preview.Load(layerPrefab, diskPrefab, driverPrefab);

        preview.transform.localScale = new Vector3(0, 0, 0);
    }
}

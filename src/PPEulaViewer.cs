/*
 * Shows a bundled HTML page in a UniWebView created under a container object, choosing the file
 * URL by platform. Open activates this viewer, builds a fresh child object named "WebView", loads
 * and shows the page, and subscribes to the web view's close request. Close, called directly or
 * from that request, deactivates the viewer and destroys the child object.
 */
using UnityEngine;

public class PPEulaViewer : MonoBehaviour
{
    [SerializeField]
    private GameObject webViewContainer;
    
    private GameObject webViewGameObject;
    
    /// <summary>
    /// Android reads the page from the APK's android_asset folder; every other platform reads it
    /// from StreamingAssets under the "IOSCopy" subfolder.
    /// </summary>
    public void Open(string htmlPath)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            OpenAndroid(htmlPath);
        }
        else
        {
            OpenNonAndroid(htmlPath);
        }
    }

    private void OpenNonAndroid(string htmlPath)
    {
        gameObject.SetActive(true);
        webViewGameObject = new GameObject("WebView");
        webViewGameObject.name = "WebView";
        webViewGameObject.transform.SetParent(webViewContainer.transform);

        var webView = webViewGameObject.AddComponent<UniWebView>();

        webView.toolBarShow = true;
        webView.alpha = 1.0f;
        // For htmlPath "eula.html" this resolves the StreamingAssets URL for "IOSCopy/eula.html".
        webView.url = UniWebViewHelper.streamingAssetURLForPath("IOSCopy/" + htmlPath);

        webView.Load();
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);

        // Allows back action to close
        webView.OnWebViewShouldClose += WebView_OnWebViewShouldClose;
    }
	
    /// <summary>
    /// Same steps as OpenNonAndroid; only the URL differs.
    /// </summary>
    private void OpenAndroid(string htmlPath)
    {
        gameObject.SetActive(true);
        webViewGameObject = new GameObject("WebView");
        webViewGameObject.name = "WebView";
        webViewGameObject.transform.SetParent(webViewContainer.transform);

        var webView = webViewGameObject.AddComponent<UniWebView>();

        webView.toolBarShow = true;
        webView.alpha = 1.0f;
        // for android the file is ok to get straight from the android_asset
        webView.url = "file:///android_asset/" + htmlPath;
        webView.Load();
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);

        // Allows back action to close
        webView.OnWebViewShouldClose += WebView_OnWebViewShouldClose;
    }

    /// <summary>
    /// Routes the web view's own close request, such as the back action, through Close so the
    /// viewer and the child object go away together.
    /// </summary>
    bool WebView_OnWebViewShouldClose(UniWebView webView)
    {
        Close();
        return true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // The null check covers Close being called before any Open has created a web view.
        if (webViewGameObject != null)
        {
            Destroy(webViewGameObject);
        }
    }
}

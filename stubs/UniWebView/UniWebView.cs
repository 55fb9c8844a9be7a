// Stand-in for the UniWebView component (an in-app web view). Plain: it holds its settings and
// logs what it would load and show; nothing is drawn. Its enums are the project's copy in
// src/UniWebView.cs, which this stand-in library can't reference, so Show takes the edge as any enum.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    /// <summary>Asked when the user closes the view (back action); true lets it close.</summary>
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public string url;
    public bool toolBarShow;
    public float alpha = 1f;

    /// <summary>Starts loading url.</summary>
    public void Load()
    {
        Debug.Log("UniWebView: load " + url);
    }

    /// <summary>Shows the view, optionally fading/sliding in from an edge over duration seconds.</summary>
    public void Show<TEdge>(bool fade, TEdge direction, float duration) where TEdge : struct, Enum
    {
        Debug.Log("UniWebView: show " + url + " (toolbar " + toolBarShow + ", alpha " + alpha + ", from " + direction + ")");
    }
}

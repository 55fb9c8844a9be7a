using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A message box: a headline and a paragraph set by Init, shown by Open. Closing it (its close
/// button calls Close) hides it and dispatches "close" to the listeners added for it.
/// </summary>
public class PromptController : MonoBehaviour
{
    public Text Headline;
    public Text Paragraph;

    private EventDispatcher _dispatch = new EventDispatcher();
    private bool _open;

    public void Init(string headline, string paragraph)
    {
        if (Headline != null)
            Headline.text = headline;
        if (Paragraph != null)
            Paragraph.text = paragraph;
    }

    public void Open()
    {
        _open = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the prompt; "close" is dispatched only when it was open.
    /// </summary>
    public void Close()
    {
        bool wasOpen = _open;
        _open = false;
        gameObject.SetActive(false);

        if (wasOpen)
            _dispatch.DispatchEvent(EventDispatcher.CLOSE);
    }

    public void AddEventListener(string eventName, UnityAction listener)
    {
        _dispatch.AddEventListener(eventName, listener);
    }

    public void RemoveEventListener(string eventName, UnityAction listener)
    {
        _dispatch.RemoveEventListener(eventName, listener);
    }
}

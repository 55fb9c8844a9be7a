using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// EventDispatcher provides an efficient binding between two components.  
/// DispatchEvent signals to all event bound listeners.
/// </summary>
public class EventDispatcher : IEventDispatcher {
    //common usage events
    public const string OPEN = "open";
    public const string CLOSE = "close";
    public const string COMPLETE = "complete";
    public const string UPDATE = "update";
    public const string CHANGE = "change";
    public const string INIT = "init";
    public const string CLICK = "click";
    public const string SWIPE_LEFT = "swipeLeft";
    public const string SWIPE_RIGHT = "swipeRight";
    public const string CANCEL = "cancel";
    public const string NEXT = "next";
    public const string PREV = "prev";

    /// <summary>
    /// stored UnityActions
    /// </summary>
    private Dictionary<string, UnityEvent> eventDictionary;

    /// <summary>
    /// attaches a listener to an event.
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="listener">event method</param>
    public void AddEventListener(string eventName, UnityAction listener) {
        // The dictionary is created lazily on first use, so adding, removing or dispatching before
        // any listener never hits a null dictionary.
        if (eventDictionary == null) {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
        UnityEvent thisEvent = null;
        // One UnityEvent per name; listeners added under the same name accumulate on it.
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.AddListener(listener);
        } else {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            eventDictionary.Add(eventName, thisEvent);
        }
    }

    /// <summary>
    /// remove a method from an event
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="listener">event method</param>
    public void RemoveEventListener(string eventName, UnityAction listener) {
        if (eventDictionary == null) {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
        UnityEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            // Removing from an unknown name does nothing, and the name's entry stays even when its
            // last listener is removed.
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// signals to all subscribers that the event has triggered
    /// </summary>
    /// <param name="eventName">event name</param>
    public void DispatchEvent(string eventName) {
        if (eventDictionary == null) {
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
        UnityEvent thisEvent = null;
        // Dispatching a name with no listeners does nothing.
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.Invoke();
        }
    }
}

using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// EventDispatcher provides an efficient binding between two components.  
/// This version allows to you send one value through the event system.  
/// DispatchEvent signals to all event bound listeners.
/// </summary>
public class EventDispatcher2 : IEventDispatcher2 {
    //common usage events
    public const string OPEN = "open";
    public const string CLOSE = "close";
    public const string COMPLETE = "complete";
    public const string UPDATE = "update";
    public const string CHANGE = "change";
    public const string INIT = "init";
    public const string CLICK = "click";
    public const string CANCEL = "cancel";
    public const string NEXT = "next";
    public const string PREV = "prev";

    /// <summary>
    /// stored UnityActions
    /// </summary>
    private Dictionary<string, EventDispatcherEvent> _dictionary;

    /// <summary>
    /// Lazily builds the dictionary so every method can use it without a null check.
    /// </summary>
    private Dictionary<string, EventDispatcherEvent> Dictionary {
        get {
            if (_dictionary == null) {
                _dictionary = new Dictionary<string, EventDispatcherEvent>();
            }
            return _dictionary;
        }
    }


    /// <summary>
    /// attaches a listener to an event.
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="listener">event method</param>
    public void AddEventListener(string eventName, UnityAction<int> listener, int eventID = -1) {
        // eventID is kept only when the name is first registered; later calls under the same name
        // ignore their eventID.
        EventDispatcherEvent thisEvent = null;
        if (Dictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.AddListener(listener);
        } else {
            // The constructor only stores the listener in a field; AddListener on the next line is
            // what subscribes it.
            thisEvent = new EventDispatcherEvent(eventName, listener, eventID);
            thisEvent.AddListener(listener);
            Dictionary.Add(eventName, thisEvent);
        }
    }

    /// <summary>
    /// remove a method from an event
    /// </summary>
    /// <param name="eventName">event name</param>
    /// <param name="listener">event method</param>
    public void RemoveEventListener(string eventName, UnityAction<int> listener, int eventID = -1) {
        // eventID is not used for removal; the listener is removed by reference under the name
        // alone.
        EventDispatcherEvent thisEvent = null;
        if (Dictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// signals to all subscribers that the event has triggered
    /// </summary>
    /// <param name="eventName">event name</param>
    public void DispatchEvent(string eventName) {
        EventDispatcherEvent thisEvent = null;
        if (Dictionary.TryGetValue(eventName, out thisEvent)) {
            // Every listener receives the id stored when the name was first registered, -1 if none
            // was given.
            thisEvent.Invoke(thisEvent.id);
        }
    }
}

/// <summary>
/// A UnityEvent&lt;int&gt; that also records its name, first listener and the id passed to
/// listeners on dispatch.
/// </summary>
public class EventDispatcherEvent : UnityEvent<int> {
    public string eventName;
    public UnityAction<int> listener;
    public int id;

    public EventDispatcherEvent(string eventName, UnityAction<int> listener = null, int id = -1) {
        this.eventName = eventName;
        this.listener = listener;
        this.id = id;
    }
}

using UnityEngine.Events;

/// <summary>
/// Named events that hand their listeners one int (see EventDispatcher2).
/// </summary>
public interface IEventDispatcher2
{
    void AddEventListener(string eventName, UnityAction<int> listener, int eventID = -1);
    void RemoveEventListener(string eventName, UnityAction<int> listener, int eventID = -1);
    void DispatchEvent(string eventName);
}

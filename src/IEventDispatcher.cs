using UnityEngine.Events;

/// <summary>
/// Named events without a value (see EventDispatcher).
/// </summary>
public interface IEventDispatcher
{
    void AddEventListener(string eventName, UnityAction listener);
    void RemoveEventListener(string eventName, UnityAction listener);
    void DispatchEvent(string eventName);
}

/*
 * A UnityEvent carrying a string id, with the click event name.
 */
using UnityEngine.Events;

[System.Serializable]
public class SnappyButtonEvent : UnityEvent<string>
{
    public const string CLICK = "click";
}

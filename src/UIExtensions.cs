/*
 * Extension methods that keep helper components on hidden child objects, finding one by name or
 * creating it when absent.
 */
using UnityEngine;

public static class UIExtensions
{
    public static T AddHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour
    {
        // Each call creates a new child, even when one with the same name already exists.
        T component = new GameObject(name).AddComponent<T>();
        // HideAndDontSave keeps the object out of the hierarchy view and out of saved scenes, and
        // Unity does not unload it on its own.
        component.gameObject.hideFlags = HideFlags.HideAndDontSave;
        component.transform.SetParent(gameObject.transform, false);
        return component;
    }

    public static T FindHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour
    {
        // Transform.Find looks only at direct children, unless the name contains a '/' path.
        Transform subTransform = gameObject.transform.Find(name);
        T component = subTransform == null ? null : subTransform.GetComponent<T>();
        if (component != null)
        {
            // The flags are applied again here, so an existing child found by name becomes hidden
            // as well.
            component.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }
        return component;
    }

    public static T FindOrAddHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour
    {
        var result = FindHidden<T>(gameObject, name);
        if (result == null)
        {
            result = AddHidden<T>(gameObject, name);
        }
        return result;
    }
    
}

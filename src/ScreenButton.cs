/*
 * Fires the serializable OnPress UnityEvent as soon as a pointer goes down on this object, without
 * waiting for release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScreenButton : MonoBehaviour, IPointerDownHandler 
{
	public ScreenButtonEvent OnPress;

	public void OnPointerDown(PointerEventData eventData)
	{
		if(OnPress != null)
		{
			OnPress.Invoke();
		}
	}
}

[Serializable]
public class ScreenButtonEvent : UnityEngine.Events.UnityEvent 
{
	public const string PRESS = "press";
}

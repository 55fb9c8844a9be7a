/*
 * Provides one lazily created shared instance for notification calls. As written, Initialize
 * returns true, NotificationsEnabled returns false, and the enable, disable, send and clear
 * methods change no state.
 */
using System;
using UnityEngine;

public class NotificationManager
{
	private static NotificationManager s_Instance;

	public NotificationManager ()
	{
	}

	public static NotificationManager Instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = new NotificationManager();
			}
			return s_Instance;
		}
	}

	public bool Initialize()
	{
		return true;
	}

	public void EnableNotifications()
	{
	}

	public bool NotificationsEnabled
	{
		get
		{
			bool enabled = false;
			return enabled;
		}
	}

	public void DisableNotifications()
	{
	}

	public void SendLocalNotification(string message, DateTime dateTime)
	{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
	}

	public void ClearLocalNotifications()
	{
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A small class that you can register a button to to let it listen for the Back action. Attach a Button
/// to a GameObject and fill in the inspector with the OnClick action.
/// </summary>
public class BackButtonManager: MonoBehaviour
{
	private static BackButtonManager _instance;
	
	public static BackButtonManager Instance 
	{
		get 
		{
			if (_instance == null)
			{
				// Created on first access as a new GameObject; nothing here keeps it across scene
				// loads.
				GameObject backBtnManager = new GameObject("BackButtonManager");

				_instance = backBtnManager.AddComponent<BackButtonManager>();
			}

			return _instance;
		}
	}

	//----------------------------------

	List<SnappyButton2> buttons;
	SnappyButton2 activeButton;
	
	/// <summary>
	/// Register this button with the manager.
	/// </summary>
	public void RegisterButton(SnappyButton2 button)
	{
		// Once quitting has begun, the list is replaced, dropping all earlier registrations.
		if (buttons == null || isQuitting)
		{
			buttons = new List<SnappyButton2>();
		}

		buttons.Add(button);
		// The most recently registered button is the one the back key triggers.
		activeButton = button;
	}
	
	/// <summary>
	/// Remove this button from the manager.
	/// </summary>
	public void UnRegister(SnappyButton2 button)
	{
		if (buttons == null || isQuitting)
		{
			return;
		}

		buttons.Remove(button);

		if (buttons.Count > 0)
		{
			// Falls back to the last remaining registration, not necessarily the button that was
			// active before.
			activeButton = buttons.Last();
		}
		else
		{
			activeButton = null;
		}
	}

	/// <summary>
	/// Triggers the active button.
	/// </summary>
	public void OnBackPress()
	{
		if (activeButton != null)
		{
			activeButton.OnPointerClick(null);
		}
	}

	public void Update()
	{
		// Escape is also the Android back key.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(activeButton != null)
			{
				activeButton.OnPointerClick(null);
			}
		}
    }
	
	public void OnApplicationQuit()
	{
		isQuitting = true;
	}

	private bool isQuitting;

}

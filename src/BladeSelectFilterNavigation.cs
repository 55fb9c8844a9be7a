/*
 * Manages a row of filter buttons that share one highlight frame. A click moves the frame onto the
 * clicked button, dims the others to 0.6 alpha and raises OnFilterClick with the matching ability
 * type. Init must run first to set up and subscribe the buttons, and it selects "all" at once.
 * SetFilter does the same highlighting from an ability type but raises no event, and Kill
 * unsubscribes the buttons.
 */
using System;
using UnityEngine;

public class BladeSelectFilterNavigation : MonoBehaviour
{
	public RectTransform SelectedFrame;
	public SnappyButton2[] Buttons;

	public event Action<Ability.AbilityType, float> OnFilterClick;

	public void Init()
	{
		foreach(var b in Buttons)
		{
			b.Init();
			b.AddEventListener("click", OnButtonClick);
		}

		// Listeners already attached when Init runs receive NONE from this call.
		OnButtonClick("all");
	}

	public void OnButtonClick(string id)
	{
		SelectedFrame.gameObject.SetActive(false);
		SelectedFrame.anchoredPosition = GetButtonRect(id).anchoredPosition;
		SelectedFrame.gameObject.SetActive(true);

		foreach(var b in Buttons)
		{
			if(b.id == id)
			{
				b.gameObject.GetComponent<CanvasGroup>().alpha = 1;
			}
			else
			{
				b.gameObject.GetComponent<CanvasGroup>().alpha = .6f;
			}
		}

		if (OnFilterClick != null)
		{
			// Any id other than the four named ones, including "all", stays NONE.
			Ability.AbilityType type = Ability.AbilityType.NONE;
			switch (id)
			{
				case "attack":
					type = Ability.AbilityType.ATTACK;
					break;
				case "stamina":
					type = Ability.AbilityType.STAMINA;
					break;
				case "defense":
					type = Ability.AbilityType.DEFEND;
					break;
				case "balance":
					type = Ability.AbilityType.BALANCED;
					break;
			}
			// The second argument is always 0 here.
			OnFilterClick(type, 0f);
		}			
	}

	public void SetFilter(Ability.AbilityType ability)
	{
		// Types without a case, such as NONE, map back to "all".
		string id = "all";
		switch (ability)
		{
		case Ability.AbilityType.ATTACK:
			id = "attack";
			break;
		case Ability.AbilityType.STAMINA:
			id = "stamina";
			break;
		case Ability.AbilityType.DEFEND:
			id = "defense";
			break;
		case Ability.AbilityType.BALANCED:
			id = "balance";
			break;
		}

		SelectedFrame.gameObject.SetActive(false);
		SelectedFrame.anchoredPosition = GetButtonRect(id).anchoredPosition;
		SelectedFrame.gameObject.SetActive(true);

		foreach(var b in Buttons)
		{
			if(b.id == id)
			{
				b.gameObject.GetComponent<CanvasGroup>().alpha = 1;
			}
			else
			{
				b.gameObject.GetComponent<CanvasGroup>().alpha = .6f;
			}
		}
	}

	public void Kill()
	{
		foreach(var b in Buttons)
		{
			b.RemoveEventListener("click", OnButtonClick);
		}
	}

	private RectTransform GetButtonRect(string id)
	{
		foreach(var b in Buttons)
		{
			if(b.id == id)
			{
				return b.gameObject.GetComponent<RectTransform>();
			}
		}

		return null;
	}
}

/*
 * Tab-style toggle button. SetText uppercases the label and starts a coroutine that waits until
 * the label has a laid-out width, then sizes the fill and outline to the label width plus 50. The
 * pressed look has black text and a visible fill; the released look has white text and a visible
 * outline. Select presses the button and disables the component, so OnPress and OnRelease are
 * ignored until DeSelect re-enables it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleHistoryButton : MonoBehaviour 
{
	[SerializeField]
	private GameObject label;
	[SerializeField]
	private GameObject outline;
	[SerializeField]
	private GameObject fill;

	public bool widthUpdated;

	public string battleType;

	public void SetText(string value)
	{
		label.GetComponent<Text>().text = value.ToUpper();
		StartCoroutine(UpdatePanelWidth());
	}

	IEnumerator UpdatePanelWidth()
	{
		// Width is the label width plus 50, so this waits frame by frame until the label's width
		// becomes positive.
		while(Width <= 50.0f)
		{
			yield return null;
		}
		fill.GetComponent<RectTransform>().sizeDelta = new Vector2(Width, Height);
		outline.GetComponent<RectTransform>().sizeDelta = new Vector2(Width, Height);
		widthUpdated = true;
	}

	public float Width
	{
		get
		{
			return label.GetComponent<RectTransform>().sizeDelta.x + 50;
		}
	}

	public float Height
	{
		get
		{
			return fill.GetComponent<RectTransform>().sizeDelta.y;
		}
	}

	public void OnPress()
	{
		if(!this.enabled)
		{ 
			return;
		}

		label.GetComponent<Text>().color = Color.black;
		fill.SetActive(true);
		outline.SetActive(false);
	}

	public void OnRelease()
	{
		if(!this.enabled)
		{
			return;
		}
		label.GetComponent<Text>().color = Color.white;
		fill.SetActive(false);
		outline.SetActive(true);
	}

	public void Select()
	{
		OnPress();
		this.enabled = false;
	}

	public void DeSelect()
	{
		// Re-enable first, because OnRelease returns early while the component is disabled.
		this.enabled = true;
		OnRelease();
	}
}

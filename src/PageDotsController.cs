/*
 * Builds a row of pagination dots, one per arena description, and turns clicks on the row into
 * "next" or "prev" events. Init rebuilds the dots and sizes the rect, and ActivateDot marks the
 * current page. OnClick compares the click's x with the active dot's centre to pick a direction,
 * then raises it through Dispatch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PageDotsController : MonoBehaviour
{
	[SerializeField]
	private GameObject pageDotPrefab;

	private EventTrigger eventTrigger;
	private ArenaDesc[] arenaDescriptions;

	private List<PaginationDot> dots;

	private int currDot;

	public PageDotsController()
	{
	}

	public void Init(ArenaDesc[] arenaDescriptions)
	{
		this.arenaDescriptions = arenaDescriptions;

		// Init can run again: the old dots are destroyed before new ones are built.
		if(dots != null)
		{
			foreach(PaginationDot dot in dots)
			{
				Destroy(dot.gameObject);
			}
		}
		dots = new List<PaginationDot>();

		float spacing = 20;
		// Dots are laid out left to right, starting one spacing in. With two 30-wide dots, they
		// sit at 20 and 70 and width ends at 120, leaving spacing on both ends.
		float width = spacing;
		for(int i = 0; i < arenaDescriptions.Length; i++)
		{
			GameObject obj = Instantiate(pageDotPrefab);
			PaginationDot paginationDot = obj.GetComponent<PaginationDot>();
			paginationDot.Init(i);
			float dotWitdh = paginationDot.Width;

			obj.transform.SetParent(this.transform);
			obj.transform.localScale = this.transform.localScale;
			obj.transform.localPosition = new Vector3(width, 0, 0);

			width += dotWitdh;
			width += spacing;

			dots.Add (paginationDot);
		}

		// The click listener is registered only on the first Init, so repeated calls do not stack
		// handlers.
		if(eventTrigger == null)
		{
			eventTrigger = GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback.AddListener((data) => {OnClick((PointerEventData)data);});
			eventTrigger.triggers.Add(entry);
		}

		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
		// The dots span local x 0 to width, so placing the object at -width/2 centres them on the
		// parent's x origin.
		gameObject.transform.localPosition = new Vector3(-width/2, gameObject.transform.localPosition.y, 0);
	}

	private EventDispatcher _dispatch;
	/// <summary>
	/// The dispatcher is created lazily on first access, so listeners can subscribe before or after
	/// Init.
	/// </summary>
	public EventDispatcher Dispatch
	{
		get{ 
			if(_dispatch == null)
			{
				_dispatch = new EventDispatcher();
			}

			return _dispatch;
		}
	}

	public void ActivateDot(int index)
	{
		for(int i = 0; i < dots.Count; i++)
		{
			if(dots[i].Index == index)
			{
				dots[i].Activate();
			}
			else
			{
				dots[i].Deactivate();
			}
		}
		// currDot is the bounds check OnClick uses to block "next" on the last page and "prev" on
		// the first.
		currDot = index;
	}

	public void OnClick(PointerEventData eventData)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, UIManager.Instance.UICamera, out localPoint);

		float indicatorX = GetActiveDotX();
		float selectionThreshold = localPoint.x - indicatorX;
		float buffer = 10;

		// Clicks within 10 units of the active dot's centre are ignored. For example, with the
		// centre at 35, a click at 80 gives +45 and sends "next".
		if(Mathf.Abs(selectionThreshold) > buffer)
		{
			if(selectionThreshold > 1)
			{
				// next
				if(currDot < arenaDescriptions.Length - 1)
				{
					AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow", 0, true);
					Dispatch.DispatchEvent("next");
				}
			}
			else
			{
				// prev
				if(currDot != 0)
				{
                    AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow", 0, true);
					Dispatch.DispatchEvent("prev");
				}
			}
		}
	}

	private float GetActiveDotX()
	{
		for(int i = 0; i < dots.Count; i++)
		{
			if(dots[i].IsActive)
			{
				float dotX = dots[i].transform.localPosition.x;
				dotX += dots[i].GetComponent<PaginationDot>().Width/2;
				return dotX;
			}
		}

		// Returns 0 when no dot is active, for example before ActivateDot has been called.
		return 0;
	}
}

/*
 * Turns Unity pointer events on a UI object into a debounced click that plays configured audio
 * cues and notifies two sets of listeners: the inspector-assigned OnClick event and a
 * per-event-type dictionary filled through AddEventListener. Pointer down plays cues and marks the
 * button pressed, and pointer up or exit clears that mark. A click is accepted only while enabled
 * and after the cooldown that Update counts down. Both listener paths receive the button's id
 * string, so one handler can serve several buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CustomButton : MonoBehaviour, 
IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
	#region SERIALIZED FIELDS
	[SerializeField] protected GameObject container;
	[SerializeField] private GameObject hitArea;
	[SerializeField] private string[] audioCues;
	[SerializeField] private CustomButtonEvent OnClick;
	#endregion

	#region PROPERTIES
	public string id = string.Empty;
	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Init is skipped when AddEventListener already ran it, because a second Init would replace
	/// the dictionary and drop listeners added before Start.
	/// </summary>
	public void Start()
	{
		if(_initialized == false)
		{
			Init();
		}
	}

	public virtual void Init()
	{
		eventDictionary = new Dictionary<string, CustomButtonEvent>();
		_initialized = true;
	}
	
	public virtual void OnPointerDown(PointerEventData eventData)
	{
		if(_enabled == false)
		{
			return;
		}

		// Each cue name is prefixed with AUDIO_PATH, so a cue "Tap" plays "Audio/Cues/Tap"; an
		// empty array plays nothing.
		foreach(string val in audioCues)
		{
			AudioManager.Instance.PlayCue(AUDIO_PATH + val);
		}

		_pressed = true;
	}
	
	public virtual void OnPointerUp(PointerEventData eventData)
	{
		if(_enabled == false)
		{
			return;
		}

		if(_pressed == false)
		{
			return;
		}

		_pressed = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(_enabled == false)
		{
			return;
		}

		// Dragging off a pressed button releases it through OnPointerUp, so _pressed does not stay
		// set.
		if(_pressed)
		{
			OnPointerUp(eventData);
		}
	}

	// A click is refused until CLICK_DELAY has passed since the last one.
	void Update()
	{
		if(_clickDelay > 0)
		{
			_clickDelay -= Time.deltaTime;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(_enabled == false)
		{
			return;
		}

		if(_clickDelay > 0)
		{
			return;
		}
		
		// With CLICK_DELAY at 0.5 and Update subtracting frame time, a game at 60 fps rejects
		// further clicks for about 30 frames.
		_clickDelay = CLICK_DELAY;

		if(OnClick != null)
		{
			OnClick.Invoke(id);
		}

		DispatchEvent(CustomButtonEvent.CLICK);
	}

	public void Disable(bool tint = true)
	{
		if(_enabled == false)
		{
			return;
		}

		_enabled = false;
	}

	public void Enable()
	{
		if(_enabled)
		{
			return;
		}

		_enabled = true;
	}

	#region DICTIONARY HANDLING METHODS
	public void AddEventListener(string eventType, UnityEngine.Events.UnityAction<string> listener)
	{
		if(_initialized == false)
		{
			Init();
		}

		CustomButtonEvent ev = null;
		if(eventDictionary.TryGetValue(eventType, out ev))
		{
			ev.AddListener(listener);
		}
		else
		{
			ev = new CustomButtonEvent();
			ev.AddListener(listener);
			eventDictionary.Add(eventType, ev);
		}
	}

	public void RemoveEventListener(string eventType, UnityEngine.Events.UnityAction<string> listener)
	{
		if(_initialized == false)
		{
			Init();
		}

		CustomButtonEvent ev = null;
		if(eventDictionary.TryGetValue(eventType, out ev))
		{
			ev.RemoveListener(listener);
		}
	}
	#endregion
	#endregion

	#region PRIVATE METHODS
	private void DispatchEvent(string eventType)
	{
		CustomButtonEvent ev = null;
		if(eventDictionary.TryGetValue(eventType, out ev))
		{
			ev.Invoke(id);
		}
	}
	#endregion

	#region MEMBER VARIABLES
	private const string AUDIO_PATH = "Audio/Cues/";
	private const float CLICK_DELAY = 0.5f;

	private Dictionary<string, CustomButtonEvent> eventDictionary;
	private bool _enabled = true;

	private bool _initialized = false;
	protected bool _pressed = false;
	private float _clickDelay = 0f;
	#endregion
}

#region EXTERNAL CLASS DEFINITION
/// <summary>
/// Serializable so it can be filled in the inspector; CLICK is the key DispatchEvent uses for click
/// listeners.
/// </summary>
[System.Serializable]
public class CustomButtonEvent : UnityEngine.Events.UnityEvent<string>
{
	//------------------------------------------------------------
	// CONSTANTS
	//------------------------------------------------------------
	public const string CLICK = "click";
}
#endregion

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Detects taps and horizontal swipes and dispatches "click", "swipeLeft" and "swipeRight" through
/// Dispatch.
/// </summary>
public class InputPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	#region MEMBER VARIABLES
	/// <summary>
	/// Screen pixels along the horizontal axis only.
	/// </summary>
	public float SwipeSensitivity = 75f;
	private const float CLICK_DELAY = 0.5f;	//Do not allow clicks again until delay expires
	private float _clickDelay = 0f;			//Current click delay
	private const float INIT_DELAY = 0.1f;	//Ignore pointer enters until delay expires
	private float _initDelay = 0f;			//Time at initialization for delayed function
	private bool _hasInit = false;			//Has delay been completed?
	private EventDispatcher2 _eventDispatcher;
	
	private Vector2 touchPoint;
	private Vector2 releasePoint;
	private bool touching;
	private bool swiping;
		
	private bool _enabled = true;
	private bool _swipingEnabled = true;
	#endregion
	
	#region HEARTBEAT
	public void OnEnable()
	{
		// Pointer enters are ignored for INIT_DELAY seconds after enabling, so a pointer already
		// over the panel does not start a touch.
		_hasInit = false;
		touching = false;
		_initDelay = INIT_DELAY;
	}
	#endregion
	#region PUBLIC METHODS
	#region POINTER INTERFACE METHODS
	/// <summary>
	/// Raises the pointer down event: Sets touch point for potential swipes
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		if(_enabled == false)
		{
			return;
		}
		
		swiping = false;
		
		touchPoint = eventData.position;
		touching = true;
	}
	
	/// <summary>
	/// Raises the pointer up event: Sets release point for potential swipes
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(PointerEventData eventData)
	{
		// Does not check _enabled; it only finishes a touch that was started.
		if(touching == false)
		{
			return;
		}
		
		releasePoint = eventData.position;
		touching = false;
		swiping = DidSwipe();
	}
	
	/// <summary>
	/// Entering starts a touch like a press, so a drag coming in from outside can become a swipe.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if(_hasInit == false)
		{
			//Waiting until the init delay has expired
			return;
		}

		if(_enabled == false)
		{
			return;
		}
				
		swiping = false;
		
		touchPoint = eventData.position;
		touching = true;
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		releasePoint = eventData.position;

		// Compares with the previous frame's pointer position; a jump beyond SwipeSensitivity ends
		// the touch without a swipe.
		if(Mathf.Abs(releasePoint.x - lastTouchPoint.x) > SwipeSensitivity)
		{
			touching = false;
		}
		
		if(touching == false)
		{
			return;
		}
		
		touching = false;
		swiping = DidSwipe();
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

		// A press that ended as a swipe produces no click; swiping resets on the next press or
		// enter.
		if(swiping)
		{
			return;
		}

		_clickDelay = CLICK_DELAY;
		
		Dispatch.DispatchEvent("click");
	}
	#endregion
	#region GETTERS/SETTERS
	public EventDispatcher2 Dispatch
	{
		get
		{
			if(_eventDispatcher == null)
			{
				_eventDispatcher = new EventDispatcher2();
			}
			
			return _eventDispatcher;
		}
	}
	
	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;
		}
	}
	
	public bool SwipingEnabled
	{
		get
		{
			return _swipingEnabled;
		}
		set
		{
			_swipingEnabled = value;
		}
	}
	#endregion
	#endregion
	#region PRIVATE METHODS
	/// <summary>
	/// Update this instance: Handles click delays and checks for swipes on mobile device
	/// </summary>
	public void Update()
	{
		if(_clickDelay > 0f)
		{
			_clickDelay -= Time.deltaTime;
		}
		
		// Input.mousePosition also follows the primary touch on mobile by default.
		Vector2 currTouch = Input.mousePosition;
		float xDistance = touchPoint.x - currTouch.x;
		
		// Lifting the last finger ends the touch without a swipe check.
		if(Input.touchCount == 0 && lastTouchCount > 0)
		{
			touching = false;
		}

		// The swipe fires mid-drag once the distance passes SwipeSensitivity; clearing touching
		// stops it firing again for the same drag.
		if(touching && Mathf.Abs(xDistance) > SwipeSensitivity)
		{
			touching = false;
			releasePoint = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
			swiping = DidSwipe();
		}

		// _hasInit becomes true one frame after the countdown reaches zero.
		if(_hasInit == false)
		{
			if(_initDelay > 0f)
			{
				_initDelay -= Time.deltaTime;
			}
			else
			{
				_hasInit = true;
			}
		}

		// Stored after the checks, so the next frame compares against this frame.
		lastTouchCount = Input.touchCount;
		lastTouchPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	private Vector2 lastTouchPoint;
	private int lastTouchCount;

	/// <summary>
	/// Checks for a swipe event: A pointer down and up event at least SwipeSensitivity's distance apart
	/// </summary>
	/// <returns>Swipe event occured</returns>
	private bool DidSwipe()
	{
		// e.g. sensitivity 75, down at x 300, up at x 200: 100 > 75 and the start is right of the
		// release, so swipeLeft.
		float x = Mathf.Abs(touchPoint.x - releasePoint.x);
		if(x > SwipeSensitivity)
		{
			if(touchPoint.x > releasePoint.x)
			{
				SwipeLeft();
			}
			else
			{
				SwipeRight();
			}
			// True even when swiping is disabled, so the click is still suppressed.
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Dispatch the swipe left.
	/// </summary>
	private void SwipeLeft()
	{
		if(_swipingEnabled == false)
		{
			return;
		}
		
		Dispatch.DispatchEvent("swipeLeft");
	}
	
	/// <summary>
	/// Dispatch the swipe right.
	/// </summary>
	private void SwipeRight()
	{
		if(_swipingEnabled == false)
		{
			return;
		}
		
		Dispatch.DispatchEvent("swipeRight");
	}
	#endregion
}

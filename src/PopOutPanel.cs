/*
 * Runs a scale-and-fade animation for a panel. Open and Close build a BasicTween between
 * closeScale and openScale, and Update applies its value to localScale each frame. The tween's
 * complete event ends the transition and dispatches "open" or "close" through Dispatch. The
 * CanvasGroup keeps the panel invisible until an opening tween has started, and again after
 * closing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class PopOutPanel : MonoBehaviour
{
	public float openScale = 1.0f;
	public float closeScale = 0.7f;
	public EaseFuntion openEase = Ease.BackEaseOut;		
	public EaseFuntion closeEase = Ease.QuintEaseIn;
	public float openEaseDuration = 0.35f;
	public float closeEaseDuration = 0.35f;
	
	private BasicTween tween;
	private bool openning;
	private bool animating = false;
	
	private EventDispatcher _dispatch;
	
	//Public for UI dev work
	public void Init(float openScale , float closeScale)
	{
		this.openScale = openScale;
		this.closeScale = closeScale;
	}
	
	public void Open(float fuse = 0.0f, float durationOffset = 0.0f)
	{
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().alpha = 0;
		
		tween = new BasicTween(closeScale, openScale, openEaseDuration + durationOffset, openEase, fuse);
		tween.AddEventListener("complete", OnOpenComplete);
		
		transform.localScale =  new Vector3(tween.value, tween.value, 1);
		openning = true;
		animating = true;
	}

	public void Close(float fuse = 0.0f, float durationOffset = 0.0f, bool animate = true)
	{
		if( !animate)
		{
			SnapClose();
			return;
		}
		
		// Starting from the current scale lets a close interrupt a partly finished open without a
		// jump.
		tween = new BasicTween(transform.localScale.x, closeScale, closeEaseDuration + durationOffset, closeEase, fuse);
		tween.AddEventListener("complete", OnCloseComplete);
		
		transform.localScale =  new Vector3(tween.value, tween.value, 1);
		animating = true;
	}
	
	public void SnapClose()
	{
		OnCloseComplete();
	}
	
	public void Update()
	{
		if(animating)
		{
			float val = tween.Update();
			transform.localScale = new Vector3(val, val, 1.0f);
			
			// Alpha stays 0 until the tween has started, so a panel opened with a fuse is not
			// shown at closeScale while it waits.
			if(openning && tween.HasStarted)
			{
				GetComponent<CanvasGroup>().alpha = 1;
			}
		}
	}
	
	/// <summary>
	/// Unlike SnapClose, this hides the panel without dispatching "close".
	/// </summary>
	public void Exit()
	{
		gameObject.SetActive(false);
		
		if( tween != null)
		{
			tween.RemoveEventListener("complete", OnOpenComplete);
		}
		openning = false;
		animating = false;
	}
	
	public EventDispatcher Dispatch
	{
		get
		{
			if(_dispatch == null)
			{
				_dispatch = new EventDispatcher();
			}
			
			return _dispatch;
		}
	}
	
	private void OnOpenComplete()
	{
		if( tween != null)
		{
			tween.RemoveEventListener("complete", OnOpenComplete);
		}
		openning = false;
		animating = false;
		
		Dispatch.DispatchEvent("open");
	}

	private void OnCloseComplete()
	{
		// This is also the path for Close with animate false, which ends at once whatever the
		// current scale is.
		gameObject.SetActive(false);
		GetComponent<CanvasGroup>().alpha = 0;

		if( tween != null)
		{
			tween.RemoveEventListener("complete", OnCloseComplete);
		}
		openning = false;
		animating = false;
		
		Dispatch.DispatchEvent("close");
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Base class for a UI Dialog item
// Dialogs live in Resources/Dialogs/
public class DialogController : MonoBehaviour
{	
	#region Member Variables
	[HideInInspector]
	public string Name;				// Instance name (for finding it again)
	public int Parameter;			// Specified parameter at creation
	public DialogType Type;			// Type of Dialog - Not all types are implemented
	public int SortingOrder;		// Force order of this Dialog
	public bool Modal;				// If this dialog is modal
	public GameObject QuickNavigationPrefab; //If UI will display quick navigation, otherwise null
	public GameObject PlayerPanelPrefab; //If UI will display player panel, otherwise null
	
	protected bool IsEntering;		// Currently entering animation
	protected bool IsExiting;		// Currently exiting animation
	protected bool IsEntered;		// Currently completed enter aniamtion and is actively running
	protected bool TerminateOnExit;	// If the UI should terminate after it's finished with it's exit animation
	
	public System.Action ExitCompleteAction; // Run when the UI has finished exiting
	public System.Action EnterCompleteAction; // Run when the UI has finished entering

	[HideInInspector]
	public List<DialogController> Modules;
	
	protected QuickNavigation quickNavigation = null; 
	protected PlayerPanel playerPanel = null;

	protected Vector3 Position { get { return gameObject.GetComponent<RectTransform>().anchoredPosition; } }
	
	#endregion
	
	#region Functions
	void Start()
	{
		
	}

	void Update()
	{ 
	}
	
	// Set Instance Name, and perform any necessary setup functions.
	public virtual bool Initialize( string name)
	{
		// Name is the key in DialogManager.mActiveDialogs; Exited removes the entry by this value,
		// so it must match the key the dialog was added under.
		Name = name ;

		// A fresh list on every Initialize, so modules attached earlier are dropped.
		Modules = new List<DialogController>();
		
		// Set parent node
		if( Type == DialogType.Alert)
		{
			// With worldPositionStays false the prefab keeps its local layout under the new
			// parent. Types other than Alert and Parent keep their current parent.
			gameObject.transform.SetParent( DialogManager.Instance.mAlertParent, false);
		}
		else if ( Type == DialogType.Parent)
		{
			gameObject.transform.SetParent( DialogManager.Instance.mUIParent, false);
		}
		
		return true;
	}

	// Clean-up when removing from active UIs
	public virtual void Terminate()
	{
		Destroy(gameObject);
		
		// Destroy takes effect after the current frame, so the remaining dialogs are re-sorted
		// while this object may still be in the hierarchy.
		DialogManager.Instance.SortActiveUIs();
	}

	// Perform startup animation
	public virtual void Enter()
	{
		gameObject.SetActive(true);
		IsEntering = true;
		// Player panel is loaded before quick navigation and both go to the last sibling, so quick
		// navigation draws on top when both exist.
		if(PlayerPanelPrefab != null)
		{
			LoadPlayerPanel();
		}
		if( QuickNavigationPrefab != null)
		{
			LoadQuickNavigation();
		}
	}
	
	void LoadQuickNavigation()
	{	
		GameObject g = (GameObject)Instantiate(QuickNavigationPrefab);
		g.transform.SetParent(transform);
		g.transform.localPosition = new Vector3(0,0,0);
		// Quick navigation copies this dialog's scale, while the player panel is forced to 1.
		g.transform.localScale = transform.localScale;
		g.transform.SetAsLastSibling();
		quickNavigation = g.GetComponent<QuickNavigation>();
		// Each Enter creates a new instance and subscribes again. The handler is removed in
		// Exited.
		quickNavigation.OnBack += OnBack;
	}

	void LoadPlayerPanel()
	{
		GameObject g = (GameObject)Instantiate(PlayerPanelPrefab);
		g.transform.SetParent(transform);
		g.transform.localPosition = new Vector3(0,0,0);
		g.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		g.transform.localScale = new Vector3(1,1,1);
		g.transform.SetAsLastSibling();
		playerPanel = g.GetComponent<PlayerPanel>();
	}
	
	public PlayerPanel GetPlayerPanelInstance()
	{
		return playerPanel;
	}
	
	/// <summary>
	/// Subclasses call this when their enter animation finishes. EnterCompleteAction runs before
	/// the flags change, so it still sees IsEntering true.
	/// </summary>
	public virtual void Entered()
	{
		if(EnterCompleteAction != null)
		{
			EnterCompleteAction();
		}

		IsEntering = false;
		IsEntered = true;
		
		if( DialogManager.Instance.DialogEnteredDelegate != null)
		{DialogManager.Instance.DialogEnteredDelegate( Name);}
	}
	
	// Perform exit animation, then remove from active UIs
	public virtual void Exit( bool terminate)
	{
		IsEntered = false;
		IsExiting = true;
		TerminateOnExit = terminate;
	}
	
	public virtual void Exited()
	{
		IsExiting = false;
		
		gameObject.SetActive( false);

		// Removed from the active set before Terminate, so the re-sort there no longer includes
		// this dialog.
		if( DialogManager.Instance.mActiveDialogs.ContainsKey( Name))
		{
			DialogManager.Instance.mActiveDialogs.Remove( Name);
		}

		if( TerminateOnExit)
		{
			Terminate();
		}
		else if( Type != DialogType.Module)
		{
			// Non-terminating, non-module dialogs are queued in mInactiveDialogs, and
			// DialogManager.Update destroys everything in that list.
			DialogManager.Instance.mInactiveDialogs.Add( this);
		}
		
		// Runs after removal from the active set, so a callback can Show the same name again
		// without getting this instance back.
		if(ExitCompleteAction != null)
		{
			ExitCompleteAction();
		}

		if( DialogManager.Instance.DialogExitedDelegate != null)
		{DialogManager.Instance.DialogExitedDelegate( Name);}

		if( quickNavigation != null)
		{quickNavigation.OnBack -= OnBack;}
	}

	// Attach a module (child dialog with no behavior)
	public void AddModule( DialogController dc)
	{
		Modules.Add( dc);
	}
	
	// Remove an attached module (child dialog with no behavior)
	public void RemoveModule( DialogController dc)
	{
		Modules.Remove( dc);
	}
	
	// override this to catch animation completion
	public virtual void EndAnimation()
	{
	}
	
	//Override this to catch when back labels
	protected virtual void OnBack()
	{}

	public void SetSortOrder( int i)
	{
		SortingOrder = i;
		
		// Only active dialogs are re-sorted now; an inactive one takes its order at the next sort.
		if( DialogManager.Instance.IsActiveUI( this))
		{
			DialogManager.Instance.SortActiveUIs();
		}
	}

	public void SetPosition( Vector2 pos)
	{	
		RectTransform rt = GetComponent<RectTransform>();
		if(rt != null)
		{
			rt.anchoredPosition = pos;
		}
	}

	public void MoveBy( GameObject panel, Vector3 amount)
	{
		// Amount is multiplied by UIScale, e.g. (10,0,0) with UIScale 2 moves 20 units.
		panel.transform.Translate( amount * DialogManager.Instance.UIScale);
	}
	
	public void SlideUp( GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0.0f)
	{		
		// iTween calls endAction by name on this dialog's gameObject, so it must name a method
		// there (default EndAnimation).
		iTween.MoveBy( go, iTween.Hash( "name", "DialogSlideUp", "amount", new Vector3( 0.0f, amount, 0.0f) * DialogManager.Instance.UIScale, "time", time, "delay", delay, "easeType", "easeOutQuart", "onComplete", endAction, "onCompleteTarget", gameObject));
	}
	
	public void SlideDown( GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0.0f)
	{		
		iTween.MoveBy( go, iTween.Hash( "name", "DialogSlideDown", "amount", new Vector3( 0.0f, -amount, 0.0f) * DialogManager.Instance.UIScale, "time", time, "delay", delay, "easeType", "easeOutQuart", "onComplete", endAction, "onCompleteTarget", gameObject));
	}
	
	public void SlideLeft( GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0.0f)
	{
		iTween.MoveBy( go, iTween.Hash( "name", "DialogSlideLeft", "amount", new Vector3( -amount, 0.0f, 0.0f) * DialogManager.Instance.UIScale, "time", time, "delay", delay, "easeType", "easeOutQuart", "onComplete", endAction, "onCompleteTarget", gameObject));
	}
	
	public void SlideRight( GameObject go, float amount, float time, string endAction = "EndAnimation", float delay = 0.0f)
	{
		iTween.MoveBy( go, iTween.Hash( "name", "DialogSlideRight", "amount", new Vector3( amount, 0.0f, 0.0f) * DialogManager.Instance.UIScale, "time", time, "delay", delay, "easeType", "easeOutQuart", "onComplete", endAction, "onCompleteTarget", gameObject));
	}
	
	public void Fade( GameObject go, float from, float to, float time, string endAction = "EndAnimation", float delay = 0.0f)
	{
		Image img = go.GetComponent<Image>();
		// The tween runs on this dialog's gameObject but changes the alpha of go's Image, so go
		// needs an Image component.
		iTween.ValueTo( gameObject, iTween.Hash( "from", from, "to", to, "time", time, "delay", delay, "onupdatetarget", gameObject, "onupdate", (System.Action<object>)((newVal) => {Color color = img.color; color.a = (float)newVal; img.color = color;}), "onupdateparams", img, "easetype", iTween.EaseType.easeOutQuad, "onComplete", endAction, "onCompleteTarget", gameObject));
	}

	#endregion
}

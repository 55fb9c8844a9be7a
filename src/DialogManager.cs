using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Manages accessing and displaying UI prefabs
public class DialogManager 
{
	// Singleton
	private static DialogManager s_instance;

	// Number of current 'modal' windows (when a UI is modal, the game is inaccessible until it is dismissed)
	private int mModalCount = 0;
	
	private DialogMangerGetUIScaleDelegate mGetScaleDelegate;
    private DialogEventDelegate mDialogExitedDelegate;
	private DialogEventDelegate mDialogEnteredDelegate;

	public Transform mUIParent;
	public Transform mAlertParent;
	public Transform mModuleParent;

	// List of current active UIs
	public Dictionary<string, DialogController> mActiveDialogs = new Dictionary<string, DialogController>();

	// List of current inactive, terminating UIs
	public List<DialogController> mInactiveDialogs = new List<DialogController>();

	// Determine UI Scaling based on device resolution
	public float UIScale { get { if( mGetScaleDelegate != null) { return mGetScaleDelegate();} else {return 1.0f;} } }

	// Return if there is an active Modal UI
	public bool ModalActive { get { return mModalCount > 0; } }
	
	/// <summary>
	/// Not a MonoBehaviour: created lazily here, and Unity never calls its Update, so an owner must
	/// call it every frame.
	/// </summary>
	public static DialogManager Instance
	{
		get 
		{
			if( s_instance == null)
			{
				s_instance = new DialogManager();
			}
			
			return s_instance;
		}
	}
	
	public DialogEventDelegate DialogExitedDelegate { set{mDialogExitedDelegate = value;} get{return mDialogExitedDelegate;}}
	public DialogEventDelegate DialogEnteredDelegate { set{mDialogEnteredDelegate = value;} get{return mDialogEnteredDelegate;}}
	
	public bool Initialize()
	{
		LoadDialogs();

		return true;
	}

	public void SetGetUIScaleDelegate(DialogMangerGetUIScaleDelegate getScaleDelegate)
	{
		mGetScaleDelegate = getScaleDelegate;
	}
	/// <summary>
	/// Must run before Show, because DialogController.Initialize reparents under mUIParent or
	/// mAlertParent.
	/// </summary>
	public void SetDialogParents( Transform UIParent, Transform alertParent, Transform moduleParent)
	{
		mUIParent = UIParent;
		mAlertParent = alertParent;
		mModuleParent = moduleParent;
	}

	// Create a Unity UI object to parent all the UI pieces, setup scaling
	public GameObject CreateUIRoot( Camera uiCamera)
	{
		GameObject uiRoot = new GameObject("UI");
		Canvas canvas = uiRoot.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.overridePixelPerfect = true;
		canvas.planeDistance = 10.0f;
		canvas.worldCamera = uiCamera;

		CanvasScaler scaler = uiRoot.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		// With 0.3, scale is 2^(0.7·log2(w/1024) + 0.3·log2(h/768)), e.g. 2048x768 gives 2^0.7 ≈
		// 1.62.
		scaler.referenceResolution = new Vector2(1024.0f, 768.0f);
		scaler.matchWidthOrHeight = 0.3f;
		scaler.referencePixelsPerUnit = 64.0f;
		uiRoot.AddComponent<UnityEngine.UI.GraphicRaycaster>();

		return uiRoot;
	}
	
	// Clean-up any inactive dialogs that are terminating
	public void Update()
	{
		// Takes from the front until empty. DestroyImmediate removes each object within this
		// frame.
		while (mInactiveDialogs.Count > 0)
		{
			DialogController dc = mInactiveDialogs[0]; 
			mInactiveDialogs.RemoveAt(0); 
			GameObject.DestroyImmediate( dc.gameObject);
		}
	}
	
	void LoadDialogs()
	{

	}

	// Get a new instance of a Dialog by name, play it's startup animation, and return the controller
    public DialogController Show(string name, System.Action onComplete = null, int parameter = -1)
	{
        // One instance per name. A second Show returns the existing dialog without applying the
        // new parameter or onComplete.
        if (mActiveDialogs.ContainsKey(name))
        {
            Debug.LogWarning("The Dialog " + name + " is already active");
            return mActiveDialogs[name];
        }
		
		// Get asset from resources folder
        GameObject prefab = Resources.Load("Dialogs/" + name) as GameObject;
		
        if (prefab == null)
        {
            Debug.LogWarning("The Dialog " + name + " does not exist");
            return null;
        }

        DialogController dc = prefab.GetComponent<DialogController>();

        if (dc == null)
        {
            Debug.LogWarning("The Dialog " + name + " does not have a DialogController Component.");
            return null;
        }

        DialogType type = dc.Type;

        // Only Parent dialogs are instantiated; every other type returns null.
        if (type == DialogType.Parent)
        {
            return ShowUI(prefab, onComplete, parameter);
        }
        return null;
	}

	private DialogController ShowUI(GameObject newDialog, System.Action onComplete, int parameter)
	{
		// Instantiate a new object of the dialog type
        GameObject g = (GameObject)Object.Instantiate(newDialog);
		// Copying the prefab name keeps the dictionary key free of the "(Clone)" suffix.
		g.name = newDialog.name;
		g.SetActive(true);
		
		// Check if the dialog has a controller - should exist
		DialogController dc = g.GetComponent<DialogController>();

        dc.Parameter = parameter;
		dc.Name = newDialog.name;

        if (dc == null)
        {
            Debug.LogWarning("The Dialog " + newDialog.name + " does not have a controller.");
            return null;
        }

		// Add to modal count
		mModalCount += dc.Modal ? 1 : 0;
		
		// Add to active UIs list
		mActiveDialogs.Add( newDialog.name, dc);
		
		// Set-up initial values of the dialog
		dc.Initialize( newDialog.name);
		// Set before Enter, so an Enter that reaches Entered straight away still runs the
		// callback.
		dc.EnterCompleteAction = onComplete;
		
		// Play entry animation
		dc.Enter();

		SortActiveUIs();

		return dc;
	}
	
	/// <summary>
	/// Insertion sort by SortingOrder. Equal orders keep enumeration order, e.g. existing [0,5]
	/// plus a new 5 gives [0,5,5]. Siblings are then moved last in ascending order, so the highest
	/// order draws on top.
	/// </summary>
	public void SortActiveUIs()
	{
		List<DialogController> sortedUIs = new List<DialogController>();
		
		foreach( KeyValuePair<string, DialogController> kvp in mActiveDialogs)
		{
			// Insert in sorted order
			int insertionPoint = 0;
			for( int i = 0;i < sortedUIs.Count;i++)
			{
				if( kvp.Value.SortingOrder >= sortedUIs[ i].SortingOrder)
				{
					insertionPoint = i + 1;
					continue;
				}
			}
			
			if( insertionPoint >= sortedUIs.Count)
			{
				sortedUIs.Add( kvp.Value);
			}
			else
			{
				sortedUIs.Insert( insertionPoint, kvp.Value);
			}
		}
		
		// Parent in right order
		for( int i = 0;i < sortedUIs.Count;i++)
		{
			sortedUIs[ i].gameObject.transform.SetAsLastSibling();
		}
	}
	
	public bool IsActiveUI( DialogController dialog)
	{
		return mActiveDialogs.ContainsKey( dialog.Name);
	}
	
	public bool IsActiveUI( string name)
	{
		return mActiveDialogs.ContainsKey( name);
	}
	
	// Create an alert - Not implemented
	private DialogController ShowAlert(string name, System.Action onComplete)
	{
		return null;
	}
	
	// Play exit animation and prepare to remove the dialog
	public void Hide(string name, System.Action onComplete = null)
	{
		if( mActiveDialogs.ContainsKey( name) == false)
		{
			return;
		}

		// Replaces any ExitCompleteAction set earlier.
		mActiveDialogs[ name].ExitCompleteAction = onComplete;
		
		// The modal count drops as the exit starts, not when it completes.
		mModalCount -= mActiveDialogs[ name].Modal ? 1 : 0;
		
		mActiveDialogs[ name].Exit( false);
	}

	// Hide all active dialogs
	public void HideAll()
	{
		// Do it this way so there's no list modification when exiting
		foreach( KeyValuePair<string, DialogController> kvp in mActiveDialogs)
		{
			// Unlike Hide, this leaves ExitCompleteAction unchanged.
			mModalCount -= kvp.Value.Modal ? 1 : 0;
			kvp.Value.Exit( false);
		}
	}

	// Remove all active dialogs
	public void RemoveAll()
	{
		// Do it this way so there's no list modification when exiting
		foreach( KeyValuePair<string, DialogController> kvp in mActiveDialogs)
		{
			mModalCount -= kvp.Value.Modal ? 1 : 0;
			kvp.Value.Exit( true);
		}

	}

	// Get an active UI
	public DialogController GetDialog(string name)
	{
		if( mActiveDialogs.ContainsKey( name))
		{return mActiveDialogs[ name];}
		
		Debug.LogWarning( "Error - could not get UI: " + name + " It may not be active.");
		return null;
	}

	// Get an active UI with Type checking
	public T GetDialog<T>( string name) where T : class
	{
		if( mActiveDialogs.ContainsKey( name))
		{
			// Returns null without a warning when the dialog exists but is not a T.
			T t = (mActiveDialogs[ name] as T);
			return t;
		}
		
		Debug.LogWarning( "Error - could not get UI: " + name);
		return null; 
	}

}

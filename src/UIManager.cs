/*
 * Owns the UI camera, the UI root and three full-screen images used for a world fade, a UI fade
 * and a coloured screen flash. It is a lazily created singleton rather than a component, so
 * Initialize must run once before the other members are used. Its owner must call Update with the
 * frame time to advance fades and flashes. FadeIn, FadeOut and PlayScreenFlash only set up state;
 * Update moves the alphas, tints the chosen images and fires the completion delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager 
{
	public delegate void FadeCompleteDelegate();

	private enum FadeState
	{
		INACTIVE,
		FADING_IN,
		FADING_OUT,
	};

	private const float k_cameraPos = -1.0f;
	private const float k_frontFadeImagePos = -0.5f;
	private const float k_backFadeImagePos = 10.0f;

	private GameObject mUIRootObj;
  private GameObject mUICameraObj;
  private Camera mUICamera;

	private GameObject mBackFadeImageObj;
	private Image mBackFadeImage;

	private GameObject mFrontFadeImageObj;
	private Image mFrontFadeImage;

	private GameObject mScreenFlashImageObj;
	private Image mScreenFlashImage;
	private Material mScreenFlashMaterial;
	private Color mScreenFlashColor = Color.white;
	/// <summary>
	/// Starts at 10, which is at least 1, so no flash runs until PlayScreenFlash sets it to 0;
	/// Update restores this value when a flash ends.
	/// </summary>
	private float mScreenFlashTime = k_backFadeImagePos;
	private float mScreenFlashTimeMultiplier = 1.0f;

	private FadeCompleteDelegate mFadeCompleteDelegate;
	private bool mFadeWorld;
	private bool mFadeUI;

	private FadeState mFadeState = FadeState.INACTIVE;
	/// <summary>
	/// Fade alpha from 0 (clear) to 1 (black), moved by mFadeRate per second.
	/// </summary>
	private float mFadeValue;
	private float mFadeRate = 1.0f;

  private static UIManager s_Instance;

  public static UIManager Instance
  {
    get
    {
      if (s_Instance == null)
        s_Instance = new UIManager();

      return s_Instance;
    }
  }

  public Transform UICameraTransform
  {
    get{ return mUICameraObj.transform; }
  }

  public Camera UICamera
  {
    get{ return mUICamera; }
  }

  public void Initialize()
  {
    mUICameraObj = new GameObject("UICamera");
    mUICamera = mUICameraObj.AddComponent<Camera>();

    // Depth-only clearing with a mask of just the UI layer lets this orthographic camera draw the
    // UI over whatever was rendered before it.
    mUICamera.clearFlags = CameraClearFlags.Depth;
    mUICamera.cullingMask = 1<<LayerMask.NameToLayer("UI");
    mUICamera.orthographic = true;

    mUIRootObj = DialogManager.Instance.CreateUIRoot(mUICamera);
    mUIRootObj.layer = LayerMask.NameToLayer("UI");

    // The dialog manager receives the new root as the parent for all its dialogs, and GetUIScale
    // as its way to read the current UI scale.
    DialogManager.Instance.SetDialogParents (mUIRootObj.transform, mUIRootObj.transform, mUIRootObj.transform);
	DialogManager.Instance.SetGetUIScaleDelegate( new DialogMangerGetUIScaleDelegate(this.GetUIScale) );

	// Screen flash
	mScreenFlashImageObj = new GameObject("ScreenFlashImage");
	RectTransform screenFlashRectTransform = mScreenFlashImageObj.AddComponent<RectTransform>();
	screenFlashRectTransform.anchorMin = Vector2.zero;
	screenFlashRectTransform.anchorMax = Vector2.one;
	mScreenFlashImageObj.transform.SetParent( mUIRootObj.transform, false);
  mScreenFlashImageObj.layer = LayerMask.NameToLayer("UI");
	screenFlashRectTransform.localPosition = new Vector3(0.0f, 0.0f, k_backFadeImagePos);
	mScreenFlashImage = mScreenFlashImageObj.AddComponent<Image>();
	mScreenFlashImage.color = Color.white;
  mScreenFlashImage.material = Resources.Load<Material>("VFX/UI/ScreenFlashMat");
	mScreenFlashMaterial = mScreenFlashImage.material;
	mScreenFlashMaterial.SetColor( "_MainColor", new Color(1.0f, 1.0f, 1.0f, 0.0f ) );
	Canvas screenFlashCanvas = mScreenFlashImageObj.AddComponent<Canvas>();
	screenFlashCanvas.overrideSorting = true;
	// The sorting orders stack the images: the flash at 101 sits just above the UI fade at 100,
	// and the world fade at -100 sits below the UI.
	screenFlashCanvas.sortingOrder = 101;

	// Add the black image used for world fading
	mBackFadeImageObj = new GameObject("BackFadeImage");
	RectTransform backImageRectTransform = mBackFadeImageObj.AddComponent<RectTransform>();
	backImageRectTransform.anchorMin = Vector2.zero;
	backImageRectTransform.anchorMax = Vector2.one;
	mBackFadeImageObj.transform.SetParent( mUIRootObj.transform, false);
  mBackFadeImageObj.layer = LayerMask.NameToLayer("UI");
	backImageRectTransform.localPosition = new Vector3(0.0f, 0.0f, k_backFadeImagePos);
	mBackFadeImage = mBackFadeImageObj.AddComponent<Image>();
	mBackFadeImage.color = Color.black;

	Canvas backFadeCanvas = mBackFadeImageObj.AddComponent<Canvas>();
	backFadeCanvas.overrideSorting = true;
	backFadeCanvas.sortingOrder = -100;

	// Add the black image used for UI fading
	mFrontFadeImageObj = new GameObject("FrontFadeImage");
	RectTransform frontImageRectTransform = mFrontFadeImageObj.AddComponent<RectTransform>();
	frontImageRectTransform.anchorMin = Vector2.zero;
	frontImageRectTransform.anchorMax = Vector2.one;
	mFrontFadeImageObj.transform.SetParent( mUIRootObj.transform, false);
  mFrontFadeImageObj.layer = LayerMask.NameToLayer("UI");
	frontImageRectTransform.localPosition = new Vector3(0.0f, 0.0f, k_frontFadeImagePos);
	mFrontFadeImage = mFrontFadeImageObj.AddComponent<Image>();
	mFrontFadeImage.color = Color.black;

	Canvas frontFadeCanvas = mFrontFadeImageObj.AddComponent<Canvas>();
	frontFadeCanvas.overrideSorting = true;
	frontFadeCanvas.sortingOrder = 100;
  }


  /// <summary>
  /// The fade state is only ever set by FadeIn and FadeOut, so once a fade ends it keeps clamping
  /// and reapplying its final alpha every frame. The delegate is cleared after its call, so it
  /// fires once per fade.
  /// </summary>
  public void Update (float dTime)
  {
		if (mFadeState != FadeState.INACTIVE)
		{
			bool fadeIsComplete = false;

			if (mFadeState == FadeState.FADING_IN)
			{
				// With time 0.25 the rate is 4; at a dTime of 0.1 the value falls 0.4 per update
				// and is clamped to 0 on the third call.
				mFadeValue -= dTime * mFadeRate;

				if (mFadeValue <= 0)
				{
					mFadeValue = 0;

					fadeIsComplete = true;
				}
			}
			else if (mFadeState == FadeState.FADING_OUT)
			{
				mFadeValue += dTime * mFadeRate;

				if (mFadeValue >= 1)
				{
					mFadeValue = 1;

					fadeIsComplete = true;
				}
			}

			if (mFadeWorld == true)
			{
				mBackFadeImage.color = new Color(0, 0, 0, mFadeValue);
			}

			if (mFadeUI == true)
			{
				mFrontFadeImage.color = new Color(0, 0, 0, mFadeValue);
			}

			if (fadeIsComplete == true)
			{
				if (mFadeCompleteDelegate != null)
				{
					mFadeCompleteDelegate();

					mFadeCompleteDelegate = null;
				}
			}
		}

		if (mScreenFlashTime < 1.0f)
		{
			mScreenFlashTime += dTime * mScreenFlashTimeMultiplier;

			if (mScreenFlashTime >= 1.0f)
			{
				mScreenFlashTime = k_backFadeImagePos;
				mScreenFlashMaterial.SetColor( "_MainColor", new Color(1.0f, 1.0f, 1.0f, 0.0f ) );
			}
			else
			{
				// The curve gives alpha 0 at t=0, 0.5 at t=1/3 and full at t=2/3, then falls back
				// to 0.5 at t=1 before the branch above clears it.
				float shapeAlpha = Mathf.Sin(-Mathf.PI/2.0f + mScreenFlashTime * 1.5f * Mathf.PI)*0.5f + 0.5f;
				mScreenFlashMaterial.SetColor( "_MainColor", new Color(mScreenFlashColor.r, mScreenFlashColor.g, mScreenFlashColor.b, shapeAlpha ) );
			}

		}

  }

	/// <summary>
	/// Starts fully black and clears over time. A time of 0.01 or less uses a huge rate, so the
	/// fade completes on the next Update.
	/// </summary>
	public void FadeIn(bool world = true, bool ui = true, float time = 0.25f, FadeCompleteDelegate fadeCompleteDelegate = null)
	{
		mFadeWorld = world;
		mFadeUI = ui;
		mFadeCompleteDelegate = fadeCompleteDelegate;
		
		mFadeValue = 1;
		mFadeState = FadeState.FADING_IN;

		if (time > 0.01f)
		{
			mFadeRate = 1.0f / time;
		}
		else
		{
			mFadeRate = 100000;
		}
	}

	/// <summary>
	/// Mirror of FadeIn: starts clear and darkens to black, and any earlier pending delegate is
	/// replaced.
	/// </summary>
	public void FadeOut(bool world = true, bool ui = true, float time = 0.25f, FadeCompleteDelegate fadeCompleteDelegate = null)
	{
		mFadeWorld = world;
		mFadeUI = ui;
		mFadeCompleteDelegate = fadeCompleteDelegate;
		
		mFadeValue = 0;
		mFadeState = FadeState.FADING_OUT;

		if (time > 0.01f)
		{
			mFadeRate = 1.0f / time;
		}
		else
		{
			mFadeRate = 100000;
		}
	}

	/// <summary>
	/// Reads only the root's x scale and assumes uniform scaling.
	/// </summary>
	float GetUIScale()
	{
		RectTransform uiRoot = mUIRootObj.GetComponent<RectTransform>();
		
		return uiRoot.localScale.x;
	}

	/// <summary>
	/// The flash runs from t=0 to 1 in steps of dTime/duration, so it lasts duration seconds.
	/// </summary>
	public void PlayScreenFlash(Color color, float duration)
	{
		mScreenFlashTime = 0.0f;
		mScreenFlashColor = color;
		mScreenFlashTimeMultiplier = 1.0f / duration;
	}

	public Canvas GetRootCanvas()
	{
		return mUIRootObj.GetComponent<Canvas>();
	}
}

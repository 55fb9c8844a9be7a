/*
 * Owns the globe scene: it fits the background sprites to the orthographic camera's view,
 * initializes and places a left and a right globe, and relays each globe's rotation-complete event
 * outward. Init must be called before the SetRegion methods, because the globes build their pin
 * maps there. Each SetLeftGlobeRegion or SetRightGlobeRegion call subscribes a one-shot handler
 * that removes itself once it has forwarded the event. Kill removes any pending handlers before
 * destroying the scene object.
 */
using UnityEngine;
using System;

public class RegionGlobeScene : MonoBehaviour {

	public event Action OnGlobeLeftRotationComplete;
	public event Action OnGlobeRightRotationComplete;

	public Camera SceneCamera;

	public RegionGlobeController GlobeLeft;
	public RegionGlobeController GlobeRight;

	public GameObject BackgroundContainer;
	public SpriteRenderer Background;
	public SpriteRenderer BackgroundHighlight;
	public SpriteRenderer BackgroundTint;

	public void Awake()
	{
		// The orthographic size is half the visible height, so an orthographic size of 5 on a
		// 1920×1080 screen gives a world height of 10 and a width of about 17.78.
		float worldScreenHeight = SceneCamera.orthographicSize * 2f;
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

		// The background and its highlight scale uniformly to match the screen width, so their
		// height follows the sprite's own proportions.
		float bgScale = worldScreenWidth / Background.sprite.bounds.size.x;
		float bgTintScaleX = worldScreenWidth / BackgroundTint.sprite.bounds.size.x;
		// The tint scales separately on each axis so that it covers the whole view exactly.
		float bgTintScaleY = worldScreenHeight / BackgroundTint.sprite.bounds.size.y;

		Background.transform.localScale = new Vector3(bgScale, bgScale, 1f);

		BackgroundHighlight.transform.localScale = new Vector3(bgScale, bgScale, 1f);

		//fixes problems on iPhone X
		BackgroundTint.transform.localScale = new Vector3(bgTintScaleX, bgTintScaleY, 1f);
	}

	/// <summary>
	/// The tint fade uses half the duration and the container scale uses the full duration, and
	/// both start after the same delay.
	/// </summary>
	public void Open(float delay, float duration = 1.5f)
	{
		BackgroundTint.gameObject.AnimateSpriteAlphaTo(0f, duration*0.5f, EaseMode.Out, EaseType.Exponential, 1f, delay);
		BackgroundContainer.AnimateScaleTo(new Vector3(1f,1f,1f), duration, EaseMode.Out, EaseType.Exponential, new Vector3(1.3f,1.3f,1f), delay);
	}

	/// <summary>
	/// Both globes are initialized even when disabled, so enabling one later finds its pin map
	/// already built.
	/// </summary>
	public void Init(bool leftEnabled, bool rightEnabled, bool showPins = false)
	{
		GlobeLeft.Init(SceneCamera.orthographicSize * 2f, RegionGlobeController.GlobeSide.Left, showPins);
		GlobeRight.Init(SceneCamera.orthographicSize * 2f, RegionGlobeController.GlobeSide.Right, showPins);


		GlobeLeft.gameObject.SetActive(leftEnabled);
		GlobeRight.gameObject.SetActive(rightEnabled);
	}

	/// <summary>
	/// The width fit is repeated every frame so the background follows screen size changes. The
	/// tint is fitted only once, in Awake.
	/// </summary>
	public void Update()
	{
		float worldScreenHeight = SceneCamera.orthographicSize * 2f;
		float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

		float bgScale = worldScreenWidth / Background.sprite.bounds.size.x;
		
		Background.transform.localScale = new Vector3(bgScale, bgScale, 1f);
		
		BackgroundHighlight.transform.localScale = new Vector3(bgScale, bgScale, 1f);
	}

	public void Kill()
	{
		// Handlers still pending from a rotation that has not finished are detached before the
		// object is destroyed.
		GlobeLeft.OnRotationComplete -= GlobeLeftRotationComplete;
		GlobeRight.OnRotationComplete -= GlobeRightRotationComplete;

		DestroyImmediate(gameObject);
	}

	public void SetGlobeLeftPosition(Vector2 screenPoint)
	{
		// A depth of 5 places the globe 5 units in front of the camera at the given screen point.
		GlobeLeft.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 5f));
	}

	public void SetGlobeRightPosition(Vector2 screenPoint)
	{
		GlobeRight.transform.position = SceneCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 5f));

	}

	public void SetLeftGlobeRegion(RegionDesc region)
	{
		GlobeLeft.SetRegion(region);

		// The handler is attached after SetRegion and detaches itself when the rotation finishes,
		// so each call relays a single completion.
		GlobeLeft.OnRotationComplete += GlobeLeftRotationComplete;
	}

	public void SetRightGlobeRegion(RegionDesc region)
	{
		GlobeRight.SetRegion(region);

		GlobeRight.OnRotationComplete += GlobeRightRotationComplete;
	}

	private void GlobeLeftRotationComplete()
	{
		GlobeLeft.OnRotationComplete -= GlobeLeftRotationComplete;

		if(OnGlobeLeftRotationComplete != null) OnGlobeLeftRotationComplete();
	}

	private void GlobeRightRotationComplete()
	{
		GlobeRight.OnRotationComplete -= GlobeRightRotationComplete;
		
		if(OnGlobeRightRotationComplete != null) OnGlobeRightRotationComplete();
	}
	
}

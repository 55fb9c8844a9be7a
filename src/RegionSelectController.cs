/*
 * Runs the region picker. Init spawns the globe scene on its own layer, slides this panel in,
 * shows the navigation when the slide ends, and starts on the player's saved region. Next and Prev
 * step through the regions with wraparound, and each step writes the new region back to the player
 * model through CurrRegion. The globe then rotates to the chosen region, and the mascot appears
 * only after that rotation finishes. Update keeps the globe lined up with a UI anchor in screen
 * space.
 */
using UnityEngine;

public class RegionSelectController : MonoBehaviour
{
	public RegionSelectNavigationController Navigation;

	public GameObject GlobeScenePrefab;
	public Transform GlobePositionNode;

	private RegionGlobeScene globeScene;
	private int _currRegion;
	private BasicTween nextContainerTween;
	private BasicTween currContainerTween;

	public void Init()
	{
		GameObject go = GameObject.Instantiate (GlobeScenePrefab);
		go.layer = LayerMask.NameToLayer ("GlobeScene");
		globeScene = go.GetComponent<RegionGlobeScene>();
		Navigation.gameObject.SetActive (false);

		gameObject.AnimateUIPositionTo (new Vector2 (0.0f, -280.0f), 1.0f, EaseMode.Out, EaseType.Exponential, new Vector2 (0.0f, -580.0f), 0.0f, OnBuildOutComplete);

		ProfileRegion region = PlayerProfileModel.Instance.SelectedRegion;
		CurrRegion = PlayerProfileModel.Instance.GetRegionIndex (region);
		globeScene.Init (true, false, true);
		globeScene.Open (0.2f, 1.5f);
		globeScene.SetLeftGlobeRegion (PlayerProfileModel.Instance.GetRegionDesc (region));
		Navigation.Init (PlayerProfileModel.Instance.GetRegionDesc (region));

	}

	public void Kill()
	{
		if(globeScene != null)
		{
			globeScene.OnGlobeLeftRotationComplete -= OnGlobeRotationComplete;
			globeScene.Kill ();
		}
	}

	public void Update()
	{
		if(globeScene != null)
		{
			globeScene.SetGlobeLeftPosition (RectTransformUtility.WorldToScreenPoint (UIManager.Instance.UICamera, GlobePositionNode.position));
		}
	}

	private void OnBuildOutComplete()
	{
		Navigation.gameObject.SetActive (true);
	}

	public RegionDesc CurrentRegionDesc 
	{
		get
		{
			return PlayerProfileModel.Instance.GetRegionDesc (CurrRegion);
		}
	}

	public void Next()
	{
		// Wraps at both ends: with four regions, Next from index 3 goes to 0 and Prev from 0 goes
		// to 3.
		if(CurrRegion == PlayerProfileModel.Instance.RegionCount - 1)
		{
			CurrRegion = 0;
		}
		else
		{
			CurrRegion++;
		}

		Navigation.SetRegion(CurrentRegionDesc);
		RotateGlobe ();

	}

	public void Prev()
	{
		if(CurrRegion == 0)
		{
			CurrRegion = PlayerProfileModel.Instance.RegionCount - 1;
		}
		else
		{
			CurrRegion--;
		}

		Navigation.SetRegion(CurrentRegionDesc);
		RotateGlobe ();

	}

	private void RotateGlobe()
	{
		// Removing before adding leaves exactly one subscription when steps come quickly, so the
		// mascot shows once per finished rotation.
		globeScene.OnGlobeLeftRotationComplete -= OnGlobeRotationComplete;
		globeScene.SetLeftGlobeRegion (CurrentRegionDesc);
		globeScene.OnGlobeLeftRotationComplete += OnGlobeRotationComplete;
	}

	private void OnGlobeRotationComplete()
	{
		// One-shot handler: it unsubscribes itself, so only a new step can show the mascot again.
		globeScene.OnGlobeLeftRotationComplete -= OnGlobeRotationComplete;
		Navigation.ShowMascot ();
	}

	private int CurrRegion
	{
		get
		{
			return _currRegion;
		}
		set
		{
			// Setting the index also saves the region to the player profile, so callers must keep
			// it between 0 and RegionCount - 1.
			_currRegion = value;
			PlayerProfileModel.Instance.SelectedRegion = PlayerProfileModel.Instance.GetRegionDesc (_currRegion).Region;
		}
	}
}

public class RegionDesc : MonoBehaviour
{
	public ProfileRegion Region;
	public string RegionName;
	public Sprite MascotIcon;
	public Vector2 OffsetPosition;
	public Vector3 ScreenLeftCoordinates;
	public Vector3 ScreenRightCoordinates;
}

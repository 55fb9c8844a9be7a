/*
 * Rotates one globe toward a chosen region and raises OnRotationComplete when it gets there. Init
 * must run first, because it stores the side, the pin setting and the region-to-pin map that
 * SetRegion and ShowPin rely on. SetRegion picks the start and end rotations and starts a tween.
 * Update then lerps the container's rotation each frame, snaps it to the end rotation on
 * completion and reveals that region's pin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RegionGlobeController : MonoBehaviour {

	public event Action OnRotationComplete;

	public enum GlobeSide { Left, Right };

	public RegionGlobeGlow Glow;
	
	public GameObject GlobeContainer;

	public GameObject AfricaPin;
	public GameObject AsiaPin;
	public GameObject EuropePin;
	public GameObject NorthAmericaPin;
	public GameObject SouthAmericaPin;
	public GameObject AntarcticaPin;
	public GameObject AustraliaPin;

	private GlobeSide side;

	/// <summary>
	/// Null until the first SetRegion call, which makes that call spin in from a computed start
	/// instead of the current rotation.
	/// </summary>
	private RegionDesc currRegion;

	private Dictionary<ProfileRegion, GameObject> pins;

	private BasicTween rotationTween;
	
	private Quaternion startRotation;
	private Quaternion endRotation;

	private bool showPins;

	public void Init(float worldScreenHeight, GlobeSide side, bool showPins)
	{
		this.side = side;

		this.showPins = showPins;

		Glow.Init(worldScreenHeight);

		pins = new Dictionary<ProfileRegion, GameObject>();
		pins.Add(ProfileRegion.Africa, AfricaPin);
		pins.Add(ProfileRegion.Asia, AsiaPin);
		pins.Add(ProfileRegion.Europe, EuropePin);
		pins.Add(ProfileRegion.NorthAmerica, NorthAmericaPin);
		pins.Add(ProfileRegion.SouthAmerica, SouthAmericaPin);
		pins.Add(ProfileRegion.Antarctica, AntarcticaPin);
		pins.Add(ProfileRegion.Australia, AustraliaPin);

		HidePins();
	}

	public void SetRegion(RegionDesc region)
	{
		HidePins();
		
		// The first region starts from the negated side coordinates, so the globe visibly spins
		// in. Later regions start from the current local rotation, so retargeting during a spin
		// continues from wherever the globe is.
		if(currRegion == null)
		{
			if(side == GlobeSide.Left)
			{
				startRotation = Quaternion.Euler(region.ScreenLeftCoordinates * -1f);

			}
			if(side == GlobeSide.Right)
			{	
				startRotation = Quaternion.Euler(region.ScreenRightCoordinates * -1f);
			}
		}
		else
		{
			startRotation = GlobeContainer.transform.localRotation;
		}
		
		if(side == GlobeSide.Left)
		{
			endRotation = Quaternion.Euler(region.ScreenLeftCoordinates);
		}
		if(side == GlobeSide.Right)
		{
			endRotation = Quaternion.Euler(region.ScreenRightCoordinates);
		}
		
		// The tween runs from 0 to 1 over 0.75 seconds with a quartic ease-out. Its value is the
		// lerp factor between the two rotations.
		rotationTween = new BasicTween(0f, 1f, 0.75f, Ease.QuartEaseOut, 0f);

		currRegion = region;

	}

	public void Update()
	{
		if(rotationTween != null)
		{
		
			// The lerp uses the tween value from before this frame's Update, so the rotation
			// trails the tween by one step until completion snaps it to the end rotation.
			Quaternion newRotation = Quaternion.Lerp(startRotation, endRotation, rotationTween.value);

			rotationTween.Update();

			if(rotationTween.IsComplete)
			{
				newRotation = endRotation;
				rotationTween = null;

				// The region must be one of the seven keys added in Init for the dictionary lookup
				// to succeed.
				ShowPin(currRegion.Region);

				if(OnRotationComplete != null) OnRotationComplete();
			}

			GlobeContainer.transform.localRotation = newRotation;
		}
	}

	private void HidePins()
	{
		foreach(GameObject pin in pins.Values)
		{
			pin.SetActive(false);
		}
	}

	private void ShowPin(ProfileRegion region)
	{
		if(!showPins) return;

		pins[region].SetActive(true);
	}
}

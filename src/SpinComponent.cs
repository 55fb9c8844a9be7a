/*
 * Spins a blade's SpinTransform at a rate set by its state and hit points, and turns three overlay
 * transforms from a loaded BladeSpinMotion prefab whose tint alpha follows that rate. Intialize
 * must run before Update because it loads the prefab and parents it under the blade's
 * WobbleTiltTransform. Update then turns the blade and the overlays and, while the blade is dying,
 * decays the factor that GetCurrentRotationSpeed reads.
 */
using UnityEngine;

public class SpinComponent
{
	private const float k_bladeSpinMotionRotationSpeed = 600f;

	private const float k_bladeSpinnerRotationSpeed = 600f;

	private const float k_maxRotationSpeed = 1500f;

	private const float k_minRotationSpeed = 800f;

	private SelroTor mBlade;

	/// <summary>
	/// These three speeds, in degrees per second, define the 0..1.5 scale returned by
	/// GetRotationSpeedValue.
	/// </summary>
	private float mMaxSpeed = 2000f;

	private float mMinSpeed = 600f;

	private float mOptimalSpeed = 1000f;

	private Vector3 mRotation;

	private float mDyingSpinSpeed = 0.1f;

	private Transform mBladeSpinMotionTransform;

	private Transform mBladeSpinner0;

	private Material mBladeSpinnerMaterial0;

	private Transform mBladeSpinner1;

	private Material mBladeSpinnerMaterial1;

	private Vector3 mBladeSpinMotionRotation = Vector3.zero;

	private Vector3 mBladeSpinnerRotation0 = Vector3.zero;

	private Vector3 mBladeSpinnerRotation1 = Vector3.zero;

	private float spinDirection = 1f;

	public void Intialize(SelroTor blade)
	{
		mBlade = blade;
		if (mBlade.Top.CounterSpin)
		{
			spinDirection = -1f;
		}
		else
		{
			spinDirection = 1f;
		}
		InitializeSpinMotionObject();
		Reset();
	}

	public void Reset()
	{
		mRotation = Vector3.zero;
		// Zero alpha hides the overlays until the next Update sets their tint again.
		if (mBladeSpinnerMaterial0 != null)
		{
			mBladeSpinnerMaterial0.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
		}
		if (mBladeSpinnerMaterial1 != null)
		{
			mBladeSpinnerMaterial1.SetColor("_TintColor", new Color(1f, 1f, 1f, 0f));
		}
		mDyingSpinSpeed = 0.1f;
	}

	public void Update(float dTime)
	{
		if (!(mBlade != null))
		{
			return;
		}
		float currentRotationSpeed = GetCurrentRotationSpeed();
		// Higher stability speeds up the visible spin: the rate is multiplied by 1 plus the tuning
		// multiplier times stability (0..1).
		mRotation.y += currentRotationSpeed * dTime * (1f + GameTuningValues.Instance.BladeSpinSpeedMultiplier * mBlade.StabilityComponent.GetStabilityValue());
		while (mRotation.y > 360f)
		{
			mRotation.y -= 360f;
		}
		Quaternion identity = Quaternion.identity;
		identity.eulerAngles = mRotation;
		mBlade.SpinTransform.localRotation = identity;
		UpdateSpinMotionObject(dTime);
		if (mBlade.IsDying)
		{
			// Starting from 0.1 and losing 0.001 per second, the dying rate of 1500*0.1 = 150
			// degrees per second reaches zero after 100 seconds.
			mDyingSpinSpeed -= dTime * 0.001f;
			if (mDyingSpinSpeed < 0f)
			{
				mDyingSpinSpeed = 0f;
			}
		}
	}

	public float GetRotationSpeedValue()
	{
		float currentRotationSpeed = GetCurrentRotationSpeed();
		// Piecewise map: below 600 scales to 0..0.5, 600..1000 to 0.5..1, and above 1000 to 1..1.5
		// at 2000; for example, 800 gives 0.5 + 200/400*0.5 = 0.75, and 1500 gives 1.25.
		if (currentRotationSpeed >= mOptimalSpeed)
		{
			return 1f + (currentRotationSpeed - mOptimalSpeed) / (mMaxSpeed - mOptimalSpeed) * 0.5f;
		}
		if (currentRotationSpeed < mMinSpeed)
		{
			return currentRotationSpeed / mMinSpeed * 0.5f;
		}
		return 0.5f + (currentRotationSpeed - mMinSpeed) / (mOptimalSpeed - mMinSpeed) * 0.5f;
	}

	public float GetRotationSpeedInDegreesPerSecond()
	{
		return GetCurrentRotationSpeed();
	}

	private void InitializeSpinMotionObject()
	{
		mBladeSpinMotionTransform = (Object.Instantiate(Resources.Load("VFX/Models/BladeSpinMotion")) as GameObject).transform;
		mBladeSpinMotionTransform.parent = mBlade.WobbleTiltTransform;
		mBladeSpinMotionTransform.localPosition = new Vector3(0f, 0f, 0f);
		mBladeSpinMotionTransform.localRotation = Quaternion.identity;
		GameObject gameObject = mBladeSpinMotionTransform.GetChild(0).gameObject;
		mBladeSpinner0 = gameObject.transform;
		// The prefab must have two children, each with a MeshRenderer on its first child; reading
		// .material gives each renderer its own material instance, so tint changes affect only
		// this blade.
		mBladeSpinnerMaterial0 = gameObject.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
		gameObject = mBladeSpinMotionTransform.GetChild(1).gameObject;
		mBladeSpinner1 = gameObject.transform;
		mBladeSpinnerMaterial1 = gameObject.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
	}

	private void UpdateSpinMotionObject(float dTime)
	{
		float num = ((!mBlade.Top.CounterSpin) ? 1f : (-1f));
		mBladeSpinnerRotation0.y += 600f * dTime;
		while (mBladeSpinnerRotation0.y >= 360f)
		{
			mBladeSpinnerRotation0.y -= 360f;
		}
		Quaternion identity = Quaternion.identity;
		// Negating all Euler angles mirrors the turn for counter-spinning tops.
		identity.eulerAngles = mBladeSpinnerRotation0 * num;
		mBladeSpinner0.localRotation = identity;
		// Alpha is a quarter of the speed value, so 0.75 gives 0.1875, and the whole color, RGB
		// included, is scaled by the timing multiplier.
		mBladeSpinnerMaterial0.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.25f * GetRotationSpeedValue()) * TimingManager.Instance.GetMultiplier());
		// The second spinner and the outer object turn 10% faster, at 660 degrees per second.
		mBladeSpinnerRotation1.y += 600f * dTime * 1.1f;
		while (mBladeSpinnerRotation1.y >= 360f)
		{
			mBladeSpinnerRotation1.y -= 360f;
		}
		identity = Quaternion.identity;
		identity.eulerAngles = mBladeSpinnerRotation1 * num;
		mBladeSpinner1.localRotation = identity;
		mBladeSpinnerMaterial1.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.25f * GetRotationSpeedValue()) * TimingManager.Instance.GetMultiplier());
		mBladeSpinMotionRotation.y += 600f * dTime * 1.1f;
		while (mBladeSpinMotionRotation.y >= 360f)
		{
			mBladeSpinMotionRotation.y -= 360f;
		}
		identity = Quaternion.identity;
		identity.eulerAngles = mBladeSpinMotionRotation * num;
		mBladeSpinMotionTransform.localRotation = identity;
	}

	private float GetCurrentRotationSpeed()
	{
		if (mBlade.GetState() == SelroTor.SelroTorState.EXHIBIT)
		{
			return 112.50001f * spinDirection;
		}
		if (!mBlade.IsDying)
		{
			// Full hit points (clamped to 0..1) give 1500 degrees per second, and zero gives 800.
			return Mathf.Lerp(800f, 1500f, Mathf.Clamp01(mBlade.Attributes.GetHitPoints()));
		}
		return 1500f * mDyingSpinSpeed;
	}
}

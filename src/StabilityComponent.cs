/*
 * Keeps a 0..1 stability value that recovers or drains over time and drops on impacts, and turns
 * it into a wobble. The tilt about X on WobbleTiltTransform is (1 - stability) times the maximum
 * angle, and WobbleSpinTransform precesses in proportion to the blade's spin speed. OverrideWobble
 * replaces both with fixed values and pauses stability changes.
 */
using UnityEngine;

public class StabilityComponent
{
	private SelroTor mBlade;

	private float mMaxWobbleAngle = 60f;

	private float mSpinRatio = -1f;

	private float mCurrentStability = 1f;

	private Vector3 mRotation;

	private float mWobbleOverride;

	private float mSpinOverride;

	private bool mWobbleOverrideEnabled;

	public void Intialize(SelroTor blade)
	{
		mBlade = blade;
	}

	public void Reset()
	{
		mRotation = Vector3.zero;
		mCurrentStability = 1f;
	}

	public void InitializeGometryBasedValues(float bladeRadius, float bladeHeight)
	{
		// Both arguments are ignored; these values replace the defaults of 60 and -1.
		mMaxWobbleAngle = 45f;
		mSpinRatio = -0.7f;
	}

	public void Update(float dTime)
	{
		if (!(mBlade != null))
		{
			return;
		}
		if (mWobbleOverrideEnabled)
		{
			mRotation.y += mSpinOverride * mSpinRatio * mBlade.SpinComponent.GetRotationSpeedInDegreesPerSecond() * dTime;
			while (mRotation.y > 360f)
			{
				mRotation.y -= 360f;
			}
			Quaternion identity = Quaternion.identity;
			identity.eulerAngles = mRotation;
			mBlade.WobbleSpinTransform.localRotation = identity;
			Quaternion identity2 = Quaternion.identity;
			identity2.eulerAngles = new Vector3(mWobbleOverride, 0f, 0f);
			mBlade.WobbleTiltTransform.localRotation = identity2;
			return;
		}
		if (!mBlade.IsDying)
		{
			float hitPoints = mBlade.Attributes.GetHitPoints();
			// Recovers by Weight*(hitPoints - 0.15) per second, so below 0.15 hit points stability
			// drains instead.
			mCurrentStability += dTime * (float)mBlade.Attributes.Weight * (hitPoints - 0.15f);
		}
		else
		{
			// A dying blade goes from full to zero stability in 2 seconds.
			mCurrentStability -= dTime * 0.5f;
		}
		mCurrentStability = Mathf.Clamp(mCurrentStability, 0f, 1f);
		mRotation.y += mSpinRatio * (1f - mCurrentStability) * mBlade.SpinComponent.GetRotationSpeedInDegreesPerSecond() * dTime;
		while (mRotation.y > 360f)
		{
			mRotation.y -= 360f;
		}
		Quaternion identity3 = Quaternion.identity;
		identity3.eulerAngles = mRotation;
		mBlade.WobbleSpinTransform.localRotation = identity3;
		Quaternion identity4 = Quaternion.identity;
		identity4.eulerAngles = new Vector3((1f - mCurrentStability) * mMaxWobbleAngle, 0f, 0f);
		mBlade.WobbleTiltTransform.localRotation = identity4;
	}

	public void HandleImpact(float strength)
	{
		// Resistance grows with weight and with hit points up to 0.4; at weight 1 and full hit
		// points it is 0.5, so strength 0.4 removes 0.2.
		float num = (float)mBlade.Attributes.Weight * 0.5f * Mathf.Min((mBlade.Attributes.GetHitPoints() + 0.1f) * 2f, 1f);
		mCurrentStability -= (1f - num) * strength;
		mCurrentStability = Mathf.Clamp(mCurrentStability, 0f, 1f);
	}

	public float GetStabilityValue()
	{
		return mCurrentStability;
	}

	public void ResetStability()
	{
		mCurrentStability = 1f;
	}

	public void OverrideWobble(bool enableOverride, float wobbleValue, float spinValue)
	{
		mWobbleOverrideEnabled = enableOverride;
		mWobbleOverride = wobbleValue;
		mSpinOverride = spinValue;
	}
}

/*
 * Plays and positions the visual effects, ground trail and contact sparks of one SelroTor by
 * parenting them to the blade's emitter transforms. Initialize stores the blade, shows the sparks
 * and plays every effect listed on its Top, Middle and Bottom parts, placing each under the
 * emitter named by the effect's Location. InitializeGemetryBasedValues sets the fixed emitter
 * offsets from height and radius. Update, called each frame, re-aims the camera-facing, spark,
 * front and opponent emitters and starts the tip trail once. Destroy tears everything down, and
 * Reset runs Destroy and then rebuilds, so Initialize must come first because it creates mEffects
 * and sets mBlade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class EffectComponent
{
	/// <summary>
	/// Distance, in the center emitter's local units, from the half-height point toward the camera
	/// at which the CenterInFront emitter is placed.
	/// </summary>
	private const float kCenterInFrontDist = 1.0f;
	
	private SelroTor mBlade;
	/// <summary>
	/// Effects placed with manageEffect true; Destroy kills and clears them all, and RemoveEffect
	/// kills one.
	/// </summary>
	private List<Effect> mEffects;
	/// <summary>
	/// Height and radius stay at these defaults until InitializeGemetryBasedValues runs; Update
	/// reads both to place the CenterInFront and Front emitters.
	/// </summary>
	private float mHeight = 1.0f;
	private float mRadius = 0.5f;
	private GameObject mContactSparks = null;
	/// <summary>
	/// Set once the tip trail exists, so Update creates it only once; Initialize and Reset clear it
	/// so a new trail is made.
	/// </summary>
	private bool mTrailAdded = false;	
	/// <summary>
	/// -1 means there is no tip sound cue for Destroy to stop.
	/// </summary>
	private int mTipSoundId = -1;
	private AudioSource mTipAudioSource = null;

	public void Initialize(SelroTor blade)
	{
		mBlade = blade;

		mEffects = new List<Effect>();

		mTipAudioSource = blade.gameObject.GetComponent<AudioSource>();

		mContactSparks = blade.ContactSparks;
		SetContactSparksActive(true);

		AddEffects();
	
		mTrailAdded = false;
	}

	/// <summary>
	/// Parts are read in the order top, middle, bottom; a null or empty Effects array is skipped,
	/// and every effect is managed so Destroy kills it.
	/// </summary>
	private void AddEffects()
	{
		if (mBlade.Top.Effects != null && mBlade.Top.Effects.Length > 0)
		{
			for (int i = 0; i < mBlade.Top.Effects.Length; i++)
			{
				AddEffect(mBlade.Top.Effects[i], true);
			}
		}
		if (mBlade.Middle.Effects != null && mBlade.Middle.Effects.Length > 0)
		{
			for (int i = 0; i < mBlade.Middle.Effects.Length; i++)
			{
				AddEffect(mBlade.Middle.Effects[i], true);
			}
		}
		if (mBlade.Bottom.Effects != null && mBlade.Bottom.Effects.Length > 0)
		{
			for (int i = 0; i < mBlade.Bottom.Effects.Length; i++)
			{
				AddEffect(mBlade.Bottom.Effects[i], true);
			}
		}
	}

	/// <summary>
	/// Tip and floor emitters sit at the blade origin, center at half height and top at full
	/// height; with height 0.25 the center emitter goes to y 0.125 and the top emitter to y 0.25.
	/// Only the CenterInFront rotation is reset because Update recomputes its position every frame.
	/// </summary>
	public void InitializeGemetryBasedValues(float height, float radius)
	{
		mHeight = height;
		mRadius = radius;

		mBlade.TipEmitter.localPosition = Vector3.zero;
		mBlade.TipEmitter.localRotation = Quaternion.identity;

		mBlade.FloorEmitter.localPosition = Vector3.zero;
		mBlade.FloorEmitter.localRotation = Quaternion.identity;

		mBlade.CenterEmitter.localPosition = new Vector3(0.0f, mHeight * 0.5f, 0.0f);
		mBlade.CenterEmitter.localRotation = Quaternion.identity;

		mBlade.TopEmitter.localPosition = new Vector3(0.0f, mHeight, 0.0f );
		mBlade.TopEmitter.localRotation = Quaternion.identity;

		mBlade.CenterInFrontEmitter.localRotation = Quaternion.identity;
	}

	public void Destroy()
	{
		// Every managed effect is killed, then the list is cleared so none are tracked afterward.
		for (int i = mEffects.Count, j = 0; j < i; j++)
		{
			mEffects[j].Kill();
		}

		mEffects.Clear();

		// These calls also remove effects placed with manageEffect false, which were parented to
		// the emitters but never listed in mEffects.
		EffectManager.Instance.KillAttachedEffects(mBlade.TipEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.CenterEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.TopEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.CenterInFrontEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.SparkEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.FrontEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.OpponentEmitter);
		EffectManager.Instance.KillAttachedEffects(mBlade.FloorEmitter);

		// Removes the tip trail; Reset clears mTrailAdded so that Update builds a new one.
		TrailManager.Instance.DestroyEmitter(mBlade.TipEmitter);

		if (mTipSoundId != -1)
		{
			AudioManager.Instance.StopCue(mTipSoundId);
			mTipSoundId = -1;
		}

		SetContactSparksActive(false);
	}

	/// <summary>
	/// Destroy hides the sparks, so they are shown again before the effects are re-added.
	/// </summary>
	public void Reset()
	{
		Destroy();

		mTrailAdded = false;

		SetContactSparksActive(true);

		AddEffects();
	}

	public void Update(float dTime)
	{
		Vector3 camPos = Vector3.zero;
		Vector3 camAtPos = Vector3.zero;

		CameraManager.Instance.GetCameraPosAndAtDir(ref camPos, ref camAtPos);

		// Unit vector from the center emitter toward the camera, expressed in the center emitter's
		// local frame. With height 0.25 and the camera straight along local +z, the CenterInFront
		// emitter lands at (0, 0.125, 1).
		Vector3 centerInFrontEmitterVec = camPos - mBlade.CenterEmitter.position;

		centerInFrontEmitterVec.Normalize();
		centerInFrontEmitterVec = mBlade.CenterEmitter.InverseTransformDirection(centerInFrontEmitterVec);

		mBlade.CenterInFrontEmitter.localPosition = new Vector3(0.0f, mHeight * 0.5f, 0.0f) + centerInFrontEmitterVec * kCenterInFrontDist;

		Vector3 sparkEmitterVec = new Vector3(0, 1, 0);
		// Reversed, normalized velocity. The spark emitter's up axis turns 75% of the way from
		// world up toward it, so sparks trail behind the movement. At zero velocity the normalized
		// vector is zero, the lerp gives 0.25 × up, and the rotation stays at identity.
		Vector3 velocityVec = mBlade.MoveComponent.GetVelocity() * -1.0f;
		velocityVec.Normalize();
		mBlade.SparkEmitter.rotation = Quaternion.FromToRotation(sparkEmitterVec, Vector3.Lerp(sparkEmitterVec, velocityVec, 0.75f));

		// The Front emitter sits at the radius along the horizontal effect direction, at half
		// height, facing that direction. For a direction of (1,0,0), radius 0.5 and height 1, it
		// sits at (0.5, 0.5, 0).
		Vector3 effectorFacing = mBlade.MoveComponent.GetEffectVelocity().normalized;
	    Quaternion rotation;
	    rotation = new Quaternion();
        rotation.SetLookRotation(effectorFacing);

		mBlade.FrontEmitter.localPosition = new Vector3(effectorFacing.x * mRadius, mHeight * 0.5f, effectorFacing.z * mRadius);
		mBlade.FrontEmitter.localRotation = rotation;

	    // Aims the Opponent emitter's world rotation at the other blade; with no other blade it
	    // keeps its last rotation.
	    SelroTor otherBlade = BladeManager.Instance.GetOtherBlade(mBlade);
        if (otherBlade != null)
        {
            rotation.SetLookRotation((otherBlade.transform.position - mBlade.transform.position).normalized);
            mBlade.OpponentEmitter.rotation = rotation;
        }

		// The trail starts on the first frame the blade is on the ground, colored from the bottom
		// part with alpha forced to 1.
		if (!mTrailAdded && mBlade.MoveComponent.IsOnGround())
		{
			Color mainColor = mBlade.Bottom.GetMainColor();
			Color reflectColor = mBlade.Bottom.GetReflectColor();
			TrailManager.Instance.CreateEmitter(mBlade.TipEmitter
				, new Vector3(0, 0, 0)
				, 0.04f
				, 0.650f
				, false
				, new Color(mainColor.r, mainColor.g, mainColor.b, 1.0f)
				, new Color(reflectColor.r, reflectColor.g, reflectColor.b, 1.0f));
			mTrailAdded = true;
		}
	}

	public Effect AddEffect(Effect prefab, bool manageEffect)
	{
		return PlaceEffect(EffectManager.Instance.PlayEffect(prefab), manageEffect);
	}

	public Effect AddEffect(string effectName, bool manageEffect)
	{
		return PlaceEffect(EffectManager.Instance.PlayEffect(effectName), manageEffect);
	}

	/// <summary>
	/// WORLD leaves the effect where PlayEffect put it, and unknown locations fall back to the
	/// center emitter. SetParent with false keeps the effect's local offsets, so they apply
	/// relative to the emitter.
	/// </summary>
	private Effect PlaceEffect(Effect newEffect, bool manageEffect)
	{
		switch(newEffect.Location)
		{
			case Effect.EffectLocation.WORLD:
			break;
			case Effect.EffectLocation.TIP:
			newEffect.transform.SetParent(mBlade.TipEmitter, false);
			break;
			case Effect.EffectLocation.CENTER:
			newEffect.transform.SetParent(mBlade.CenterEmitter, false);
			break;
			case Effect.EffectLocation.TOP:
			newEffect.transform.SetParent(mBlade.TopEmitter, false);
			break;
			case Effect.EffectLocation.CENTERINFRONT:
			newEffect.transform.SetParent(mBlade.CenterInFrontEmitter, false);
			break;
			case Effect.EffectLocation.SPARK:
			newEffect.transform.SetParent(mBlade.SparkEmitter, false);
			break;
			case Effect.EffectLocation.FRONT:
			newEffect.transform.SetParent(mBlade.FrontEmitter, false);
			break;
			case Effect.EffectLocation.OPPONENT:
			newEffect.transform.SetParent(mBlade.OpponentEmitter, false);
			break;
			case Effect.EffectLocation.FLOOR:
			newEffect.transform.SetParent(mBlade.FloorEmitter, false);
			break;
			default:
			newEffect.transform.SetParent(mBlade.CenterEmitter, false);
			break;
		}

		if(manageEffect)
		{
			mEffects.Add(newEffect);
		}

		return newEffect;
	}

	/// <summary>
	/// Kills and removes only the first matching managed effect; an effect that is not in mEffects
	/// is not killed.
	/// </summary>
	public void RemoveEffect(Effect effect)
	{
		for(int i = mEffects.Count, j = 0; j < i; j++)
		{
			if(mEffects[j] == effect)
			{
				mEffects[j].Kill();
				mEffects.Remove(effect);
				return;
			}
		}
	}

	/// <summary>
	/// Does nothing until Update has created the trail.
	/// </summary>
	public void CleanTrail()
	{
		if(mTrailAdded)
		{
			TrailManager.Instance.CleanEmitter(mBlade.TipEmitter);
			TrailManager.Instance.CleanEmitter(mBlade.CenterEmitter);
		}
	}

	public void PauseSound(bool pause)
	{
		if (pause) 
		{
			mTipAudioSource.Pause ();
		}
		else 
		{
			mTipAudioSource.UnPause ();
		}
	}

	public void SetContactSparksActive(bool active)
	{
		mContactSparks.SetActive(active);
	}
}

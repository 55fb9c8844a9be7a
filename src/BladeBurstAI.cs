/*
 * Runs a timed blade-burst sequence between two blades. Start slows time and sets up an orbit
 * camera and the blades' movement, then Update advances a three-stage timer that plays burst
 * effects, explodes the blades and returns false when done. Stop releases the time change and the
 * blade references.
 */
using UnityEngine;

public class BladeBurstAI : BaseAI
{
	#region Constants

	const float kSlowMotionStartTime = 0.2f;
	const float kEffectStartTime = 0.5f;
	const float kExplodeTime = 3.0f;

	#endregion

	#region Members

	int mState;
	float mTime;

	TimingManager.Token mSlowMotionToken;

	Transform mTransform;

	#endregion

	#region BaseAI Methods

	public override void Start(SelroTor blade1, SelroTor blade2)
	{
		if (mTransform == null)
		{
			// The camera anchor is created on the first Start only and reused by later runs; it is
			// moved onto blade2 each time.
			mTransform = new GameObject("OrbitCamTransform").transform;
		}

		mBlade1 = blade1;
		mBlade2 = blade2;

		mState = 0;
		mTime = 0.0f;

		mSlowMotionToken = TimingManager.Instance.ModifyTime(0.4f, kSlowMotionStartTime);
		
		mTransform.position = mBlade2.transform.position;

		Vector3 cameraPos = Vector3.zero;
		Vector3 cameraDir = Vector3.forward;
		CameraManager.Instance.GetCameraPosAndAtDir(ref cameraPos, ref cameraDir);

		Vector3 cameraToBlade1 = Vector3.Normalize(mTransform.position - cameraPos);

		CameraManager.Instance.SetCamera(BaseCamera.CameraType.ORBIT, mTransform, null,
			3.0f,
			new Vector3(-1.0f, 1.5f, 0.25f),
			new Vector3(0.1f, 0.3f, 0.05f));

		// Blade1 circles blade2 only while its hit points exceed 0.2; the radius is wider when
		// blade2 is itself exploding.
		if (mBlade1.Attributes.GetHitPoints() > 0.2f)
		{
			CircleMovement move = (CircleMovement)mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
			move.SetTargetPos(mBlade2.transform.position);
			if (mBlade2.IsExploding)
			{
				move.SetRadius(1.25f);
			}
			else
			{
				move.SetRadius(0.75f);
			}
		}
		else
		{
			mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
		}

		mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.MAINTAINPOSITION);
	}

	public override void Stop(bool earlyStop)
	{
		mBlade1 = null;
		mBlade2 = null;

		// The token is disposed and cleared, so a second Stop leaves time untouched.
		if (mSlowMotionToken != null)
		{
			mSlowMotionToken.Dispose();
			mSlowMotionToken = null;
		}
	}

	/// <summary>
	/// Returns true while the sequence runs; stages last 0.2, 0.5 and 3.0 seconds of accumulated
	/// dTime, so false comes after about 3.7 seconds.
	/// </summary>
	public override bool Update(float dTime)
	{
		mTime += dTime;
		switch (mState)
		{
			case 0:
				if (mTime >= kSlowMotionStartTime)
				{
					if (!BattleSimulator.Instance.IsActive()) // No effects when simulating
					{
						if (mBlade1.IsExploding)
						{
							EffectManager.Instance.PlayEffect("VFX/Materials/burst", mBlade1.transform.position);
							AudioManager.Instance.PlayCue("Audio/Cues/BladeBurst", 0, mBlade1.gameObject);
						}
						if (mBlade2.IsExploding)
						{
							EffectManager.Instance.PlayEffect("VFX/Materials/burst", mBlade2.transform.position);
							AudioManager.Instance.PlayCue("Audio/Cues/BladeBurst", 0, mBlade2.gameObject);
						}
					}

					// Subtracting rather than zeroing keeps the overshoot: an mTime of 0.25 here
					// enters stage 1 already at 0.05.
					mTime -= kSlowMotionStartTime;
					mState = 1;
				}
				break;

			case 1:
				if (mTime >= kEffectStartTime)
				{
					// Explosions still happen when simulating; only the stage-0 burst effects are
					// skipped.
					if (mBlade1.IsExploding)
					{
						mBlade1.Explode();
						AudioManager.Instance.PlayCue("Audio/Cues/BladeExplode", 0, mBlade1.gameObject);
					}
					if (mBlade2.IsExploding)
					{
						mBlade2.Explode();
						AudioManager.Instance.PlayCue("Audio/Cues/BladeExplode", 0, mBlade2.gameObject);
					}

					CameraManager.Instance.PlayLightFlash(Color.white, 3.0f, 0.5f);

					mTime -= kEffectStartTime;
					mState = 2;
				}
				break;

			case 2:
				if (mTime >= kExplodeTime)
				{
					return false;
				}
				break;

			default:
				break;

		}

		return true;
	}

	#endregion
	
}

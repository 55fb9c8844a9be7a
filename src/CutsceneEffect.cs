using UnityEngine;

/// <summary>
/// An effect that exists until the time elapsed is greater than the
/// MaxTime parameter.
/// </summary>
public class CutsceneEffect : Effect {

	public float	MaxTime;
	private float	mStartTime;
	private bool	mTimeUp;

	/// <summary>
	/// Start the tracking of the time since spawning.
	/// </summary>
	protected override void OnInitialized(){
		base.OnInitialized();
		
		mStartTime = Time.time;
		mTimeUp = false;
	}

	/// <summary>
	/// Check to see if the time is up.
	/// </summary>
	protected override void OnUpdate(){
		base.OnUpdate();
		
		// A zero start time marks an effect that was killed and not yet re-initialized. A MaxTime
		// of 0 or less means it never times out.
		if ( MaxTime > 0 && mStartTime > 0 ) {
			float curTime = Time.time;
			float dt = curTime - mStartTime;
			
			if ( dt > MaxTime ) {
				mTimeUp = true;
			}
		}
	}

	/// <summary>
	/// Reset the effect so it's safe to make alive again.
	/// </summary>
	protected override void OnKilled(){
		base.OnKilled();
		
		// These fields are cleared so that a pooled effect does not expire at once when reused.
		mStartTime = 0;
		mTimeUp = false;
	}

	/// <summary>
	/// Determines whether this instance is alive.
	/// </summary>
	/// <returns><c>true</c> if this instance is alive; otherwise, <c>false</c>.</returns>
	public override bool IsAlive() {
		bool alive = base.IsAlive();
		return alive && !mTimeUp;
	}
}

/*
 * Drives the blade room's layout from BladeRoomModel state. The constructor subscribes to the
 * model's "change" event, and each change to "chooseBlade" or "modifyBlade" starts a 0.75-second
 * tween of the environment's local z toward 0 or modifyEnvironmentZ. The owner must call Update
 * every frame; it advances the active tween and also eases the blade's y, z and x rotation toward
 * the targets for the current state. Exit removes the subscriptions and stops tweening.
 */
using UnityEngine;
using UnityEngine.Events;

public class BladeRoomEnvironmentController 
{

	private Transform environmentTransform;
	private Transform bladeTransform;

	private BladeRoomModel model;
	private BasicTween environmentTween;

	private bool _tweening = false;

	private float modifyEnvironmentZ = -0.75f;
	private float modifyBladeY = 0.26f;
	private float modifyBladeZ = -0.94f;
	private float modifyBladeRotationX = 15;
	private float chooseBladeY = 0.15f;
	private float chooseBladeZ = -0.55f;
	private float chooseBladeRotationX = 10;

	private static EaseFuntion quintEaseIn = delegate (float t,float b,float c,float d) {
		return c * (t /= d) * t * t * t * t + b;
	};

	private static EaseFuntion quintEaseOut = delegate (float t,float b,float c,float d) {
		return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
	};

	public BladeRoomEnvironmentController (Transform environmentTransform, Transform bladeTransform) 
	{
		this.environmentTransform = environmentTransform;
		this.bladeTransform = bladeTransform;

		this.model = BladeRoomModel.Instance;

		this.model.AddEventListener ("change", onModelChange);
	}

	/// <summary>
	/// States other than these two are ignored, leaving any running tween and the environment where
	/// they are.
	/// </summary>
	private void onModelChange () 
	{

		switch (this.model.State) 
		{

			case "chooseBlade":
			{
				// transition between these states

				// environment
				this.environmentTween = new BasicTween(environmentTransform.localPosition.z, 0f, 0.75f, Ease.ExpoEaseOut);
				// Writes the tween's current value right away, before Update first runs.
				environmentTransform.localPosition = new Vector3( environmentTransform.localPosition.x, environmentTransform.localPosition.y, environmentTween.value);

				environmentTween.AddEventListener ("complete", onTweenComplete);

				this._tweening = true;

				break;
			}


			case "modifyBlade":
			{
				// transition between these states

				// environment
				this.environmentTween = new BasicTween(environmentTransform.localPosition.z, this.modifyEnvironmentZ, 0.75f, Ease.ExpoEaseOut);
				environmentTransform.localPosition = new Vector3( environmentTransform.localPosition.x, environmentTransform.localPosition.y, environmentTween.value);

				environmentTween.AddEventListener ("complete", onTweenComplete);

				this._tweening = true;

				break;
			}

		}

	}

	public void Update () 
	{

		if (this._tweening) 
		{
			float val = this.environmentTween.Update();
			environmentTransform.localPosition = new Vector3( environmentTransform.localPosition.x, environmentTransform.localPosition.y, val);

		}


		// Targets default to the choose-blade pose; any state other than modifyBlade, not only
		// chooseBlade, uses them.
		float tBladeY = chooseBladeY;
		float tBladeZ = chooseBladeZ;
		float tBladeRotationX = chooseBladeRotationX;

		float ease = 0.2f;

		// blade ease!
		if (this.model.State == "modifyBlade") 
		{
			tBladeY = modifyBladeY;
			tBladeZ = modifyBladeZ;
			tBladeRotationX = modifyBladeRotationX;
		}

		// Each call closes 20% of the remaining gap, so the speed depends on how often Update
		// runs: going from y 0.15 toward 0.26, the first call moves to 0.172 and the next to
		// 0.1896.
		this.BladeY += (tBladeY - this.BladeY) * ease;
		this.BladeZ += (tBladeZ - this.BladeZ) * ease;
		this.BladeRotationX += (tBladeRotationX - this.BladeRotationX) * ease;


	}

	private float BladeY 
	{
		get 
		{
			return this.bladeTransform.localPosition.y;
		}
		set 
		{
			this.bladeTransform.localPosition = new Vector3 (this.bladeTransform.localPosition.x, value, this.bladeTransform.localPosition.z);
		}
	}

	private float BladeZ {
		get 
		{
			return this.bladeTransform.localPosition.z;
		}
		set 
		{
			this.bladeTransform.localPosition = new Vector3 (this.bladeTransform.localPosition.x, this.bladeTransform.localPosition.y, value);
		}
	}

	private float BladeRotationX 
	{
		get 
		{
			return this.bladeTransform.localEulerAngles.x;
		}
		set 
		{
			// Replaces the whole euler rotation, so any y or z rotation on the blade is reset to
			// 0.
			this.bladeTransform.localEulerAngles = new Vector3 (value, 0, 0);

		}
	}

	public void Exit () 
	{
		this.model.RemoveEventListener ("change", onModelChange);

		// environmentTween stays null until the first handled state change, hence the check.
		if (this.environmentTween != null) 
		{
			this.environmentTween.RemoveEventListener ("complete", onTweenComplete);
		}

		this._tweening = false;
	}

	/// <summary>
	/// Unsubscribes itself and stops Update from reading the finished tween; the last written z
	/// remains in place.
	/// </summary>
	private void onTweenComplete () 
	{
		this.environmentTween.RemoveEventListener ("complete", onTweenComplete);
		this._tweening = false;
	}

}

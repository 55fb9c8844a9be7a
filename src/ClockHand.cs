/*
 * Turns the object a quarter turn about Z on each Tick, cycling through 0, -90, -180 and -270
 * degrees and animating each step from the previous angle over half a second with a bouncy ease.
 */
using UnityEngine;

public class ClockHand : MonoBehaviour 
{
	private int rotationPosition = 0;

	public void Tick()
	{
		float rot = GetRotation (rotationPosition);

		int prev = rotationPosition - 1;
		float prevRot = GetRotation (prev);

		// At position 0 the animation starts from 90, the same angle as -270.
		if (prev < 0) 
		{
			prevRot = 90.0f;
		}

		this.gameObject.AnimateRotationTo (new Vector3 (0.0f, 0.0f, rot), 0.5f, EaseMode.Out, EaseType.Bouncy, new Vector3(0.0f, 0.0f, prevRot));

		rotationPosition++;
		if (rotationPosition == 4) 
		{
			rotationPosition = 0;
		}
	}

	private float GetRotation(int rot)
	{
		float rotation = 0.0f;

		switch (rot) 
		{
		case 0:
			rotation = 0.0f;
			break;
		case 1:
			rotation = -90.0f;
			break;
		case 2:
			rotation = -180.0f;
			break;
		case 3:
			rotation = -270.0f;
			break;
		}

		return rotation;
	}

}

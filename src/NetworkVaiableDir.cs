/*
 * Keeps a networked Vector3 through the frame history of NetworkVariableBase, treating it as a
 * direction with a length. Interpolation, smoothing toward interpolated values and corrections all
 * handle the unit direction and the magnitude separately. Corrections only turn the direction and
 * keep the target's length. Every method that needs a frame first pops one from the base class's
 * mUnusedFrames list and allocates a new Frame only when that list is empty.
 */
using UnityEngine;

public class NetworkVaiableDir : NetworkVariableBase 
{
	public class Frame : NetworkVariableBase.BaseFrame
	{
		public Vector3 mValue;
	}

	private Vector3 mValue;
	
	/// <summary>
	/// Fraction passed to LerpValue on each GetCorrectedValue call, so 0.1 moves the current value
	/// a tenth of the way toward the interpolated frame.
	/// </summary>
	private float mCorrectionRate;

	public NetworkVaiableDir( float correctionRate )
	{
		mCorrectionRate = correctionRate;
	}

	public Vector3 GetCorrectedValue(Vector3 currentValue, int frameNum)
	{
		Frame frame = (Frame) GetInterpolatedFrame(frameNum);
		if (frame != null)
		{
			return LerpValue(currentValue, frame.mValue, mCorrectionRate);
		}
		else
		{
			// With no frame for this frame number, the caller's value is returned unchanged.
			return currentValue;
		}
	}

	public Vector3 GetValue( int frameNum)
	{
		Frame frame = (Frame)GetInterpolatedFrame(frameNum);
		if (frame != null)
		{
			return frame.mValue;
		}
		else
		{
			return Vector3.zero;
		}
	}

	public void SetValue(Vector3 value, int frameNum)
	{
		Frame frame;
		if (mUnusedFrames != null)
		{
			// Pops the head of the reuse list, which is linked through mOlder.
			frame = (Frame)mUnusedFrames;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			frame = new Frame();
		}

		frame.mValue = value;
		AddLocalFrame(frame, frameNum);

	}

	public override void CreateInterpolatedFrame(ref NetworkVariableBase.BaseFrame result, NetworkVariableBase.BaseFrame frameOne, NetworkVariableBase.BaseFrame frameTwo, float amount)
	{
		if (result == null)
		{
			if (mUnusedFrames != null)
			{
				result = (Frame)mUnusedFrames;
				mUnusedFrames = mUnusedFrames.mOlder;
			}
			else
			{
				result = new Frame();
			}
		}

		((Frame)result).mValue = LerpValue(((Frame)frameOne).mValue, ((Frame)frameTwo).mValue, amount);
	}

	public override NetworkVariableBase.BaseFrame CreateCorrectionFrame(NetworkVariableBase.BaseFrame incorrect, NetworkVariableBase.BaseFrame correct)
	{
		Frame correction;

		if (mUnusedFrames != null)
		{
			correction = (Frame)mUnusedFrames;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			correction = new Frame();
		}

		// Want to keep the magnitudes the same for this method, so we just do the calc with normalized vectors
		Vector3 cV = ((Frame)correct).mValue.normalized;
		Vector3 iV = ((Frame)incorrect).mValue.normalized;

		// Just use simple difference for this type
		correction.mValue = cV - iV;

		return correction;
	}

	public override void ApplyCorrection(NetworkVariableBase.BaseFrame target, NetworkVariableBase.BaseFrame correction)
	{
		Vector3 tV = ((Frame)target).mValue;
		Vector3 cV = ((Frame)correction).mValue;

		// The target is scaled to unit length, the direction difference is added, and the sum is
		// renormalized and rescaled to the saved length. For example, target (2,0,0) with
		// correction (-1,1,0) gives (1,0,0)+(-1,1,0)=(0,1,0), which becomes (0,2,0). Lengths at or
		// below 0.0001 are not divided, which avoids dividing by zero.
		float magSave = tV.magnitude;
		if (magSave > 0.0001f)
		{
			float invMag = 1/magSave;
			tV *= invMag;
		}


		tV += cV;
		tV.Normalize();
		tV *= magSave;
		((Frame)target).mValue = tV;
	}

	public override void WriteData(byte[] data, ref int offset, int frameNum)
	{
		// Search for an equivalent frame
		Frame frame = (Frame)GetFrame(frameNum);
		if ( frame != null )
		{
			NetworkMessageBase.WriteVector3( frame.mValue, data, ref offset );
		}
		else
		{
			// When no frame matches frameNum, the newest frame's value is written instead.
			NetworkMessageBase.WriteVector3( ((Frame)mNewestFrame).mValue, data, ref offset );
		}
	}

	public override NetworkVariableBase.BaseFrame ReadData(int frameNumber, byte[] data, ref int offset)
	{
		Frame frame;
		if (mUnusedFrames != null)
		{
			frame = (Frame)mUnusedFrames;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			frame = new Frame();
		}
		frame.mFrameNumber = frameNumber;

		frame.mValue = NetworkMessageBase.ReadVector3(data, ref offset);

		return frame;
	}


	public override int GetDataSize()
	{
		// One float for each of the x, y and z components.
		return NetworkMessageBase.FloatSize()*3;
	}

	/// <summary>
	/// For v0=(2,0,0), v1=(0,4,0) and t=0.5, the units blend to (0.5,0.5,0), normalize to about
	/// (0.707,0.707,0) and scale by 3 to about (2.12,2.12,0). A plain lerp would give (1,2,0). When
	/// opposite directions cancel out, r is zero and stays zero.
	/// </summary>
	Vector3 LerpValue( Vector3 v0, Vector3 v1, float t)
	{
		Vector3 r;
		// Lerp the directions as normalized vectors and the magnitudes separately
		float m0 = v0.magnitude;
		float m1 = v1.magnitude;
		if (m0 > 0.0001f)
		{
			float invM0 = 1/m0;
			v0 = v0 * invM0;
		}

		if (m1 > 0.0001f)
		{
			float invM1 = 1/m1;
			v1 = v1 * invM1;
		}

		r = Vector3.Lerp(v0, v1, t);
		r.Normalize();
		r = r * Mathf.Lerp(m0, m1, t);

		return r;
	}

}

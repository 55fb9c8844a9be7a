/*
 * Specialises the frame history of NetworkVariableBase for a Vector3. It supplies the frame type,
 * the lerp used for interpolation, the subtract-and-add pair used for corrections, and the wire
 * format. Local code records values with SetValue and reads them back with GetValue or
 * GetCorrectedValue. Each new Frame is taken from the base's mUnusedFrames free list before one is
 * allocated, so frames are recycled.
 */
using UnityEngine;

public class NetworkVaiableVector3 : NetworkVariableBase
{
    private Vector3 mValue;
    private float mCorrectionRate;

    public NetworkVaiableVector3(float correctionRate)
    {
        mCorrectionRate = correctionRate;
    }

    /// <summary>
    /// Moves currentValue the fraction mCorrectionRate of the way toward the history's value for
    /// frameNum. For example, rate 0.1, current (0,0,0) and network (10,0,0) give (1,0,0). With no
    /// frames, currentValue is returned unchanged.
    /// </summary>
    public Vector3 GetCorrectedValue(Vector3 currentValue, int frameNum)
    {
        Frame frame = (Frame)GetInterpolatedFrame(frameNum);
        if (frame != null)
        {
            return LerpValue(currentValue, frame.mValue, mCorrectionRate);
        }
        return currentValue;
    }

    public Vector3 GetValue(int frameNum)
    {
        Frame frame = (Frame)GetInterpolatedFrame(frameNum);
        if (frame != null)
        {
            return frame.mValue;
        }
        // No frames are recorded yet, so zero is returned instead of a frame value.
        return Vector3.zero;
    }

    public void SetValue(Vector3 value, int frameNum)
    {
        Frame newFrame;
        if (mUnusedFrames != null)
        {
            newFrame = (Frame)mUnusedFrames;
            mUnusedFrames = mUnusedFrames.mOlder;
        }
        else
        {
            newFrame = new Frame();
        }
        newFrame.mValue = value;
        AddLocalFrame(newFrame, frameNum);
    }

    /// <summary>
    /// Reuses the caller's result frame when one is given; only a null result takes a frame from
    /// the free list or allocates. Example: amount 0.25 between (0,0,0) and (4,0,0) gives (1,0,0).
    /// </summary>
    public override void CreateInterpolatedFrame(ref BaseFrame result, BaseFrame frameOne, BaseFrame frameTwo, float amount)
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
        //interpolate result
        ((Frame)result).mValue = LerpValue(((Frame)frameOne).mValue, ((Frame)frameTwo).mValue, amount);
    }

    public override BaseFrame CreateCorrectionFrame(BaseFrame incorrect, BaseFrame correct)
    {
        Frame newFrame;
        if (mUnusedFrames != null)
        {
            newFrame = (Frame)mUnusedFrames;
            mUnusedFrames = mUnusedFrames.mOlder;
        }
        else
        {
            newFrame = new Frame();
        }
        // The correction is correct minus incorrect. ApplyCorrection adds it, so applying it to
        // the incorrect frame makes that frame equal to correct.
        newFrame.mValue = ((Frame)correct).mValue - ((Frame)incorrect).mValue;
        return newFrame;
    }

    public override void ApplyCorrection(BaseFrame target, BaseFrame correction)
    {
        ((Frame)target).mValue += ((Frame)correction).mValue;
    }

    public override void WriteData(byte[] data, ref int offset, int frameNum)
    {
        Frame frame = (Frame)GetFrame(frameNum);
        if (frame != null)
        {
            NetworkMessageBase.WriteVector3(frame.mValue, data, ref offset);
        }
        else
        {
            // The exact frame is missing, so the newest value is sent instead. This path needs at
            // least one frame in the history.
            NetworkMessageBase.WriteVector3(((Frame)mNewestFrame).mValue, data, ref offset);
        }
    }
    public override BaseFrame ReadData(int frameNumber, byte[] data, ref int offset)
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
        // The frame number comes from the message, not from this payload, which holds only the
        // vector.
        frame.mFrameNumber = frameNumber;
        frame.mValue = NetworkMessageBase.ReadVector3(data,ref offset);
        return frame;
     }

    public override int GetDataSize()
    {
        // Must match the bytes WriteVector3 writes, because message sizing relies on this value.
        return NetworkMessageBase.FloatSize() * 3;
    }

    private Vector3 LerpValue(Vector3 v0, Vector3 v1, float t)
    {
        // Vector3.Lerp clamps t to 0..1, so rates or amounts outside that range do not
        // extrapolate.
        return Vector3.Lerp(v0, v1, t);
    }

    public class Frame : BaseFrame
    {
        public Vector3 mValue;
    }
}

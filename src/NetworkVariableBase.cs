/*
 * Keeps a time-ordered history of one networked value as a doubly linked list of frames: mOlder
 * runs from newest to oldest and mNewer from oldest to newest. A subclass supplies the value type,
 * the wire format and the arithmetic. On the side with mAuthority, AddLocalFrame keeps only a
 * short tail of recent frames and sends new ones through NetworkVariableManager, throttled by
 * mFrequency. On the other side, predicted frames are inserted in order; AddRemoteFrame confirms
 * matching frames and pushes the difference onto later predictions; and CleanOldFrames trims
 * history behind the last confirmed frame. Discarded frames are chained onto mUnusedFrames for
 * reuse.
 */
using UnityEngine;

public abstract class NetworkVariableBase
{
    /// <summary>
    /// mAuthoritive marks a confirmed frame. It is set on authority-side local frames and on
    /// received remote frames, and cleared on predicted local frames.
    /// </summary>
    public class BaseFrame
    {
        public int mFrameNumber;
        public BaseFrame mOlder;
        public BaseFrame mNewer;

        public bool mAuthoritive;
    }

    public BaseFrame mNewestFrame;
    public BaseFrame mOldestFrame;

    /// <summary>
    /// Singly linked free list through mOlder only. The mNewer of a frame on this list is stale and
    /// must not be followed.
    /// </summary>
    public BaseFrame mUnusedFrames;
    /// <summary>
    /// Scratch frame reused by every interpolating GetInterpolatedFrame call, so the next such call
    /// overwrites a frame it returned earlier.
    /// </summary>
    public BaseFrame mInterpolatedFrame;

    public NetworkVariableBase mNextVariable;

    public int mId = -1;
    public int mLastAuthoritiveFrameNumber = -1;
    private int mFrequency = 1;
    /// <summary>
    /// -1 means nothing has been sent yet. With the default frequency of 1, frame 0 then passes the
    /// send test, because 0 - (-1) &gt;= 1.
    /// </summary>
    private int mLastSendFrame = -1;

    public bool mAuthority = true;
   
    protected NetworkVariableBase() { }

    public void ForceSend()
    {
        mLastSendFrame = -1;
    }

    public void SendNewest()
    {
        // Skips the send when the newest frame number has already been sent.
        if (mAuthority && mNewestFrame != null && mLastSendFrame != mNewestFrame.mFrameNumber)
        {
            mLastSendFrame = mNewestFrame.mFrameNumber;
            NetworkVariableManager.Instance.SendVariable(this, mNewestFrame.mFrameNumber);
        }
    }

    public void SendPrevious()
    {
        // Sends the frame just older than the newest without updating mLastSendFrame, so the
        // frequency check is unaffected.
        if (mAuthority && mNewestFrame != null && mNewestFrame.mOlder != null)
        {
            NetworkVariableManager.Instance.SendVariable(this, mNewestFrame.mOlder.mFrameNumber);
        }
    }

    public void AddLocalFrame(BaseFrame frame, int frameNum)
    {
        frame.mFrameNumber = frameNum;
        if (mAuthority)
        {
            // The new frame has the same number as the newest, so it takes the newest's place in
            // the list and the replaced frame goes to the free list.
            if (mNewestFrame != null && frameNum == mNewestFrame.mFrameNumber)
            {
                frame.mNewer = null;
                if (mNewestFrame.mOlder != null)
                {
                    mNewestFrame.mOlder.mNewer = frame;
                }
                else
                {
                    mOldestFrame = frame;
                }
                frame.mOlder = mNewestFrame.mOlder;
                mNewestFrame.mOlder = mUnusedFrames;
                mUnusedFrames = mNewestFrame;
                mNewestFrame = frame;
            }
            else
            {
                // History is trimmed first, so after the append the authority side holds at most
                // three frames: the new one, the previous newest, and the one before that.
                ClearAllButNewest();
                frame.mAuthoritive = true;
                frame.mOlder = mNewestFrame;
                if(mNewestFrame != null)
                {
                    mNewestFrame.mNewer = frame;
                }
                else
                {
                    mOldestFrame = frame;
                }
                frame.mNewer = null;
                mNewestFrame = frame;
            }
            // Send throttling: with mFrequency 3 and the last send at frame 10, frame 12 is
            // skipped and frame 13 is sent. Nothing is sent outside multiplayer.
            if(frame.mFrameNumber - mLastSendFrame >= mFrequency && NetworkConnectionManager.Instance.IsMultiplayer())
            {
                mLastSendFrame = frame.mFrameNumber;
                NetworkVariableManager.Instance.SendVariable(this, frameNum);
            }
        }
        else
        {
            frame.mAuthoritive = false;
            //insert frame in order from newest to oldest starting at the newest frame
            if (mNewestFrame == null)
            {
                mNewestFrame = mOldestFrame = frame;
                frame.mOlder = frame.mNewer = null;
            }
            else if (frame.mFrameNumber > mNewestFrame.mFrameNumber)
            {
                //it's the new newest add it
                frame.mNewer = null;
                frame.mOlder = mNewestFrame;
                mNewestFrame.mNewer = frame;
                mNewestFrame = frame;
            }
            else
            {
                // Walks from newest to oldest to find the first frame older than the new one. Here
                // the new frame is not newer than the newest, so the newest can't pass that test,
                // and temp.mNewer is never null on insert.
                for (BaseFrame temp = mNewestFrame; temp != null; temp = temp.mOlder)
                {
                    if (temp.mFrameNumber == frame.mFrameNumber)
                    {
                        
                        //already a frame with this number delete this one
                        frame.mOlder = mUnusedFrames;
                        mUnusedFrames = frame;
                        return;
                    }
                    else if (temp.mFrameNumber < frame.mFrameNumber)
                    {
                        //insert into list
                        frame.mNewer= temp.mNewer;
                        frame.mOlder = temp;
                        temp.mNewer = frame;
                        frame.mNewer.mOlder = frame;
                        return;
                    }
                }
                //fell off the end of the list insert as the oldest
                frame.mOlder = null;
                frame.mNewer = mOldestFrame;
                mOldestFrame.mOlder = frame;
                mOldestFrame = frame;
            }
        }
    }

    public void AddRemoteFrame(BaseFrame frame)
    {
        // Only the non-authority side keeps remote frames; the authority side recycles them
        // immediately.
        if (!mAuthority)
        {
            frame.mAuthoritive = true;
            if (mNewestFrame != null)
            {
                if (frame.mFrameNumber > mNewestFrame.mFrameNumber)
                {
                    frame.mNewer = null;
                    frame.mOlder = mNewestFrame;
                    mNewestFrame.mNewer = frame;
                    mNewestFrame = frame;
                }
                else
                {
                    for (BaseFrame temp = mNewestFrame; temp != null; temp = temp.mOlder)
                    {
                        if (temp.mFrameNumber == frame.mFrameNumber)
                        {
                            // A local frame with this number exists. If it is predicted, the
                            // difference is added to it and to each newer frame up to the next
                            // authoritative one. For example, predicted (1,0,0) and received
                            // (1.5,0,0) add (0.5,0,0) to those frames. Frames that are already
                            // authoritative are left unchanged.
                            if (!temp.mAuthoritive)
                            {
                                BaseFrame correction = CreateCorrectionFrame(temp, frame);
                                for (BaseFrame temp2 = temp; temp2 != null; temp2 = temp2.mNewer)
                                {
                                    if (temp2.mAuthoritive)
                                    {
                                        break;
                                    }
                                    ApplyCorrection(temp2, correction);
                                }
                                correction.mOlder = mUnusedFrames;
                                mUnusedFrames = correction;
                                temp.mAuthoritive = true;
                            }
                            // The received frame is never linked into the history here; only its
                            // value survives, through the correction.
                            frame.mOlder = mUnusedFrames;
                            mUnusedFrames = frame;
                            return;
                        }
                    }
                    // No frame has this number, so an older remote frame is dropped rather than
                    // inserted.
                    frame.mOlder = mUnusedFrames;
                    mUnusedFrames = frame;
                }
            }
            //we are on a new level;
            else
            {
                frame.mOlder = frame.mNewer = null;
                mNewestFrame = frame;
                mOldestFrame = frame;
            }
        }
        else
        {
            frame.mOlder = mUnusedFrames;
            mUnusedFrames = frame;
        }
    }

    //gets a frame back, is not guaranteed to be on the requested frame
    public BaseFrame GetInterpolatedFrame(int frameNum)
    {
        // bestOlder ends as the newest frame at or before frameNum, found by scanning up from the
        // oldest.
        BaseFrame bestOlder = null;
        //try to find an older frame from oldest to newest
        if (mOldestFrame != null && mOldestFrame.mFrameNumber <= frameNum)
        {
            bestOlder = mOldestFrame;
            while (bestOlder.mNewer != null && bestOlder.mNewer.mFrameNumber <= frameNum)
            {
                bestOlder = bestOlder.mNewer;
            }
            //it's exact return it
            if (bestOlder.mFrameNumber == frameNum)
            {
                return bestOlder;
            }
        }

        // bestNewer ends as the oldest frame at or after frameNum, found by scanning down from the
        // newest.
        BaseFrame bestNewer = null;
        //try to find a newer frame from new to old
        if (mNewestFrame != null && mNewestFrame.mFrameNumber >= frameNum)
        {
            bestNewer = mNewestFrame;
            while (bestNewer.mOlder != null && bestNewer.mOlder.mFrameNumber >= frameNum)
            {
                bestNewer = bestNewer.mOlder;
            }
            //it's exact return it
            if (bestNewer.mFrameNumber == frameNum)
            {
                return bestNewer;
            }
        }

        //didn't find two frames to interpolate, return what we have
        if (bestNewer == null)
        {
            // If both are null the history is empty and null is returned. A request past either
            // end returns the frame at the nearest end.
            return bestOlder;
        }

        if (bestOlder == null)
        {
            return bestNewer;
        }

        //figure out proportion
        float oldFrame = (float)bestOlder.mFrameNumber;
        float newFrame = (float)bestNewer.mFrameNumber;

        //interpolate between them
        CreateInterpolatedFrame(ref mInterpolatedFrame, bestOlder, bestNewer, (frameNum - oldFrame) / (newFrame - oldFrame));
        return mInterpolatedFrame;
    }

    //gets the frame with the exact frame number if none found returns null
    public BaseFrame GetFrame(int frameNum)
    {
        //try to find the exact frame
        BaseFrame temp = mNewestFrame;
        // Linear scan from the newest frame. The loop ends with temp null when no frame matches.
        while (temp != null)
        {
            if (temp.mFrameNumber == frameNum)
            {
                break;
            }
            temp = temp.mOlder;
        }
        return temp;
    }

    public void Reset()
    {
        // Every frame goes to the free list, and the authoritative and send markers go back to
        // their "nothing yet" value of -1.
        ClearAllFrames();
        mLastAuthoritiveFrameNumber = -1;
        mLastSendFrame = -1;
    }

    public void SetFrequency(int frequency)
    {
        mFrequency = frequency; 
    }

    /// <summary>
    /// Runs on the non-authority side only. It finds the newest frame at or before currentFrameNum,
    /// then walks older to the first authoritative frame and records its number. Everything older
    /// than that frame is recycled, so one confirmed frame stays as the base. Example: predicted 12
    /// and 11, authoritative 10 and 9, with currentFrameNum 11, keeps 12, 11 and 10. If no
    /// authoritative frame is found, nothing is removed.
    /// </summary>
    public void CleanOldFrames(int currentFrameNum)
    {
        if (!mAuthority)
        {
            BaseFrame temp = mNewestFrame;
            while (temp != null)
            {
                if (temp.mFrameNumber <= currentFrameNum)
                {
                    break;
                }
                temp = temp.mOlder;
            }
            if (temp != null)
            {
                while (temp != null)
                {
                    if (temp.mAuthoritive)
                    {
                        break;
                    }
                    temp = temp.mOlder;
                }
                if (temp != null)
                {
                    mLastAuthoritiveFrameNumber = temp.mFrameNumber;
                    while (temp.mOlder != null)
                    {
                        BaseFrame frame = temp.mOlder;
                        temp.mOlder = temp.mOlder.mOlder;
                        frame.mOlder = mUnusedFrames;
                        mUnusedFrames = frame;
                    }
                    mOldestFrame = temp;
                }
            }
        }
    }

    private void ClearAllFrames()
    {
        //move all frames to the unused list
        while (mNewestFrame != null)
        {
            BaseFrame temp = mNewestFrame;
            mNewestFrame = mNewestFrame.mOlder;

            temp.mOlder = mUnusedFrames;
            mUnusedFrames = temp;
        }
        mOldestFrame = null;
    }

    /// <summary>
    /// Keeps the newest frame and the one just older than it. Everything older goes to the free
    /// list, and that second frame becomes the oldest. With fewer than three frames nothing
    /// changes.
    /// </summary>
    private void ClearAllButNewest()
    {
        if (mNewestFrame != null && mNewestFrame.mOlder != null)
        {
            BaseFrame temp = mNewestFrame.mOlder;
            while (temp.mOlder != null)
            {
                BaseFrame frame = temp.mOlder;
                temp.mOlder = temp.mOlder.mOlder;
                frame.mOlder = mUnusedFrames;
                mUnusedFrames = frame;
            }
            mOldestFrame = temp;
        }
    }
    /// <summary>
    /// Subclass contract: CreateInterpolatedFrame fills result and allocates it when null.
    /// CreateCorrectionFrame returns a frame that the base puts on the free list. WriteData and
    /// GetDataSize must agree on the payload size. ReadData returns an unlinked frame with its
    /// frame number set.
    /// </summary>
    public abstract void CreateInterpolatedFrame(ref BaseFrame result, BaseFrame frameOne, BaseFrame frameTwo, float amount);
    public abstract BaseFrame CreateCorrectionFrame(BaseFrame incorrect, BaseFrame correct);
    public abstract void ApplyCorrection(BaseFrame target, BaseFrame correction);
    public abstract void WriteData(byte[] data, ref int offset, int frameNum);
    public abstract BaseFrame ReadData(int frameNumber, byte[] data, ref int offset);
    public abstract int GetDataSize();
}

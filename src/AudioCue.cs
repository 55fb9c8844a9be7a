/*
 * Holds the saved settings of one audio cue as a ScriptableObject asset: its type, loop count,
 * fade lengths, clip index range, per-clip descriptions, 3D blend and falloff distance. Clips and
 * Name are private fields without SerializeField, so Unity does not store them in the asset, and
 * they hold only what code assigns at runtime.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class AudioCue : ScriptableObject
{
    public enum CueType
    {
        Effect = 0,
        UI = 1,
        Music = 2,
        PitchEffect = 3
    }

	[Serializable]
	public class AudioCueClipDesc
	{	
		[SerializeField]
		public int mStart = 0;
		[SerializeField]
		public int mEnd = 0;
		[SerializeField]
		public string mClipName = String.Empty;
		[SerializeField]
		public float mVolume = 1.0f;
	}

	[SerializeField]
	public CueType mType = CueType.Effect;
	[SerializeField]
	public int mLoops = 0;
	[SerializeField]
	public int mStartFade = 0;
	[SerializeField]
	public int mEndFade = 0;
	[SerializeField]
	public int mCrossFade = 0;
	[SerializeField]
	public int mStartClip = -1;
	[SerializeField]
	public int mEndClip = -1;

	[SerializeField]
	public AudioCueClipDesc[] mClipDescs = null;
	[SerializeField]
	public float m3DEffect = 0.0f;
	[SerializeField]
	public float m3DFalloffDist = 100.0f;

	private AudioClip[] mClips = null;
	public AudioClip[] Clips
	{
		get
		{
			return mClips;
		}
		set
		{
			mClips = value;
		}
	}

	private String mName;
	public String Name
	{
		set
		{
			mName = value;
		}
		get
		{
			return mName;
		}
	}
}

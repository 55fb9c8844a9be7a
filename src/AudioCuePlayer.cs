/*
 * Plays the named cue through AudioManager on this object and keeps the returned id, with -1
 * meaning none, so Stop and IsPlaying act on that cue.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Audio/Play Audio Cue")]
public class AudioCuePlayer : MonoBehaviour
{
	public string mAudioCue;
	private int mCueId = -1;

	public void Play()
	{
		mCueId = AudioManager.Instance.PlayCue(mAudioCue, 0, this.gameObject, true);
	}

	public void Stop()
	{
		if (mCueId != -1)
		{
			AudioManager.Instance.StopCue(mCueId);
			// Clearing the id makes a repeated Stop do nothing and makes IsPlaying return false
			// without asking the manager.
			mCueId = -1;
		}
	}

	public bool IsPlaying()
	{
		if (mCueId != -1)
			return AudioManager.Instance.IsCuePlaying(mCueId);
		return false;
	}
}

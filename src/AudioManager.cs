using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound cues (AudioCue assets loaded by path, e.g. "Audio/Cues/Button_Small"). Each PlayCue
/// returns an id that StopCue, SetVolume, SetPitch and IsCuePlaying take. A cue plays for the
/// length of its clips (mClipDescs, in milliseconds) times its loops; a negative loop count plays
/// until stopped. Lazily created singleton; PlatformCore initializes and updates it.
/// </summary>
public class AudioManager
{
    private class PlayingCue
    {
        public int mId;
        public string mName;
        public AudioCue.CueType mType;
        public GameObject mSource;
        public float mDelay;
        public float mTimeLeft;
        public bool mLoopForever;
        public float mVolume = 1.0f;
        public float mPitch = 1.0f;
        public float mFadeRate;
    }

    private static AudioManager s_Instance;

    private Dictionary<string, AudioCue> mCues;
    private List<PlayingCue> mPlaying;
    private float[] mTypeVolumes;
    private GameObject mListener;
    private int mNextId;

    public static AudioManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new AudioManager();

            return s_Instance;
        }
    }

    public bool Initialize()
    {
        mCues = new Dictionary<string, AudioCue>();
        mPlaying = new List<PlayingCue>();
        // The settings' sound and music switches as the player left them (Effect, UI, Music,
        // PitchEffect).
        float sfx = PlayerSaveDataManager.Instance.SFXEnabled ? 1.0f : 0.0f;
        float music = PlayerSaveDataManager.Instance.MusicEnabled ? 1.0f : 0.0f;
        mTypeVolumes = new float[] { sfx, sfx, music, sfx };
        mNextId = 1;
        return true;
    }

    /// <summary>
    /// Plays the cue at cuePath after delayMs milliseconds. With restart, the same cue already
    /// playing is stopped first, so it never overlaps itself. Returns the cue id, -1 if the cue does
    /// not exist.
    /// </summary>
    public int PlayCue(string cuePath, int delayMs = 0, bool restart = false)
    {
        return PlayCue(cuePath, delayMs, null, restart);
    }

    public int PlayCue(string cuePath, int delayMs, GameObject source, bool restart = false)
    {
        return PlayCue(LoadCue(cuePath), delayMs, source, restart);
    }

    /// <summary>
    /// Music and ambience: the cue at cuePath, stopping its earlier playing; with loop it plays
    /// until stopped whatever its loop count.
    /// </summary>
    public int PlayTrack(string cuePath, bool loop)
    {
        int cueId = PlayCue(LoadCue(cuePath), 0, null, true);
        PlayingCue playing = Find(cueId);
        if (playing != null && loop)
            playing.mLoopForever = true;
        return cueId;
    }

    public int PlayCue(AudioCue cue, int delayMs, GameObject source, bool restart = false)
    {
        if (mPlaying == null)
            Initialize();

        if (cue == null)
            return -1;

        if (restart)
        {
            for (int i = mPlaying.Count - 1; i >= 0; i--)
            {
                if (mPlaying[i].mName == cue.Name)
                    mPlaying.RemoveAt(i);
            }
        }

        PlayingCue playing = new PlayingCue();
        playing.mId = mNextId++;
        playing.mName = cue.Name;
        playing.mType = cue.mType;
        playing.mSource = source;
        playing.mDelay = Mathf.Max(0, delayMs) / 1000.0f;
        playing.mLoopForever = cue.mLoops < 0;
        playing.mTimeLeft = GetCueLength(cue) * (Mathf.Max(0, cue.mLoops) + 1);
        mPlaying.Add(playing);

        return playing.mId;
    }

    public void StopCue(int cueId)
    {
        if (mPlaying == null)
            return;

        for (int i = mPlaying.Count - 1; i >= 0; i--)
        {
            if (mPlaying[i].mId == cueId)
                mPlaying.RemoveAt(i);
        }
    }

    /// <summary>
    /// Fades a playing cue to silence over fadeTime seconds, then stops it.
    /// </summary>
    public void FadeOutCue(int cueId, float fadeTime)
    {
        PlayingCue playing = Find(cueId);
        if (playing == null)
            return;

        if (fadeTime <= 0.0f)
            StopCue(cueId);
        else
            playing.mFadeRate = playing.mVolume / fadeTime;
    }

    public bool IsCuePlaying(int cueId)
    {
        return Find(cueId) != null;
    }

    public void SetVolume(int cueId, float volume)
    {
        PlayingCue playing = Find(cueId);
        if (playing != null)
            playing.mVolume = Mathf.Clamp01(volume);
    }

    /// <summary>
    /// The volume of every cue of one type (the settings switch effects, UI sounds and music on and
    /// off this way).
    /// </summary>
    public void SetVolume(AudioCue.CueType type, float volume)
    {
        if (mTypeVolumes == null)
            Initialize();

        mTypeVolumes[(int)type] = Mathf.Clamp01(volume);
    }

    public float GetVolume(AudioCue.CueType type)
    {
        if (mTypeVolumes == null)
            Initialize();

        return mTypeVolumes[(int)type];
    }

    public void SetPitch(int cueId, float pitch)
    {
        PlayingCue playing = Find(cueId);
        if (playing != null)
            playing.mPitch = pitch;
    }

    /// <summary>
    /// Sounds are heard from parent (the main camera).
    /// </summary>
    public void SetAudioListenerParent(Transform parent)
    {
        if (mListener == null)
        {
            mListener = new GameObject("AudioListener");
            mListener.AddComponent<AudioListener>();
        }

        mListener.transform.SetParent(parent, false);
        mListener.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Counts delays down, ends cues whose time is up (a higher pitch plays faster) and runs fades.
    /// </summary>
    public void Update(float dTime)
    {
        if (mPlaying == null)
            return;

        for (int i = mPlaying.Count - 1; i >= 0; i--)
        {
            PlayingCue playing = mPlaying[i];

            if (playing.mDelay > 0.0f)
            {
                playing.mDelay -= dTime;
                continue;
            }

            if (playing.mFadeRate > 0.0f)
            {
                playing.mVolume -= playing.mFadeRate * dTime;
                if (playing.mVolume <= 0.0f)
                {
                    mPlaying.RemoveAt(i);
                    continue;
                }
            }

            if (!playing.mLoopForever)
            {
                playing.mTimeLeft -= dTime * Mathf.Max(0.01f, playing.mPitch);
                if (playing.mTimeLeft <= 0.0f)
                    mPlaying.RemoveAt(i);
            }
        }
    }

    private PlayingCue Find(int cueId)
    {
        if (mPlaying == null)
            return null;

        for (int i = 0; i < mPlaying.Count; i++)
        {
            if (mPlaying[i].mId == cueId)
                return mPlaying[i];
        }
        return null;
    }

    private AudioCue LoadCue(string cuePath)
    {
        if (mCues == null)
            Initialize();

        if (string.IsNullOrEmpty(cuePath))
            return null;

        AudioCue cue;
        if (!mCues.TryGetValue(cuePath, out cue))
        {
            cue = Resources.Load<AudioCue>(cuePath);
            if (cue != null)
                cue.Name = cuePath;
            mCues.Add(cuePath, cue);
        }
        return cue;
    }

    /// <summary>
    /// One pass through the cue's clips, in seconds.
    /// </summary>
    private static float GetCueLength(AudioCue cue)
    {
        int endMs = 0;
        if (cue.mClipDescs != null)
        {
            for (int i = 0; i < cue.mClipDescs.Length; i++)
            {
                if (cue.mClipDescs[i] != null)
                    endMs = Mathf.Max(endMs, cue.mClipDescs[i].mEnd);
            }
        }
        return endMs / 1000.0f;
    }
}

/// <summary>
/// The music: one track at a time, played as the cue "Audio/Music/<name>" through AudioManager.
/// Volume and Mute (the settings' music switch) apply to the current and later tracks. Lazily
/// created singleton. AmbientAudioManager plays the ambience the same way from its own folder.
/// </summary>
public class MusicManager
{
    private const string k_MusicPath = "Audio/Music/";
    private const float k_FadeOutTime = 0.5f;

    private static MusicManager s_Instance;

    private readonly string mPath;

    private string mCurrentTrack;
    private int mCueId = -1;
    private float mVolume = 1.0f;
    private bool mMute;

    protected MusicManager(string path)
    {
        mPath = path;
    }

    public static MusicManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new MusicManager(k_MusicPath);

            return s_Instance;
        }
    }

    public float Volume
    {
        get { return mVolume; }
        set { mVolume = value; ApplyVolume(); }
    }

    public bool Mute
    {
        get { return mMute; }
        set { mMute = value; ApplyVolume(); }
    }

    /// <summary>
    /// Starts track; asking for the track already playing keeps it going instead of restarting it.
    /// </summary>
    public void Play(string track, bool loop = false)
    {
        if (track == mCurrentTrack && mCueId != -1 && AudioManager.Instance.IsCuePlaying(mCueId))
            return;

        Stop();

        mCurrentTrack = track;
        mCueId = AudioManager.Instance.PlayTrack(mPath + track, loop);
        ApplyVolume();
    }

    /// <summary>
    /// Stops the track, at once or (fadeOut) over half a second.
    /// </summary>
    public void Stop(bool fadeOut = false)
    {
        if (mCueId != -1)
        {
            if (fadeOut)
                AudioManager.Instance.FadeOutCue(mCueId, k_FadeOutTime);
            else
                AudioManager.Instance.StopCue(mCueId);
        }

        mCueId = -1;
        mCurrentTrack = null;
    }

    private void ApplyVolume()
    {
        if (mCueId != -1)
            AudioManager.Instance.SetVolume(mCueId, mMute ? 0.0f : mVolume);
    }
}

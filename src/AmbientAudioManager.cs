/// <summary>
/// The background ambience of a screen (crowd, blade room hum): one loop at a time, played as the
/// cue "Audio/Ambience/<name>" through AudioManager. Lazily created singleton.
/// </summary>
public class AmbientAudioManager
{
    private const string k_AmbiencePath = "Audio/Ambience/";
    private const float k_FadeOutTime = 0.5f;

    private static AmbientAudioManager s_Instance;

    private string mCurrentAmbience;
    private int mCueId = -1;
    private float mVolume = 1.0f;
    private bool mMute;

    public static AmbientAudioManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new AmbientAudioManager();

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
    /// Starts ambience; the same ambience already playing just keeps going.
    /// </summary>
    public void Play(string ambience, bool loop = false)
    {
        if (ambience == mCurrentAmbience && mCueId != -1 && AudioManager.Instance.IsCuePlaying(mCueId))
            return;

        Stop();

        mCurrentAmbience = ambience;
        mCueId = AudioManager.Instance.PlayTrack(k_AmbiencePath + ambience, loop);
        ApplyVolume();
    }

    /// <summary>
    /// Stops the ambience, at once or (fadeOut) over half a second.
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
        mCurrentAmbience = null;
    }

    private void ApplyVolume()
    {
        if (mCueId != -1)
            AudioManager.Instance.SetVolume(mCueId, mMute ? 0.0f : mVolume);
    }
}

/// <summary>
/// The background ambience of a screen (crowd, blade room hum): one loop at a time, played as the
/// cue "Audio/Ambience/<name>" through AudioManager, with the music's rules (MusicManager) and its
/// own volume and mute. Lazily created singleton.
/// </summary>
public class AmbientAudioManager : MusicManager
{
    private const string k_AmbiencePath = "Audio/Ambience/";

    private static AmbientAudioManager s_Instance;

    private AmbientAudioManager() : base(k_AmbiencePath)
    {
    }

    public static new AmbientAudioManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new AmbientAudioManager();

            return s_Instance;
        }
    }
}

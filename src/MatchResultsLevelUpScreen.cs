using UnityEngine;

/// <summary>
/// Level-up of a part after a match: the part spinning in, its new level and the stats it gains,
/// for MatchResultModel's CurrentLevelUpPart. Continue hands the model back to its results; the
/// dialog then closes this screen.
/// </summary>
public class MatchResultsLevelUpScreen : MonoBehaviour
{
    [SerializeField] private OverlayPanelController overlayPanel;
    [SerializeField] private LevelUpStats stats;
    [SerializeField] private LevelUpPartController levelUpPart;

    // The summary sound is ducked under the level-up sound for a while, then the music returns.
    private const float DUCK_MUSIC_DELAY = 0.6f;
    private const float DUCK_MUSIC_TIME = 3.0f;

    private bool _open;
    private float currSummaryVolume;
    private float duckMusicDelay;
    private float duckMusicTimer;
    private LevelUpPartObject levelUpPartObject;

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    public void Init()
    {
        _open = false;
        gameObject.SetActive(false);
    }

    public void Open()
    {
        MatchResultModel model = MatchResultModel.Instance;
        if (model.CurrentLevelUpPart == null)
        {
            return;
        }
        gameObject.SetActive(true);

        currSummaryVolume = 1f;
        duckMusicDelay = DUCK_MUSIC_DELAY;
        duckMusicTimer = DUCK_MUSIC_TIME;
        MusicManager.Instance.Volume = 0.1f;
        AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_LevelUp", 0, true);

        levelUpPartObject = new LevelUpPartObject(model.CurrentLevelUpPart);
        levelUpPart.Open(levelUpPartObject, .35f);
        overlayPanel.Open();
        stats.Open();
        _open = true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        MusicManager.Instance.Volume = 1f;
        overlayPanel.Close();
        levelUpPart.Close();
        // The spinning copy of the part was made for this screen.
        if (levelUpPartObject != null && levelUpPartObject.gameObject != null)
        {
            Destroy(levelUpPartObject.gameObject);
        }
        levelUpPartObject = null;
        _open = false;
    }

    public void OnContinueClick()
    {
        MatchResultModel.Instance.ReturnFromLevelUp();
    }

    public void Update()
    {
        if (!_open)
        {
            return;
        }
        if (duckMusicDelay > 0f)
        {
            duckMusicDelay -= Time.deltaTime;
            return;
        }
        currSummaryVolume += (0f - currSummaryVolume) * 0.2f;
        AudioManager.Instance.SetVolume(MatchResultModel.Instance.summaryCueID, currSummaryVolume);
        if (duckMusicTimer > 0f)
        {
            duckMusicTimer -= Time.deltaTime;
        }
        else
        {
            MusicManager.Instance.Volume = 1f;
        }
    }
}

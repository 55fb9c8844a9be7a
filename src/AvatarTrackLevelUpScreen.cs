/*
 * Shows the level-up screen for a part and manages its audio. Open plays the level-up cue, lowers
 * the music to 0.1 and opens the part view, overlay and stats. Update waits a short delay, then
 * fades the summary cue held in levelSummaryCueID toward silence and restores full music after a
 * further timer. Close also restores the music, hides the screen and dispatches "close".
 */
using UnityEngine;

public class AvatarTrackLevelUpScreen : MonoBehaviour {
	
	[SerializeField] private OverlayPanelController overlayPanel;	
	[SerializeField] private AvatarTrackLevelUpStats stats;
	[SerializeField] private LevelUpPartController levelUpPart;
	
	private int levelSummaryCueID = -1;
	
	private bool _open;
	
	private const float START_VOLUME = 1f;
	// This prefab needs to be SUPER loud, and SUPER long
	// So we temporarily duck it if it's playing
	private float currSummaryVolume;
	/// <summary>
	/// Zero, so the cue fades toward silence.
	/// </summary>
	private float targetSummaryVolume;
	private const float DUCK_MUSIC_TIME = 3.0f;
	private float duckMusicTimer;
	private float duckMusicDelay;
	private const float DUCK_MUSIC_DELAY = 0.6f;
	
	public void Open(LevelUpPartObject levelUpPartObject, int levelSummaryCueID)
	{
		this.levelSummaryCueID = levelSummaryCueID;
		
		gameObject.SetActive(true);
		
		// Setup the ducked music volume
		currSummaryVolume = START_VOLUME;
		targetSummaryVolume = 0;
		duckMusicTimer = DUCK_MUSIC_TIME;
		duckMusicDelay = DUCK_MUSIC_DELAY;

		// And duck music for the speed
		MusicManager.Instance.Volume = 0.1f;
		
		AudioManager.Instance.PlayCue("Audio/Cues/BattleSummary_LevelUp", 0, true);
		
		levelUpPart.Open(levelUpPartObject, .35f);
		overlayPanel.Open();
		stats.Open(levelUpPartObject.bladePart);
		_open = true;
	}
	
	private EventDispatcher _dispatch;
	public EventDispatcher Dispatch
	{
		get {
			if (_dispatch == null) {
				_dispatch = new EventDispatcher();
			}	
			return _dispatch;
		}
	}
	
	public void Update()
	{
		if (duckMusicDelay > 0.0f)
		{
			duckMusicDelay -= Time.deltaTime;
		} else {
			// Ducking speed after delay
			DuckSummaryStinger();	
			// Music returns to 1.0 about 3.6 s after Open and is set again every frame while the
			// screen stays active.
			if(duckMusicTimer > 0.0f)
			{
				duckMusicTimer -= Time.deltaTime;
			} else {
				// Let music back in after time
				MusicManager.Instance.Volume = 1.0f;
			}
		}
	}
	public void DuckSummaryStinger()
	{
		// Each frame closes 20% of the remaining gap, so the fade speed depends on frame rate:
		// starting from 1, five frames leave about 0.33.
		currSummaryVolume += ( targetSummaryVolume - currSummaryVolume ) * 0.2f;
		AudioManager.Instance.SetVolume(levelSummaryCueID, currSummaryVolume);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
		MusicManager.Instance.Volume = 1;
		overlayPanel.Close();
		levelUpPart.Close();
		_open = false;
		Dispatch.DispatchEvent("close");
	}
	
	
	public bool IsOpen
	{
		get
		{
			return _open;
		}
	}
	
	public void OnContinueClick()
	{
		Close();
	}
	
}

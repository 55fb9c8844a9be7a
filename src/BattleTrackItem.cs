using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the track list: shows a slot's parts, level and thumbnail, and swaps between start,
/// countdown and claim views.
/// </summary>
public class BattleTrackItem : MonoBehaviour
{
	// text fields for blades
	public Text BladeNameText;
	public Text BladePartsText;
	public Text BladeLevelText;
	
	// blade thumb image
	public Image Thumbnail;
	
	// meter described how much time is done and remaining
	public Slider Meter;
	public Image MeterFill;
	public Color MeterDoneColor;
	
	// buttons
	public GameObject StartButton;
	public GameObject ResultsButton;
	public GameObject ResultsPopout; // small pop animation to draw attention while its a claimable result
	
	// timer object
	public GameObject TimerObject;
	public Text TimerText;
	
	// save data for the slot to populate from
	private PlayerSaveDataManager.BladeSlot _bladeSlot;
	// last known time to only update text fields when it ticks and skip other frames
	private int _lastTime;
	
	// tween used to animate the meter
	private BasicTween _meterTween;
	
	// store the original meter color
	private Color _meterOriginalColor;
	
	
	public void Init(PlayerSaveDataManager.BladeSlot bladeSlot)
	{
		_bladeSlot = bladeSlot;
		
		BladeLayer bladeTop = BladeManager.Instance.GetBladeTop(bladeSlot.mTop);
		BladeDisk bladeMiddle = BladeManager.Instance.GetBladeMiddle(bladeSlot.mMiddle);
		BladeDriver bladeBottom = BladeManager.Instance.GetBladeBottom(bladeSlot.mBottom);
		bladeTop.SetLevel(PlayerSaveDataManager.Instance.GetBladeTopLevel(bladeTop.name));
		bladeMiddle.SetLevel(PlayerSaveDataManager.Instance.GetBladeMiddleLevel(bladeMiddle.name));
		bladeBottom.SetLevel(PlayerSaveDataManager.Instance.GetBladeBottomLevel(bladeBottom.name));
		
		BladeNameText.text = bladeTop.PartName.ToUpper();
		BladePartsText.text = bladeMiddle.PartName.ToUpper() + " | " + bladeBottom.PartName.ToUpper();
		BladeLevelText.text = bladeTop.Level.ToString();
		
		Texture2D thumbTex = BladeThumbManager.Instance.LoadSlotThumb(bladeSlot, false);
		// Pivot at the bottom-left corner, with the sprite covering the whole thumbnail texture.
		Sprite thumbSprite = Sprite.Create(thumbTex, new Rect(0f, 0f, thumbTex.width, thumbTex.height), Vector2.zero);
		Thumbnail.sprite = thumbSprite;
		
		// save off the original color just in case we need it later
		_meterOriginalColor = MeterFill.color;

		UpdateState();
	}
	
	/// <summary>
	/// Only ticks the countdown while the timer is shown, which UpdateState turns on only for a
	/// running, unfinished track.
	/// </summary>
	private void Update()
	{
		if(_bladeSlot == null)
			return;
		
		// updates the timer if its active
		if(TimerObject.activeInHierarchy)
		{
			UpdateTimer();
		}
	}
	
	// called by the battle track state when switching back to/from view
	public void UpdateState()
	{
		if(_bladeSlot == null)
			return;
		
		DateTime timeNow = System.DateTime.Now;
		
		// no track, active or claimed, standard meter empty
		if(!_bladeSlot.mTrackActive)
		{
			// Meter.value is clamped to the slider's range, so this shows the minimum (empty)
			// fill.
			Meter.value = -1f;
			MeterFill.color = _meterOriginalColor;
			StartButton.SetActive(true);
			ResultsButton.SetActive(false);
			ResultsPopout.SetActive(false);
			TimerObject.SetActive(false);
		}
		// track is active and not done yet, timer, no start or results
		else if(timeNow < _bladeSlot.mTrackEnd)
		{
			Meter.value = 0f;
			MeterFill.color = _meterOriginalColor;
			TimerObject.SetActive(true);
			StartButton.SetActive(false);
			ResultsButton.SetActive(false);
			ResultsPopout.SetActive(false);
		}
		// track is done, but unclaimed, results and pop, no timer
		else
		{
			Meter.value = 1f;
			MeterFill.color = MeterDoneColor;
			ResultsButton.SetActive(true);
			ResultsPopout.SetActive(true);
			StartButton.SetActive(false);
			TimerObject.SetActive(false);
		}
	}
	
	public void UpdateTimer()
	{
		if(_bladeSlot == null)
			return;
		
		DateTime timeNow = System.DateTime.Now;
		// Remaining time; goes negative once mTrackEnd passes, which the final check below
		// catches.
		TimeSpan delta = _bladeSlot.mTrackEnd.Subtract(timeNow);
		
		int totalSecs = (int)delta.TotalSeconds;
		// The text and tween target change only when the whole-second count changes; frames in
		// between just advance the tween.
		if(_lastTime != totalSecs)
		{
			// Hours field wraps at 24, so runs over a day would show only the remainder hours.
			TimerText.text = string.Format("{0:00}:{1:00}:{2:00}", delta.Hours, delta.Minutes, delta.Seconds);
			
			int trackDuration = _bladeSlot.mAvatarTrackDuration;
			// Fraction elapsed: with 3600 seconds total and 900 left, (3600 - 900) / 3600 = 0.75.
			float meterValue = (trackDuration - totalSecs) / (float)trackDuration;
			float duration = 0.3f;

			// start the tween first time
			if(_meterTween == null)
				_meterTween = new BasicTween(Meter.value, meterValue, duration, Ease.ExpoEaseOut);
			// next time just re-init with current meter so we create no object garbage
			else
				_meterTween.Init(Meter.value, meterValue, duration, Ease.ExpoEaseOut);
			
			Meter.value = _meterTween.value;
			
			_lastTime = totalSecs;
		}
		
		// Advances the eased 0.3 s animation each frame until it reaches the latest target.
		if(_meterTween != null && !_meterTween.IsComplete)
		{
			float value = _meterTween.Update();
			Meter.value = value;
		}

		// at the end, update state one final time to let us know the track is complete
		if(timeNow >= _bladeSlot.mTrackEnd)
		{
			// Moves the row to the claim view; this also hides the timer, so Update stops calling
			// here.
			UpdateState();
		}
	}

	public void OnStartClicked()
	{
		if(_bladeSlot == null)
			return;
		
		// Only a scanned blade with no run in progress can start, so repeated clicks cannot
		// restart a run.
		if(_bladeSlot.mWasScanned && !_bladeSlot.mTrackActive)
		{
			AvatarTrackUtils.ProcessAvatarTrackStart(_bladeSlot);
			
			AvatarTrackDialog dialog = DialogManager.Instance.Show("AvatarTrackDialog", null, _bladeSlot.mIndex) as AvatarTrackDialog;
			if(dialog != null)
				dialog.SkipAutoAdvance = true;
			
			UpdateState();
		}
	}
	
	// results button click to claim the blade again
	public void OnResultsClicked()
	{
		if(_bladeSlot == null)
			return;
		
		DateTime timeNow = System.DateTime.Now;
		// Re-checks the end time so a claim cannot happen before the run is done.
		if(_bladeSlot.mWasScanned && _bladeSlot.mTrackActive && timeNow >= _bladeSlot.mTrackEnd)
		{
			AvatarTrackUtils.ProcessAvatarTrackComplete(_bladeSlot);
			
			UpdateState();
		}
	}
	
	// on timer clicked, open the dialog to skip to the end
	public void OnTimerClicked()
	{
		if(_bladeSlot == null)
			return;
		
		AvatarTrackDialog dialog = DialogManager.Instance.Show("AvatarTrackDialog", null, _bladeSlot.mIndex) as AvatarTrackDialog;
		if(dialog != null)
			dialog.SkipAutoAdvance = true;
	}
}

/*
 * Animates an XP results meter for one blade part. Init works out the starting XP and levels from
 * the earned and current XP. Open scales in the headline and the meter and builds the first fill
 * segment. FillMeter then lets Update advance that segment each frame. Each segment covers at most
 * one level, so a gain of several levels plays as a chain of fills; when a fill ends,
 * OnMeterFillComplete either counts a level up, updates the label and punches its scale before
 * dispatching "levelUp", or marks the meter complete and dispatches "complete". Dispatch also
 * sends "open" once the meter has scaled in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AvatarResultsMeter : MonoBehaviour {

	[SerializeField] private GameObject headline;
	[SerializeField] private Image meterFill;
	[SerializeField] private Text levelText;
	[SerializeField] private Text bonusText;
	[SerializeField] private GameObject meterSheen;
	[SerializeField] private GameObject levelUpTextContainer;
	[SerializeField] private GameObject bonusTextContainer;
	
	[SerializeField] private GameObject meterContainer;
	[SerializeField] private MatchResultsMeterArrow arrow;
	
	/// <summary>
	/// Levels still to cross. Init sets it to currentLevel - lastLevel and each full segment lowers
	/// it by one, so currentLevel - levelUpCount is always the level being filled.
	/// </summary>
	[HideInInspector] public int levelUpCount;
	
	/// <summary>
	/// Once true, Update does nothing until Init clears it again.
	/// </summary>
	[HideInInspector] public bool complete = false;
	
	private BladePart bladePart;
	
	public BladePart BladePart
	{
		get
		{
			return this.bladePart;
		}
	}
	
	private EventDispatcher _dispatch;
	
	public EventDispatcher Dispatch
	{
		get {
			// Created on first access, so listeners can subscribe before Init or Open.
			if (_dispatch == null) {
				_dispatch = new EventDispatcher();
			}	
			return _dispatch;
		}
	}
	
	public void Init(BladePart bladePart, int xpEarned, int xpCurrent)
	{
		this.bladePart = bladePart;
		complete = false;
	
		// XP still to show; BuildMeterTween subtracts whatever each full-level segment uses up.
		this.fillEarned = xpEarned;
		// XP held before the gain, e.g. xpCurrent 350 with xpEarned 200 starts the meter from 150.
		this.xpLast = xpCurrent - this.fillEarned;
		this.lastLevel = PlayerSaveDataManager.GetLevelFromExpPoints(xpLast);
		this.currentLevel = PlayerSaveDataManager.GetLevelFromExpPoints(xpCurrent);
		
		levelText.text = lastLevel.ToString();
		bonusText.text = "+" + xpEarned.ToString("#,##0");
		headline.GetComponent<Text>().text = this.bladePart.PartName.ToUpper();
		
		SetLevelUpCount(lastLevel, currentLevel);
		
		bonusTextContainer.SetActive(false);
	}
		
	private int lastLevel;
	private int currentLevel;
	private int xpLast;
	private int fillEarned;
	
	private float startFill;
	private float endFill;
	private bool _fillMeter;
	
	private BasicTween meterFillTween;
	
	private BasicTween headlineTween;
	private BasicTween meterOpenTween;
	private bool _open;
	private bool _openComplete;
	
	public void Open(float openDelay)
	{
		gameObject.SetActive(true);
		_fillMeter = false;
		BuildMeterTween();
		
		// Both open tweens start at 0.1 scale, with the meter 0.1 s behind the headline. Each
		// stays at alpha 0 until Update sees its tween has started.
		headlineTween = new BasicTween(.1f, 1f, .35f, Ease.ExpoEaseOut, openDelay+.5f);
		headline.transform.localScale = new Vector3(headlineTween.value, headlineTween.value, 0f);
		headline.GetComponent<CanvasGroup>().alpha = 0f;
		
		meterOpenTween = new BasicTween(.1f, 1f, .35f, Ease.ExpoEaseOut, openDelay+.6f);
		meterContainer.transform.localScale = new Vector3(meterOpenTween.value,  meterOpenTween.value);
		meterContainer.GetComponent<CanvasGroup>().alpha = 0f;
		// Only the meter tween ends the open phase; with equal durations and the longer delay, it
		// finishes last.
		meterOpenTween.AddEventListener("complete", OnMeterOpenComplete);

		arrow.Open(openDelay);
		_open = true;
		_openComplete = false;
	}
	
	void OnMeterOpenComplete(){
		meterOpenTween.RemoveEventListener("complete", OnMeterOpenComplete);
		Dispatch.DispatchEvent("open");
		_openComplete = true;
	}
	
	public void FillMeter(bool animateBonus)	
	{
		meterSheen.SetActive(true);
		_fillMeter = true;
		if (animateBonus) 
		{
			bonusTextContainer.SetActive(true);
			AudioManager.Instance.PlayCue("Audio/Cues/GameSummary_XP", 0, true);
		}
	}
	
	public void BuildMeterTween()
	{
		meterSheen.SetActive(false);
		AnimateAnchoredPosition meterSheenAnchoredPosition = meterSheen.GetComponent<AnimateAnchoredPosition>();
		AnimateScale meterSheenScale = meterSheen.GetComponent<AnimateScale>();

		startFill = 0f;
		endFill = 0f;
		
		// Thresholds of the level being filled; with currentLevel 4 and levelUpCount 1 this is
		// level 3 and level 4.
		int currentLevelXP = GetXPAtLevel(currentLevel - levelUpCount);
		int nextLevelXP = GetXPAtLevel((currentLevel - levelUpCount) + 1);		
		
		int startFillDelta = nextLevelXP - xpLast;
		int levelXPDelta = nextLevelXP - currentLevelXP;
		
		startFill = ((float)xpLast - (float)currentLevelXP) / (float)levelXPDelta;
		
		// Example: thresholds 100 and 200, xpLast 150 and fillEarned 80 give startFill 0.5. Since
		// 50 <= 80, endFill is 1, fillEarned becomes 30 and xpLast 200, so the next call starts
		// level 4 at 0. With a next threshold of 350 it ends at 30/150 = 0.2.
		if (startFillDelta <= fillEarned)
		{
			fillEarned -= startFillDelta;
			endFill = 1f;
			xpLast = nextLevelXP;	
		} else {
			endFill = ((float)fillEarned+(float)xpLast - (float)currentLevelXP) / (float)levelXPDelta;
		}
			
		meterFill.fillAmount = startFill;
		// Duration grows with the span covered but never drops below half a second.
		float time = Mathf.Max(.5f, 1.0f * (endFill - startFill));
		EaseFuntion ease = Ease.ExpoEaseOut;
		meterSheenAnchoredPosition.delay = 0.0f;
		meterSheenAnchoredPosition.time = 1.0f;
		meterSheenScale.delay = 0.0f;
		meterSheenScale.time = 1.0f;
		// Segments that cross a level use an ease-in and a slower, later sheen.
		if (levelUpCount > 0)
		{
			ease = Ease.QuartEaseIn;
			meterSheenAnchoredPosition.delay = 0.3f;
			meterSheenAnchoredPosition.time = 1.5f;			
			meterSheenScale.delay = 0.3f;
			meterSheenScale.time = 1.5f;			
		}
		
		meterFillTween = new BasicTween(startFill, endFill, time, ease, .1f);
		meterFillTween.AddEventListener("complete", OnMeterFillComplete);
	
		meterFill.fillAmount = meterFillTween.value;
		// The sheen ends at the point on the bar that matches endFill.
		meterSheenAnchoredPosition.end = new Vector3(meterFill.GetComponent<RectTransform>().sizeDelta.x * endFill, 5f, 0f);
	}
	
	public void Update()
	{
		if (complete) return;
		
		if (_open && !_openComplete)
		{
			float headlineT = headlineTween.Update();
			headline.transform.localScale = new Vector3(headlineT, headlineT, 0f);
			
			float meterT = meterOpenTween.Update();
			meterContainer.transform.localScale = new Vector3(meterT, meterT, 0f);

			if(headlineTween.HasStarted) 
			{
				headline.GetComponent<CanvasGroup>().alpha = 1f;
			}
			if(meterOpenTween.HasStarted) 
			{
				meterContainer.GetComponent<CanvasGroup>().alpha = 1f;
			}
			
			arrow.transform.localPosition = new Vector3((-(headline.GetComponent<RectTransform>().rect.width / 2.0f) - 25.0f), -25.0f);
		}
		
		// The fill waits for FillMeter even though the tween was built in Open.
		if (_fillMeter && meterFillTween != null)
		{
			float v = meterFillTween.Update();
			meterFill.fillAmount = v;
		}
	}
	
	private void OnMeterFillComplete()
	{
		
		// BuildMeterTween makes a new tween for every segment, so this one's listener is detached
		// here.
		meterFillTween.RemoveEventListener("complete", OnMeterFillComplete);
		if (levelUpCount > 0)
		{
			levelUpCount--;
			// The label now shows the level just reached.
			levelText.text = (currentLevel - levelUpCount).ToString();
			
			LevelUpPunchScale();
		}
		else
		{
			complete = true;
			Dispatch.DispatchEvent("complete");
		}
	}

	private void LevelUpPunchScale()
	{
		Hashtable hash = new Hashtable();
		hash.Add("time", .75f);
		hash.Add("x", 1.2f);
		hash.Add("y", 1.2f);
		// iTween calls this method by name on this GameObject, so the string must match the
		// method.
		hash.Add("oncomplete", "OnLevelUpPunchComplete");
		hash.Add("oncompletetarget", this.gameObject);
			
		iTween.PunchScale(this.levelUpTextContainer, hash);
	}
	
	private void OnLevelUpPunchComplete()
	{
		Dispatch.DispatchEvent("levelUp");
	}
	
	private void SetLevelUpCount(int lastLevel, int currentLevel)
	{
		levelUpCount = currentLevel - lastLevel;
	}
	
	/// <summary>
	/// Gets the total XP at which the given level is reached
	/// </summary>
	/// <returns>The XP required to reach the given level</returns>
	private int GetXPAtLevel(int level)
	{
		return PlayerSaveDataManager.GetExpAtLevel(level);
	}
}

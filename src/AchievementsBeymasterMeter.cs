/*
 * Drives the player-level meter, where the fill image, the icon rotation and the icon color all
 * follow one displayed progress value between 0 and 1. Init subscribes to the manager's level-up
 * event, and Kill must be called to unsubscribe. Update advances only one tween per frame, in
 * priority order: the initial fill, then the fill to full on level-up, then the discharge back to
 * zero, which in turn starts a new initial fill. With no tween running, the value eases toward the
 * target set by SetFill. The level-up handler starts a coroutine that later reloads the unlock
 * display and opens the level-up dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AchievementsBeymasterMeter : MonoBehaviour 
{
	public Image Fill;
	public GameObject IconRotContainer;
	public Text RewardHeadline;
	public Text RewardName;

	public GameObject UnlockAtPanel;
	public GameObject NextLevelContainer;
	public GameObject HeaderContainer;
	public Text NextLevelText;
	public Text UnlockAtText;
	public Text LevelProgressText;
	public GameObject LevelProgressContainer;
	public AchievementsBeymasterRewardDisplay RewardDisplay;

	public GameObject MeterFXTrail;
	public GameObject LevelBurstFX;
	public AchievementsLevelIcon LevelIconBack;
	public AchievementsLevelIcon LevelIconFront;
	public GameObject LevelIconContainer;
	public GameObject UnlockFX;

	/// <summary>
	/// Progress from 0 to 1 is lerped into this range, so the image never shows as fully empty or
	/// fully full.
	/// </summary>
	private const float FILL_MIN = 0.032f;
	private const float FILL_MAX = 0.967f;


	/// <summary>
	/// Icon rotation in degrees at progress 0 and 1; the level icon container gets the negated
	/// angle.
	/// </summary>
	private const float ICON_ROT_MIN = 20;
	private const float ICON_ROT_MAX = 340;

	private int currLevelProgress;
	private int currLevelRequirement;
	private int nextLevelRequirement;

	public Color startColor;
	public Color endColor;


	/// <summary>
	/// mCurrentPerc is the displayed progress and mTargetPerc is the value it eases toward when no
	/// tween runs. Tweens keep the two equal, so the meter does not drift once a tween ends.
	/// </summary>
	private float mCurrentPerc;
	private float mTargetPerc;

	private BasicTween initFillTween;
	private BasicTween levelUpTween;
	private BasicTween dischargeTween;

	/// <summary>
	/// Set from a level-up until its dialog opens; while it is set, SetFill leaves the progress
	/// text alone.
	/// </summary>
	private bool isLevelingUp;
	
	public void Init(){

		BeymasterManager.Instance.OnBeymasterLevelUp += OnLevelUp;

		LevelIconBack.SetLevel(BeymasterManager.Instance.Level);
		LevelIconFront.SetLevel(BeymasterManager.Instance.Level);
		
		// Starts the meter empty and tweens it up to the progress within the current level.
		initFillTween = new BasicTween(0,BeymasterManager.Instance.GetLevelProgress(),0.75f,Ease.QuartEaseInOut,0.25f);
		

		
		mCurrentPerc = initFillTween.value;
		mTargetPerc = mCurrentPerc;

		LoadUnlock();

		// The current and next level requirements bound the span shown in the progress text.
		currLevelRequirement = BeymasterManager.Instance.GetLevelPointRequirement(BeymasterManager.Instance.Level);
		nextLevelRequirement = BeymasterManager.Instance.GetLevelPointRequirement(BeymasterManager.Instance.Level+1);

		// Simplifies to Points minus the current requirement: with requirements 1000 and 1500 and
		// 1200 points, 1500 - 1000 - 300 = 200.
		currLevelProgress = nextLevelRequirement - currLevelRequirement - (nextLevelRequirement - BeymasterManager.Instance.Points);

		SetProgressText(BeymasterManager.Instance.GetLevelProgress());
		
		
		 
	}

	/// <summary>
	/// Shows the reward for the next unlock level. When there is none, it shows an empty reward
	/// display and hides the unlock and next-level panels. The header is hidden while the display
	/// is rebuilt and shown again at the end.
	/// </summary>
	private void LoadUnlock()
	{
		HeaderContainer.SetActive(false);
		RewardDisplay.Close();
		NextLevelContainer.SetActive(false);
		int unlockLevel = BeymasterManager.Instance.GetNextRewardUnlockLevel();
		BeymasterLevelUnlock newUnlock = BeymasterManager.Instance.GetLevelUnlock(unlockLevel);
		if(newUnlock == null)
		{
			RewardDisplay.Init(null);
			UnlockAtPanel.SetActive(false);
			NextLevelContainer.SetActive(false);
			RewardDisplay.Open();
		}
		else
		{
			RewardDisplay.Init(newUnlock);
			NextLevelText.text = (BeymasterManager.Instance.Level +1).ToString();
			UnlockAtPanel.SetActive(true);
			NextLevelContainer.SetActive(true);
			RewardDisplay.Open();
		}

		HeaderContainer.SetActive(true);
	}

	
	/// <summary>
	/// Without this, the manager's event keeps a handler pointing at this meter after it is
	/// discarded.
	/// </summary>
	public void Kill()
	{
		BeymasterManager.Instance.OnBeymasterLevelUp -= OnLevelUp;
	}
	
	public void Update()
	{
		if(initFillTween != null)
		{
			mCurrentPerc = initFillTween.value;
			mTargetPerc = mCurrentPerc;
			initFillTween.Update();
			if(initFillTween.IsComplete)
			{
				initFillTween = null;
			}
		}
		else if(levelUpTween != null)
		{
			mCurrentPerc = levelUpTween.value;
			mTargetPerc = levelUpTween.value;
			levelUpTween.Update();
			// Once the fill reaches full, the icons take the new level, pulse and show the burst.
			// At level 99 the unlock panel reloads and no discharge follows; otherwise the meter
			// drains to zero and the next-level label hides.
			if(levelUpTween.IsComplete)
			{
				Hashtable args = new Hashtable();
	            args.Add("x", 1.0f);
	            args.Add("y", 1.0f);
	            args.Add("time", 1.0f);
				LevelIconBack.SetLevel(BeymasterManager.Instance.Level);
				LevelIconFront.SetLevel(BeymasterManager.Instance.Level);

	            iTween.PunchScale(LevelIconContainer, args);


				LevelBurstFX.SetActive(true);

				//handle unlock FX
				if(BeymasterManager.Instance.IsUnlockOnLevel(BeymasterManager.Instance.Level))
				{

					StartCoroutine(PlayUnlockFX());

				}

				if(BeymasterManager.Instance.Level == 99)
				{
					LoadUnlock();
				}
				else
				{
					dischargeTween = new BasicTween(1.0f,0.0f,0.75f,Ease.QuartEaseInOut, 1);
					NextLevelContainer.SetActive(false);
				}

				levelUpTween = null;
			}
		}
		else if(dischargeTween != null)
		{
			mCurrentPerc = dischargeTween.value;
			mTargetPerc = mCurrentPerc;
			dischargeTween.Update();
			if(dischargeTween.IsComplete)
			{
				NextLevelText.text = (BeymasterManager.Instance.Level +1).ToString();
				NextLevelContainer.SetActive(true);
				// After the drain, the meter refills from zero to the progress within the new
				// level, which routes back through the initial-fill branch.
				initFillTween = new BasicTween(0.0f,BeymasterManager.Instance.GetLevelProgress(),0.5f,Ease.QuartEaseInOut, 0.25f);

				SetProgressText(BeymasterManager.Instance.GetLevelProgress());
				dischargeTween = null;
			}
		}
		else
		{
			// With no tween, closes 10% of the remaining gap each frame: going from 0.2 toward
			// 0.6, the next value is 0.24.
			mCurrentPerc += (mTargetPerc - mCurrentPerc)* 0.1f;
		}

		// Every visual is derived from mCurrentPerc each frame, so the tweens only need to set
		// that value.
		Fill.fillAmount = GetMeterFill(mCurrentPerc);
		IconRotContainer.transform.localEulerAngles = new Vector3(0,0,GetIconRot(mCurrentPerc));
		LevelIconContainer.transform.localEulerAngles = new Vector3(0,0,-GetIconRot(mCurrentPerc));
		
		LevelIconBack.SetColor(GetIconColor(mCurrentPerc));
		LevelIconFront.SetColor(GetIconColor(mCurrentPerc));

	}


	public IEnumerator PlayUnlockFX()
	{

		UnlockFX.SetActive(false);
		// Deactivates the effect, waits half a second, then reactivates it and plays the unlock
		// cue.
		yield return new WaitForSeconds(0.5f); 
		UnlockFX.SetActive(true);
		AudioManager.Instance.PlayCue("Audio/Cues/PlayerLevelUp_Unlock");


	}



	/// <summary>
	/// Only sets the target, so the meter eases there in Update; while a tween runs, the tween
	/// overwrites this target.
	/// </summary>
	public void SetFill(float value)
	{
		MeterFXTrail.SetActive(true);
		mTargetPerc = value;
		if(!isLevelingUp)
		{
			SetProgressText(value);
		}
	}


	/// <summary>
	/// Starts the fill-to-full tween from wherever the meter is now. Requirements are refreshed for
	/// the new level so that the text set after the discharge uses the new span.
	/// </summary>
	private void OnLevelUp()
	{
		isLevelingUp = true;
		LevelProgressContainer.SetActive(false);
		levelUpTween = new BasicTween(mCurrentPerc,1.0f,0.5f,Ease.QuartEaseInOut, 0);

		mCurrentPerc = levelUpTween.value;
		mTargetPerc = mCurrentPerc;
		currLevelRequirement = BeymasterManager.Instance.GetLevelPointRequirement(BeymasterManager.Instance.Level);
		nextLevelRequirement = BeymasterManager.Instance.GetLevelPointRequirement(BeymasterManager.Instance.Level+1);
		
		currLevelProgress = nextLevelRequirement - currLevelRequirement - (nextLevelRequirement - BeymasterManager.Instance.Points);
		StartCoroutine(DoLevelUpFX());
	}

	private IEnumerator DoLevelUpFX()
	{
		// After three seconds, reloads the unlock display if this level grants one, swaps the icon
		// layers back and opens the dialog. Clearing the flag lets SetFill update the text again.
		yield return new WaitForSeconds(3.0f);
		if(BeymasterManager.Instance.IsUnlockOnLevel(BeymasterManager.Instance.Level))
		{
			LoadUnlock();
		}
		LevelIconBack.gameObject.SetActive(true);
		LevelIconFront.gameObject.SetActive(false);
		DialogManager.Instance.Show("BeymasterLevelUpDialog");
		isLevelingUp = false;

	}

	/// <summary>
	/// Shows the front icon in place of the back one; DoLevelUpFX swaps them back.
	/// </summary>
	public void ResortFXLayers()
	{
		LevelIconBack.gameObject.SetActive(false);
		LevelIconFront.gameObject.SetActive(true);
	}
	
	private float GetMeterFill(float perc)
	{
		return Mathf.Lerp(FILL_MIN,FILL_MAX,perc);
	}
	private float GetIconRot(float perc)
	{
		return Mathf.Lerp(ICON_ROT_MIN,ICON_ROT_MAX,perc);
	}

	private Color GetIconColor(float perc)
	{
		return Color.Lerp(startColor,endColor,perc);
	}

	/// <summary>
	/// Both branches hide the container, and only below level 99 is it refilled and shown. The
	/// numerator is progress times the level span: a span of 500 at progress 0.4 shows "200/500",
	/// with thousands separators.
	/// </summary>
	private void SetProgressText(float progress)
	{
		if(BeymasterManager.Instance.Level == 99)
		{
			LevelProgressContainer.SetActive(false);
		}
		else
		{
			LevelProgressContainer.SetActive(false);
			int denominator = nextLevelRequirement - currLevelRequirement; //nextlevel - current level
			float numerator = Mathf.Lerp (0f,denominator,progress); //progress * denominator
			LevelProgressText.text = ((int)numerator).ToString("#,##0") + "/" + denominator.ToString("#,##0");
			LevelProgressContainer.SetActive(true);
		}
	}



}

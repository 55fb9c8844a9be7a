/*
 * Shows one achievement as a UI row and animates it in, out and upward. Init fills the texts,
 * scales the progress meter and sets up the collect button from the achievement's completion
 * state. OnCollectClick plays a press effect for a quarter second and then asks AchievementManager
 * to pay the reward. Each of the three slide methods starts a tween that Update advances every
 * frame and writes into the anchored position; the collect slide destroys the row when it ends.
 * Animating stays true until every tween has finished and the press effect has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StandardAchievementPanel : MonoBehaviour
{
	public Text DescriptionText;
	public Text RequirementText;
	public RectTransform MeterFill;
	public Text RewardText;
	public Text ButtonLabel;
	public SnappyButton2 Button;
	public GameObject ButtonEnabledBacking;
	public GameObject ButtonDisabledBacking;
	public GameObject PressFX;
	
	private int mSlot;
	private BaseAchievement mAchievement;
	private bool mAnimating;
	private AchievementsDialog mDialog;
	
	private BasicTween mBuildSlide;
	private BasicTween mCollectSlide;
	private BasicTween mAddSlide;
	
	private RectTransform mRectTransform;
	
	private bool playingCollectFX;
	
	//public functions
	public void Init(BaseAchievement achievement, int slot, AchievementsDialog dialog)
	{
		mAchievement = achievement;
		mSlot = slot;
		mDialog = dialog;
		DescriptionText.text = achievement.GetDescription();
		RequirementText.text = achievement.Progress.ToString() + "/" + achievement.Requirement.ToString();
		// The meter's x scale is the completion fraction, so a PercComplete of 0.5 fills half the
		// bar.
		MeterFill.localScale = new Vector3(achievement.PercComplete, 1,1);
		RewardText.text = achievement.Reward.ToString("#,##0");
		Button.Init();
		if(achievement.IsComplete)
		{
			ButtonLabel.text = Translator.Instance.Token("common_collect");
			// Enable and Disable are skipped in debug builds; only the backing objects and the
			// label change there.
			if(!Debug.isDebugBuild)
				Button.Enable();
			ButtonEnabledBacking.SetActive(true);
			ButtonDisabledBacking.SetActive(false);
		}
		else
		{
			ButtonLabel.text = Translator.Instance.Token("common_reward");
			if(!Debug.isDebugBuild)
				Button.Disable(true);
			ButtonEnabledBacking.SetActive(false);
			ButtonDisabledBacking.SetActive(true);
		}
		
		PressFX.SetActive(false);
	}
	
	public BaseAchievement Achievement
	{
		get{ return mAchievement; }
	}
	
	public int Slot
	{
		get{return mSlot;}
		set{ mSlot = value; }
	}
	
	public void OnCollectClick()
	{
		// Clicks are ignored while the owning dialog reports that it is animating.
		if(mDialog.Animating)
			return;
		
		mAnimating = true;
		playingCollectFX = true;
		StartCoroutine(PlayCollectFX());
	}
	
	public IEnumerator PlayCollectFX()
	{
		PressFX.SetActive(true);
		yield return new WaitForSeconds(0.25f);
		// The reward call waits 0.25 seconds so the press effect shows first. Clearing
		// playingCollectFX lets Update drop mAnimating once no tween is running.
		playingCollectFX = false;
		AchievementManager.Instance.CollectAchievementReward(mAchievement);
	}
	
	public bool Animating
	{
		get{ return mAnimating; }
	}
	
	public void BuildSlide(float delay = 0)
	{
		mAnimating = true;
		mBuildSlide = new BasicTween(-1000,0,0.75f, Ease.ExpoEaseOut, delay);
		// Writes the tween's current value at once instead of waiting for the next Update.
		Rect.anchoredPosition = new Vector2(mBuildSlide.value, Rect.anchoredPosition.y);
	}
	
	public void CollectSlide()
	{
		mCollectSlide = new BasicTween(0,1000,0.35f, Ease.QuartEaseIn, 0);
		Rect.anchoredPosition = new Vector2(mCollectSlide.value, Rect.anchoredPosition.y);
	}
	
	public void AddSlide(float delay = 0)
	{
		mAnimating = true;
		// Moves the row 155 units up from its current y, for example from 310 to 465, and pins x
		// to 0.
		mAddSlide = new BasicTween(Rect.anchoredPosition.y,Rect.anchoredPosition.y+155f,0.35f, Ease.QuartEaseInOut, delay);
		Rect.anchoredPosition = new Vector2(0,mAddSlide.value);
	}
	
	private RectTransform Rect
	{
		get{
			if(mRectTransform == null) {
				mRectTransform = gameObject.GetComponent<RectTransform>();
			}
			return mRectTransform;
		}
	}
	
	public void Update()
	{
		if(mBuildSlide != null)
		{
			mBuildSlide.Update();
			Rect.anchoredPosition = new Vector2(mBuildSlide.value, Rect.anchoredPosition.y);
			if(mBuildSlide.IsComplete)
				mBuildSlide = null;
		}
		
		if(mCollectSlide != null)
		{
			mCollectSlide.Update();
			Rect.anchoredPosition = new Vector2(mCollectSlide.value, Rect.anchoredPosition.y);
			if(mCollectSlide.IsComplete)
			{
				mCollectSlide = null;
				// The row removes itself when the collect slide finishes, so nothing runs for it
				// after this frame.
				Destroy(gameObject);
			}
		}
		
		if(mAddSlide != null)
		{
			mAddSlide.Update();
			Rect.anchoredPosition = new Vector2(0,mAddSlide.value);
			if(mAddSlide.IsComplete)
				mAddSlide = null;
		}
		
		// mAnimating clears only when all three tweens are null and the press effect has finished.
		if(mBuildSlide == null && mCollectSlide == null && mAddSlide == null && playingCollectFX == false)
		{
			mAnimating = false;
			
		}
	}
}

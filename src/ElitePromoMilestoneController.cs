/*
 * Animates one milestone bar of the promo meter from a start fill to an end fill and, when the
 * fill reaches full during that animation, plays a two-part sheen across the shield and then
 * raises OnLevelUp. Init picks the case: a fill that rises from below 1 to exactly 1 counts as a
 * level-up with an ease-in-out tween, any other rise gets an ease-out tween, and no rise leaves
 * the bar still. Update drives the fill tween, and on a level-up it swaps the details panel for
 * the complete panel and runs the shield tweens in turn.
 */
using UnityEngine;
using UnityEngine.UI;

/* 
	Represents a milestone in the Elite Promo Meter
*/
public class ElitePromoMilestoneController : MonoBehaviour
{
	public GameObject CompleteContainer;
	public GameObject DetailsContainer;
	public Text LevelText;

	public Image Fill;
	public RectTransform ShieldSheen;

	public GameObject FillSheen;

	private BasicTween mFillTween;
	private BasicTween mShieldReflectTween;
	private bool mLeveledUp = false;
	private bool mShieldTweenComplete = false;

	private int mLevel = 0;

	public delegate void OnMilestoneLevelUp();
	public event OnMilestoneLevelUp OnLevelUp;

	public void Init(int level, float startProgress, float endProgress, float delay)
	{
		mLevel = level;
		mLeveledUp = false;

		// A milestone that starts full keeps whatever containers it already shows; only partial
		// ones are reset to the details view.
		if (startProgress < 1f)
		{
			DetailsContainer.SetActive (true);
			CompleteContainer.SetActive (false);
		}

		Fill.fillAmount = startProgress;
		LevelText.text = level.ToString ();

		FillSheen.SetActive (false);

		//See if the player leveled up by collecting XP
		if (startProgress < 1 && endProgress == 1)
		{
			mLeveledUp = true;
			mFillTween = new BasicTween (startProgress, endProgress, 0.5f, Ease.QuintEaseInOut, delay);

			ShieldSheen.gameObject.SetActive (false);
			mShieldTweenComplete = false;

			// The fill sheen's delay is set 0.2 below the fill tween's: with delay 1.5 it gets
			// 1.3.
			FillSheen.GetComponent<AnimateAnchoredPosition> ().delay = delay - 0.2f;
			FillSheen.SetActive (true);
		}

		// A milestone that levels up in this Init skips this plain fill.
		if (!mLeveledUp && endProgress > startProgress)
		{
			mFillTween = new BasicTween (startProgress, endProgress, 0.5f, Ease.QuintEaseOut, delay);

			FillSheen.GetComponent<AnimateAnchoredPosition> ().delay = delay - 0.2f;
			FillSheen.SetActive (true);
		}
	}

	public void Update()
	{
		if (mFillTween != null)
		{
			// The value is read before the tween advances, so the exact end value is written
			// separately once the tween completes.
			Fill.fillAmount = mFillTween.value;
			mFillTween.Update ();

			if (mFillTween.IsComplete)
			{
				Fill.fillAmount = mFillTween.to;
				mFillTween = null;

				//Trigger level up animation
				if (mLeveledUp)
				{
					CompleteContainer.SetActive (true);
					DetailsContainer.SetActive (false);

					AnimateShieldReflection();
				}
			}
		}

		if (mShieldReflectTween != null)
		{
			ShieldSheen.anchoredPosition = new Vector2 (mShieldReflectTween.value, 0f);
			mShieldReflectTween.Update ();

			if (mShieldReflectTween.IsComplete)
			{
				ShieldSheen.anchoredPosition = new Vector2 (mShieldReflectTween.to, 0f);
				mShieldReflectTween = null;

				//setup the second tween
				if (mShieldTweenComplete == false)
				{
					mShieldReflectTween = new BasicTween(-50, 0f, 0.35f, Ease.QuintEaseOut, 0f);
					ShieldSheen.anchoredPosition = new Vector2 (mShieldReflectTween.value, 0f);
					mShieldTweenComplete = true;
				}
				else
				{
					//signal the level up completed
					if (mLeveledUp && OnLevelUp != null)
						OnLevelUp ();
				}
			}
		}
	}

	public int Level { get { return mLevel; } }

	private void AnimateShieldReflection()
	{
		mShieldReflectTween = new BasicTween (-50, 100f, 0.25f, Ease.Linear, 0f);
		ShieldSheen.anchoredPosition = new Vector2 (mShieldReflectTween.value, 0f);

		ShieldSheen.gameObject.SetActive (true);
	}
}

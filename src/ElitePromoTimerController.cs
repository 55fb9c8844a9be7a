/*
 * Shows one elite promo contest: a countdown to its end, a goal sentence with the level goal
 * spliced in, and the coin reward. It swaps the reward view for a completed view once that contest
 * finishes. Enter subscribes to the contest manager's completion event and Exit unsubscribes, so
 * each Enter needs a matching Exit. SetContest stores the contest that the completion handler
 * compares against, so it has to run before any completion event reaches this controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElitePromoTimerController : MonoBehaviour
{
    public TimerDisplay PromoTimer;
    public Text GoalTextPrefix;
    public Text GoalText;
    public Text GoalTextSuffix;
    
    public Text RewardLabel;
    public GameObject RewardContainer;
    public GameObject CompleteContainer;
    
    /// <summary>
    /// Set by SetContest. OnContestComplete uses its ConfigID to ignore completions of other
    /// contests.
    /// </summary>
    private PromoConstestData mPromoContest;
    
    public delegate void OnContestRewardEarned();
    public event OnContestRewardEarned OnRewardEarned;
    
    public void Enter()
    {
        PromoContestManager.Instance.OnContestCompleted += OnContestComplete;
    }
    
    public void SetContest(PromoConstestData promoConstest)
    {
        mPromoContest = promoConstest;
        PromoTimer.Init(promoConstest.LocalizedEndDate);
        
        // goal text
        var lGoalString = Translator.Instance.Token("elite_promo_goal");
        // The translated goal sentence must contain "#level". Without it, the split yields one
        // element and lSplit[1] throws IndexOutOfRangeException.
        var lSplit = lGoalString.Split(new string[]{"#level"}, System.StringSplitOptions.None);
        
        var lPrefix = lSplit[0];
        var lSuffix = lSplit[1];
        
        // Drops the character just before and just after the token, so the level gets its own
        // Text. For example, "Reach #level now" gives prefix "Reach" and suffix "now".
        lPrefix = lPrefix.Remove(lPrefix.Length - 1);
        lSuffix = lSuffix.Remove(0, 1);
        
        GoalTextPrefix.text = lPrefix;
        GoalText.text = Translator.Instance.Token("common_level") + " " + promoConstest.LevelGoal.ToString();
        GoalTextSuffix.text = lSuffix;

        // The custom format groups thousands and pads to at least three digits. For example, 1500
        // becomes "1,500" and 50 becomes "050".
        string lRewardString = promoConstest.BeycoinReward.ToString("#,#000");
        RewardLabel.text = lRewardString + " " + Translator.Instance.Token("common_reward");
        
        // Resets both containers to the not-complete view first, so a controller reused for
        // another contest does not keep a stale completed state.
        RewardContainer.SetActive(true);
        CompleteContainer.SetActive(false);
        
        // A contest that is already complete when assigned gets the completed view at once,
        // without waiting for the manager's event.
        if (promoConstest.ContestComplete)
        {
            OnContestComplete(promoConstest);
        }
    }
    
    public void Exit()
    {
        PromoContestManager.Instance.OnContestCompleted -= OnContestComplete;
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    private void OnContestComplete(PromoConstestData constestData)
    {
        // The manager's event fires for every contest, so only a completion whose ConfigID matches
        // the stored contest changes this view.
        if (constestData.ConfigID == mPromoContest.ConfigID)
        {
            RewardContainer.SetActive(false);
            CompleteContainer.SetActive(true);
        }
    }
}

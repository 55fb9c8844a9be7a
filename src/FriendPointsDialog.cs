/*
 * Shows a friend-points meter that fills from a cached point count to the current total plus a
 * pending award, then plays a reward sequence when the manager reports the player eligible. Enter
 * sizes the meter from the static cache s_lastKnownPoints. ShowPendingFriendPoints starts a tween,
 * and Update advances that tween each frame, writing its progress back into the cache. When the
 * tween finishes, OnMeterAnimComplete enables the accept button and, if the player is eligible,
 * runs the RewardEffect coroutine, which ends by calling RewardCheck. RewardCheck zeroes the cache
 * and asks the manager to grant the reward, and OnAcceptClicked runs the same check before
 * invoking the accept callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class FriendPointsDialog : DialogController
{
    public GameObject Panel;
    public AnimateAnchoredPosition PanelAnimator;
    public RectTransform MeterFillRect;
    public Image Icon;
    public GameObject DetailsContainer;
    public Text PointsText;
    public Text ReasonText;
    public Text EffectPointsText;
    public SnappyButton2 AcceptButton;
    public GameObject RewardEffectObject;

    /// <summary>
    /// Non-null only while the meter is animating; Update samples it each frame, and
    /// OnMeterAnimComplete and OnAcceptClicked clear it.
    /// </summary>
    private BasicTween mMeterTween;
    /// <summary>
    /// Full fill width, read from MeterFillRect on the first SetMeterPercent call; -1 means not yet
    /// captured, so the rect's authored width is treated as 100%.
    /// </summary>
    private float mMeterBaseWidth = -1;
    /// <summary>
    /// Cleared by ShowPendingFriendPoints and set by RewardCheck only when it actually asks for a
    /// reward, so repeat calls for the same award return early.
    /// </summary>
    private bool mDidRewardCheck;

    // Keep this static as this is a singleton-like panel
    private static int s_lastKnownPoints = -1;

    /// <summary>
    /// Invoked by OnAcceptClicked, which the reward callback also calls when a reward was granted.
    /// </summary>
    private Action mAcceptCallback;

    public override void Enter()
    {
        base.Enter();

        // -1 means nothing is cached yet; the first Enter seeds it from the manager, while later
        // Enters keep the last animated value because the field is static.
        if (s_lastKnownPoints < 0)
        {
            s_lastKnownPoints = FriendPointsManager.Instance.GetFriendPoints();
        }

        // Cast to float before dividing so integer division does not give 0, e.g. 30 cached points
        // with a requirement of 100 gives a 0.3 fill.
        float baseMeterPercent = (float)s_lastKnownPoints / FriendPointsManager.Instance.GetRewardRequirement();
        SetMeterPercent(baseMeterPercent);
        AudioManager.Instance.PlayCue("Audio/Cues/FriendReward_OpenPanel");

        bool animate = PanelAnimator != null;

        if (animate)
        {
            // Entered runs only after the panel animation finishes; with no animator it runs at
            // once.
            PanelAnimator.Play((component) =>
            {
                Entered();
            }, false);
        }
        else
        {
            Entered();
        }
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetAcceptCallback(Action callback)
    {
        mAcceptCallback = callback;
    }

    public void ShowPendingFriendPoints(PendingFriendPoints pendingFriendPoints)
    {
        int friendPoints = FriendPointsManager.Instance.GetFriendPoints();
        int rewardReq = FriendPointsManager.Instance.GetRewardRequirement();
        // The start comes from the cache (what the meter last showed), the target from the
        // manager's total plus the pending award, e.g. cache 30, total 30, pending 20, requirement
        // 100 animates 0.3 to 0.5; SetMeterPercent clamps targets above 1.
        float baseMeterPercent = (float)s_lastKnownPoints / (float)rewardReq;
        float toMeterPercent = (float)(friendPoints + pendingFriendPoints.FriendPoints) / (float)rewardReq;

        DetailsContainer.SetActive(true);

        PointsText.text = string.Format("+{0}", pendingFriendPoints.FriendPoints);
        ReasonText.text = GetFriendPointReasonString(pendingFriendPoints.Reason);

        float meterAnimDelay = 0.75f;

        // Before Entered has run, every animation and the audio cue below waits 0.5 s; afterwards
        // they start immediately.
        float delay = IsEntered ? 0 : 0.5f;

        // Tween runs 0.75 s with an exponential ease-out, starting after the delay.
        mMeterTween = new BasicTween(baseMeterPercent, toMeterPercent, meterAnimDelay, Ease.ExpoEaseOut, delay);
        // Snaps the meter to the start value now so it does not show a stale width before the
        // first Update.
        SetMeterPercent(baseMeterPercent);

        Vector3 punchScale = new Vector3(1.3f, 1.3f, 1.3f);
        Vector3 baseScale = Vector3.one;
        // Points text punches to 1.3x over 0.15 s (0.75 * 0.2), then the completion callback
        // shrinks it back to 1x over 0.25 s.
        PointsText.gameObject.AnimateScaleTo(punchScale, meterAnimDelay * 0.2f, EaseMode.Out, EaseType.Cubic, baseScale, delay, () =>
        {
            PointsText.gameObject.AnimateScaleTo(baseScale, meterAnimDelay / 3f, EaseMode.Out, EaseType.Cubic);
        });

        // The delay is passed in milliseconds, so 0.5 s becomes 500.
        AudioManager.Instance.PlayCue("Audio/Cues/FriendReward_AddPoints", (int)(delay * 1000), true);

        if (EffectPointsText != null)
        {
            EffectPointsText.gameObject.SetActive(true);
            EffectPointsText.text = PointsText.text;

            // The copy grows to 2.5x over 0.75 s while fading out over 0.6 s, so it is invisible
            // before it stops growing.
            float effectDelay = meterAnimDelay;
            EffectPointsText.gameObject.AnimateScaleTo(new Vector3(2.5f, 2.5f, 2.5f), effectDelay, EaseMode.Out, EaseType.Cubic, Vector3.one, delay);
            effectDelay = meterAnimDelay * 0.8f;
            EffectPointsText.gameObject.AnimateAlphaTo(0, effectDelay, EaseMode.Out, EaseType.Cubic, 1.0f, delay);
        }

        // Re-arms RewardCheck for this new award.
        mDidRewardCheck = false;
    }

    private void SetMeterPercent(float percent)
    {
        if (this.mMeterBaseWidth < 0)
        {
            this.mMeterBaseWidth = this.MeterFillRect.sizeDelta.x;
        }

        // Clamping keeps the fill between zero and the captured base width whatever percent is
        // passed in.
        percent = Mathf.Clamp01(percent);

        Vector2 size = this.MeterFillRect.sizeDelta;

        size.x = this.mMeterBaseWidth * percent;

        this.MeterFillRect.sizeDelta = size;
    }

    /// <summary>
    /// Any reason without a case returns an empty string.
    /// </summary>
    private string GetFriendPointReasonString(FriendPointsReason reason)
    {
        string reasonString = string.Empty;

        switch (reason)
        {
            case FriendPointsReason.ADDED_FRIEND:
                reasonString = Translator.Instance.Token("friend_points_reason_added_friend");
                break;
            case FriendPointsReason.BATTLE_LEAGUE_HOST:
                reasonString = Translator.Instance.Token("friend_points_reason_league_host");
                break;
            case FriendPointsReason.BATTLE_LEAGUE_PARTICIPANT:
                reasonString = Translator.Instance.Token("friend_points_reason_league_participant");
                break;
            case FriendPointsReason.SHARED_GIFT:
                reasonString = Translator.Instance.Token("friend_points_reason_shared_gift");
                break;
        }

        return reasonString;
    }

    private void Update()
    {
        if (mMeterTween != null)
        {
            // The sampled value is also truncated into the static cache below, e.g. 0.456 with a
            // requirement of 100 stores 45, so a dialog reopened mid-animation starts near where
            // the meter was.
            float currentMeterPercent = mMeterTween.Update();

            SetMeterPercent(currentMeterPercent);

            // Update out local cache as we go
            s_lastKnownPoints = (int)(currentMeterPercent * FriendPointsManager.Instance.GetRewardRequirement());

            if (mMeterTween.IsComplete)
            {
                // Sets the fill to the tween's target rather than the last sampled value before
                // completing.
                SetMeterPercent(mMeterTween.to);

                OnMeterAnimComplete();
            }
        }
    }

    private void OnMeterAnimComplete()
    {
        AcceptButton.Enable();

        // Clearing the tween stops Update from running the completion path again on later frames.
        mMeterTween = null;

        // The effect coroutine receives RewardCheck as its done callback, so the reward is
        // requested only after the shake and punch finish.
        if (FriendPointsManager.Instance.EligibleForReward())
        {
            StartCoroutine(RewardEffect(RewardCheck));
        }
    }

    private void RewardCheck()
    {
        // Stops a second reward request after one has already been made for this award.
        if (mDidRewardCheck)
        {
            return;
        }

        if (FriendPointsManager.Instance.EligibleForReward())
        {
            // Set our local cache to 0, because after the reward it all resets
            s_lastKnownPoints = 0;
            // Meter and cache drop to zero before the reward is requested, and the award details
            // are hidden.
            SetMeterPercent(0);

            DetailsContainer.SetActive(false);

            // A granted reward takes the same path as pressing accept, so the accept callback
            // fires.
            FriendPointsManager.Instance.CheckForReward((didReward) =>
            {
                if (didReward)
                {
                    OnAcceptClicked();
                }
            });
            mDidRewardCheck = true;
        }
    }

    private IEnumerator RewardEffect(Action effectDoneCallback)
    {
        // Sequence: audio cue, optional effect object shown for 0.5 s, a 0.7 s icon shake, a scale
        // punch, then the callback.
        AudioManager.Instance.PlayCue("Audio/Cues/FriendReward_MeterFullSequence");

        if (RewardEffectObject != null)
        {
            RewardEffectObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            RewardEffectObject.SetActive(false);
        }

        // Saved so the icon returns to its exact place after the shake.
        Vector2 basePos = Icon.rectTransform.anchoredPosition;

        float shakeTime = 0.7f;
        float startTime = Time.time;

        // Rotational shake
        while (Time.time - startTime < shakeTime)
        {
            float strength = 40;
            float speed = 10;

            // Perlin noise is centred by subtracting 0.5, so a strength of 40 gives roughly ±20
            // degrees of tilt.
            float angle = strength * (Mathf.PerlinNoise(speed * Time.time, 0) - 0.5f);
            Quaternion shakeRot = Quaternion.Euler(0, 0, angle);

            Icon.rectTransform.localRotation = shakeRot;

            // Positional shake
            strength = 20;
            speed = 15;

            // X and Y sample different axes of the noise so they wobble independently, roughly ±10
            // units with a strength of 20.
            float x = strength * (Mathf.PerlinNoise(speed * Time.time, 0) - 0.5f);
            float y = strength * (Mathf.PerlinNoise(0, speed * Time.time) - 0.5f);

            Icon.rectTransform.anchoredPosition = basePos + new Vector2(x, y);

            yield return new WaitForEndOfFrame();
        }

        // Restores rotation and position, since the loop leaves the last shake offset applied.
        Icon.rectTransform.localRotation = Quaternion.identity;
        Icon.rectTransform.anchoredPosition = basePos;

        // 2x punch scale out effect
        bool punchDone = false;
        Vector3 punchScale = new Vector3(1.5f, 1.5f, 1.5f);
        Vector3 baseScale = Vector3.one;
        // punchDone is set when the 0.1 s grow to 1.5x finishes, so the callback runs while the
        // 0.1 s shrink back is still playing.
        Icon.gameObject.AnimateScaleTo(punchScale, 0.1f, EaseMode.Out, EaseType.Cubic, baseScale, 0, () =>
        {
            punchDone = true;
            Icon.gameObject.AnimateScaleTo(baseScale, 0.1f, EaseMode.Out, EaseType.Cubic);
        });

        yield return new WaitUntil(() => { return punchDone; });

        if (effectDoneCallback != null)
        {
            effectDoneCallback();
        }
    }

    public void OnAcceptClicked()
    {
        // Dropping the tween stops the meter where it is, and RewardCheck still runs even if no
        // effect played.
        mMeterTween = null;

        RewardCheck();

        if (mAcceptCallback != null)
        {
            mAcceptCallback();
        }
    }
}

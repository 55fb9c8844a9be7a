using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend points: earned for adding friends, playing leagues and sharing gifts, shown one award at
/// a time in FriendPointsDialog, and traded for a coin reward each time they reach the reward
/// requirement. The total is kept in the save file.
/// </summary>
public class FriendPointsManager
{
    const string RECORD_NAME = "FriendPoints";
    const string FIELD_POINTS = "Points";

    const int REWARD_REQUIREMENT = 100;
    const int REWARD_COINS = 250;

    static FriendPointsManager s_Instance;
    public static FriendPointsManager Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new FriendPointsManager();
            return s_Instance;
        }
    }

    Queue<PendingFriendPoints> mPending = new Queue<PendingFriendPoints>();

    /// <summary>
    /// The award the dialog is showing; it counts toward the reward but is added to the total only
    /// once the player has seen it.
    /// </summary>
    PendingFriendPoints mShowing;

    int mPoints = -1;

    public int GetFriendPointsAmountForReason(FriendPointsReason reason)
    {
        switch (reason)
        {
            case FriendPointsReason.ADDED_FRIEND: return 10;
            case FriendPointsReason.BATTLE_LEAGUE_HOST: return 25;
            case FriendPointsReason.BATTLE_LEAGUE_PARTICIPANT: return 15;
            case FriendPointsReason.SHARED_GIFT: return 5;
        }
        return 0;
    }

    public int GetRewardRequirement()
    {
        return REWARD_REQUIREMENT;
    }

    public int GetFriendPoints()
    {
        if (mPoints < 0)
            mPoints = LoadPoints();
        return mPoints;
    }

    public void AddFriendPoints(PendingFriendPoints pendingFriendPoints)
    {
        if (pendingFriendPoints != null && pendingFriendPoints.FriendPoints > 0)
            mPending.Enqueue(pendingFriendPoints);
    }

    public bool EligibleForReward()
    {
        int showing = mShowing != null ? mShowing.FriendPoints : 0;
        return GetFriendPoints() + showing >= REWARD_REQUIREMENT;
    }

    /// <summary>
    /// Shows the next waiting award after the given delay, unless one is already showing.
    /// </summary>
    public void CheckPendingFriendPoints(float delay = 0f)
    {
        if (mShowing != null || mPending.Count == 0 || Main.Instance == null)
            return;

        mShowing = mPending.Dequeue();
        Main.Instance.StartCoroutine(ShowPending(mShowing, delay));
    }

    /// <summary>
    /// Adds the award being shown and, once the points reach the requirement, takes the
    /// requirement off and hands out the coin reward. The callback says whether a reward was given.
    /// </summary>
    public void CheckForReward(Action<bool> callback)
    {
        CommitShowing();

        if (GetFriendPoints() < REWARD_REQUIREMENT)
        {
            if (callback != null)
                callback(false);
            return;
        }

        SetPoints(GetFriendPoints() - REWARD_REQUIREMENT);

        UniversalReward reward = UniversalReward.CreateRewardFromId(UniversalRewardType.COINS.ToString() + "|" + REWARD_COINS);
        UniversalRewardDialog rewardDialog = DialogManager.Instance.Show("UniversalRewardDialog", null, -1) as UniversalRewardDialog;
        if (rewardDialog != null && reward != null)
        {
            rewardDialog.DoReward(reward, () =>
            {
                if (callback != null)
                    callback(true);
            });
        }
        else
        {
            PlayerSaveDataManager.Instance.ModifyPoints(REWARD_COINS);
            PlayerSaveDataManager.Instance.SavePlayerData(false);
            if (callback != null)
                callback(true);
        }
    }

    IEnumerator ShowPending(PendingFriendPoints pending, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        FriendPointsDialog dialog = DialogManager.Instance.Show("FriendPointsDialog") as FriendPointsDialog;
        if (dialog == null)
        {
            CommitShowing();
            yield break;
        }

        dialog.SetAcceptCallback(() =>
        {
            CommitShowing();
            DialogManager.Instance.Hide("FriendPointsDialog");
            CheckPendingFriendPoints(0.5f);
        });
        dialog.ShowPendingFriendPoints(pending);
    }

    void CommitShowing()
    {
        if (mShowing == null)
            return;

        SetPoints(GetFriendPoints() + mShowing.FriendPoints);
        mShowing = null;
    }

    int LoadPoints()
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        if (file == null)
            return 0;

        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(RECORD_NAME, false);
        if (record == null)
            return 0;

        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(FIELD_POINTS, false);
        return field != null ? Mathf.Max(0, field.Integer) : 0;
    }

    void SetPoints(int points)
    {
        mPoints = Mathf.Max(0, points);

        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        if (file == null)
            return;

        file.GetSaveLoadRecord(RECORD_NAME, true).SetField(FIELD_POINTS, mPoints);
        SaveLoadManager.Instance.RequestSave(null);
    }
}

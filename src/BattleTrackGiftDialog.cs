/*
 * Shows the rewards earned from a set of battles and lets the player gift the coin reward to a
 * friend. Init fills the reward labels from the results and keeps the coin amount. The gift button
 * opens ChooseFriendDialog, and the chosen friend goes to the FinishGift coroutine. On success it
 * awards friend points, records the recipient and closes through Close, the same path that back
 * and accept use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BattleTrackGiftDialog.cs
/// </summary>
public class BattleTrackGiftDialog : DialogController
{
    public delegate void DialogClosed();
    /// <summary>
    /// Raised by Close before the dialog is hidden.
    /// </summary>
    public event DialogClosed OnDialogClosed;

    /// <summary>
    /// Set only after a gift succeeds; closing through back or accept leaves it unchanged.
    /// </summary>
    public Friend Recipient { get; private set; }

    public OverlayPanelController2 OverlayPanel;
    public Text BeymasterPointsRewardText;
    public Text XPRewardText;
    public Text BeycoinsRewardText;
    public Text BeycoinGiftText;
    public PromptController ErrorPrompt;

    private int beycoinReward;

    public override void Enter()
    {
        base.Enter();
        OverlayPanel.Open();
        ErrorPrompt.Close();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    /// <summary>
    /// Initializes the dialog based on the results of the match.
    /// </summary>
    /// <param name="results"></param>
    public void Init(DataManager.BattleResults results)
    {
        int winPoints = BeymasterManager.Instance.GetBattlePointReward(true);
        int losePoints = BeymasterManager.Instance.GetBattlePointReward(false);
        int wins = results.wins;

        // Losses are taken as 10 minus wins, so the points assume ten battles. For example, a win
        // reward of 30, a loss reward of 10 and 7 wins give 7*30 + 3*10 = 240.
        int losses = 10 - wins;
        int beymasterPoints = (winPoints * results.wins) + (losePoints * losses);

        // "#,##0" groups thousands and drops decimals, so 1500 shows as "+1,500".
        BeymasterPointsRewardText.text = "+" + beymasterPoints.ToString("#,##0");
        XPRewardText.text = "+" + results.experience.ToString("#,##0");

        // The coin amount is kept for FinishGift, and the gift label copies the coin reward
        // label's text.
        beycoinReward = results.points;
        BeycoinsRewardText.text = "+" + results.points.ToString("#,##0");
        BeycoinGiftText.text = BeycoinsRewardText.text;
    }

    /// <summary>
    /// Event called when the back button is clicked.
    /// </summary>
    public void OnBackClicked()
    {
        Close();
    }

    /// <summary>
    /// Event called when the accept button is clicked.
    /// </summary>
    public void OnAcceptClicked()
    {
        Close();
    }

    /// <summary>
    /// Event called when the gift button is clicked.
    /// </summary>
    public void OnGiftClicked()
    {
        ChooseFriendDialog chooseFriendDialog = DialogManager.Instance.Show("ChooseFriendDialog") as ChooseFriendDialog;
        if (chooseFriendDialog)
        {
            // The chosen friend is handed to an anonymous handler that starts FinishGift with
            // StartCoroutine on this dialog.
            chooseFriendDialog.Init(false, true);
            chooseFriendDialog.OnChooseFriend += delegate(Friend friend)
            {
                StartCoroutine(FinishGift(friend));
            };
        }
    }

    /// <summary>
    /// Asynchronous method to finish the gifting process.
    /// </summary>
    /// <param name="friend"></param>
    /// <returns></returns>
    private IEnumerator FinishGift(Friend friend)
    {
        // The gift is encoded as the reward type name and the amount separated by a pipe, e.g.
        // COINS|250.
        string giftString = string.Format(
            "{0}|{1}",
            UniversalRewardType.COINS.ToString(),
            beycoinReward
        );

        DataManager.FriendGiftGive task = DataManager.Instance.GiveFriendGift(friend, giftString);

        // Waits for the gift request to finish; on error the error prompt opens and the dialog
        // stays open.
        yield return task.Run();

        if (task.Error)
        {
            ErrorPrompt.Open();
        }
        else
        {
            // Success grants the friend points set for SHARED_GIFT before the recipient is stored
            // and the dialog is closed.
            int friendPoints = FriendPointsManager.Instance.GetFriendPointsAmountForReason(FriendPointsReason.SHARED_GIFT);
            PendingFriendPoints pendingFriendPoints = new PendingFriendPoints(friendPoints, FriendPointsReason.SHARED_GIFT);
            FriendPointsManager.Instance.AddFriendPoints(pendingFriendPoints);
            Recipient = friend;
            Close();
        }
    }
    
    /// <summary>
    /// Closes out the dialog.
    /// </summary>
    private void Close()
    {
        if (OnDialogClosed != null)
        {
            OnDialogClosed();
        }
        DialogManager.Instance.Hide("BattleTrackGiftDialog");
    }
}

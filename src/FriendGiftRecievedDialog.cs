/*
 * Shows a received friend gift and names its sender, and on accept plays the reward and confirms
 * the gift with the server. Init must run first to store the gift, the exit callback and the
 * parsed reward. OnAcceptClick starts a coroutine that waits for the reward dialog, runs the
 * accept task, then hides this dialog. Exit runs the stored callback before base teardown.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendGiftRecievedDialog : DialogController
{
    public Text         HeadlineText;
    public Text         BeycoinAmountText;

    private DataManager.FriendGift  _gift;
    private UniversalReward         _reward;

    private Action                  _onExitDelegate;

    public override void Enter()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/FriendReward_OpenPanel", 0, false);

        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        if (_onExitDelegate != null)
            _onExitDelegate();

        base.Exit(terminate);
        Exited();
    }

    public void Init(DataManager.FriendGift gift, Action onExitDelegate)
    {
        _gift = gift;
        _onExitDelegate = onExitDelegate;

        // A sender missing from the saved friends list gets a temporary Friend holding only the
        // user name, so the name lookups below still work.
        Friend friend = PlayerSaveDataManager.Instance.Friends.FirstOrDefault(f => f.UserName == gift.sender);

        if (friend == null)
        {
            friend = new Friend();
            friend.UserName = gift.sender;
        }

        string senderReadableName = friend.GetReadableName();
        string senderNickname = friend.Nickname;

        string text = Translator.Instance.Token("friend_gift_received");
        // The "#friend" placeholder becomes the bold nickname and the readable name at size 60,
        // followed by a line break.
        text = text.Replace("#friend", string.Format("<size=60><b>{0}</b> {1}</size>\n", senderNickname, senderReadableName));

        HeadlineText.text = text;
        _reward = UniversalReward.CreateRewardFromId(gift.gift);

        // if the gift type is coins, then show it in the dialog
        if (_reward.RewardType == UniversalRewardType.COINS && _reward.UnlockIdList.Count > 0)
        {
            // For coin rewards the first unlock id is the coin count, so 50 displays "+50".
            int amount = _reward.UnlockIdList[0];
            BeycoinAmountText.text = string.Format("+{0}", amount);
        }
    }

    private IEnumerator GiftCoroutine()
    {
        // Starts true so the wait below passes at once when there is no reward or no reward dialog
        // is shown; otherwise the reward dialog's completion callback sets it.
        bool rewardDialogDone = true;
        if (_reward != null)
        {
            UniversalRewardDialog rewardDialog = DialogManager.Instance.Show("UniversalRewardDialog", null, -1) as UniversalRewardDialog;
            if (rewardDialog != null)
            {
                rewardDialogDone = false;
                rewardDialog.DoReward(_reward, () => rewardDialogDone = true);
            }
        }

        yield return new WaitUntil(() => rewardDialogDone);

        // accept the gift
        DataManager.FriendGiftAccept task = DataManager.Instance.AcceptFriendGift(_gift);
        yield return task.Run();
        

        Close();
    }

    public void OnAcceptClick()
    {
        StartCoroutine(GiftCoroutine());
    }

    public void Close()
    {
        DialogManager.Instance.Hide("FriendGiftRecievedDialog", null);
    }
}

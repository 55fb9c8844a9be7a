/*
 * Shows a special event's details, tinted with the event's two colors, and in join mode also moves
 * the player into the event. Setup must be called with the event before the dialog is used: it
 * stores the event and fills the background, headers, host badge, prize rows, button and scrolling
 * footer. The back action and the OK button both go through OnBack. In join mode, OnBack starts a
 * coroutine that checks the event window against server time. That coroutine switches the game
 * state to the special event league or to the battle menu, then hides the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventInfoDialog : DialogController
{
    [SerializeField] public Image BackgroundImage;
    [SerializeField] public Image HeaderImage;
    [SerializeField] public Text HeaderNameText;
    [SerializeField] public Text HeaderDateRangeText;
    [SerializeField] public Image HostBadgeImage;
    [SerializeField] public Image HostLogo;

    /// <summary>
    /// Prize rows. A row is hidden when its reward name is blank. Its own Image component, if
    /// present, serves as the alternating row highlight.
    /// </summary>
    [SerializeField] public GameObject FirstPlaceObject;
    [SerializeField] public GameObject SecondPlaceObject;
    [SerializeField] public GameObject ThirdPlaceObject;
    [SerializeField] public GameObject ConsolationObject;

    [SerializeField] public Text HostNameText;
    [SerializeField] public Text FirstPlaceText;
    [SerializeField] public Text SecondPlaceText;
    [SerializeField] public Text ThirdPlaceText;
    [SerializeField] public Text ConsolationText;

    /// <summary>
    /// These graphics take the RGB of the event's first color but keep their own alpha; the next
    /// list does the same with the second color.
    /// </summary>
    [SerializeField] public List<Graphic> PrizeColor1Graphics;
    [SerializeField] public List<Graphic> PrizeColor2Graphics;

    [SerializeField] public SnappyButton2 OkButton;
    [SerializeField] public Image ButtonImage;

    [SerializeField] public Image BattleLeagueLogo;
    [SerializeField] public TickerPanel Ticker;

    /// <summary>
    /// Per-dialog copy of the background material, created in SetupBackground.
    /// </summary>
    private Material _backgroundMaterialInstance;
    /// <summary>
    /// Set by Setup. When true, back and OK join the event instead of just closing the dialog.
    /// </summary>
    private bool _isJoin = false;
    /// <summary>
    /// Set when the join coroutine starts, so further back or OK presses start no second jump.
    /// </summary>
    private bool _jumping = false;
    private SpecialEventInfo _specialEventInfo;

    public override void Enter()
    {
        base.Enter();
        quickNavigation.MenuButtonEnabled = false;
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    protected override void OnBack()
    {
        // In join mode the dialog is not hidden here; JumpToSpecialEvent hides it after changing
        // state.
        if (_isJoin)
        {
            if (!_jumping)
            {
                _jumping = true;
                // The OK button is disabled while the coroutine waits on server calls.
                OkButton.Disable(true);
                StartCoroutine(JumpToSpecialEvent());
            }
        }
        else 
        {
            DialogManager.Instance.Hide("SpecialEventInfoDialog", null);
        }
    }

    public void Setup(SpecialEventInfo eventInfo, bool isJoin = false)
    {
        _isJoin = isJoin;
        // In join mode the back button is hidden, so OK is the only way out and it always attempts
        // the join.
        quickNavigation.BackButton.gameObject.SetActive(!_isJoin);

        _specialEventInfo = eventInfo;

        SetupBackground(eventInfo);
        SetupHeaders(eventInfo);
        SetupHostBadge(eventInfo);
        SetupPrizes(eventInfo);
        SetupButton(eventInfo);
        SetupFooter(eventInfo);
   }

    private void SetupBackground(SpecialEventInfo eventInfo)
    {
        // Without an image or material the background keeps its serialized look and the event
        // colors are not applied to it.
        if (BackgroundImage == null || BackgroundImage.material == null)
        {
            return;
        }

        // Create an instance of the material so changes to it will not be serialized
        _backgroundMaterialInstance = Instantiate(BackgroundImage.material);
        BackgroundImage.material = _backgroundMaterialInstance;

        _backgroundMaterialInstance.SetColor("_OverlayColor", eventInfo.Color1);
        _backgroundMaterialInstance.SetColor("_HardlightColor", eventInfo.Color2);
    }

    private void SetupHeaders(SpecialEventInfo eventInfo)
    {
        HeaderImage.color = eventInfo.Color2;
        HeaderNameText.text = eventInfo.Name.ToUpper();

        var dateRange = Utility.FormatDateRange(eventInfo.StartTime, eventInfo.EndTime).ToUpper();
        HeaderDateRangeText.text = dateRange;
    }

    private void SetupHostBadge(SpecialEventInfo eventInfo)
    {
        HostBadgeImage.color = eventInfo.Color2;

        if (eventInfo.Logo != null)
        {
            // Wraps the whole logo texture in a new sprite with its pivot at the bottom-left
            // corner; without a logo, HostLogo keeps its current sprite.
            var sprite = Sprite.Create(eventInfo.Logo, new Rect(0f, 0f, eventInfo.Logo.width, eventInfo.Logo.height), Vector2.zero);
            HostLogo.sprite = sprite;
        }

        HostNameText.color = eventInfo.Color2;
        HostNameText.text = eventInfo.Host.ToUpper();
    }

    private void SetupPrizes(SpecialEventInfo eventInfo)
    {
        // Flips only on rows that are shown. The first visible row gets no highlight, the next
        // gets one, and so on. With a blank second prize: first off, third on, consolation off.
        var highlightActive = false;
        SetupPrize(eventInfo.FirstPlaceRewardName, eventInfo.FirstPlaceRewardId, FirstPlaceObject, FirstPlaceText, ref highlightActive);
        SetupPrize(eventInfo.SecondPlaceRewardName, eventInfo.SecondPlaceRewardId, SecondPlaceObject, SecondPlaceText, ref highlightActive);
        SetupPrize(eventInfo.ThirdPlaceRewardName, eventInfo.ThirdPlaceRewardId, ThirdPlaceObject, ThirdPlaceText, ref highlightActive);
        SetupPrize(eventInfo.ConsolationRewardName, eventInfo.ConsolationRewardId, ConsolationObject, ConsolationText, ref highlightActive);

        foreach (var graphic in PrizeColor1Graphics)
        {
            var temp = eventInfo.Color1;
            temp.a = graphic.color.a;
            graphic.color = temp;
        }

        foreach (var graphic in PrizeColor2Graphics)
        {
            var temp = eventInfo.Color2;
            temp.a = graphic.color.a;
            graphic.color = temp;
        }
    }

    private void SetupPrize(string prizeName, string prizeId, GameObject prizeObj, Text prizeText, ref bool highlightActive)
    {
        // A blank or whitespace-only name hides the row and leaves the highlight toggle unchanged.
        if (!string.IsNullOrEmpty(prizeName.Trim()))
        {
            prizeText.text = GetAutomaticPrizeName(prizeName, prizeId);
            
            var highlight = prizeObj.GetComponent<Image>();
            if (highlight != null)
            {
                highlight.enabled = highlightActive;
            }
            highlightActive = !highlightActive;
        }
        else
        {
            prizeObj.SetActive(false);
        }
    }

    /// <summary>
    /// Starts from the configured name and replaces it only when the id resolves to a known reward
    /// type with at least one unlock id. Only the first unlock id is used.
    /// </summary>
    private string GetAutomaticPrizeName(string prizeName, string prizeId)
    {
        var displayName = prizeName;
        var reward = UniversalReward.CreateRewardFromId(prizeId);
        if (reward != null 
            && reward.RewardType != UniversalRewardType.UNKNOWN
            && reward.UnlockIdList != null 
            && reward.UnlockIdList.Count > 0)
        {
            switch (reward.RewardType)
            {
                case UniversalRewardType.COINS:
                    // Coins always replace the name, e.g. 12500 gives "12,500 Beycoins".
                    displayName = GetCoinsDescription(reward.UnlockIdList[0]);
                    break;

                case UniversalRewardType.BLADE_UNLOCK:
                    // Blade, arena and launcher lookups return null when nothing matches, so the
                    // configured name is kept.
                    var bladeDesc = GetBladeDescription(reward.UnlockIdList[0]);
                    if (!string.IsNullOrEmpty(bladeDesc))
                    {
                        displayName = bladeDesc;
                    }
                    break;

                case UniversalRewardType.ARENA_UNLOCK:
                    var arenaDesc = GetArenaDescription(reward.UnlockIdList[0]);
                    if (!string.IsNullOrEmpty(arenaDesc))
                    {
                        displayName = arenaDesc;
                    }
                    break;

                case UniversalRewardType.LAUNCHER_UNLOCK:
                    var launcherDesc = GetLauncherDescription(reward.UnlockIdList[0]);
                    if (!string.IsNullOrEmpty(launcherDesc))
                    {
                        displayName = launcherDesc;
                    }
                    break;
            }
        }

        return displayName;
    }

    private string GetCoinsDescription(int coins)
    {
        // "#,##0" groups thousands and prints 0 for zero, using the current culture's separators.
        var formattedValue =  coins.ToString("#,##0") + " Beycoins";
        return formattedValue;
    }

    string GetBladeDescription(int bladeId)
    {
        string desc = null;

        var config = BladeManager.Instance.GetBladeConfiguration(bladeId);
        if (config != null)
        {
            string bladeName = config.Layer.PartName;
            desc = string.Format("{0} {1}", bladeName, Translator.Instance.Token("beymaster_unlock_digital_selrotor")).ToUpper();
        }

        return desc;
    }

    string GetArenaDescription(int arenaId)
    {
        string desc = null;

        var arenas = ArenaManager.Instance.GetArenaDescs();
        // Linear search; the first arena with a matching id wins.
        foreach (var arena in arenas)
        {
            if (arena.Id == arenaId)
            {
                var arenaName = arena.ArenaName;
                // These case-sensitive removals drop the prefix and suffix words, so "DIGITAL FOO
                // BEYSTADIUM" becomes "FOO" before the translated arena title is appended.
                arenaName = arenaName.Replace("DIGITAL ", string.Empty);
                arenaName = arenaName.Replace(" BEYSTADIUM", string.Empty);
                var arenaTitle = Translator.Instance.Token("beymaster_unlock_arena");

                desc = string.Format("{0} {1}", arenaName, arenaTitle).ToUpper();
                break;
            }
        }

        return desc;
    }

    string GetLauncherDescription(int launcherId)
    {
        string desc = null;

        var launchers = LauncherManager.Instance.GetLaunchers();
        foreach (var launcher in launchers)
        {
            if (launcher.Id == launcherId)
            {
                // Launchers use only their uppercased name, with no translated suffix.
                desc = launcher.Name.ToUpper();
                break;
            }
        }

        return desc;
    }

    private void SetupFooter(SpecialEventInfo eventInfo)
    {
        BattleLeagueLogo.color = eventInfo.Color1;

        var headline = Translator.Instance.Token("special_event_headline");
        var header = eventInfo.Name.ToUpper();

        // Builds the description, the host label and name, then each non-blank prize with its
        // place token. Consolation uses the fourth-place token.
        var formattedInfo = string.Format("{0}  {1}:{2}.  {3}{4}{5}{6}",
            eventInfo.Description.ToUpper(),
            Translator.Instance.Token("special_event_host"), eventInfo.Host,
            FormatPrizeInfo(Translator.Instance.Token("common_place_1"),eventInfo.FirstPlaceRewardName),
            FormatPrizeInfo(Translator.Instance.Token("common_place_2"),eventInfo.SecondPlaceRewardName),
            FormatPrizeInfo(Translator.Instance.Token("common_place_3"),eventInfo.ThirdPlaceRewardName),
            FormatPrizeInfo(Translator.Instance.Token("common_place_4"),eventInfo.ConsolationRewardName));

        Ticker.SetText(headline, header, formattedInfo);
    }

    private string FormatPrizeInfo(string prizePlace, string prizeName)
    {
        var prizeInfo = string.Empty;
        if (!string.IsNullOrEmpty(prizeName.Trim()))
        {
            // Each entry ends in two spaces, so the entries can be concatenated directly in the
            // footer format.
            prizeInfo = string.Format("{0}: {1}  ", prizePlace, prizeName);
        }
        return prizeInfo;
    }

    private void SetupButton(SpecialEventInfo eventInfo)
    {
        ButtonImage.color = eventInfo.Color2;
    }

    public void OnOkButtonClicked()
    {
        // OK behaves exactly like the back action, closing or joining depending on join mode.
        OnBack();
    }

    IEnumerator JumpToSpecialEvent()
    {
        // Stays true unless the server time is confirmed inside the event window, so any doubt
        // sends the player to the battle menu.
        var gotoMenu = true;

        var serverTime = DataManager.ServerTime.ToLocalTime();
        // if the device clock is more than 60 seconds ahead of the
        // last known server time, refresh the server time first
        if ((DateTime.Now.ToLocalTime() - serverTime).TotalSeconds > 60)
        {
            // Waits for the refresh, then reads the server time again so the window check uses the
            // new value.
            yield return DataManager.Instance.CheckServerTime();
            serverTime = DataManager.ServerTime.ToLocalTime();
        }
        else 
        {
            // Waits one frame so both branches yield before the window check.
            yield return null;
        }

        // A server time in 1970 or earlier fails this check and the player goes to the battle
        // menu.
        if (serverTime.Year > 1970)
        {
            var startDateTime = _specialEventInfo.StartTime.ToLocalTime();
            var endDateTime = _specialEventInfo.EndTime.ToLocalTime();
            // Both ends are inclusive: a server time equal to the start or end time counts as
            // live.
            if (serverTime >= startDateTime && serverTime <= endDateTime)
            {
                gotoMenu = false;
            }
        }

        if (gotoMenu)
        {
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_MENU);
        }
        else
        {
            var syncCmd = new DataManager.SyncLeagues();
            // Leagues are synced and awaited before the current special event is set and the state
            // changes to the league's special-event sub-state.
            yield return syncCmd.Run();
        
            SpecialEventManager.Instance.SetCurrentSpecialEvent(_specialEventInfo.SpecialEventId);
            GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_LEAGUE, (int) BaseState.SubStateType.SPECIAL_EVENT);
        }
        
        // Runs after either state change, so the dialog closes whichever way the jump went.
        DialogManager.Instance.Hide("SpecialEventInfoDialog", null);
    }
}

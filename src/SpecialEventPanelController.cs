/*
 * Builds a special-event card from a SpecialEventInfo and works out whether the event is upcoming,
 * running or finished. Init applies the name, logo and both event colours, then starts a coroutine
 * that shows the card as unavailable, refreshes server time if needed and switches the header,
 * countdown and tint for the case found. The _disabled flag it sets decides whether OnSelected
 * acts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventPanelController : MonoBehaviour 
{
    public SnappyButton2   PanelButton;
    public Text            NameText;
    public Image           Logo;
    public Image           Background;
    public Text            HeaderText;
    public Text            TimeRemainingText;
    public GameObject      TimeRemainingDetails;
    public Text            TimeRemainingDays;
    public Text            TimeRemainingHours;
    public Text            TimeRemainingMinutes;
    public List<Text>      TimeRemainingColor2Items;
    public Image           CornerAccent;
    public Image           HorizontalAccent;
    public SnappyButton2   Button;
    public GameObject      DisabledTint;
    public GameObject      NoInternet;
    public GameObject      ComingSoonObject;
    public Text            ComingSoonDate;

    public SpecialEventInfo EventInfo { get; private set; }

    private bool _disabled;

    public void Init(SpecialEventInfo specialEvent)
    {
        EventInfo = specialEvent;

        NameText.text = specialEvent.Name;
        NameText.color = specialEvent.Color1;

        if (specialEvent.Logo != null)
        {
            // A zero pivot puts the sprite's origin at its bottom-left corner.
            Sprite logoSprite = Sprite.Create(specialEvent.Logo, new Rect(0f, 0f, specialEvent.Logo.width, specialEvent.Logo.height), Vector2.zero);
            Logo.sprite = logoSprite;
        }

        Background.color = specialEvent.Color2;

        CornerAccent.color = specialEvent.Color1;
        HorizontalAccent.color = specialEvent.Color1;

        HeaderText.color = specialEvent.Color2;
        TimeRemainingText.color = specialEvent.Color1;
        
        foreach (Text itemText in TimeRemainingColor2Items)
        {
            itemText.color = specialEvent.Color2;
        }

        // Timing is resolved asynchronously, so the card appears disabled until the coroutine
        // finishes.
        StartCoroutine(TimeCheckCoroutine());

    }

    private System.Collections.IEnumerator TimeCheckCoroutine()
    {
        // Starting disabled means a tap during the server-time refresh, or after a failed one,
        // does nothing.
        _disabled = true;

        HeaderText.text = Translator.Instance.Token("avatar_track_status_unavailable");
        HeaderText.gameObject.SetActive(true);
        DisabledTint.SetActive(true);
        TimeRemainingText.gameObject.SetActive(false);
        TimeRemainingDetails.SetActive(false);
        ComingSoonObject.SetActive(false);
        
        
        // get the current server time
        System.DateTime serverTime = DataManager.ServerTime.ToLocalTime();
        // Server time is refetched only when the local clock is more than 60 seconds ahead of the
        // cached value; a cache ahead of the local clock gives a negative difference and is kept.
        if ((System.DateTime.Now.ToLocalTime() - serverTime).TotalSeconds > 60)
        {
            yield return DataManager.Instance.CheckServerTime();
            serverTime = DataManager.ServerTime.ToLocalTime();
        }

        // A server time at or before 1970 is taken as no usable time; the card shows the
        // no-internet object and stays disabled.
        if (serverTime.Year <= 1970)
        {
            NoInternet.SetActive(true);
            yield break;
        }
        NoInternet.SetActive(false);

        System.DateTime startTime = EventInfo.StartTime.ToLocalTime();
        System.DateTime endTime = EventInfo.EndTime.ToLocalTime();

        if (serverTime < startTime)
        {
            // we're before the start time -- Event is 'coming soon'
            HeaderText.gameObject.SetActive(false);

            TimeRemainingText.text = Translator.Instance.Token("blade_room_coming_soon");
            TimeRemainingText.gameObject.SetActive(true);
            TimeRemainingDetails.SetActive(true);

            // An upcoming event counts down to its start, and its card stays disabled until then.
            System.TimeSpan timeRemaining = startTime - serverTime;
            InitTimeValues(timeRemaining);

            _disabled = true;
            DisabledTint.SetActive(true);

            ComingSoonObject.SetActive(true);
            string comingSoonText = Utility.FormatDateMonth(startTime).ToUpper();
            ComingSoonDate.text = comingSoonText;
        }
        else if (serverTime > endTime)
        {
            // we're after the end time -- Event is 'over'
            HeaderText.text = Translator.Instance.Token("veldarex_event_complete");
            HeaderText.gameObject.SetActive(true);
            TimeRemainingText.gameObject.SetActive(false);
            TimeRemainingDetails.gameObject.SetActive(false);

            // A finished event is still selectable; only the countdown is hidden.
            _disabled = false;
            DisabledTint.SetActive(false);
        }
        else
        {
            // we're between the start and end times -- Event is happening
            HeaderText.gameObject.SetActive(false);

            TimeRemainingText.text = Translator.Instance.Token("avatar_track_time_remaining");
            TimeRemainingText.gameObject.SetActive(true);
            TimeRemainingDetails.SetActive(true);

            System.TimeSpan timeRemaining = endTime - serverTime;
            InitTimeValues(timeRemaining);

            _disabled = false;
            DisabledTint.SetActive(false);
        }
        
    }

    /// <summary>
    /// Only the day, hour and minute components are shown; for 1 day 2:30:45 remaining the fields
    /// read 1, 2 and 30, and the seconds are dropped.
    /// </summary>
    private void InitTimeValues(System.TimeSpan timeRemaining)
    {
        TimeRemainingDays.text = timeRemaining.Days.ToString();
        TimeRemainingHours.text = timeRemaining.Hours.ToString();
        TimeRemainingMinutes.text = timeRemaining.Minutes.ToString();
    }

    /// <summary>
    /// Ignored while disabled; otherwise records this event as current, then moves the game to the
    /// BATTLE_LEAGUE state from the main home screen.
    /// </summary>
    public void OnSelected(string buttonId)
    {
        if (_disabled) 
            return;

        SpecialEventManager.Instance.SetCurrentSpecialEvent(EventInfo.SpecialEventId);
        GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.BATTLE_LEAGUE, AnalyticsManager.ScreenID.MAIN_HOME_SCREEN);
    }
}

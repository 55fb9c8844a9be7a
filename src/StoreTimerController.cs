/*
 * Counts down to a moment seven days after the time passed to Init and writes the remaining days,
 * hours, minutes and seconds into four Text fields every frame. Init sets the target and hides the
 * canvas group, and the first SetTime call makes it visible again, so Init must run before the
 * first Update. Setting SoldOut hides the headline and timer containers and makes Update return
 * early. The optional clock hand ticks each time the shown digits change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



public class StoreTimerController : MonoBehaviour
{
    [SerializeField]private RectTransform headlineBackingRect;
    [SerializeField]private RectTransform headlineTextRect;
    [SerializeField]private Text daysNumberText;
    [SerializeField]private Text hoursNumberText;
    [SerializeField]private Text minutesNumberText;
    [SerializeField]private Text secondsNumberText;
    [SerializeField]private GameObject headlineContainer;
    [SerializeField]private GameObject timerContainer;
    [SerializeField]private ClockHand clockHand;

	private bool timeSet;
    private DateTime unlockDate;
    private string lastTime = string.Empty;

    private bool _soldOut;


    public void Init(DateTime startTime)
    {
        unlockDate = startTime;
        // 604800 seconds is 7 × 86400, so the unlock moment is exactly one week after startTime.
        unlockDate = unlockDate.AddSeconds(604800);

		timeSet = false;

        GetComponent<CanvasGroup>().alpha = 0f;
    }

    public bool SoldOut
    {
        get
        {
            return this._soldOut;
        }
        set
        {
            headlineContainer.SetActive(!value);
            timerContainer.SetActive(!value);
            this._soldOut = value;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (_soldOut)
            return;
        
        DateTime curTime = DateTime.Now;
        TimeSpan ts = unlockDate.Subtract(curTime);

        // The backing grows with the headline text, for example text 150 wide gives a backing 500
        // wide.
        headlineBackingRect.sizeDelta = new Vector2(headlineTextRect.sizeDelta.x * 2 + 200, headlineBackingRect.sizeDelta.y);

        SetTime(ts);
    }

    private void SetTime(TimeSpan timeSpan)
    {
        // Each unit is the truncated total minus the larger units already shown; for 1 day 2 h 3
        // min 4 s, TotalHours 26.05 gives 26 − 24 = 2, and TotalSeconds 93784 − (86400 + 7200 +
        // 180) gives 4.
        int dayInt = (int)timeSpan.TotalDays;
        // Zero or negative values, as after the unlock moment has passed, all fall through to
        // "00".
        if (dayInt > 9)
            daysNumberText.text = dayInt.ToString();
        else if(dayInt > 0)
            daysNumberText.text = "0" + dayInt.ToString();
        else
            daysNumberText.text = "00";
        
        int hourInt = (int)timeSpan.TotalHours - (24*dayInt);
        if(hourInt > 9)
            hoursNumberText.text = hourInt.ToString();
        else if(hourInt > 0)
            hoursNumberText.text = "0" + hourInt.ToString();
        else
            hoursNumberText.text = "00";

        int minInt = (int)timeSpan.TotalMinutes - (1440*dayInt+60*hourInt);
        if(minInt>9)
            minutesNumberText.text=minInt.ToString();
        else if(minInt>0)
            minutesNumberText.text="0"+minInt.ToString();
        else
            minutesNumberText.text="00";

        int secInt = (int)timeSpan.TotalSeconds - (86400*dayInt+3600*hourInt+60*minInt);
        if(secInt>9)
            secondsNumberText.text=secInt.ToString();
        else if(secInt>0)
            secondsNumberText.text="0"+secInt.ToString();
        else
            secondsNumberText.text="00";

		if (!timeSet)
		{
			timeSet = true;
			GetComponent<CanvasGroup>().alpha = 1f;
		}

        // The concatenated digits change about once a second, so the hand ticks once per displayed
        // change rather than every frame.
        if (lastTime != dayInt.ToString() + hourInt.ToString() + minInt.ToString() + secInt.ToString() && clockHand != null)
            clockHand.Tick();

        lastTime = dayInt.ToString() + hourInt.ToString() + minInt.ToString() + secInt.ToString();
    }
}

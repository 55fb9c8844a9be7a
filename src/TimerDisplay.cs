using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down to an end time (Init) and shows the time left as days:hours:minutes:seconds, or
/// hours:minutes:seconds under a day. Complete turns true once the time has run out; Close stops
/// and hides it.
/// </summary>
public class TimerDisplay : MonoBehaviour
{
    public Text TimeText;

    private DateTime mEndTime;
    private bool mRunning;

    public bool Complete { get; private set; }

    public void Init(DateTime endTime)
    {
        mEndTime = endTime;
        mRunning = true;
        Complete = false;
        gameObject.SetActive(true);
        Refresh();
    }

    public void Close()
    {
        mRunning = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (mRunning)
            Refresh();
    }

    private void Refresh()
    {
        TimeStamp time = TimerUtility.GetTimeRemaining(mEndTime);
        if (time.timeRemaining <= 0)
            Complete = true;

        if (TimeText == null)
            return;

        if (time.days != "00")
            TimeText.text = time.days + ":" + time.hours + ":" + time.minutes + ":" + time.seconds;
        else
            TimeText.text = time.hours + ":" + time.minutes + ":" + time.seconds;
    }
}

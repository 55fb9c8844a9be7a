/*
 * Counts down from 60 in one-second steps, writes the count to TimeoutText every frame as a colon
 * plus two digits, and calls OnTimeout once after the count passes zero.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MultiplayerTimeoutDisplay : MonoBehaviour
{
    private int currCount = 10;

    public Text TimeoutText;

    private bool hasBegun;
    private bool hasCompleted;

    private float intervalTime;
    
    public Action OnTimeout;

    public void Open()
    {
        gameObject.SetActive(true);
        hasBegun = true;
        hasCompleted = false;
        // This replaces the field's initial 10, so each Open starts at 60.
        currCount = 60;
        intervalTime = 0;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        if (hasBegun && !hasCompleted)
        {
            UpdateTextDisplay();
            if (intervalTime >= 1.0f)
            {
                currCount--;
                intervalTime = 0;
                if (currCount < 0)
                {
                    hasCompleted = true;
                    if (OnTimeout != null)
                    {
                        OnTimeout();
                    }
                }
            }
            else
            {
                intervalTime += Time.deltaTime;
            }
        }
    }

    private void UpdateTextDisplay()
    {
        // Counts below ten get a leading zero: 7 shows as ":07", 45 as ":45". Text refreshes
        // before the decrement, so ":00" is the last value shown.
        string minutes = ":" + (currCount).ToString();
        if (currCount < 10)
        {
            minutes = ":0" + (currCount).ToString();
        }
        TimeoutText.text = minutes;
    }
}

/*
 * Shows a three-step countdown by enabling one entry of Numbers at a time, from index 2 down to 0,
 * once per second, and then invokes OnCountdownComplete. Open arms it and Update advances it each
 * frame.
 */
using UnityEngine;
using System;

public class MultiplayerCountdown : MonoBehaviour
{
    public GameObject[] Numbers;

    private int currCount = 2;

    private float countdownTimer;
    private bool hasBegun;
    private bool hasCompleted;

    public Action OnCountdownComplete;

    public void Open()
    {
        gameObject.SetActive(false);
        currCount = 2;
        HideNumbers();
        // Numbers needs at least three entries, since index 2 is shown first.
        Numbers[currCount].SetActive(true);
        countdownTimer = 0;
        hasBegun = true;
        hasCompleted = false;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // Holding Space restarts the countdown from index 2 on every frame it is held.
        if (Input.GetKey(KeyCode.Space))
        {
            Open();
        }

        if (hasBegun && !hasCompleted)
        {
            if (countdownTimer >= 1.0f)
            {
                currCount--;
                // After index 0 has shown for a second, currCount reaches -1, the callback fires
                // once and Numbers[0] stays visible.
                if (currCount < 0)
                {
                    hasCompleted = true;
                    if (OnCountdownComplete != null)
                    {
                        OnCountdownComplete();
                    }
                }
                else
                {
                    HideNumbers();
                    Numbers[currCount].SetActive(true);
                    countdownTimer = 0;
                }
            }
            else
            {
                countdownTimer += Time.deltaTime;
            }
        }
    }

    private void HideNumbers()
    {
        foreach(GameObject go in Numbers)
        {
            go.SetActive(false);
        }
    }
    
}

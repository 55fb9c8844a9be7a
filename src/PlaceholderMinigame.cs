/*
 * Picks a random score at start and signals completion once, about three seconds later, without
 * any player input.
 */
using UnityEngine;

public class PlaceholderMinigame : Minigame
{
    float timer;

    float score;
    public override float GetScore()
    {
        return score;
    }

    void Start()
    {
        timer = 0;

        // Range with int arguments excludes 10, so rand is 0 to 9. One value gives 0.25, three
        // give 0.5, four give 0.75 and two give 1.
        int rand = UnityEngine.Random.Range(0, 10);
        switch (rand)
        {
            case 0:
                score = 0.25f;
                break;
            case 1:
            case 2:
            case 3:
                score = 0.5f;
                break;
            case 4:
            case 5:
            case 6:
            case 7:
                score = 0.75f;
                break;
            case 8:
            case 9:
                score = 1;
                break;
        }
    }

    void Update()
    {
        // The crossing is tested before the timer is added to, so FireDone runs on the single
        // frame whose step carries the timer past 3 seconds, not on every later frame.
        if (timer < 3 && timer + Time.deltaTime > 3)
        {
            FireDone();
        }

        timer += Time.deltaTime;
    }
}

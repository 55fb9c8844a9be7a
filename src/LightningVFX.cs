/*
 * Animates a lightning graphic by driving its vertical scale and its CanvasGroup alpha with sine
 * waves. It is a plain class rather than a component, so whoever builds it must call Update once
 * per frame. The object passed in needs a CanvasGroup, because the alpha writes go through the
 * cached one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LightningVFX
{
    private GameObject lightning;
    private float pulseSpeed;
    private float angle;
    private CanvasGroup canvasGroup;

    const float FLICKER_SPEED = 0.05F;
    const float MAX_ALPHA = 1.0F;
    const float MIN_ALPHA = 0.6F;
    const float MAX_SCALE = 1.2F;
    const float MIN_SCALE = 0.8F;

    private float flickerTime = 0;
    private float angleAlpha = 0;

    public LightningVFX(GameObject lightning, float pulseSpeed)
    {
        this.lightning = lightning;
        this.pulseSpeed = pulseSpeed;
        canvasGroup = lightning.GetComponent<CanvasGroup>();
        // Random starting phases in the 0–10 radian range make separate instances pulse out of
        // step with each other.
        angle = UnityEngine.Random.Range(0f, 10f);
        angleAlpha = UnityEngine.Random.Range(0f, 10f);
    }


    public void Update()
    {
        float minAlpha = 1.0F;
        float maxAlpha = 1.0F;
        // Sin swings between -1 and 1, so the height multiplier stays within 0.8 to 1.2 while the
        // width is left as it is.
        float scaleY = 1.0F + (Mathf.Sin(angle) * 0.2f);
        lightning.transform.localScale = new Vector3(lightning.transform.localScale.x, scaleY * maxAlpha, 1);
        // The phase advances by a fixed step on each call, not by elapsed time, so the pulse rate
        // follows the frame rate.
        angle += pulseSpeed;

        // This alpha moves between 0.4 and 0.8 around the 0.6 midpoint.
        canvasGroup.alpha = MIN_ALPHA + (Mathf.Sin(angleAlpha) * .2f);
        angleAlpha += 0.1F;
    }

    private void Flicker()
    {
        // Counts frame time down, and once it drops below zero it picks a random alpha from 0.6 to
        // 1 and restarts the 0.05 second wait.
        if (flickerTime < 0)
        {
            canvasGroup.alpha = UnityEngine.Random.Range(MIN_ALPHA, MAX_ALPHA);
            flickerTime = FLICKER_SPEED;
        }
        else
        {
            flickerTime -= Time.deltaTime;
        }
    }
}

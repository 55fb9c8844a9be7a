/*
 * A single moving UI image that a caller steps by hand, updating velocity and then position each
 * tick. Kill and Reset let the same object be switched off and reused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIParticle : MonoBehaviour
{
    public Vector2 speed;
    public Vector2 acceleration;
    public float startTime;
    public float lifetime;

    private float timer;

    public RawImage rawImage { get; private set; }

    public RectTransform rectTransform { get; private set; }

    public void Initialize()
    {
        startTime = UnityEngine.Random.Range(0.2f, 0.5f);
        // Caches the transform and image, so Initialize must run before UpdateParticle or the
        // rawImage and rectTransform accessors are used.
        rectTransform = GetComponent<RectTransform>();
        rawImage = GetComponent<RawImage>();
    }

    public void Kill()
    {
        gameObject.SetActive(false);
    }

    public void Reset()
    {
        timer = 0;
        gameObject.SetActive(true);
    }

    public float GetRatio()
    {
        // Progress through the lifetime, clamped to 0–1; a timer of 0.5 with a lifetime of 2 gives
        // 0.25.
        return Mathf.Clamp01(timer / lifetime);
    }

    public bool UpdateParticle(float deltaTime)
    {
        timer += deltaTime;
        // Once the timer passes the lifetime, the particle deactivates itself and reports false
        // without moving that tick.
        if (timer > lifetime)
        {
            Kill();
            return false;
        }

        // Velocity is updated before it moves the particle, so this tick's acceleration already
        // counts in this tick's movement.
        speed += acceleration * deltaTime;
        rectTransform.anchoredPosition += speed * deltaTime;

        return true;
    }
}

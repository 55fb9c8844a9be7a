/*
 * Runs a hold-to-trace ring game: 100 ticks spaced 3.6 degrees apart and a line sweeping at Speed
 * degrees a second with its angle falling. While HoldDown is in effect, every tick the line passes
 * is toggled once. The score is the net hits over the number of target ticks and drives Filler.
 * Awake must run before InitializeGame, because it creates the ticks and fetches the CanvasGroup.
 * InitializeGame resets the ticks, marks the targets and starts a fade-in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompleteTheCircle : MonoBehaviour
{
    public Image LineTexture;
    public Image TickTexture;
    public Image Filler;

    static readonly Color TARGET_COLOR = new Color(0.5f, 0.5f, 0.5f);
    static readonly Color ACTIVE_COLOR = new Color(152f / 255f, 247f / 255f, 252f / 255f);
    static readonly Color INACTIVE_COLOR = Color.clear;
    static readonly Color MISS_COLOR = new Color(127f / 255f, 82f / 255f, 82f / 255f);

    public const float FADE_IN = 0.75f;

    float angle = 0;
    RectTransform line;
    bool isDown = false;
    List<Tick> ticks = new List<Tick>();
    int activeCount = 0;
    float score = 0;
    float aliveTime = 0;
    bool started = false;
    CanvasGroup canvasGroup;

    public float Speed = 180;

    void Awake()
    {
        for (int i = 0; i < 100; i++)
        {
            var tick = Instantiate<Image>(TickTexture);
            tick.transform.SetParent(this.gameObject.transform, false);

            var tickRect = tick.GetComponent<RectTransform>();
            tickRect.localEulerAngles = new Vector3(0, 0, 3.6f * i);
            tick.gameObject.SetActive(true);

            var tickObj = new Tick(tick);
            ticks.Add(tickObj);
        }

        var lineInstance = Instantiate<Image>(LineTexture);
        lineInstance.transform.SetParent(this.gameObject.transform, false);
        lineInstance.gameObject.SetActive(true);

        line = lineInstance.GetComponent<RectTransform>();

        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void InitializeGame()
    {
        isDown = false;

        foreach (var t in ticks)
        {
            t.Initialize(false);
        }

        ActivateRange(15, 20);
        ActivateRange(50, 15);
        ActivateRange(80, 10);

        // The line keeps moving during the fade, so starting at FADE_IN times Speed (135 degrees
        // by default) brings it to 0 just as the fade ends.
        angle = FADE_IN * Speed;
        started = false;
        aliveTime = 0;
        canvasGroup.alpha = 0f;
        UpdateScore();
    }

    public void ActivateRange(int start, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Tick 99 - k is the k-th tick the line reaches after wrapping past 0. So
            // ActivateRange(15, 20) marks ticks 84 down to 65, and the three default ranges mark
            // 45 targets without overlap.
            ticks[99 - (i + start) % 100].Initialize(true);
        }

        // Active ticks are recounted from scratch, so overlapping ranges are counted once.
        activeCount = 0;
        foreach (var t in ticks)
        {
            if (t.IsActive)
                activeCount++;
        }
    }

    public void HoldDown()
    {
        isDown = true;
    }

    public void Release()
    {
        isDown = false;
    }

    public float GetScore()
    {
        return score;
    }

    void UpdateScore()
    {
        float newScore = 0;
        foreach (var tick in ticks)
        {
            if (tick.IsToggled)
            {
                // A toggled target adds 1 and a toggled non-target takes 2/3. For example, all 45
                // targets plus 9 misses give 39, a score of 39/45, about 0.87. The total is
                // clamped at 0 before dividing.
                newScore += tick.IsActive ? 1f : -2f / 3f;
            }
        }

        newScore = Mathf.Max(newScore, 0);
        score = newScore / activeCount;
        Filler.fillAmount = score;
    }

    void Update()
    {
        if (!started)
        {
            aliveTime += Time.deltaTime;
            if (aliveTime > FADE_IN)
            {
                started = true;
                canvasGroup.alpha = 1f;
            }
            else
            {
                // Alpha rises linearly: 0.3 seconds gives 0.4.
                canvasGroup.alpha = aliveTime / FADE_IN;
            }
        }

        // Tick i covers angles from 3.6i up to 3.6(i+1). While held, ticks start-1 down to end are
        // toggled, wrapping below 0 to 99. For example, angle 1.0 (start 0) moving to 358 (end 99)
        // toggles only tick 99.
        int start = Mathf.FloorToInt(angle / 3.6f);
        angle -= Speed * Time.deltaTime;
        while (angle < 0)
            angle += 360;

        // The line sits 1.8 degrees, half a tick, behind the raw angle.
        line.localEulerAngles = new Vector3(0, 0, angle - 1.8f);
        int end = Mathf.FloorToInt(angle / 3.6f);

        bool scoreChanged = false;
        if (isDown)
        {
            int i = start;
            while (i != end)
            {
                --i;
                while (i < 0)
                    i += 100;

                var t = ticks[i];
                var toggled = t.Toggle();
                if (toggled)
                {
                    scoreChanged = true;
                }
            }
        }

        if (scoreChanged)
        {
            UpdateScore();
        }
    }

    class Tick
    {
        Image image;
        RectTransform rectTransform;

        public Tick(Image tick)
        {
            image = tick;
            rectTransform = tick.GetComponent<RectTransform>();
        }

        public bool IsActive { get; private set; }
        public bool IsToggled { get; private set; }

        public void Initialize(bool isActive)
        {
            IsActive = isActive;
            IsToggled = false;
            UpdateColor();
        }

        /// <summary>
        /// A tick toggles only once until the next Initialize; the true result lets Update rescore
        /// only when something changed.
        /// </summary>
        public bool Toggle()
        {
            if (!IsToggled)
            {
                IsToggled = true;
                UpdateColor();
                return true;
            }

            return false;
        }

        void UpdateColor()
        {
            if (IsActive)
            {
                image.color = IsToggled ? ACTIVE_COLOR : TARGET_COLOR;
            }
            else
            {
                image.color = IsToggled ? MISS_COLOR : INACTIVE_COLOR;
            }
        }
    }
}

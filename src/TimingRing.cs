/*
 * Runs a ring minigame in which an indicator ring shrinks toward nothing and the player taps while
 * it overlaps the target band. Update waits Delay, spins the background through the intro and
 * fades in the foreground flicker, and from GAME_START on it shrinks the ring and raises its
 * opacity. If the ring reaches scale zero, that counts as a miss and calls Click. Click scores
 * through GetRawScore, shows the Success or Fail state with feedback, and FireDone follows
 * DoneTime later. In the tutorial the ring stops at scale 1, and only a tap after the prompt
 * counts, always scoring 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimingRing : Minigame {

    public GameObject TutorialPromptDimmer;
    public GameObject TutorialPrompt;

    public Image Indicator;
	public GameObject Active;
    public GameObject Success;
    public GameObject Fail;

    public GameObject Background;
    public GameObject Foreground;

	public GameObject PerfectFeedback;
	public GameObject EarlyFeedback;
	public GameObject LateFeedback;

    public float StartScale = 6;
    public float TotalTime = 3;
    public float ScaleSpeed = 2;
    public float OpacitySpeed = 3;
    public float MaxScale = 1.23f;
    public float MinScale = 0.735f;
    public float AbsoluteMaxScale = 2.0f;
    public float AbsoluteMinScale = 0.6f;

    public float DoneTime = 0.75f;
    public float Delay;

    private bool clicked = false;
    private float score;

    private float time = 0;
    private float wait = 0;
    private bool done = false;
    private float doneCounter = 0;
    private const float SPIN_TIME = 1.0f;
    private const float FLICKER_START = 0.5f;

    private const float INTRO_TIME = 1.0f;
    private const float GAME_START = 0.5f;
    private float introTimer = 0;

    private RectTransform backgroundRect;
    private Flicker foregroundFlicker;

    private bool waitingForTap;

    protected override bool IsInTutorial()
    {
        if (base.IsInTutorial())
        {
            return true;
        }

        return !NetworkConnectionManager.Instance.IsMultiplayer() && !PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.RingMinigame);
    }

    // Use this for initialization
    void Start ()
    {
        TutorialPrompt.SetActive(false);
        TutorialPromptDimmer.SetActive(false);

        backgroundRect = Background.GetComponent<RectTransform>();
        foregroundFlicker = Foreground.GetComponent<Flicker>();
		Active.GetComponent<CanvasGroup>().alpha = 0.0f;

        Reset();
    }

    void Update ()
    {
		if (wait < Delay)
        {
            wait += Time.deltaTime;
        }
        else if (introTimer < INTRO_TIME)
        {
            introTimer += Time.deltaTime;
            float angle = EasingFunctions.QuadraticEaseInOut(Mathf.Clamp01(introTimer / INTRO_TIME)) * 360.0f;
            backgroundRect.localEulerAngles = new Vector3(0, 0, angle);

            if (introTimer < GAME_START)
            {
                foregroundFlicker.MinValue = 0;
                foregroundFlicker.MaxValue = 0;
            }
            else
            {
                // linear goes from 0 to 1 over the second half of the intro, so the flicker
                // ceiling reaches full halfway through that half and the floor starts rising
                // there; at introTimer 0.75, min is 0 and max is 1.
                float linear = (introTimer - GAME_START) / GAME_START;
                foregroundFlicker.MinValue = Mathf.Clamp01((linear - 0.5f) * 2);
                foregroundFlicker.MaxValue = Mathf.Clamp01(linear * 2);
            }
        }
        
        // This is a separate check rather than an else branch, so shrinking begins while the intro
        // spin is still running.
        if (introTimer > GAME_START)
        {
            if (!clicked)
            {
                time += Time.deltaTime;


                // The ring starts at StartScale − 1 and reaches 0 at TotalTime; at time 1.5 of 3
                // with ScaleSpeed 2, ratio is 0.25 and scale is 3.75.
                float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);

                ratio = Mathf.Min(1, ratio);

                float scale = (1 - ratio) * (StartScale - 1);

                if (IsInTutorial())
                {
                    if (!waitingForTap && scale <= 1)
                    {
                        waitingForTap = true;
                        TutorialPrompt.SetActive(true);
                        TutorialPromptDimmer.SetActive(true);
                    }

                    // Clamping holds the tutorial ring at scale 1 until the player taps.
                    scale = Mathf.Max(scale, 1);
                }

                Indicator.transform.localScale = new Vector3(scale, scale, scale);

                // Opacity rises with the same ratio, sharpened by OpacitySpeed, so the ring fades
                // in as it closes.
                float opacity = Mathf.Min(1, ratio);
                opacity = Mathf.Pow(opacity, OpacitySpeed);

                Color indicatorColor = Indicator.color;
                Indicator.color = new Color(indicatorColor.r, indicatorColor.g, indicatorColor.b, opacity);

                if (scale <= 0)
                {
                    Click(); //Actually a miss
                }
            }
            else if (clicked && !done)
            {
                doneCounter += Time.deltaTime;
                if (doneCounter >= DoneTime)
                {
                    done = true;

                    FireDone();
                }
            }
        }
    }

    /// <summary>
    /// Maps a normalized closeness to a partial score: above halfway earns 0.75, otherwise 0.5.
    /// </summary>
    float ScaleRatio(float ratio)
    {
        return ratio > 0.5f ? 0.75f : 0.5f;
    }

    public float GetRawScore()
    {
		// The scale is recomputed from time with the same formula Update uses, so the score
		// matches the ring on screen.
		float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);
		
		ratio = Mathf.Min(1, ratio);
		
		float scale = (1 - ratio) * (StartScale - 1);

		if (scale <= 0.0f)
        {
            return 0.25f;
        }

		// Inside the band from MinScale to MaxScale is a perfect hit.
		if ((scale >= MinScale) && (scale <= MaxScale))
        {
            return 1.0f;
        }

        if (scale < MinScale)
        {
			// Closeness is measured against the absolute bounds; for example scale 0.7 gives (0.7
			// − 0.6) / 0.135 ≈ 0.74, which scores 0.75, and scale 1.7 gives (2 − 1.7) / 0.77 ≈
			// 0.39, which scores 0.5.
			return ScaleRatio(Mathf.Clamp01((scale - AbsoluteMinScale) / (MinScale - AbsoluteMinScale)));
        }
		return ScaleRatio(Mathf.Clamp01((AbsoluteMaxScale - scale) / (AbsoluteMaxScale - MaxScale)));
    }

    public void SetOpacity(float value)
    {
        Color indicatorColor = Indicator.color;
        Indicator.color = new Color(indicatorColor.r, indicatorColor.g, indicatorColor.b, value);
    }

	public void Click()
	{
		if (!clicked)
		{
            // In the tutorial, taps before the prompt appears are ignored.
            if(!IsInTutorial() || waitingForTap)
            {
                clicked = true;

                TutorialPrompt.SetActive(false);
                TutorialPromptDimmer.SetActive(false);

                score = GetRawScore();
                // Any tutorial tap counts as perfect.
                if (score >= 1 || IsInTutorial())
                {
                    //Success
                    SetActive(Success);
					PerfectFeedback.SetActive(true);
                    score = 1;
                }
                else
                {
                    SetActive(Fail);

                    float ratio = Mathf.Pow(time / TotalTime, ScaleSpeed);
                    ratio = Mathf.Min(1, ratio);
                    float scale = (1 - ratio) * (StartScale - 1);

                    //Failure
					if (scale < 1.0f)
					{
						LateFeedback.SetActive(true);
					}
					else
					{
						EarlyFeedback.SetActive(true);
					}
                }

                if(IsInTutorial())
                {
                    PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.RingMinigame);
                    PlayerSaveDataManager.Instance.SavePlayerData(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows exactly the matching state object among Active, Success and Fail and skips any that
    /// are unassigned.
    /// </summary>
    public void SetActive(GameObject activeObject)
    {
        if (Active != null)
        {
			Active.SetActive(Active == activeObject);
        }
        if (Success != null)
        {
            Success.SetActive(Success == activeObject);
        }
        if (Fail != null)
        {
            Fail.SetActive(Fail == activeObject);
        }
    }

    public void Reset()
    {
        clicked = false;
        time = 0;
        wait = 0;
        done = false;
        doneCounter = 0;
        introTimer = 0;
        // The ring is reset to full StartScale and made transparent until Update drives it again.
        Indicator.transform.localScale = new Vector3(StartScale, StartScale, StartScale);

		PerfectFeedback.SetActive(false);
		EarlyFeedback.SetActive(false);
		LateFeedback.SetActive(false);

        SetOpacity(0);
        SetActive(Active);
    }

    public override float GetScore()
    {
        return score;
    }
}

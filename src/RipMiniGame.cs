/*
 * Runs the pre-launch power minigame dialog. It resets its UI, then leads the player through the
 * tutorial, scanning, SST part configuration or a plain round prompt. Once BeginMinigame is called
 * it plays an intro and then a timing game: a highlight sweeps back and forth across an arc of
 * cells built from CellTemplate, and each Tap that lands on an active cell raises the score, which
 * is sent to LaunchState as launch power and drawn as a filling circle while the band of active
 * cells narrows. Update drives each frame: the multiplayer forced-launch timer, the sprite loops,
 * the animated fill, the intro, the sweep, and the countdown taken from LaunchState.GetTimeLeft,
 * which ends the game and fires the energy-ball effect. Start must build the cells and load the
 * frames before Update indexes them, and Quit, the disconnect prompt and Exit tear down network,
 * audio and match state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Derives from DialogController, so Initialize, Enter and Exit follow the dialog lifecycle; Enter
/// re-runs PrepareGame each time the dialog is shown.
/// </summary>
public class RipMiniGame : DialogController
{
    // Constants
    private const float FADE_TIME = 0.6f;
    private const float TRANSITION_TIME = 0.3f;
    /// <summary>
    /// Frame rate of the looping sprite sequences; Update advances each frame counter by deltaTime
    /// * 12.
    /// </summary>
    private const int SEQUENCE_FPS = 12;
    /// <summary>
    /// Seconds the animated fill needs to cover the whole 0..1 range, so it moves 1/FILL_RATE = 0.5
    /// per second.
    /// </summary>
    private const float FILL_RATE = 2.0f;
    /// <summary>
    /// Bounds the visible circle fill is remapped into, so a score of 0 still shows a sliver and a
    /// score of 1 stops short of a full circle.
    /// </summary>
    private const float FILL_MIN = 0.06f;
    private const float FILL_MAX = 0.95f;
    private const float HIT_FADE = 1.0f;
    private const float SMALLER_SCALE = 0.85f;
    /// <summary>
    /// Starting half-width of the active band: with 29 cells, the cells at most 8 from the centre
    /// (indices 6 to 22) are active.
    /// </summary>
    private const int INITIAL_CELLS = 8;
    private const float CELL_ANIMATION_TIME = 0.5f;
    
    /// <summary>
    /// Intro timeline in seconds after BeginMinigame: the power circle scales in over the first 0.5
    /// s, cells appear from 0.1 s to 0.7 s, and the intro ends after 1.05 s, when the countdown
    /// starts.
    /// </summary>
    private const float CIRCLE_INTRO = 0.5f;
    private const float CELL_INTRO_START = 0.1f;
    private const float INTRO_TIME = 0.7f;

    public GameObject Rules;
    public GameObject RoundPrompt;

    public PromptController MultiplayerErrorPrompt;
    public GameObject WaitingForOpponentPrompt;
    public GameObject TutorialPrompt;
    public GameObject LaunchInstructions;
    public GameObject ScanInstructions;
    public GameObject GetReady;
    public CanvasGroup PowerMeter;
    public RectTransform PowerCircle;
    public Flicker FlickerOn;
    public CanvasGroup CountDownFader;
    public Image CountDown;
    public GameObject CellTemplate;
    public Image LeftCircleFiller;
    public Image RightCircleFiller;
    public Transform LeftBallRotator;
    public Transform RightBallRotator;
    public Image LeftBall;
    public Image RightBall;
    public GameObject MaxFill;
    public Image MaxAnimation;
    public ReadyButton LaunchButton;
    public ReadyButton TutorialLaunchButton;
    public GameObject EnergyBall;
    public RectTransform EnergyBallTarget;
    public Text RoundText;
    public GameObject HealthFlash;
    public GameObject Darkening;
    public SpriteSheet EnergyBurst;
    public GameObject PerfectFeedback;
    public GameObject FailedFeedback;
    public CanvasGroup TapNow;
    public CanvasGroup Miss;
    public GameObject SwitchLauncherButton;
    public SSTConfiguration SSTConfiguration;
    public GameObject BackButton;
    public PromptController ConfirmQuit;
    public GameObject LaunchTimer;
    public Text LaunchTimerText;

    /// <summary>
    /// Number of cells laid out across the arc; it must be more than one because InitializeCells
    /// divides by CellCount - 1.
    /// </summary>
    public int CellCount = 29;
    /// <summary>
    /// Score added per successful tap. Score is clamped to 1, so at 0.4 the third hit reaches full
    /// power (0.4, 0.8, 1.0).
    /// </summary>
    public float MaxProgress = 0.4f;
    /// <summary>
    /// Seconds for the highlight to sweep across the arc and back, which is one full pass of
    /// position from 0 to 1.
    /// </summary>
    public float CycleTime = 2f;

    /// <summary>
    /// Fractional frame counters for the sprite loops. The two balls start one frame apart and stay
    /// one frame apart; maxFrame is -1 while the max animation is idle.
    /// </summary>
    private float leftBallFrame = 0;
    private float rightBallFrame = 1;
    private float circleFrame = 0;
    private float maxFrame = -1;

    /// <summary>
    /// intro is true from BeginMinigame until the intro timeline finishes. lockedIn stays true from
    /// BeginMinigame until PrepareGame clears it, and while set it blocks Ready,
    /// SwitchLauncherPressed and a second BeginMinigame.
    /// </summary>
    private bool intro;
    private float introTimer;
    /// <summary>
    /// position is the sweep phase in [0,1): the first half moves one way across the cells and the
    /// second half moves back. overallPosition adds up without wrapping, so Update can tell when a
    /// full cycle has passed.
    /// </summary>
    private float overallPosition;
    private float position;
    private float lastPosition;
    private bool lockedIn;
    /// <summary>
    /// Current half-width of the active band, reduced by one on each hit down to a minimum of 1.
    /// </summary>
    private int cellCount = 0;
    private bool minigameDone;

    /// <summary>
    /// taps counts hits only. alreadyTapped allows one tap per half sweep and is cleared when the
    /// section changes; hasTapped stays set after any tap and hides the TapNow hint.
    /// </summary>
    private float taps;
    private float score;
    /// <summary>
    /// Displayed fill, which chases score at FILL_RATE so the circle and the max animation lag the
    /// real value.
    /// </summary>
    private float animatedScore;
    private bool alreadyTapped;
    private bool hasTapped;
    private int chargeLoopSound;
    private bool isSST;
    /// <summary>
    /// Seconds left before Update forces Ready in multiplayer; it runs one second past zero so that
    /// 00 shows before the forced launch.
    /// </summary>
    private float forceLaunchCountdown;
    /// <summary>
    /// Set when the opponent disconnects, so Quit does not also record a forfeit.
    /// </summary>
    private bool wasMultiplayerError;

    private List<Cell> cells = new List<Cell>();
    /// <summary>
    /// Handle of the countdown build cue, -1 until it plays; Exit stops it only when it is set.
    /// </summary>
    private int countdownBuildSound = -1;

    /// <summary>
    /// Last countdown digit played, so the number cue fires once per digit change; lastSection is
    /// the half of the sweep last seen.
    /// </summary>
    private int lastCountDownNum = -1;
    private int lastSection = 0;
    public RectTransform countDownScale;
    /// <summary>
    /// False only while an SST player is configuring parts; set true again by FinalizeSST or by the
    /// forced-launch timeout.
    /// </summary>
    public bool ReadyForLauncher { get; private set; }
    private Sprite[] electricBallFrames;
    private Sprite[] electricCircleFrames;
    private Sprite[] maxFillFrames;
    private Sprite[] countDownFrames;

    /// <summary>
    /// Cells must exist before PrepareGame resets them, and the frame arrays must be loaded before
    /// Update indexes them.
    /// </summary>
    private void Start()
    {
        InitializeCells();
        InitializeAnimations();

        countDownScale = CountDown.GetComponent<RectTransform>();

        PrepareGame();
        lastCountDownNum = -1;
    }

    /// <summary>
    /// When the application closes during a match flagged IsVELDAREX, the local player is recorded
    /// as forfeiting.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (MatchManager.Instance.IsVELDAREX)
        {
            MatchManager.Instance.PlayerForfeited();
        }
    }
    
    /// <summary>
    /// Loads each sprite sequence from Resources using 1-based, zero-padded names; for example,
    /// index 0 loads electricBall0001. Countdown frames use unpadded names, CountDown1 to
    /// CountDown3, and frame i is shown while i whole countdown units remain.
    /// </summary>
    private void InitializeAnimations()
    {
        electricBallFrames = new Sprite[6];
        for (int i = 0; i < electricBallFrames.Length; i++)
        {
            electricBallFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/electricBall{0:0000}", i + 1));
        }
        
        electricCircleFrames = new Sprite[3];
        for (int i = 0; i < electricCircleFrames.Length; i++)
        {
            electricCircleFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/electricCircle{0:0000}", i + 1));
        }
        
        maxFillFrames = new Sprite[9];
        for (int i = 0; i < maxFillFrames.Length; i++)
        {
            maxFillFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/max{0:0000}", i + 1));
        }

        countDownFrames = new Sprite[3];
        for (int i = 0; i < countDownFrames.Length; i++)
        {
            countDownFrames[i] = Resources.Load<Sprite>(string.Format("UI/LaunchMeter/CountDown{0}", i + 1));
        }
    }
    
    /// <summary>
    /// Clones CellTemplate CellCount times under the template's parent and fans the clones over a
    /// 97 degree arc centred on zero. With 29 cells the spacing is 97/28, about 3.46 degrees,
    /// running from -48.5 to +48.5. The template is then hidden so only the clones remain visible.
    /// </summary>
    private void InitializeCells()
    {
        float sweep = 97f;
        float spacing = sweep / (CellCount - 1);
        for (int i = 0; i < CellCount; i++)
        {
            GameObject gameObject = Instantiate<GameObject>(CellTemplate);
            gameObject.transform.SetParent(CellTemplate.transform.parent, false);
            float angle = spacing * i - sweep / 2f;
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            rectTransform.localEulerAngles = new Vector3(0, 0, angle);
            cells.Add(new Cell(gameObject));
        }

        CellTemplate.SetActive(false);
    }

    /// <summary>
    /// Activates the cells within newCellCount of the arc centre. The centre lies at cells.Count/2,
    /// and each cell is measured from its midpoint i + 0.5. For 29 cells the centre is 14.5, so
    /// cell 14 has distance 0, and a count of 1 keeps cells 13, 14 and 15 active.
    /// </summary>
    private void UpdateCellCount(int newCellCount)
    {
        cellCount = newCellCount;
        float center = cells.Count / 2f;
        for (int i = 0; i < cells.Count; i++)
        {
            float distFromCenter = Mathf.Abs(center - i - 0.5f);
            cells[i].SetActive(distFromCenter <= newCellCount);
        }
    }
    
    /// <summary>
    /// Resets all minigame state and UI, then picks the entry flow. The tutorial shows Rules;
    /// scanning shows ScanInstructions; an SST blade shows the round prompt and holds
    /// ReadyForLauncher false until its parts are confirmed; otherwise the round prompt leads into
    /// the launch button through InitialSequence. Called from Start and again from each Enter.
    /// </summary>
    private void PrepareGame()
    {
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        SwitchLauncherButton.SetActive(false);
        TapNow.alpha = 0;
        Miss.alpha = 0;
        overallPosition = 0;
        PerfectFeedback.SetActive(false);
        FailedFeedback.SetActive(false);
        minigameDone = false;
        alreadyTapped = false;
        hasTapped = false;
        lastSection = 0;
        lockedIn = false;
        animatedScore = 0;
        score = 0;
        taps = 0;
        introTimer = 0;
        position = 0f;
        lastPosition = 0f;
        SetCircleFill(0f);
        SetScore(0f);
        ReadyForLauncher = true;
        CountDown.sprite = null;
        CountDown.color = new Color(1, 1, 1, 0f);
        CountDownFader.alpha = 0;
        LeftCircleFiller.gameObject.SetActive(false);
        RightCircleFiller.gameObject.SetActive(false);
        LeftBall.gameObject.SetActive(false);
        RightBall.gameObject.SetActive(false);
        PowerMeter.gameObject.SetActive(false);
        HealthFlash.SetActive(false);
        LaunchInstructions.SetActive(false);
        SSTConfiguration.gameObject.SetActive(false);
        BackButton.SetActive(false);
        LaunchTimer.SetActive(false);
        forceLaunchCountdown = 0;
        ConfirmQuit.Close();
        ConfirmQuit.gameObject.SetActive(false);

        SelroTor playerSelroTor = BladeManager.Instance.GetLocalBlade();
        // The blade counts as SST when its top or bottom carries at least one BladePartSwitch
        // component.
        isSST = playerSelroTor.Top.GetComponents<BladePartSwitch>().Length > 0 ||
                playerSelroTor.Bottom.GetComponents<BladePartSwitch>().Length > 0;
        if (IsInTutorial())
        {
            Rules.SetActive(true);
            RoundPrompt.SetActive(false);
            TutorialPrompt.SetActive(false);
            ScanInstructions.SetActive(false);
        }
        else if(IsScanning())
        {
            Rules.SetActive(false);
            RoundPrompt.SetActive(false);
            ScanInstructions.SetActive(true);
        }
        else if (isSST)
        {
            Rules.SetActive(false);
            TutorialPrompt.SetActive(false);
            ScanInstructions.SetActive(false);
            RoundPrompt.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 1000, false);
            ReadyForLauncher = false;
            StartCoroutine(InitialSequence());
        }
        else
        {
            Rules.SetActive(false);
            RoundPrompt.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/RoundPrompt", 1000, false);
            TutorialPrompt.SetActive(false);
            ScanInstructions.SetActive(false);
            StartCoroutine(InitialSequence());
        }

        // Zeroing both flicker bounds keeps the power meter dark until the intro raises them.
        FlickerOn.MinValue = 0;
        FlickerOn.MaxValue = 0;
        
        RoundText.text = Translator.Instance.Token("battle_round") + " " + MatchManager.Instance.GetCurrentRound();

        // The energy ball is recentred and scaled to zero; Tap grows it as hits build up.
        RectTransform ball = EnergyBall.GetComponent<RectTransform>();
        ball.anchoredPosition = new Vector2(0, 0);
        ball.localScale = new Vector3(0, 0, 0);

        foreach (Cell c in cells)
        {
            c.Reset();
        }
    }

    /// <summary>
    /// Shows the round prompt for 2.8 seconds, then opens either the SST configuration or the
    /// launch button. In multiplayer both paths show a 30 second forced-launch timer that Update
    /// counts down. The non-SST path waits INTRO_TIME for the launch button to open before it shows
    /// the back button and the timer.
    /// </summary>
    public IEnumerator InitialSequence()
    {
        yield return new WaitForSeconds(2.8f);
        RoundPrompt.SetActive(false);

        if (isSST)
        {
            BackButton.SetActive(true);
            if (NetworkConnectionManager.Instance.IsMultiplayer())
            {
                LaunchTimer.SetActive(true);
                forceLaunchCountdown = 30;
            }
            SSTConfiguration.gameObject.SetActive(true);
            SSTConfiguration.Initialize(BladeManager.Instance.GetLocalBlade());
        }
        else
        {
            LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
            if (PlayerSaveDataManager.Instance.GetNumUnlockedLaunchers() > 1)
            {
                if (state == null || !state.IsScanning())
                {
                    SwitchLauncherButton.SetActive(true);
                }
            }
            LaunchButton.Open(INTRO_TIME);
            GetReady.SetActive(true);
            AudioManager.Instance.PlayCue("Audio/Cues/ReadyPrompt", 100);
            yield return new WaitForSeconds(INTRO_TIME);
            BackButton.SetActive(true);
            if (NetworkConnectionManager.Instance.IsMultiplayer())
            {
                LaunchTimer.SetActive(true);
                forceLaunchCountdown = 30;
            }
        }
    }

    /// <summary>
    /// Ends SST configuration. Shows the same launch prompt the non-SST path shows, restores
    /// ReadyForLauncher, and commits the chosen parts before hiding the configurator.
    /// </summary>
    public void FinalizeSST()
    {
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        if (PlayerSaveDataManager.Instance.GetNumUnlockedLaunchers() > 1)
        {
            if (state == null || !state.IsScanning())
            {
                SwitchLauncherButton.SetActive(true);
            }
        }
        GetReady.SetActive(true);
        LaunchButton.Open(INTRO_TIME);
        AudioManager.Instance.PlayCue("Audio/Cues/ReadyPrompt", 100);
        ReadyForLauncher = true;
        SSTConfiguration.ConfirmSelection();
        SSTConfiguration.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Both state helpers return false when the current state is not a LaunchState.
    /// </summary>
    private bool IsInTutorial()
    {
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        return (state != null && state.IsInTutorial());
    }
    
    private bool IsScanning()
    {
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        return (state != null && state.IsScanning());
    }
    
    /// <summary>
    /// Tutorial step after the rules: shows the tutorial prompt with its own launch button.
    /// </summary>
    public void ContinueFromRules()
    {
        Rules.SetActive(false);
        TutorialPrompt.SetActive(true);
        TutorialLaunchButton.Open(1);
        AudioManager.Instance.PlayCue("Audio/Cues/ReadyPrompt", 100);
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }
    
    /// <summary>
    /// Each entry resets the game and routes connection loss to the disconnect prompt; Quit clears
    /// that delegate.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        PrepareGame();
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(MultiplayerConnnectionLost);
        Entered();
    }
    
    /// <summary>
    /// Clears power-ups, shows the disconnect prompt and sets wasMultiplayerError; closing the
    /// prompt runs OnMultiplayerErrorPromptClose.
    /// </summary>
    private void MultiplayerConnnectionLost()
    {
        PowerUpManager.Instance.Clear();
        string title = "DISCONNECTED";
        string message = "Opponent has left the match.";
        MultiplayerErrorPrompt.Init(title, message);
        MultiplayerErrorPrompt.Open();
        wasMultiplayerError = true;
        MultiplayerErrorPrompt.AddEventListener("close", OnMultiplayerErrorPromptClose);
    }

    /// <summary>
    /// Removes its own listener first so a later close does not run it again. It then disconnects
    /// if still in multiplayer and returns to the intro state with a fresh tournament.
    /// </summary>
    private void OnMultiplayerErrorPromptClose()
    {
        MultiplayerErrorPrompt.RemoveEventListener("close", OnMultiplayerErrorPromptClose);
        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            NetworkConnectionManager.Instance.Disconnect();
        }
        MatchManager.Instance.StartTournament(null, 0);
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
    }

    /// <summary>
    /// Clamps to 0..1 before storing the score and passing it to LaunchState, so hits past full
    /// power leave the score at 1.
    /// </summary>
    private void SetScore(float newScore)
    {
        newScore = Mathf.Clamp01(newScore);
        score = newScore;
        
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        if (state != null)
        {
            state.SetLaunchPower(score);
        }
    }

    /// <summary>
    /// Starts the one-shot max-fill sprite sequence at frame 0. Update advances maxFrame and hides
    /// MaxAnimation after the last frame; KillMaxAnimation hides the MaxFill container when the
    /// fill drops from full.
    /// </summary>
    private void BeginMaxAnimation()
    {
        MaxFill.SetActive(true);
        maxFrame = 0;
        MaxAnimation.sprite = maxFillFrames[0];
        MaxAnimation.gameObject.SetActive(true);
    }

    private void KillMaxAnimation()
    {
        MaxFill.SetActive(false);
    }

    /// <summary>
    /// Draws a 0..1 fill as two half-fillers, with balls riding their ends. After remapping, each
    /// filler covers half the ratio, and the balls rotate by 180 * ratio - 90 degrees, mirrored on
    /// the left. A fill of 0 maps to 0.06, giving fillAmount 0.03 and -79.2 degrees; a fill of 1
    /// maps to 0.95, giving fillAmount 0.475 and 81 degrees.
    /// </summary>
    private void SetCircleFill(float fillRatio)
    {
        // Remap ratio from set bounds:
        fillRatio = FILL_MIN + (FILL_MAX - FILL_MIN) * fillRatio;

        LeftCircleFiller.fillAmount = fillRatio / 2f;
        RightCircleFiller.fillAmount = fillRatio / 2f;
        
        float rotation = 180f * fillRatio - 90f;
        RightBallRotator.localEulerAngles = new Vector3(0, 0, rotation);
        LeftBallRotator.localEulerAngles = new Vector3(0, 0, -rotation);

    }

    public void SetLaunchPosition(float value)
    {
    }

    /// <summary>
    /// Reports whether the pre-launch controls may still act; it returns false once the minigame is
    /// locked in.
    /// </summary>
    public bool CanMove()
    {
        return !lockedIn;
    }

    /// <summary>
    /// Indices outside the cell list are ignored.
    /// </summary>
    private void SetCellAlpha(int index, float alpha)
    {
        if (index >= 0 && index < cells.Count)
        {
            cells[index].SetIndicatorAlpha(alpha);
        }
    }

    /// <summary>
    /// Sets the indicator alpha of the cell the sweep is on, shifted by offsetCount cells along the
    /// sweep.
    /// </summary>
    private void SetIndicator(float position, int offsetCount, float value)
    {
        int cell = FindCell(position, offsetCount);
        cells[cell].SetIndicatorAlpha(value);
    }

    /// <summary>
    /// Per-frame driver. The forced-launch timer and the sprite loops run in every phase, and the
    /// fill animation follows score. The intro and the sweep run only after BeginMinigame has
    /// locked the game in.
    /// </summary>
    void Update()
    {
        if (LaunchTimer.activeSelf)
        {
            forceLaunchCountdown -= Time.deltaTime;
            if (forceLaunchCountdown > 0)
            {
                LaunchTimerText.text = Mathf.Ceil(forceLaunchCountdown).ToString("00");
            }
            else
            {
                LaunchTimerText.text = "00";
            }
            
            // The timer runs one second past zero so 00 stays on screen briefly. Then any open SST
            // configuration is confirmed as it stands, and the player is marked ready.
            if (forceLaunchCountdown < -1)
            {
                if (SSTConfiguration.gameObject.activeSelf)
                {
                    ReadyForLauncher = true;
                    SSTConfiguration.ConfirmSelection();
                    SSTConfiguration.gameObject.SetActive(false);
                }
                Ready();
            }
        }
        
        LaunchState state = GameStateManager.Instance.GetCurrentState() as LaunchState;
        
        // Frame counters advance at SEQUENCE_FPS and wrap at their sequence length; at 60 fps each
        // advances 0.2 frames per update.
        float deltaFrame = Time.deltaTime * SEQUENCE_FPS;
        circleFrame = (circleFrame + deltaFrame) % electricCircleFrames.Length;
        leftBallFrame = (leftBallFrame + deltaFrame) % electricBallFrames.Length;
        rightBallFrame = (rightBallFrame + deltaFrame) % electricBallFrames.Length;
        // A maxFrame below zero means the max animation is idle.
        if (maxFrame >= 0)
        {
            maxFrame += deltaFrame;
            if (maxFrame >= maxFillFrames.Length)
            {
                maxFrame = -1f;
                MaxAnimation.gameObject.SetActive(false);
            }
            else
            {
                MaxAnimation.sprite = maxFillFrames[Mathf.FloorToInt(maxFrame)];
            }
        }
        
        LeftBall.sprite = electricBallFrames[Mathf.FloorToInt(leftBallFrame)];
        RightBall.sprite = electricBallFrames[Mathf.FloorToInt(rightBallFrame)];
        LeftCircleFiller.sprite = electricCircleFrames[Mathf.FloorToInt(circleFrame)];
        RightCircleFiller.sprite = electricCircleFrames[Mathf.FloorToInt(circleFrame)];
        
        // Moves animatedScore toward score by deltaTime / FILL_RATE, clamped so it never
        // overshoots. Going from 0 toward a score of 0.4 at 60 fps, it rises about 0.0083 per
        // frame and reaches 0.4 after 0.8 s.
        if (animatedScore != score)
        {
            float oldFill = animatedScore;
            if (animatedScore > score)
            {
                animatedScore = Mathf.Clamp(animatedScore - Time.deltaTime / FILL_RATE, score, 1.0f);
            }
            else
            {
                animatedScore = Mathf.Clamp(animatedScore + Time.deltaTime / FILL_RATE, 0f, score);
            }

            // Leaving a full fill hides the max effect, and reaching exactly 1 starts it.
            if (oldFill == 1.0f)
            {
                KillMaxAnimation();
            }
            else if (animatedScore == 1.0f)
            {
                BeginMaxAnimation();
            }

            SetCircleFill(animatedScore);
        }

        if (lockedIn)
        {
            // Intro phase: all timings are measured by introTimer, which BeginMinigame resets.
            if (intro)
            {
                introTimer += Time.deltaTime;
                float allIntroT = Mathf.Clamp01(introTimer / INTRO_TIME);

                float cellIntroT = Mathf.Clamp01(introTimer / CIRCLE_INTRO);
                // Scales the circle with an ease-out curve, 1 - (1 - t)^2, and fades it in with an
                // ease-in curve, t^2, over CIRCLE_INTRO seconds. At t = 0.5 the circle is at 0.75
                // scale and 0.25 opacity.
                float circleIntroT = 1f - Mathf.Pow(1f - cellIntroT, 2f);
                PowerCircle.localScale = new Vector3(circleIntroT, circleIntroT, 1f);
                float opacityT = Mathf.Pow(cellIntroT, 2f);
                PowerCircle.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, opacityT);
                
                // The meter's flicker floor rises with the cube of intro progress, so it flickers
                // heavily at first and is steady by INTRO_TIME.
                FlickerOn.MinValue = Mathf.Pow(allIntroT, 3);
                FlickerOn.MaxValue = 1f;
                
                // Cells are revealed from the centre outward. The reveal radius grows from 0 at
                // CELL_INTRO_START to cells.Count/2 at INTRO_TIME. Halfway through, at 0.4 s with
                // 29 cells, the radius is 7.25, so cells at distance 0 to 7 start their fade-in.
                float cellsToShow = Mathf.Clamp01((introTimer - CELL_INTRO_START) / (INTRO_TIME - CELL_INTRO_START)) * cells.Count * 0.5f;
                float center = cells.Count / 2f;
                for(int i=0;i<cells.Count;i++)
                {
                    float distFromCenter = Mathf.Abs(center - i - 0.5f);
                    if (distFromCenter < cellsToShow)
                    {
                        (cells[i]).Show();
                    }
                }

                // The countdown digits fade in quadratically from CIRCLE_INTRO to 1.05 s. After
                // that the intro ends, the fill graphics appear and LaunchState starts its
                // countdown.
                float endTime = 1.05f;
                float fadeInTime = (introTimer - CIRCLE_INTRO) / (endTime - CIRCLE_INTRO);
                CountDownFader.alpha = Mathf.Pow(Mathf.Clamp01(fadeInTime), 2);

                foreach (Cell cell in cells)
                {
                    cell.Update();
                }

                if (introTimer > endTime)
                {
                    intro = false;
                    LeftCircleFiller.gameObject.SetActive(true);
                    RightCircleFiller.gameObject.SetActive(true);
                    LeftBall.gameObject.SetActive(true);
                    RightBall.gameObject.SetActive(true);
                    if (state != null)
                    {
                        state.BeginCountdown();
                    }
                }
            }
            else
            {
                // Sweep phase: position advances by deltaTime / CycleTime and wraps at 1, so with
                // CycleTime 2 a full pass out and back takes 2 seconds.
                float delta = Time.deltaTime / CycleTime;
                position = (position + delta) % 1f;

                overallPosition += delta;

                // Section 0 is the first half of the sweep and section 1 the second. Crossing
                // between them re-arms tapping, allowing one tap per pass across the arc.
                int currentSection = Mathf.FloorToInt(position * 2);
                if (currentSection != lastSection)
                {
                    alreadyTapped = false;
                    lastSection = currentSection;
                }

                // All indicators are cleared each frame, then the current cell and a fading trail
                // of four cells behind it are lit. A negative offset looks back in time, so the
                // trail follows the sweep in either direction.
                foreach (Cell cell in cells)
                {
                    cell.Update();
                    cell.SetIndicatorAlpha(0f);
                }

                SetIndicator(position, -4, 0.1f);
                SetIndicator(position, -3, 0.2f);
                SetIndicator(position, -2, 0.4f);
                SetIndicator(position, -1, FADE_TIME);
                SetIndicator(position, 0, 1.0f);
                if (state != null)
                {
                    // countdownTime is the state's remaining time divided by a fixed factor; its
                    // whole part picks the digit and its fraction drives a grow-in. At 2.9 the
                    // digit is 2 with fraction 0.9, giving a scale and alpha of 0.1^0.2, about
                    // 0.63; at 2.1 this rises to about 0.98.
                    float countdownTime = state.GetTimeLeft() / 1.6666666f;
                    int seconds = Mathf.FloorToInt(countdownTime);
                    float secondPercent = Mathf.Clamp01(countdownTime - seconds);
                    
                    float scaleAdjust = Mathf.Pow(1.0f - secondPercent,0.2f);
                    countDownScale.localScale = new Vector3(scaleAdjust,scaleAdjust,1);
                    
                    CountDown.color = new Color(1, 1, 1, scaleAdjust);
                    
                    // Digits are clamped to the three loaded frames, so any remaining time of 3 or
                    // more units still shows the last frame.
                    seconds = Mathf.Clamp(seconds, 0, this.countDownFrames.Length - 1);
                    CountDown.sprite = this.countDownFrames[seconds];
                    // Cues fire once per digit change: the number tick every time, the build-up at
                    // 2 and the energy-ball cue at 0.
                    if (seconds != lastCountDownNum)
                    {
                        AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_Number", 0, true);
                        if (seconds == 2)
                        {
                            countdownBuildSound = AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_CountdownBuild", 0, true);
                        }

                        if (seconds == 0)
                        {
                            AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_EnergyBall", 2000, true);
                        }
                        lastCountDownNum = seconds;
                    }

                    int index = FindCell(position, 0, true);
                    // The TapNow hint shows only before the first tap, after the first full cycle,
                    // and while time remains. Within each half pass it fades in over the first
                    // 8/CellCount of the pass and out over the last 8/CellCount. With 29 cells the
                    // cutoff is about 0.276, so 0.1 into a pass the alpha is about 0.36.
                    if (!hasTapped && overallPosition > 1f && countdownTime > 0f)
                    {
                        float oscillation = position * 2f % 1f;
                        float cutoff = 8f / CellCount;
                        if (oscillation < cutoff)
                        {
                            TapNow.alpha = oscillation / cutoff;
                        }
                        else if (oscillation > 1f - cutoff)
                        {
                            TapNow.alpha = 1f - (oscillation - (1f - cutoff)) / cutoff;
                        }
                        else
                        {
                            TapNow.alpha = 1f;
                        }
                    }
                    else
                    {
                        TapNow.alpha = 0f;
                    }

                    // Runs once, when time runs out. It shows the failure feedback for a zero
                    // score or the perfect feedback for a full score. It then either fades the
                    // energy ball out (when scanning) or flies it to EnergyBallTarget with a
                    // health flash, and in both cases fades the meter and stops the charge loop.
                    if (countdownTime <= 0f && !minigameDone)
                    {
                        minigameDone = true;
                        if (score == 0f)
                        {
                            FailedFeedback.SetActive(true);
                        }
                        else if (score == 1f)
                        {
                            PerfectFeedback.SetActive(true);
                        }

                        if (IsScanning())
                        {
                            EnergyBall.FadeOut(0.33f, EaseMode.Out, EaseType.Quadratic);
                        }
                        else
                        {
                            EnergyBall.AnimatePositionTo(EnergyBallTarget.position, 0.35f, EaseMode.Out, EaseType.Quadratic, null, 0.5f);
                            EnergyBall.AnimateScaleTo(new Vector3(0.15f, 0.15f, 1f), 0.35f, EaseMode.Out, EaseType.Quadratic, null, 0.5f);
                            HealthFlash.SetActive(true);
                        }
                        BackButton.SetActive(false);
                        PowerMeter.gameObject.FadeOut(0.33f, EaseMode.Out, EaseType.Quadratic);
                        Darkening.FadeOut(0.33f, EaseMode.Out, EaseType.Quadratic, 0.5f);
                        AudioManager.Instance.StopCue(chargeLoopSound);
                    }
                }
                else
                {
                    // Without a LaunchState the countdown digit is hidden.
                    CountDown.color = new Color(1, 1, 1, 0f);
                    CountDown.sprite = null;
                }
            }
        }
    }

    /// <summary>
    /// Maps a sweep phase to a cell index. Half the cycle spans all CellCount cells, so each offset
    /// unit shifts the phase by 1/(2 * CellCount), one cell; the loops wrap the result into [0,1).
    /// The first half maps 0..0.5 to 0..1 and the second half maps back down, so with 29 cells both
    /// 0.25 and 0.75 give 0.5 * 29 = 14.5, which is cell 14.
    /// </summary>
    private int FindCell(float position, int offsetCount, bool wrap = true)
    {
        position += offsetCount / (CellCount * 2f);
        for (; position < 0; position++)
        {
        }
        for (; position >= 1; position--)
        {
        }

        float adjustedPosition = position < 0.5f ? position * 2 : 1 - (position - 0.5f) * 2;
        return Mathf.FloorToInt(adjustedPosition * CellCount);
    }

    /// <summary>
    /// Ignored before lock-in, during the intro, after a tap in the current half pass, and once the
    /// game is done. A hit on an active cell flashes it, adds MaxProgress to the score and narrows
    /// the active band by one. A tap on an inactive cell marks it red and shows Miss.
    /// </summary>
    public void Tap()
    {
        if (!lockedIn || intro || alreadyTapped)
        {
            return;
        }

        if (minigameDone)
        {
            return;
        }

        alreadyTapped = true;
        hasTapped = true;
        int index = FindCell(position, 0);
        if (cells[index].HandleTap())
        {
            cells[index].Flash();
            SetScore(score + MaxProgress);
            UpdateCellCount(Mathf.Max(cellCount - 1, 1));
            taps++;
            // Every second hit up to eight plays the next meter cue and grows the energy ball.
            // Hits 2, 4, 6 and 8 play MeterHit2 to MeterHit5 and scale the ball to 0.25, 0.5, 0.75
            // and 1.
            if (taps % 2f == 0 && taps <= 8)
            {
                AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_MeterHit" + (taps / 2f + 1f), 0);
                float scale = taps / 8f;
                EnergyBall.AnimateScaleTo(new Vector3(scale, scale, scale), TRANSITION_TIME, EaseMode.Out, EaseType.OverAndBack);
                EnergyBurst.Stop();
                EnergyBurst.Play();
            }
        }
        else
        {
            // Miss is shown at full alpha, and any AnimateAlpha components already on it are
            // destroyed before a new fade-out starts after TRANSITION_TIME.
            Miss.alpha = 1;
            AnimateAlpha[] anim = Miss.gameObject.GetComponents<AnimateAlpha>();
            foreach (AnimateAlpha a in anim)
            {
                Destroy(a);
            }
            Miss.gameObject.FadeOut(0.33f, EaseMode.Out, EaseType.Quadratic, TRANSITION_TIME);
        }
    }

    /// <summary>
    /// In scan mode the instructions step is skipped and the player is marked ready at once.
    /// </summary>
    public void ShowInstructions()
    {
        if (IsScanning())
        {
            Ready();
        }
        else
        {
            TutorialPrompt.SetActive(false);
            LaunchInstructions.SetActive(true);
        }
    }

    public void DismissScanInstructions()
    {
        ScanInstructions.SetActive(false);
        TutorialPrompt.SetActive(true);
        LaunchButton.Open(1);
        AudioManager.Instance.PlayCue("Audio/Cues/ReadyPrompt", 100);
    }

    /// <summary>
    /// Hides all pre-launch controls and marks the local player ready on LaunchState. The waiting
    /// prompt appears when the opponent was not ready before this call. Requires the current state
    /// to be a LaunchState, and has no effect once locked in.
    /// </summary>
    public void Ready()
    {
        if (!lockedIn)
        {
            LaunchTimer.SetActive(false);
            SwitchLauncherButton.SetActive(false);
            LaunchButton.Close();
            LaunchInstructions.SetActive(false);
            TutorialPrompt.SetActive(false);
            GetReady.SetActive(false);
            if (!((LaunchState)GameStateManager.Instance.GetCurrentState()).IsRemotePlayerReady())
            {
                WaitingForOpponentPrompt.SetActive(true);
            }
            ((LaunchState)GameStateManager.Instance.GetCurrentState()).SetPlayerReady();
           
        } 
    }

    public void SwitchLauncherPressed()
    {
        if (!lockedIn)
        {
            ((LaunchState)GameStateManager.Instance.GetCurrentState()).ChangeLauncher();
        }
    }

    /// <summary>
    /// Starts the intro. It plays the open and charge cues, keeps the charge-loop handle so the
    /// loop can be stopped later, sets lockedIn and intro, shows the meter and activates the
    /// initial band of INITIAL_CELLS. Because lockedIn guards it, it runs at most once per
    /// PrepareGame.
    /// </summary>
    public void BeginMinigame()
    {
        if (!lockedIn)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/LaunchSequence_MeterOpen", 0, true);
            AudioManager.Instance.PlayCue("Audio/Cues/LaunchChargeStart", 1000, true);
            chargeLoopSound = AudioManager.Instance.PlayCue("Audio/Cues/LaunchChargeLoop", 1000, true);
            AudioManager.Instance.SetPitch(chargeLoopSound, 0.5f);
            AudioManager.Instance.SetVolume(chargeLoopSound, 0.5f);
            intro = true;
            lockedIn = true;
            introTimer = 0;
            PowerMeter.gameObject.SetActive(true);
            PowerMeter.alpha = 1;
            WaitingForOpponentPrompt.SetActive(false);
            RoundPrompt.SetActive(false);
            GetReady.SetActive(false);
            WaitingForOpponentPrompt.SetActive(false);
            MaxFill.SetActive(false);
            UpdateCellCount(INITIAL_CELLS);
            CountDownFader.alpha = 0;
        }
    }

    /// <summary>
    /// Opens the quit confirmation and hides the SST parts behind it; it does nothing during the
    /// tutorial. DismissConfirmation reverses both steps.
    /// </summary>
    public void GoBack()
    {
        if (IsInTutorial())
        {
            return;
        }
        ConfirmQuit.Open();
        if (SSTConfiguration != null)
        {
            SSTConfiguration.SetPartsShowing(false);
        }
    }

    public void DismissConfirmation()
    {
        ConfirmQuit.Close();
        if (SSTConfiguration != null)
        {
            SSTConfiguration.SetPartsShowing(true);
        }
    }

    /// <summary>
    /// Leaves the match. Detaches the connection-lost handler before disconnecting and hides both
    /// dialogs. Records a forfeit unless the opponent had already disconnected, then returns to the
    /// intro state.
    /// </summary>
    public void Quit()
    {
        NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);
        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            NetworkConnectionManager.Instance.Disconnect();
        }
        DialogManager.Instance.Hide("RipMiniGame");
        DialogManager.Instance.Hide("BattleDialog");
        PowerUpManager.Instance.Clear();
        if (!wasMultiplayerError)
        {
            MatchManager.Instance.PlayerForfeited();
        }
        MatchManager.Instance.StartTournament(null, 0);
        GameStateManager.Instance.SwitchToState(BaseState.StateType.INTRO);
    }
    

    /// <summary>
    /// Stops the charge-loop and countdown-build cues when their handles are set, before reporting
    /// the exit.
    /// </summary>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        if (chargeLoopSound != -1)
        {
            AudioManager.Instance.StopCue(chargeLoopSound);
        }

        if (countdownBuildSound != -1)
        {
            AudioManager.Instance.StopCue(countdownBuildSound);
        }
        Exited();
    }

    // Internal classes

    private class Cell
    {
        /// <summary>
        /// Each Cell wraps one cloned cell object: its Flicker, its Active and Inactive children,
        /// its trail Indicator and its hit/miss Highlight.
        /// </summary>
        private Flicker flicker;
        private GameObject active;
        private GameObject inactive;
        private Image indicator;
        private Image highlight;

        /// <summary>
        /// animating runs the flicker fade-in after Show. hitTimer and missTimer count down from
        /// FADE_TIME to fade the highlight, and a miss takes priority over a hit.
        /// </summary>
        private bool animating = false;
        private float animateTimer = 0;

        private bool isActive = false;
        private float hitTimer = 0;
        private float missTimer = 0;

        /// <summary>
        /// Seeds each cell's Flicker with a random value below 10000 and finds the children by
        /// name, so CellTemplate must contain Active, Inactive, Indicator and Highlight.
        /// </summary>
        public Cell(GameObject gameObject)
        {
            flicker = gameObject.GetComponent<Flicker>();
            flicker.Seed = UnityEngine.Random.value * 10000;
            active = gameObject.transform.Find("Active").gameObject;
            inactive = gameObject.transform.Find("Inactive").gameObject;
            indicator = gameObject.transform.Find("Indicator").GetComponent<Image>();
            highlight = gameObject.transform.Find("Highlight").GetComponent<Image>();
        }

        public void Update()
        {
            if (animating)
            {
                animateTimer += Time.deltaTime;
                // The flicker floor rises as t^4 over CELL_ANIMATION_TIME, so a cell stays mostly
                // flickering and steadies near the end; at half time the floor is 0.0625.
                flicker.MinValue = Mathf.Pow(Mathf.Clamp01(animateTimer / CELL_ANIMATION_TIME), 4.0f);
                flicker.MaxValue = 1.0f;
                if (animateTimer >= CELL_ANIMATION_TIME)
                {
                    animating = false;
                }
            }

            if (missTimer > 0)
            {
                missTimer -= Time.deltaTime;
                // A miss fades a red highlight and a hit fades a white one over FADE_TIME;
                // otherwise the highlight is cleared.
                highlight.color = new Color(1, 0.1686275f, 0.1215686f, Mathf.Clamp01(missTimer / FADE_TIME));
            }
            else if (hitTimer > 0)
            {
                hitTimer -= Time.deltaTime;
                highlight.color = new Color(1, 1, 1, Mathf.Clamp01(hitTimer / FADE_TIME));
            }
            else
            {
                highlight.color = Color.clear;
            }
        }

        public bool IsActive()
        {
            return isActive;
        }

        public void SetActive(bool isActive)
        {
            this.isActive = isActive;
            active.SetActive(isActive);
            inactive.SetActive(!isActive);
        }

        public void Show()
        {
            if (!animating)
            {
                animating = true;
            }
        }

        /// <summary>
        /// Returns whether the tap counts as a hit. An inactive cell starts its red miss fade and
        /// cancels any hit fade.
        /// </summary>
        public bool HandleTap()
        {
            if (!isActive)
            {
                hitTimer = 0;
                missTimer = FADE_TIME;
            }
            return isActive;
        }

        /// <summary>
        /// Only an active cell shows the white hit fade, which replaces any miss fade.
        /// </summary>
        public void Flash()
        {
            if (isActive)
            {
                hitTimer = FADE_TIME;
                missTimer = 0;
            }
        }

        /// <summary>
        /// Returns the cell to its hidden pre-intro state: no flicker, no highlight, and both the
        /// Active and Inactive children off until UpdateCellCount sets them.
        /// </summary>
        public void Reset()
        {
            animating = false;
            animateTimer = 0;
            hitTimer = 0;
            missTimer = 0;
            highlight.color = Color.clear;
            flicker.MinValue = 0;
            flicker.MaxValue = 0;
            isActive = false;
            SetIndicatorAlpha(0);
            flicker.gameObject.GetComponent<CanvasGroup>().alpha = 0;
            active.SetActive(false);
            inactive.SetActive(false);
        }

        /// <summary>
        /// Changes only the alpha, keeping the indicator's tint.
        /// </summary>
        public void SetIndicatorAlpha(float alpha)
        {
            Color indicatorColor = indicator.color;
            indicator.color = new Color(indicatorColor.r, indicatorColor.g, indicatorColor.b, alpha);
        }
    }
}

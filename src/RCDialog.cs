/*
 * Runs a timed battle with the connected remote blade: an instruction screen, a countdown, then a
 * 30 second round in which swipes change the blade's spin and a spirit button triggers an avatar
 * attack. Enter spawns the environment scene and shows the countdown UI; BeginCountdown's
 * coroutine calls LoadBattle, which spawns the RCBladeScene, picks the attack group from the blade
 * top and switches to the battle UI. Update runs the round only while BattleUI is active, counting
 * the timer down, mirroring spin and heat onto the meters, and ending the round at zero. The Mode
 * property switches between controller mode and the avatar attack, whose coroutine replays the
 * attack's LED commands as on-screen flashes, then returns to controller mode.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RCDialog : DialogController
{
  public RCSwipePanel SwipePanel;
  public Image        HeatMap;
  public RCSpinMeter  RightSpinMeter;
  public RCSpinMeter  LeftSpinMeter;
  public Image        RefreshButtonGlow;
  public Image        CloseButtonGlow;
  public GameObject   LeftArrows;
  public GameObject   RightArrows;
  public RCSpiritButton SpiritButton;
  public RectTransform PanelRect;
  public GameObject AvatarAttackHeadline;
  public GameObject ReturnFlash;
  public Text TimerText;
  public Text IDText;
  public GameObject BattleUI;
  public GameObject CountDownUI;
  public GameObject GameOverUI;
  public GameObject CountDownContainer;
  public GameObject InstructionsContainer;
  public Text CountdownText;
  public GameObject LetItRip;

  private RCBladeScene mRCBlade;
  private RCEnvironmentScene environmentScene;
  private float _attackSoundTimer;

  private BasicTween panelTween;

  /// <summary>
  /// Indexed by the track number from UpdateAmbientAudio, 0 to 3, from the slowest spin band to the
  /// fastest.
  /// </summary>
  private static readonly string[] _ambientTracks =
  {
    "SpinLoop_1-2",
    "SpinLoop_3-5",
    "SpinLoop_6-7",
    "SpinLoop_8",
  };

  private const string MODE_CONTROLLER      = "controller";

  private bool _gameOver;
  private float _totalTime;

  private string mMode = string.Empty;

  public static bool IsValkyrie = false;

  /// <summary>
  /// Minimum seconds between attack hit sounds in AddFlash, so several flashes close together play
  /// one sound.
  /// </summary>
  private float _attackCooldown = 0.24f;

  private RCBladeController.AttackGroup _attackGroup;

  /// <summary>
  /// -1 means no ambient loop is playing; it is reset wherever ambient audio is stopped, so the
  /// next UpdateAmbientAudio call starts a loop again.
  /// </summary>
  private int _lastAmbientTrack = -1;

  private const string MODE_SPIRIT_ATTACK   = "spiritAttack";

  public override void Enter()
  {
    base.Enter();

    _gameOver = false;

    BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
    BladeLayer layer = BladeManager.Instance.GetBladeTop(bladeDescription.Top);

    GameObject obj = Instantiate(Resources.Load("Scenes/RCEnvironmentScene")) as GameObject;
    obj.layer = LayerMask.NameToLayer("AvatarScene");
    environmentScene = obj.GetComponent<RCEnvironmentScene>();
    environmentScene.SetAvatar( layer.SpiritAbilityName, layer.UIColor1 );

    BattleUI.SetActive(false);
    CountDownUI.SetActive(true);
    GameOverUI.SetActive(false);
    CountDownContainer.SetActive(false);
    InstructionsContainer.SetActive(true);

    AmbientAudioManager.Instance.Play("RCCountdown_EnergyLoop");

    AudioManager.Instance.PlayCue("Audio/Cues/RCCountdown_GetReady", 0);

    AnalyticsManager.Instance.RecordRCBattle();

    if (Debug.isDebugBuild)
    {
      IDText.text = RCBladeController.Instance.DeviceId;
    }


    Entered();

    // Subscribed after Entered and removed in Exit, so a disconnect while this dialog is shown
    // tears down the scenes and returns to the intro.
    RCBladeController.Instance.OnDisconnect += OnDisconnect;
  }

  private void OnDisconnect(object sender, System.EventArgs e)
  {
    if( mRCBlade ) {
      Destroy( mRCBlade.gameObject );
    }
    Destroy( environmentScene.gameObject );

    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
  }

  public void BeginCountdown()
  {
    InstructionsContainer.SetActive(false);
    StartCoroutine(CountdownSequence());
  }

  private IEnumerator CountdownSequence()
  {
    LetItRip.SetActive(false);
    AudioManager.Instance.PlayCue("Audio/Cues/RCCountdownBuild", 0);
    CountDownContainer.SetActive(false);
    yield return new WaitForSeconds(0.75f);

    // Counts 3, 2, 1 at 1.3 seconds each; toggling the container off and on restarts its animation
    // for each number.
    for (int count = 3; count > 0; count--)
    {
      AudioManager.Instance.PlayCue("Audio/Cues/RCCountdownNumber", 0, true);

      CountdownText.text = count + string.Empty;
      CountDownContainer.SetActive(false);
      CountDownContainer.SetActive(true);
      EffectManager.Instance.PlayEffect("VFX/UI/FX_Countdown_Burst");
      yield return new WaitForSeconds(1.3f);
    }

    AudioManager.Instance.PlayCue("Audio/Cues/RCCountdownLIR", 0, true);

    CountDownContainer.SetActive(false);
    LetItRip.SetActive(true);

    yield return new WaitForSeconds(1.3f);

    AudioManager.Instance.PlayCue("Audio/Cues/RCCountdown_UIBuildOut", 0);

    // The battle UI is shown here, while the blade trail and swipe panel are set up half a second
    // later.
    LoadBattle();

    yield return new WaitForSeconds(0.5f);

    if (mRCBlade != null)
    {
      mRCBlade.BeginTrail();
      SwipePanel.Init(this, mRCBlade);
    }
  }

  private void LoadBattle()
  {
    BattleUI.SetActive(true);
    CountDownUI.SetActive(false);
    GameOverUI.SetActive(false);

    float aspect = (float)Screen.width / (float)Screen.height;
    float idealAspect = 16.0f / 9.0f;
    // Screens narrower than 16:9 keep scale 0.5; wider ones use half of the midpoint between
    // idealAspect/aspect and 1. For example aspect 2.333 gives 1.778/2.333 ≈ 0.762, lerped halfway
    // to 1 ≈ 0.881, so scale ≈ 0.44.
    float scale = aspect < idealAspect ? 0.5f : 0.5f * Mathf.Lerp(idealAspect/aspect, 1.0f, 0.5f);

    PanelRect.transform.localScale = new Vector3(scale, scale, scale);

    BladeDescription bladeDescription = PlayerSaveDataManager.Instance.GetBladeDescription(PlayerSaveDataManager.Instance.CurrentBlade);
    BladeLayer layer = BladeManager.Instance.GetBladeTop(bladeDescription.Top);
    // The blade top's RCAttackGroup value indexes the controller's attack group table, which
    // supplies the two sequences DoAvatarAttack chooses from.
    _attackGroup = RCBladeController.AttackGroups[(int)layer.RCAttackGroup];

    GameObject obj = Instantiate( Resources.Load( "Scenes/RCBladeScene" ) ) as GameObject;
    mRCBlade = obj.GetComponent<RCBladeScene>();
    mRCBlade.Init( bladeDescription );

    RefreshButtonGlow.color = mRCBlade.GetSpiritColor();
    CloseButtonGlow.color = mRCBlade.GetSpiritColor();

    SpiritButton.Init( mRCBlade.GetSpiritIcon() );
    SpiritButton.OnRCSpiritClick += OnSpiritClick;

    RightSpinMeter.Init();
    LeftSpinMeter.Init();

    mMode = MODE_CONTROLLER;

    AvatarAttackHeadline.SetActive(false);

    // Round length in seconds, counted down in Update.
    _totalTime = 30f;

    AmbientAudioManager.Instance.Stop();
    // Ambient audio was just stopped, so -1 lets the first swipe start a loop.
    _lastAmbientTrack = -1;

    MusicManager.Instance.Play("Theme_RC");
  }

  public void GameOver()
  {
    Destroy( mRCBlade.gameObject );

    AmbientAudioManager.Instance.Stop();

    BattleUI.SetActive(false);
    CountDownUI.SetActive(false);
    GameOverUI.SetActive(true);

    RCBladeController.Instance.SendCommand(new RCBladeController.Command(0));
  }

  public void QuitGame()
  {
    if( mRCBlade ) {
      Destroy( mRCBlade.gameObject );
    }

    AmbientAudioManager.Instance.Stop();
    Destroy( environmentScene.gameObject );

    RCBladeController.Instance.Disconnect();

    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
  }

  public void Replay()
  {
    if (mRCBlade)
    {
      Destroy(mRCBlade.gameObject);
    }

    AmbientAudioManager.Instance.Stop();
    Destroy(environmentScene.gameObject);
    MusicManager.Instance.Play("Theme_Battle2_Intro");
    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.RC_SELECT);
  }

  public override void Exit( bool terminate ) {
    RCBladeController.Instance.OnDisconnect -= OnDisconnect;
    base.Exit( terminate );
    Exited();
  }
	
  public void Update()
  {
    // Everything below runs only during the round; the countdown and game-over screens leave
    // BattleUI inactive.
    if( !BattleUI.activeSelf) return;
    _attackSoundTimer -= Time.deltaTime;

    _totalTime -= Time.deltaTime;

    // The round cannot end during an avatar attack; the timer keeps running below zero, and the
    // round ends on the first frame after controller mode returns.
    if (!_gameOver && Mode != MODE_SPIRIT_ATTACK && _totalTime <= 0)
    {
      GameOver();
      return;
    }

    // Clamped after the check so the display never shows a negative time.
    _totalTime = Mathf.Max(0, _totalTime);
    int minutes = (int)(_totalTime / 60);
    int seconds = (int)_totalTime;
    // For example 12.347 seconds gives minutes 0, seconds 12 and centiseconds 34, shown as
    // "00:12.34".
    int centiseconds = (int)((_totalTime - seconds) * 100);
    TimerText.text = string.Format("{0:D2}:{1:D2}.{2:D2}", minutes, seconds % 60, centiseconds);

    // Arrow keys call the same SwipeRight and SwipeLeft methods as the public swipe entry points.
    if (Input.GetKeyDown(KeyCode.RightArrow))
    {
      SwipeRight();
    }

    if (Input.GetKeyDown(KeyCode.LeftArrow))
    {
      SwipeLeft();
    }
		
    if( mRCBlade != null ) {
      SetHeatMap();
      RightSpinMeter.SetFill( mRCBlade.GetRightSpinPerc() );
      LeftSpinMeter.SetFill( mRCBlade.GetLeftSpinPerc() );
    }

    // When a tween is set, it moves the control panel vertically each frame, then snaps to its end
    // value and is dropped once complete.
    if (panelTween != null)
    {
      panelTween.Update();
      PanelRect.anchoredPosition = new Vector2(0, panelTween.value);

      if (panelTween.IsComplete)
      {
        PanelRect.anchoredPosition = new Vector2(0, panelTween.to);
        panelTween = null;
      }
    }

    // Losing the connection mid-battle destroys the scene objects and returns to the intro, once:
    // the screen stops updating, so the fade to the intro is not restarted every frame.
    if (RCBladeController.Instance.CurrentState == RCBladeController.State.Disconnected)
    {
      Destroy(mRCBlade.gameObject);
      Destroy(environmentScene.gameObject);

      GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
      enabled = false;
    }
  }

  public string Mode
  {
    get
    {
      return mMode;
    }
    set
    {
      // Assigning the current mode again does nothing, so repeated assignments cannot start the
      // attack coroutine twice.
      if (mMode == value)
        return;

      if (value == MODE_CONTROLLER)
      {
        PanelRect.gameObject.SetActive(true);
      }
      else
      {
        // Any value other than MODE_CONTROLLER hides the controls and starts the avatar attack.
        PanelRect.gameObject.SetActive(false);
        environmentScene.PlayAvatarAttack();
        StartCoroutine(DoAvatarAttack());
      }

      mMode = value;
    }
  }


  private void AddFlash(string name)
  {
    float width = 400;
    float height = 230;

    RectTransform panel = Instantiate(Resources.Load<RectTransform>(name));

    panel.SetParent(transform, false);
    // The flash lands at a random offset within ±400 horizontally and ±230 vertically of its
    // anchor.
    panel.anchoredPosition = new Vector2(UnityEngine.Random.value * width * 2 - width, UnityEngine.Random.value * height * 2 - height);
    if( _attackSoundTimer <= 0 ) {
      // The integer Random.Range excludes its upper bound, so one of the five cues AttackHit01 to
      // AttackHit05 plays.
      int count = UnityEngine.Random.Range( 1, 6 );
      AudioManager.Instance.PlayCue( string.Format( "Audio/Cues/AttackHit0{0}", count ), 0, true );
      _attackSoundTimer = _attackCooldown;
    }
  }

  private IEnumerator AddDelayedFlash(int delay, string effectName)
  {
    // The delay is in hundredths of a second; a delay of 100 waits one second before the flash.
    yield return new WaitForSeconds(delay / 100f);
    AddFlash(effectName);
  }

  private bool IsOn(RCBladeController.LED led)
  {
    return led != null && led.State == RCBladeController.LEDState.On;
  }

  private void SetLED(string effectName, RCBladeController.LED previous, RCBladeController.LED current)
  {
    if (current == null)
      return;

    // A blinking LED adds one flash after its off time; a steady LED adds a flash only when it
    // turns on, not when it stays on from the previous command.
    if (current.State == RCBladeController.LEDState.Blink)
    {
      StartCoroutine(AddDelayedFlash(current.OffTime, effectName));
    }
    else if (current.State == RCBladeController.LEDState.On)
    {
      if (previous == null)
        AddFlash(effectName);

      else if (previous.State != RCBladeController.LEDState.On)
        AddFlash(effectName);
    }
  }

  private IEnumerator DoAvatarAttack()
  {
    AnalyticsManager.Instance.RecordRCAvatarAttack();

    AmbientAudioManager.Instance.Stop();
    MusicManager.Instance.Stop();
    _lastAmbientTrack = -1;

    AudioManager.Instance.PlayCue("Audio/Cues/AvatarAttack_Start", 0);
    
    ReturnFlash.SetActive(false);
    mRCBlade.Hide();
    mRCBlade.ClearReset();
    AvatarAttackHeadline.SetActive(true);

    yield return new WaitForSeconds(0.4f);

    CameraManager.Instance.PlayCameraImpact( true );

    // Each of the group's two attack sequences has an equal chance.
    RCBladeController.Command[] attack = UnityEngine.Random.value < 0.5f ?
	  _attackGroup.Attack1 :
	  _attackGroup.Attack2;

    RCBladeController.Instance.BeginAttack(attack);

    // The cue's argument is 250 per command less 900; a 10-command attack gives 1600.
    AudioManager.Instance.PlayCue("Audio/Cues/AvatarAttack_End", Mathf.RoundToInt(attack.Length * 250 - 900));
    // A default command as the first previous state, so SetLED treats any of its LEDs that are
    // null as not previously on.
    RCBladeController.Command previousCommand = new RCBladeController.Command();

    for (int i = 0; i < attack.Length; i++)
    {
      RCBladeController.Command command = attack[i];

      SetLED("VFX/UI/RedFlash", previousCommand.Red, command.Red);
      SetLED("VFX/UI/WhiteFlash", previousCommand.White, command.White);
      SetLED("VFX/UI/BlueFlash", previousCommand.Blue, command.Blue);

      previousCommand = command;
      // Each command is shown for 0.25 seconds, matching the 250 per command used in the end cue's
      // argument.
      yield return new WaitForSeconds(0.25f);
    }

    yield return new WaitForSeconds(0.25f);

    mRCBlade.UpdateBlade();

    yield return new WaitForSeconds(0.25f);

    MusicManager.Instance.Play("Theme_RC");

    UpdateAmbientAudio();
    environmentScene.KillAvatarAttack();

    ReturnFlash.SetActive(true);
    mRCBlade.Show();
    AvatarAttackHeadline.SetActive(false);

    // Mode's setter re-shows the control panel here; this coroutine's own mode change does not
    // start another attack.
    Mode = MODE_CONTROLLER;
  }

  private void UpdateAmbientAudio()
  {
    // Spin speed bands come from the absolute speed divided by 5 and rounded; for example
    // SpinSpeed -27 gives 5.4, rounded to 5, which selects track 1. A rounded value of 0 or above
    // 8 selects no track and stops the loop.
    int speed = Mathf.RoundToInt(Mathf.Abs(mRCBlade.SpinSpeed) / 5.0f);

    int track = -1;

    switch (speed)
    {
    case 1:
    case 2:
      track = 0;
      break;
    case 3:
    case 4:
    case 5:
      track = 1;
      break;
    case 6:
    case 7:
      track = 2;
      break;
    case 8:
      track = 3;
      break;
    }

    // Play or Stop runs only when the band changes, so repeated swipes within one band don't
    // restart the loop.
    if (_lastAmbientTrack != track)
    {
      if (track < 0)
      {
        AmbientAudioManager.Instance.Stop();
      }
      else
      {
        AmbientAudioManager.Instance.Play(_ambientTracks[track]);
      }

      _lastAmbientTrack = track;
    }
  }

  public void SwipeLeft()
  {
    mRCBlade.SwipeLeft();
    // Resetting the Fuse delay and toggling the object off and on replays the arrow animation on
    // every swipe.
    LeftArrows.GetComponent<Fuse>().delay = 0;
    LeftArrows.SetActive(false);
    LeftArrows.SetActive(true);
    UpdateAmbientAudio();
  }

  public void SwipeRight()
  {
    mRCBlade.SwipeRight();
    RightArrows.GetComponent<Fuse>().delay = 0;
    RightArrows.SetActive(false);
    RightArrows.SetActive(true);
    UpdateAmbientAudio();
  }

  public void OnCloseClick()
  {
    GameOver();
  }

  public void OnRefreshClick()
  {
    if (mRCBlade)
    {
      Destroy(mRCBlade.gameObject);
    }

    Destroy(environmentScene.gameObject);
    MusicManager.Instance.Play("Theme_Battle2_Intro");

    // Both scenes are destroyed first, so showing the dialog again spawns a fresh environment
    // scene through Enter.
    DialogManager.Instance.Hide("RCDialog");
    DialogManager.Instance.Show("RCDialog");
    RCBladeController.Instance.SendCommand(new RCBladeController.Command(0));
  }

  public void SetHeatMap()
  {
    HeatMap.color = mRCBlade.GetHeatMapColor();
  }

  public void OnSpiritClick()
  {
    // During an attack a click only assigns controller mode, which re-shows the panel while the
    // attack coroutine keeps running.
    if ( Mode == MODE_CONTROLLER ) {
      Mode = MODE_SPIRIT_ATTACK;
    } else {
      Mode = MODE_CONTROLLER;
    }
  }
}

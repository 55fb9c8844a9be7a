/*
 * Runs the remote-blade connection screen: it shows one of six panels at a time, starts a scan
 * through RCBladeController, and polls the controller each frame until it reports a device or a
 * failure. Enter spawns the environment scene and hides every panel, then after a short delay
 * OnRestart shows the Setup panel; Exit destroys that scene. A device already saved goes straight
 * to the RC_SELECT state. A new one shows a confirmation panel and gets an LED blink command, and
 * confirming saves its ID to the player data before moving on.
 */
using System.Collections;
using UnityEngine;

public class RCConnectDialog : DialogController
{
  public GameObject Setup;
  public GameObject Connecting;
  public GameObject ConfirmConnection;
  public GameObject TurnOffOthers;
  public GameObject NotFound;
  public GameObject ClearAllConfirm;
  public GameObject DeviceButtons;
  public GameObject HelpButton;
  public OverlayPanelController2 HelpOverlay;

  private string _deviceId;
  private bool _allowNew;
  private bool _connecting;
  private float _timeout;

  private RCEnvironmentScene environmentScene;
  private GameObject[] _sections;



  private void Awake()
  {
    // Built in Awake so the array holds the inspector-assigned panels before Enter or
    // ActivateSection iterates it; DeviceButtons and HelpButton are not in it and are toggled
    // separately.
    _sections = new GameObject[]
    {
      Setup,
      Connecting,
      ConfirmConnection,
      TurnOffOthers,
      NotFound,
      ClearAllConfirm
    };
  }

  public override void Enter()
  {
    AmbientAudioManager.Instance.Play("Scan_AmbientLoop");
    MusicManager.Instance.Play("Theme_Battle2_Intro");

    AudioManager.Instance.PlayCue("Audio/Cues/Scan_Start", 0);

    GameObject obj = Instantiate(Resources.Load("Scenes/RCEnvironmentScene")) as GameObject;
    obj.layer = LayerMask.NameToLayer("AvatarScene");
    environmentScene = obj.GetComponent<RCEnvironmentScene>();
    environmentScene.SetAvatar( string.Empty, new Color( 0.19607843f, 0.53333336f, 0.78039217f, 1.0f ) );

    foreach (GameObject section in _sections)
    {
      section.SetActive(false);
    }

    HelpButton.SetActive(false);

    // For the 0.35 second intro delay every section stays hidden, until OnRestart activates Setup.
    StartCoroutine(IntroRoutine());

    base.Enter();
  }

  private IEnumerator IntroRoutine()
  {
    yield return new WaitForSeconds(0.35f);
    OnRestart();
  }

  public void ActivateSection(GameObject section)
  {
    foreach (GameObject content in _sections)
    {
      content.SetActive(false);
    }

    section.SetActive(true);
  }

  public void BeginScan()
  {
    HelpButton.SetActive(false);

    _timeout = 0;
    // New devices are accepted only when none is saved yet; with saved devices the scan is limited
    // to them and is subject to the five second timeout in Update.
    _allowNew = !PlayerSaveDataManager.Instance.HasKnownDevice();

    RCBladeController.Instance.Connect(_allowNew);
    ActivateSection(Connecting);
    _connecting = true;
  }

  public void OnAddNew()
  {
    HelpButton.SetActive(false);

    // Setting _allowNew also exempts this scan from the timeout in Update.
    _allowNew = true;

    RCBladeController.Instance.Connect(_allowNew);
    ActivateSection(Connecting);
    _connecting = true;
  }

  public void OnRemovAll()
  {
    ActivateSection(ClearAllConfirm);
  }

  public void OnRemovAllConfirm()
  {
    PlayerSaveDataManager.Instance.ClearKnownDevices();
    PlayerSaveDataManager.Instance.SavePlayerData();
    OnRestart();
  }

  public override void Exit(bool terminate)
  {
    Destroy(environmentScene.gameObject);
    base.Exit(terminate);

    Exited();
  }

  public void OnClose()
  {
    RCBladeController.Instance.Disconnect();

    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
  }

  public void OnHelp()
  {
    HelpOverlay.gameObject.SetActive(true);
    HelpOverlay.Open();
  }

  public void OnHideHelp()
  {
    HelpOverlay.gameObject.SetActive(false);
  }

  public void OnConnectConfirm()
  {
    RCBladeController.Instance.SendCommand(new RCBladeController.Command(0));
    // _deviceId was set by DeviceFound when the controller reported Connected.
    PlayerSaveDataManager.Instance.AddKnownDevice(_deviceId);
    PlayerSaveDataManager.Instance.SavePlayerData();

    AmbientAudioManager.Instance.Stop();
    GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.RC_SELECT);
  }

  public void OnConnectReject()
  {
    RCBladeController.Instance.Disconnect();
    ActivateSection(TurnOffOthers);
  }

  public void OnRestart()
  {
    // The device management buttons appear only once at least one device is saved.
    DeviceButtons.SetActive(PlayerSaveDataManager.Instance.HasKnownDevice());
    ActivateSection(Setup);
    HelpButton.SetActive(true);
  }

  public void Update()
  {
    // Nothing is polled until BeginScan or OnAddNew sets _connecting; DeviceFound and the timeout
    // clear it, so a result is handled once.
    if (!_connecting)
      return;

    if (!_allowNew)
    {
      // Frame time accumulates only while new devices are not allowed; once it passes 5 seconds
      // the scan stops and the NotFound panel is shown.
      _timeout += Time.deltaTime;

      if (_timeout > 5)
      {
        _connecting = false;
        RCBladeController.Instance.Disconnect();
        ActivateSection(NotFound);
      }
    }

    // Any state other than Connected or Failed leaves the scan running for the next frame.
    switch (RCBladeController.Instance.CurrentState)
    {
    case RCBladeController.State.Connected:

      DeviceFound(RCBladeController.Instance.DeviceId);
      AnalyticsManager.Instance.RecordRCConnect();

      break;

    case RCBladeController.State.Failed:

      RCBladeController.Instance.Disconnect();
      // A failed connection leaves this screen for the intro state instead of showing a panel.
      GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.INTRO);
      break;

    default:
      break;
    }
  }

  private void DeviceFound(string deviceName)
  {
    _connecting = false;
    _deviceId = deviceName;

    AudioManager.Instance.PlayCue("Audio/Cues/Scan_Success", 0);

    // Saved devices skip the confirmation panel and go straight to blade selection.
    if (PlayerSaveDataManager.Instance.IsDeviceKnown(deviceName))
    {
      AmbientAudioManager.Instance.Stop();
      GameStateManager.Instance.GetCurrentState().NextState(BaseState.StateType.RC_SELECT);
    }
    else
    {
      StartCoroutine(DelayedCommand());
      ActivateSection(ConfirmConnection);
    }
  }

  /// <summary>
  /// Waits two seconds after the confirmation panel appears, then sends a command with one LED
  /// blinking and the other two off.
  /// </summary>
  private IEnumerator DelayedCommand()
  {
    yield return new WaitForSeconds(2.0f);
    RCBladeController.Instance.SendCommand(new RCBladeController.Command
      (
        0, 
        RCBladeController.LED.Off, 
        RCBladeController.LED.Blink(200, 100), 
        RCBladeController.LED.Off
      ));
  }
}

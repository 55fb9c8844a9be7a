/*
 * Enter looks up each player's RegionDesc by region from all assets under Resources/Regions and,
 * in multiplayer or VELDAREX matches, spawns a globe scene and fills the profile panels; every
 * other match hides that overlay. It then starts the flash effect, restarts the animation timer
 * and fills both tops' names, levels and underdog badges from BladeManager. Update advances the
 * timer, reveals the name block after two seconds and keeps the globes aligned with their UI
 * anchor nodes. Exit kills the flash effect and any globe scene.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;


/// <summary>
/// Pre-battle intro showing both tops' names, levels and the underdog badge. Multiplayer and VELDAREX
/// matches also show both players' profiles and region globes.
/// </summary>
public class BattleIntroDialog : DialogController
{
  private const float k_Duration = 0.35f;
  private const float k_StartSpeedLines = 1.35f;
  /// <summary>
  /// Seconds after Enter before Update reveals the names object.
  /// </summary>
  private const float k_StartNames = 2f;
  private const float k_SpeedLineDuration = 0.3f;
  public Text LocalBladeName;
  public Text RemoteBladeName;
  public Text LocalLevelText;
  public Text RemoteLevelText;
  public GameObject names;
  public GameObject underdogLocal;
  public GameObject underdogRemote;
  public CanvasGroup speedLines;
  public Effect flashEffect;

  public GameObject MultiplayerOverlay;
  public Image LocalMascot;
  public Image RemoteMascot;
  public ProfileIconController LocalProfileIcon;
  public ProfileIconController RemoteProfileIcon;
  public Text RemotePlayerInfo;
  public Text LocalPlayerInfo;
  public Text RemotePlayerName;
  public Text LocalPlayerName;

  public GameObject GlobeScenePrefab;
  public Transform GlobeNodeLeft;
  public Transform GlobeNodeRight;
  private RegionGlobeScene globeScene;

  /// <summary>
  /// Seconds since Enter; reset there and advanced by Update.
  /// </summary>
  private float mTime;
  private bool mAnimating;


  public override bool Initialize(string name)
  {
    base.Initialize(name);
    return true;
  }

  public override void Terminate()
  {
    base.Terminate();
  }

  public override void Enter()
  {
    // ToDictionary throws on two assets with the same Region, and the lookups below throw if a
    // profile's region has no asset.
    var regions = UnityEngine.Resources.LoadAll<RegionDesc>("Regions").ToDictionary(r => r.Region);

    if (NetworkConnectionManager.Instance.IsMultiplayer())
    {
      MultiplayerOverlay.SetActive(true);

      var local = PlayerSaveDataManager.Instance.PlayerProfile;
      var remote = MultiplayerLoungeMenu.Opponent;

      var localRegion = regions[local.Region];
      var remoteRegion = regions[remote.Region];


      var globeSceneObject = GameObject.Instantiate(GlobeScenePrefab);
      globeSceneObject.layer = LayerMask.NameToLayer("GlobeScene");
      globeScene = globeSceneObject.GetComponent<RegionGlobeScene>();
      globeScene.Init(true, true);
      globeScene.Open(1.25f, .5f);
      globeScene.SetLeftGlobeRegion(localRegion);
      globeScene.SetRightGlobeRegion(remoteRegion);

      // Converts each UI anchor's world position to screen space through the UI camera so the
      // globes line up with the nodes; Update repeats this every frame.
      globeScene.SetGlobeLeftPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeLeft.position));
      globeScene.SetGlobeRightPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeRight.position));

      LocalMascot.sprite = localRegion.MascotIcon;
      LocalProfileIcon.Init(local.Icon, local.IconColor, local.BeymasterLevel);
      var localPlayerLevel = local.BeymasterLevel;
      // Example: level 12 gives "LEVEL 12  •  " followed by the upper-cased level name from
      // BeymasterManager.
      LocalPlayerInfo.text = string.Format("LEVEL {0}  •  {1}", localPlayerLevel, BeymasterManager.Instance.GetBladerLevelName(localPlayerLevel).ToUpper());
      LocalPlayerName.text = local.GetReadableName(true);

      RemoteMascot.sprite = remoteRegion.MascotIcon;
      RemoteProfileIcon.Init(remote.Icon, remote.IconColor, remote.BeymasterLevel);
      var remotePlayerLevel = remote.BeymasterLevel;
      RemotePlayerInfo.text = string.Format("LEVEL {0}  •  {1}", remotePlayerLevel, BeymasterManager.Instance.GetBladerLevelName(remotePlayerLevel).ToUpper());
      RemotePlayerName.text = remote.GetReadableName(true);
    }
    else if(BattleMenuModel.Instance.IsVeldarexMatch)
    {
      MultiplayerOverlay.SetActive(true);

      var local = PlayerSaveDataManager.Instance.PlayerProfile;
      // Opponent comes from BattleMenuModel here instead of the lounge menu; the setup otherwise
      // matches the multiplayer branch, except the remote name is read with
      // GetReadableName(false).
      var remote = BattleMenuModel.Instance.VELDAREXOpponentProfile;

      var localRegion = regions[local.Region];
      var remoteRegion = regions[remote.Region];

      var globeSceneObject = GameObject.Instantiate(GlobeScenePrefab);
      globeSceneObject.layer = LayerMask.NameToLayer("GlobeScene");
      globeScene = globeSceneObject.GetComponent<RegionGlobeScene>();
      globeScene.Init(true, true);
      globeScene.Open(1.25f, .5f);
      globeScene.SetLeftGlobeRegion(localRegion);
      globeScene.SetRightGlobeRegion(remoteRegion);

      globeScene.SetGlobeLeftPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeLeft.position));
      globeScene.SetGlobeRightPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeRight.position));

      LocalMascot.sprite = localRegion.MascotIcon;
      LocalProfileIcon.Init(local.Icon, local.IconColor, local.BeymasterLevel);
      var localPlayerLevel = local.BeymasterLevel;
      LocalPlayerInfo.text = string.Format("LEVEL {0}  •  {1}", localPlayerLevel, BeymasterManager.Instance.GetBladerLevelName(localPlayerLevel).ToUpper());
      LocalPlayerName.text = local.GetReadableName(true);

      RemoteMascot.sprite = remoteRegion.MascotIcon;
      RemoteProfileIcon.Init(remote.Icon, remote.IconColor, remote.BeymasterLevel);
      var remotePlayerLevel = remote.BeymasterLevel;
      RemotePlayerInfo.text = string.Format("LEVEL {0}  •  {1}", remotePlayerLevel, BeymasterManager.Instance.GetBladerLevelName(remotePlayerLevel).ToUpper());
      RemotePlayerName.text = remote.GetReadableName(false);
    }
    else
    {
      MultiplayerOverlay.SetActive(false);
    }

    flashEffect = EffectManager.Instance.PlayEffect("VFX/UI/SpiritClashFlash");
    speedLines.alpha = 0f;

    base.Enter();
    Entered();

    // Timer restarts on each entry so the names stay hidden for k_StartNames seconds.
    mTime = 0f;
    names.SetActive(false);

    mAnimating = true;
    var localBlade = BladeManager.Instance.GetLocalBlade();


    var localBladeLevel = localBlade.Top.Level;
    LocalBladeName.text = localBlade.Top.PartName.ToUpper();
    LocalLevelText.text = localBladeLevel.ToString();

    // The same variable is reused for the remote blade.
    localBlade = BladeManager.Instance.GetRemoteBlade();
    var remoteBladeLevel = localBlade.Top.Level;
    RemoteBladeName.text = localBlade.Top.PartName.ToUpper();
    RemoteLevelText.text = remoteBladeLevel.ToString();

    InitUnderdog(localBladeLevel, remoteBladeLevel);
  }

  /// <summary>
  /// Badge marks the lower-level side: local 3 against remote 5 shows underdogLocal, and equal
  /// levels show neither badge.
  /// </summary>
  private void InitUnderdog(int localBladeLevel, int remoteBladeLevel)
  {
    this.underdogLocal.SetActive(false);
    this.underdogRemote.SetActive(false);

    if (remoteBladeLevel > localBladeLevel)
    {
      this.underdogLocal.SetActive(true);
    }

    if (localBladeLevel > remoteBladeLevel)
    {
      this.underdogRemote.SetActive(true);
    }
  }

  public override void Exit(bool terminate)
  {
    if (flashEffect != null)
    {
      flashEffect.Kill();
      // Nulled after Kill so a later Exit does not kill the same effect again.
      flashEffect = null;
    }
    base.Exit(terminate);
    // globeScene is created only in the multiplayer and VELDAREX branches.
    if(globeScene != null)
    {
      globeScene.Kill();
    }
    Exited();
  }

  void Update()
  {
    mTime += Time.deltaTime;

    if (mTime > k_StartNames)
    {
      names.SetActive(true);
    }

    float speedAlpha = 0f;
    if (mTime > k_StartSpeedLines)
    {
      float lineTime = mTime - k_StartSpeedLines;
      if (lineTime < k_SpeedLineDuration)
      {
        speedAlpha = 1 - (lineTime / k_SpeedLineDuration);
      }
    }

    speedLines.alpha = Mathf.Pow(speedAlpha, 3f) * 0f;

    // Re-projected every frame so the globes follow the anchor nodes if they move.
    if(globeScene != null)
    {
      globeScene.SetGlobeLeftPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeLeft.position));
      globeScene.SetGlobeRightPosition(RectTransformUtility.WorldToScreenPoint(UIManager.Instance.UICamera, GlobeNodeRight.position));
    }
  }
}

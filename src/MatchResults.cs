/*
 * Shows the post-match results view. Init moves the local blade into bladeContainer and uses the
 * model's headline ID to pick the victory or defeat glow, fog and stadium. Open starts a fade and
 * three tweens along Z for the blade, the chosen glow and the stadium. Update applies those tweens
 * each frame after Open. Init must run before Open, because Open uses the model and activeGlow
 * that Init sets.
 */
using UnityEngine;

public class MatchResults : MonoBehaviour {
  #region Member Variables
  [SerializeField]
  private GameObject bladeContainer;

  [SerializeField]
  private GameObject victoryGlow;

  [SerializeField]
  private GameObject defeatGlow;

  [SerializeField]
  private GameObject stadium;

  [SerializeField]
  private GameObject stadiumVictory;

  [SerializeField]
  private GameObject stadiumDefeat;

  [SerializeField]
  private GameObject fogVictory;

  [SerializeField]
  private GameObject fogDefeat;

  public float fadeEaseTime = 0.75f;

  public float bladeEaseTime = 0.75f;

  public float stadiumEaseTime = 2.5f;

  /// <summary>
  /// The glow and blade tweens run from their begin Z to their end Z, and each fuse field is passed
  /// as BasicTween's last argument.
  /// </summary>
  public float beginGlowZ = 8f;
  public float endGlowZ = 3.5f;
  public float glowY;
  public float bladeFuse;
  public float glowFuse;
  public float beginBladeZ = 6f;
  public float endBladeZ = 1.5f;

  public float beginStadiumZ = 1f;

  public float bladeY = -0.15f;
  private float bladeX;


  public float glowEaseTime = 0.75f;

  private float glowX;

  private GameObject activeGlow;
  private MatchResultModel model;
  private BasicTween bladeTween;
  private BasicTween glowTween;
  private BasicTween stadiumTween;

  /// <summary>
  /// Guards Update so the tweens, which are null until Open creates them, are only advanced after
  /// Open.
  /// </summary>
  private bool _open = false;
  #endregion

  public void Init() {
    SelroTor blade = BladeManager.Instance.GetLocalBlade();
    blade.CenterEmitter.gameObject.SetActive(false);
    blade.transform.parent = bladeContainer.transform;
    Utility.SetLayer(blade.transform, gameObject.layer);
    model = MatchResultModel.Instance;

    victoryGlow.SetActive(false);
    defeatGlow.SetActive(false);
    fogVictory.SetActive(false);
    fogDefeat.SetActive(false);
    stadiumVictory.SetActive(false);
    stadiumDefeat.SetActive(false);

    // A draw and the two avatar-track headlines all share the victory glow, fog and stadium; only
    // the defeat headline picks the defeat set.
    switch(model.Result.headlineID) {
      case "battle_results_victory_headline":
      case "avatar_track_results_earnings":
      case "avatar_track_status_completed":
        activeGlow = victoryGlow;
        fogVictory.SetActive(true);
        stadiumVictory.SetActive(true);
        break;
      case "battle_results_defeat_headline":
        activeGlow = defeatGlow;
        fogDefeat.SetActive(true);
        stadiumDefeat.SetActive(true);
        break;
      case "battle_results_draw_headline":
        activeGlow = victoryGlow;
        fogVictory.SetActive(true);
        stadiumVictory.SetActive(true);
        break;
    }
    activeGlow.SetActive(true);
    _open = false;
  }

  public void HideStadium() {
    stadium.gameObject.SetActive(false);
  }

  public void Open() {
    UIManager.Instance.FadeIn(true, true, fadeEaseTime);

    // Each object is placed at its tween's starting value at once, rather than waiting for the
    // next Update.
    bladeTween = new BasicTween(beginBladeZ, endBladeZ, bladeEaseTime, Ease.ExpoEaseOut, bladeFuse);
    model.CurrentSelroTor.SetPosition(new Vector3(bladeX, bladeY, bladeTween.value));

    glowTween = new BasicTween(beginGlowZ, endGlowZ, glowEaseTime, Ease.ExpoEaseOut, glowFuse);
    activeGlow.transform.localPosition = new Vector3(glowX, glowY, glowTween.value);

    // The stadium always eases toward a fixed Z of 10; with the defaults it goes from 1 to 10 over
    // 2.5 seconds.
    stadiumTween = new BasicTween(beginStadiumZ, 10f, stadiumEaseTime, Ease.QuartEaseOut);
    stadium.transform.localPosition = new Vector3(0, 0, stadiumTween.value);

    _open = true;
  }

  public void Close() {
    MatchManager.Instance.StartTournament();
    gameObject.SetActive(false);
    Destroy(gameObject);
  }

  public void Update() {
    if(_open) {
      var bladeZ = bladeTween.Update();
      model.CurrentSelroTor.SetPosition(new Vector3(bladeX, bladeY, bladeZ));

      var glowZ = glowTween.Update();
      activeGlow.transform.localPosition = new Vector3(glowX, glowY, glowZ);

      var stadiumZ = stadiumTween.Update();
      stadium.transform.localPosition = new Vector3(0, 0, stadiumZ);
    }

    // This runs every frame, open or not. Both fogs are pinned to the point at the horizontal
    // screen centre, two screen heights below the bottom edge and 5 units from the main camera. On
    // a 1920x1080 screen that is screen point (960, -2160, 5).
    float w = Screen.width;
    float h = Screen.height;
    Vector3 ToPos = Camera.main.ScreenToWorldPoint(new Vector3(w / 2, -h * 2, 5));

    fogDefeat.gameObject.transform.localPosition = new Vector3(ToPos.x, ToPos.y, ToPos.z);
    fogVictory.gameObject.transform.localPosition = new Vector3(ToPos.x, ToPos.y, ToPos.z);
  }

  /// <summary>
  /// Hides the blade and glow, while Update keeps advancing their tweens if the view is open.
  /// </summary>
  public void SwitchToVELDAREXScoreTallyMode() {
    bladeContainer.SetActive(false);
    activeGlow.SetActive(false);
  }

  #region Public Properties
  public bool IsOpen { get { return _open; } }
  #endregion
}

/*
 * Runs the tournament results backdrop. Open fades the UI in and starts a stadium tween along Z.
 * Update applies the tween once open and keeps the fog pinned below the camera view.
 */
using UnityEngine;

public class TournamentResultsScene : MonoBehaviour {

  [SerializeField]
  private GameObject stadium;

  [SerializeField]
  private GameObject fog;

  public float fadeEaseTime = 0.75f;

  public float stadiumEaseTime = 0.5f;
  public float beginStadiumZ = 1f;

  private BasicTween stadiumTween;

  private bool _open = false;

  public void Init() {
    _open = false;
  }

  public void Open() {
    // The zero-length FadeOut runs first, so the fade-in over fadeEaseTime follows an immediate
    // fade-out.
    UIManager.Instance.FadeOut(true, true, 0);
    UIManager.Instance.FadeIn(true, true, fadeEaseTime);

    stadiumTween = new BasicTween(beginStadiumZ, 10f, stadiumEaseTime, Ease.QuartEaseOut);
    stadium.transform.localPosition = new Vector3(0, 0, stadiumTween.value);

    _open = true;
  }

  public void Close() {
    gameObject.SetActive(false);
    Destroy(gameObject);
  }

  public void Update() {
    // stadiumTween is null until Open, so the _open check keeps it from being advanced earlier.
    if(_open) {
      var stadiumZ = stadiumTween.Update();
      stadium.transform.localPosition = new Vector3(0, 0, stadiumZ);
    }
    // The same fog placement as the match results view runs every frame, open or not.
    float w = Screen.width;
    float h = Screen.height;
    Vector3 ToPos = Camera.main.ScreenToWorldPoint(new Vector3(w / 2, -h * 2, 5));

    fog.gameObject.transform.localPosition = new Vector3(ToPos.x, ToPos.y, ToPos.z);
  }

  #region Public Properties
  public bool IsOpen { get { return _open; } }
  #endregion
}

/*
 * Player panel for a toy battle that shows a profile plus win and score pip indicators. It toggles
 * between a normal layout and a finish-selection layout with a resized footer. Load resets it to
 * the normal layout with zero score and wins, all applied without animation or delay.
 */
using UnityEngine;
using System.Collections;

public class BattleLeagueToyBattlePanel : MonoBehaviour
{
    [SerializeField]
    private ProfileDisplay _profile = null;

    [SerializeField]
    private RectTransform _selectFinish = null;
    [SerializeField]
    private RectTransform _footer = null;
    [SerializeField]
    private GameObject _profileRoot = null;
    [SerializeField]
    private GameObject _finishButtons = null;
    [SerializeField]
    private GameObject _winnerButton = null;

    [SerializeField]
    private GameObject[] _scoreIndicators = new GameObject[0];

    [SerializeField]
    private GameObject[] _winIndicators = new GameObject[0];

    public bool IsSelectingFinish { get; private set; }
    public int Score { get; private set; }
    public int Wins { get; private set; }

    public void Load(ProfileInfo profile)
    {
        _profile.SetProfile(profile);
        this.SetMode(false, false);
        this.SetScore(0, false);
        this.SetWins(0, false);
    }

    public void SetScore(int score, bool wait = true)
    {
        // Only the property changes here; no indicator is touched.
        Score = score;
    }

    public void SetWins(int wins, bool wait = true)
    {
        Wins = wins;
        if (wait)
        {
            // With wait, the win pips update after 0.55 s through SetWinsRoutine; the immediate
            // path below also sets the score pips.
            StartCoroutine(this.SetWinsRoutine());
        }
        else
        {
            for (int i = 0; i < _winIndicators.Length; ++i)
            {
                // Pip i is on when i is below the count; e.g. 2 wins on three pips lights the
                // first two.
                _winIndicators[i].SetActive(i < Wins);
            }
            for (int i = 0; i < _scoreIndicators.Length; ++i)
            {
                _scoreIndicators[i].SetActive(i < Wins);
            }
        }
    }

    /// <summary>
    /// Waits 0.55 s, plays the add-point cue, then lights the score pips below Score.
    /// </summary>
    private IEnumerator SetScoreRoutine()
    {
        yield return new WaitForSeconds(0.55f);
        AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_AddPoint", 0, false);
        for (int i = 0; i < _scoreIndicators.Length; ++i)
        {
            _scoreIndicators[i].SetActive(i < Score);
        }
    }

    private IEnumerator SetWinsRoutine()
    {
        yield return new WaitForSeconds(0.55f);
        for (int i = 0; i < _winIndicators.Length; ++i)
        {
            _winIndicators[i].SetActive(i < Wins);
        }
    }

    public void SetMode(bool selectFinish, bool animate = true)
    {
        // Finish selection shrinks the footer to height 38 and moves the select-finish panel to y
        // 105.5; normal mode uses 92 and 142. Only height and y change.
        Vector2 footerSize = new Vector2(_footer.sizeDelta.x, selectFinish ? 38 : 92);
        Vector2 selectFinishTarget = new Vector2(_selectFinish.anchoredPosition.x, selectFinish ? 105.5f : 142.0f);
        if (animate)
        {
            // IsSelectingFinish changes at once, before the tweens finish, while the buttons and
            // profile are toggled without animation.
            if (this.IsSelectingFinish != selectFinish)
            {
                this.IsSelectingFinish = selectFinish;
            }

            _footer.gameObject.AnimateUISizeTo(footerSize, 0.35f, EaseMode.Out, EaseType.Exponential);
            _selectFinish.gameObject.AnimateUIPositionTo(selectFinishTarget, 0.35f, EaseMode.Out, EaseType.Exponential);
            _finishButtons.SetActive(selectFinish);
            _winnerButton.SetActive(!selectFinish);
            _profileRoot.SetActive(!selectFinish);
        }
        else
        {
            this.IsSelectingFinish = selectFinish;
            _footer.sizeDelta = footerSize;
            _selectFinish.anchoredPosition = selectFinishTarget;
            _finishButtons.SetActive(selectFinish);
            _winnerButton.SetActive(!selectFinish);
            _profileRoot.SetActive(!selectFinish);
        }

        // The open cue plays on every call that selects finish, including repeated calls and the
        // unanimated path.
        if (selectFinish)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/BL_Tournament_PlayerPanelOpen", 0, false);
        }
    }
}

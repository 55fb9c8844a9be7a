/*
 * Shows a collapsible league standings panel for the arena currently loaded. LoadScores reads the
 * saved league slot, picks the scoreboard whose ArenaId matches the current arena, and passes it
 * to the nested BattleLeagueScoreboard. It also shows the arena colour and the first player's
 * name. Toggle animates the panel between a collapsed and an expanded height. OnEnable puts it
 * back to the collapsed state every time the object is turned on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueArenaScoreboard : MonoBehaviour {

    [SerializeField] private RectTransform _container;
    [SerializeField] private BattleLeagueScoreboard _scoreboard;
    [SerializeField] private Text _leaderName;
    [SerializeField] private Image _colorImage;
    [SerializeField] private GameObject _upIcon;
    [SerializeField] private GameObject _downIcon;

    private bool _expanded;

    #region callbacks

    public void Toggle() {
        // Removes any AnimateAnchoredSize components left on this object before a new size
        // animation starts.
        ClearAnimations();

        _expanded = !_expanded;

        // Width stays 320 and only the height changes: 305 when expanded, 63 when collapsed, which
        // is the same size OnEnable sets.
        Vector2 size = _expanded ? new Vector2(320f, 305f) : new Vector2(320f, 63f);

        gameObject.AnimateUISizeTo(size, 0.5f, EaseMode.Out, EaseType.Exponential);

        // The up icon shows while collapsed and the down icon while expanded.
        _upIcon.SetActive(!_expanded);
        _downIcon.SetActive(_expanded);
    }

    private void ClearAnimations() {
        var animations = GetComponents<AnimateAnchoredSize>();
        foreach (var a in animations) {
            Destroy(a);
        }
    }

    public void LoadScores() {
        LeagueSlot slot = PlayerSaveDataManager.Instance.LoadLeagueSlot(BattleLeagueDialog.CurrentLeagueSlotId);

        int arena = ArenaManager.Instance.GetCurrentArenaId();
        LeagueArenaScoreboard scores = slot.ArenaScoreboards.Where(x => x.ArenaId == arena).FirstOrDefault();

        // The panel hides itself when this arena has no scoreboard or no players, and that also
        // keeps the Players[0] read below in range.
        if (scores == null || scores.Players.Length == 0) {
            gameObject.SetActive(false);
            return;
        }

        _colorImage.color = ArenaManager.Instance.GetArenaDescs(ArenaManager.Instance.GetCurrentArenaId()).UIColor;
        // The first entry in Players is shown as the leader.
        _leaderName.text = scores.Players[0].Player.GetReadableName(true);

        _scoreboard.LoadArenaScores(scores);

        gameObject.SetActive(true);
    }

    public void OnEnable() {
        _upIcon.SetActive(true);
        _downIcon.SetActive(false);
        _expanded = false;

        // This size is set directly, with no animation, so re-enabling always starts collapsed.
        _container.sizeDelta = new Vector2(320f, 63f);

        ClearAnimations();
    }

    #endregion
}

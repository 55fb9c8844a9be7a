/*
 * Fills one scoreboard row for a player with a score, a rank or trophy, and a highlighted backing
 * when the row belongs to the local player. An optional Fuse delays the row's entrance animation,
 * and the animation is removed entirely when the delay is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueScoreboardPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _meBacking = null;
    [SerializeField]
    private GameObject _normalBacking = null;
    [SerializeField]
    private Text _scoreText = null;
    [SerializeField]
    private Text _rankText = null;
    [SerializeField]
    private GameObject _trophy = null;
    [SerializeField]
    private GameObject _you = null;
    [SerializeField]
    private ProfileDisplay _profile = null;

    private string _userName;

    public void Load(ProfileInfo profile, int score, int rank, float delay, bool plusScore, bool hideScore = false)
    {
        // The Fuse is optional here; when present it is restarted so each row's entrance can be
        // staggered by delay.
        Fuse fuse = GetComponent<Fuse>();
        if (fuse != null)
        {
            fuse.delay = delay;
            fuse.Reset();
        }

        // With no delay the alpha and position animations are destroyed, so the row appears at
        // once in its final state.
        if (delay == 0.0f)
        {
            Destroy(GetComponentInChildren<AnimateAlpha>());
            Destroy(GetComponentInChildren<AnimateAnchoredPosition>());
        }

        _userName = profile.BuildUserName();
        _profile.SetProfile(profile);

        _scoreText.text = score.ToString("#,##0");

        if (plusScore)
        {
            _scoreText.text = "+" + _scoreText.text;
        }

        if (hideScore)
        {
            _scoreText.gameObject.SetActive(false);
        }

        // The row counts as the local player's when the profile's built user name equals the saved
        // network user name.
        if (PlayerSaveDataManager.Instance.NetworkUserName == _userName)
        {
            _meBacking.SetActive(true);
            _normalBacking.SetActive(false);
            _you.SetActive(true);
        }
        else
        {
            _meBacking.SetActive(false);
            _normalBacking.SetActive(true);
            _you.SetActive(false);
        }

        // Rank 0 means unranked: both rank and score show "-", overriding any formatted or
        // plus-prefixed score set above.
        if (rank == 0)
        {
            if (_trophy != null)
            {
                _trophy.SetActive(false);
            }
            _rankText.gameObject.SetActive(true);
            _scoreText.text = "-";
            _rankText.text = "-";
        }
        else if (_trophy == null)
        {
            // Without a trophy object every nonzero rank is printed as a plain number.
            _rankText.gameObject.SetActive(true);
            _rankText.text = rank.ToString();
        }
        else if (rank == 1)
        {
            // With a trophy object, first place shows the trophy in place of the rank number.
            _trophy.SetActive(true);
            _rankText.gameObject.SetActive(false);
        }
        else
        {
            _trophy.SetActive(false);
            _rankText.gameObject.SetActive(true);
            // In a layout with a trophy, a rank of -1 prints as "-".
            _rankText.text = rank == -1 ? "-" : rank.ToString();
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a tournament's leaderboard: rank, player, points and whether the player is out. The
/// local player's row is highlighted.
/// </summary>
public class VELDAREXPlayerPanel : MonoBehaviour
{
    public Text RankText;
    public Text NameText;
    public Text PointsText;
    public Image Backing;
    public GameObject YouHighlight;
    public GameObject EliminatedIcon;

    private RectTransform rectTrans;

    public RectTransform RectTrans
    {
        get
        {
            if (rectTrans == null)
            {
                rectTrans = GetComponent<RectTransform>();
            }
            return rectTrans;
        }
    }

    /// <summary>
    /// alpha is the row backing's opacity, so the rows alternate.
    /// </summary>
    public void Init(VELDAREXPlayerData playerData, float alpha)
    {
        RankText.text = playerData.CurrentRank.ToString();
        NameText.text = playerData.Profile != null ? playerData.Profile.GetReadableName(false) : string.Empty;
        PointsText.text = playerData.Points.ToString("#,##0");

        Color color = Backing.color;
        color.a = alpha;
        Backing.color = color;

        VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
        bool isPlayer = data != null && data.PlayerData == playerData;
        YouHighlight.SetActive(isPlayer);
        EliminatedIcon.SetActive(playerData.Eliminated);
    }
}

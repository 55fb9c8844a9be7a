using UnityEngine;

/// <summary>
/// Battle league action menu.
/// </summary>
public class BattleLeagueActionMenu : MonoBehaviour
{
    // ref
    public GameObject InviteButton;
    /// <summary>
    /// Scene references only; no behaviour is attached here.
    /// </summary>
    public GameObject QuitLeagueButton;
}

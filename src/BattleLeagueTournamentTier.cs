/*
 * One match in the bracket tree, built from a prefab with two player slots and two attach points
 * for child matches. The tournament builder calls Initialize, then for each side either places a
 * player directly or attaches a child tier, which sets Parent and swaps that side's end cap for a
 * joining cap. During play, the winner of a child is forwarded with SetPlayerFromTier, and
 * DeclareWinner crosses out the loser.
 */
using UnityEngine;

public class BattleLeagueTournamentTier : MonoBehaviour
{
    [SerializeField]
    private float _optimalScale = 1.0f;

    [SerializeField]
    private Transform _attachPoint1 = null;
    [SerializeField]
    private Transform _attachPoint2 = null;
    [SerializeField]
    private Transform _userPosition1 = null;
    [SerializeField]
    private Transform _userPosition2 = null;
    [SerializeField]
    private GameObject _joiningCap1 = null;
    [SerializeField]
    private GameObject _joiningCap2 = null;
    [SerializeField]
    private GameObject _endCap1 = null;
    [SerializeField]
    private GameObject _endCap2 = null;
    [SerializeField]
    private Transform _matchupCenter = null;
    [SerializeField]
    private Transform _winnerCenter = null;

    [SerializeField]
    private BattleLeagueTournamentProfile _profilePrefab = null;
    /// <summary>
    /// Card instances for the two slots, set only by SetPlayer1 and SetPlayer2, so a side fed by a
    /// child tier has no card until its winner arrives.
    /// </summary>
    private BattleLeagueTournamentProfile _player1;
    private BattleLeagueTournamentProfile _player2;
   
    public ProfileInfo Player1 { get; private set; }
    public ProfileInfo Player2 { get; private set; }

    public Transform MatchupCenter
    {
        get
        {
            return _matchupCenter;
        }
    }

    public Transform WinnerCenter
    {
        get
        {
            return _winnerCenter;
        }
    }

    public float OptimalScale
    {
        get
        {
            return _optimalScale;
        }
    }

    public BattleLeagueTournamentTier Parent { get; private set; }
    public BattleLeagueTournamentTier Child1 { get; private set; }
    public BattleLeagueTournamentTier Child2 { get; private set; }

    /// <summary>
    /// Every side starts as a closed end; the Attach calls open the side that receives a child.
    /// </summary>
    public void Initialize()
    {
        _joiningCap1.SetActive(false);
        _joiningCap2.SetActive(false);
        _endCap1.SetActive(true);
        _endCap2.SetActive(true);
    }

    public void SetPlayer1(ProfileInfo player, bool animate = false)
    {
        Player1 = player;
        // Each call instantiates a new card under the slot position; no existing card is removed
        // here.
        _player1 = Instantiate(_profilePrefab, _userPosition1, false) as BattleLeagueTournamentProfile;
        _player1.SetPlayer(player);

        // Animated entries scale the card up to full size; SetPlayerFromTier uses this when a
        // winner advances from a child match.
        if (animate)
        {
            _player1.gameObject.AnimateScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, EaseMode.Out, EaseType.Exponential,
                new Vector3(0.5f, 0.5f, 0.5f));
        }
    }
    public void SetPlayer2(ProfileInfo player, bool animate = false)
    {
        Player2 = player;
        _player2 = Instantiate(_profilePrefab, _userPosition2, false) as BattleLeagueTournamentProfile;
        _player2.SetPlayer(player);
        
        if (animate)
        {
            _player2.gameObject.AnimateScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, EaseMode.Out, EaseType.Exponential,
                new Vector3(0.5f, 0.5f, 0.5f));
        }
    }

    public void SetPlayerFromTier(BattleLeagueTournamentTier source, ProfileInfo winner)
    {
        // The slot is chosen by which child the result came from; a source that is neither child
        // changes nothing.
        if (source == Child1)
        {
            this.SetPlayer1(winner, true);
            _player1.ShowEffects();
        }
        else if (source == Child2)
        {
            this.SetPlayer2(winner, true);
            _player2.ShowEffects();
        }
    }

    public void AttachTier1(BattleLeagueTournamentTier childTier)
    {
        childTier.Parent = this;
        Child1 = childTier;
        childTier.transform.SetParent(_attachPoint1, false);
        _joiningCap1.SetActive(true);
        _endCap1.SetActive(false);
    }

    public void AttachTier2(BattleLeagueTournamentTier childTier)
    {
        childTier.Parent = this;
        Child2 = childTier;
        childTier.transform.SetParent(_attachPoint2, false);
        _joiningCap2.SetActive(true);
        _endCap2.SetActive(false);
    }

    public void DeclareWinner(ProfileInfo player, out ProfileInfo loser)
    {
        AudioManager.Instance.PlayCue("Audio/Cues/BL_Bracket_Defeat", 0, true);
        // Casting to object compares references, so a different ProfileInfo with equal data counts
        // as neither player. In that case loser is null and no card is crossed out, though the
        // defeat cue has already played.
        if ((object)player == (object)Player1)
        {
            _player2.CrossOut();
            loser = Player2;
        }
        else if ((object)player == (object)Player2)
        {
            _player1.CrossOut();
            loser = Player1;
        }
        else
        {
            loser = null;
        }
    }
}

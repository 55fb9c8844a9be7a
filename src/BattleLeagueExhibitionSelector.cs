using UnityEngine;

/// <summary>
/// Offers three digital opponents for a league exhibition match, an easy, a medium and a hard one
/// around the level of the player's current blade, each with the league points a win earns. The
/// medium one is chosen until the player taps another; the choice also sets the opponent
/// difficulty the league results score by.
/// </summary>
public class BattleLeagueExhibitionSelector : MonoBehaviour
{
    [SerializeField] private BattleLeagueExhibitionPanel _easyPanel = null;
    [SerializeField] private BattleLeagueExhibitionPanel _mediumPanel = null;
    [SerializeField] private BattleLeagueExhibitionPanel _hardPanel = null;

    // League points of a win against each difficulty (as the league results count them).
    public const int k_EasyReward = 25;
    public const int k_MediumReward = 50;
    public const int k_HardReward = 100;

    private BladeDescription[] _blades = new BladeDescription[3];
    private int _selected = -1;

    public BladeDescription SelectedBlade
    {
        get
        {
            if (_selected < 0 || _selected >= _blades.Length)
            {
                return null;
            }
            return _blades[_selected];
        }
    }

    public void LoadOpponents()
    {
        gameObject.SetActive(true);
        int level = PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(PlayerSaveDataManager.Instance.CurrentBlade);
        int easyLevel = Mathf.Clamp(level - 1, 1, PlayerSaveDataManager.kMaxPartLevel);
        int mediumLevel = Mathf.Clamp(level, 1, PlayerSaveDataManager.kMaxPartLevel);
        int hardLevel = Mathf.Clamp(level + 1, 1, PlayerSaveDataManager.kMaxPartLevel);

        _blades[0] = BladeManager.Instance.GetRandomBlade(easyLevel);
        _blades[1] = BladeManager.Instance.GetRandomBlade(mediumLevel);
        _blades[2] = BladeManager.Instance.GetRandomBlade(hardLevel);

        _easyPanel.LoadBlade(_blades[0], k_EasyReward);
        _mediumPanel.LoadBlade(_blades[1], k_MediumReward);
        _hardPanel.LoadBlade(_blades[2], k_HardReward);

        Select(1);
    }

    /// <summary>
    /// Tap on an opponent: 0 easy, 1 medium, 2 hard.
    /// </summary>
    public void Select(int index)
    {
        if (index < 0 || index >= _blades.Length)
        {
            return;
        }
        _selected = index;
        _easyPanel.SetIsSelected(index == 0);
        _mediumPanel.SetIsSelected(index == 1);
        _hardPanel.SetIsSelected(index == 2);

        VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty = VELDAREXTournamentManager.VELDAREXOpponentDifficulty.MEDIUM;
        if (index == 0)
        {
            difficulty = VELDAREXTournamentManager.VELDAREXOpponentDifficulty.EASY;
        }
        else if (index == 2)
        {
            difficulty = VELDAREXTournamentManager.VELDAREXOpponentDifficulty.HARD;
        }
        MatchManager.Instance.SetVELDAREXOpponentDifficulty(difficulty);
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the three rivals offered in a tournament: the rival's blade, the player it belongs to and
/// the points a win against it earns. A tap raises OnPanelClick with the difficulty, the blade and
/// the rival's profile; Disable then stops further taps, dimming the panels not chosen.
/// </summary>
public class VELDAREXOpponentPanel : MonoBehaviour
{
    public delegate void OnOpponentPanelClick(VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty, BladeDescription bladeDescription, ProfileInfo profile);

    public event OnOpponentPanelClick OnPanelClick;

    public Text BladeNameText;
    public Text PartNamesText;
    public Text LevelText;
    public Text PointsText;
    public ProfileDisplay Profile;
    public GameObject DisabledOverlay;
    public GameObject AttackIcon;
    public GameObject DefenseIcon;
    public GameObject StaminaIcon;
    public GameObject BalanceIcon;

    private VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty;
    private BladeDescription bladeDescription;
    private ProfileInfo profile;
    private bool disabled;
    private Vector3 startPosition;
    private bool positionKept;

    public void Init(BladeDescription bladeDescription, VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty)
    {
        this.bladeDescription = bladeDescription;
        this.difficulty = difficulty;
        profile = PickRival(difficulty);
        disabled = false;
        DisabledOverlay.SetActive(false);
        gameObject.SetActive(true);

        // The dialog slides the panels away on a choice; each Init puts them back.
        if (!positionKept)
        {
            startPosition = transform.localPosition;
            positionKept = true;
        }
        transform.localPosition = startPosition;

        BladeLayer top = BladeManager.Instance.GetBladeTop(bladeDescription.Top);
        BladeDisk middle = BladeManager.Instance.GetBladeMiddle(bladeDescription.Middle);
        BladeDriver bottom = BladeManager.Instance.GetBladeBottom(bladeDescription.Bottom);
        BladeNameText.text = top != null ? top.PartName.ToUpper() : string.Empty;
        PartNamesText.text = ((middle != null ? middle.PartName : string.Empty) + " | " + (bottom != null ? bottom.PartName : string.Empty)).ToUpper();
        LevelText.text = bladeDescription.TopLevel.ToString();
        PointsText.text = "+" + VELDAREXTournamentManager.Instance.GetBattlePointsBase(difficulty, true).ToString("#,##0");
        Profile.SetProfile(profile);

        Ability.AbilityType type = bladeDescription.GetBladeType();
        AttackIcon.SetActive(type == Ability.AbilityType.ATTACK);
        DefenseIcon.SetActive(type == Ability.AbilityType.DEFEND);
        StaminaIcon.SetActive(type == Ability.AbilityType.STAMINA);
        BalanceIcon.SetActive(type != Ability.AbilityType.ATTACK && type != Ability.AbilityType.DEFEND && type != Ability.AbilityType.STAMINA);
    }

    /// <summary>
    /// No more taps; the panels not chosen (unselected) are dimmed.
    /// </summary>
    public void Disable(bool unselected)
    {
        disabled = true;
        DisabledOverlay.SetActive(unselected);
    }

    public void OnClick()
    {
        if (disabled)
        {
            return;
        }
        if (OnPanelClick != null)
        {
            OnPanelClick(difficulty, bladeDescription, profile);
        }
    }

    /// <summary>
    /// The rival is one of the tournament's other players, ranked by points: the easy one from the
    /// bottom of the leaderboard, the hard one from the top. A tournament without other players
    /// gets a named rival of the tournament's region.
    /// </summary>
    private static ProfileInfo PickRival(VELDAREXTournamentManager.VELDAREXOpponentDifficulty difficulty)
    {
        VELDAREXTournamentData data = VELDAREXTournamentManager.Instance.ActiveTournament;
        if (data != null && data.OpponentList != null && data.OpponentList.Count > 0)
        {
            List<VELDAREXPlayerData> opponents = new List<VELDAREXPlayerData>(data.OpponentList);
            opponents.Sort();
            int third = Mathf.Max(1, opponents.Count / 3);
            int start;
            switch (difficulty)
            {
                case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.HARD:
                    start = 0;
                    break;
                case VELDAREXTournamentManager.VELDAREXOpponentDifficulty.MEDIUM:
                    start = Mathf.Min(third, opponents.Count - 1);
                    break;
                default:
                    start = Mathf.Min(third * 2, opponents.Count - 1);
                    break;
            }
            int end = Mathf.Min(start + third, opponents.Count);
            return opponents[Random.Range(start, end)].Profile;
        }

        ProfileInfo rival = new ProfileInfo();
        int first;
        int second;
        NameGeneratorUtility.GetRandomFirstName(out first);
        NameGeneratorUtility.GetRandomSecondName(out second);
        rival.Tumbler1 = (short)first;
        rival.Tumbler2 = (short)second;
        rival.Suffix = Random.Range(1, 10000);
        if (data != null)
        {
            rival.Region = data.Region;
        }
        return rival;
    }
}

/*
 * Fills one opponent card from a BladeDescription. Load looks up the three parts through
 * BladeManager, writes the upper-cased top name, the middle and bottom names joined by " | ", and
 * the top level, then turns on one type icon. Blade returns whatever Load last stored.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One opponent of a tournament or challenge: the top's name, the other parts, the level and the
/// blade's type icon.
/// </summary>
public class OpponentContainer : MonoBehaviour
{
    [SerializeField] private Text topNameText;
    [SerializeField] private Text partNamesText;
    [SerializeField] private Text levelText;
    [SerializeField] private GameObject attackIcon;
    [SerializeField] private GameObject defenseIcon;
    [SerializeField] private GameObject staminaIcon;
    [SerializeField] private GameObject balanceIcon;

    /// <summary>
    /// Null until Load runs.
    /// </summary>
    private BladeDescription blade;

    public BladeDescription Blade
    {
        get
        {
            return blade;
        }
    }

    public void Load(BladeDescription bladeDescription)
    {
        blade = bladeDescription;

        BladeLayer top = BladeManager.Instance.GetBladeTop(bladeDescription.Top);
        BladeDisk middle = BladeManager.Instance.GetBladeMiddle(bladeDescription.Middle);
        BladeDriver bottom = BladeManager.Instance.GetBladeBottom(bladeDescription.Bottom);

        // A part the manager cannot find shows as empty text instead of failing. With no middle
        // and a bottom named "Flat", the second line reads " | FLAT".
        topNameText.text = top != null ? top.PartName.ToUpper() : string.Empty;
        string middleName = middle != null ? middle.PartName : string.Empty;
        string bottomName = bottom != null ? bottom.PartName : string.Empty;
        partNamesText.text = (middleName + " | " + bottomName).ToUpper();
        levelText.text = bladeDescription.TopLevel.ToString();

        Ability.AbilityType type = bladeDescription.GetBladeType();
        attackIcon.SetActive(type == Ability.AbilityType.ATTACK);
        defenseIcon.SetActive(type == Ability.AbilityType.DEFEND);
        staminaIcon.SetActive(type == Ability.AbilityType.STAMINA);
        // Balance is the fallback for any type other than the three above, so exactly one of the
        // four icons is active.
        balanceIcon.SetActive(type != Ability.AbilityType.ATTACK && type != Ability.AbilityType.DEFEND && type != Ability.AbilityType.STAMINA);
    }
}

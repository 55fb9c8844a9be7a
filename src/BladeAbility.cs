/// <summary>
/// The switch strike ability of a blade part (a layer or driver that can switch its mode in
/// battle). The values are the blade types of Ability, so a part's SwitchStrikeAbility compares
/// with them directly.
/// </summary>
public class BladeAbility
{
    public static class SwitchStrikeType
    {
        public const Ability.AbilityType NONE = Ability.AbilityType.NONE;
        public const Ability.AbilityType ATTACK = Ability.AbilityType.ATTACK;
        public const Ability.AbilityType DEFEND = Ability.AbilityType.DEFEND;
        public const Ability.AbilityType STAMINA = Ability.AbilityType.STAMINA;
    }

}

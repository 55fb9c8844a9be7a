using UnityEngine;

/// <summary>
/// Base of the abilities a blade can use in battle (SpiritAbility is the spirit attack). Also
/// holds the blade types that the stats of a part combination give.
/// </summary>
public class Ability : MonoBehaviour
{
    public enum AbilityType
    {
        NONE = 0,
        ATTACK,
        DEFEND,
        STAMINA,
        BALANCED
    }

    /// <summary>
    /// Older name of the switch strike ability of a part; the values are AbilityType values.
    /// </summary>
    public static class BladeAbilityType
    {
        public const AbilityType NONE = AbilityType.NONE;
        public const AbilityType ATTACK = AbilityType.ATTACK;
        public const AbilityType DEFEND = AbilityType.DEFEND;
        public const AbilityType STAMINA = AbilityType.STAMINA;
    }

    protected SelroTor mUser;

    /// <summary>
    /// Starts the ability for the given blade. Subclasses add their own sequence.
    /// </summary>
    public virtual void Use(SelroTor user)
    {
        mUser = user;
    }

    /// <summary>
    /// True while a blade is using the ability.
    /// </summary>
    public virtual bool IsInUse()
    {
        return mUser != null;
    }

    /// <summary>
    /// Translated display name of a blade type, e.g. "Attack".
    /// </summary>
    public static string GetAbilityString(AbilityType type)
    {
        switch (type)
        {
            case AbilityType.ATTACK:
                return Localize("ability_attack", "Attack");
            case AbilityType.DEFEND:
                return Localize("ability_defense", "Defense");
            case AbilityType.STAMINA:
                return Localize("ability_stamina", "Stamina");
            case AbilityType.BALANCED:
                return Localize("ability_balanced", "Balanced");
        }
        return string.Empty;
    }

    /// <summary>
    /// The translation of the token, or the English text when the language has none.
    /// </summary>
    static string Localize(string token, string english)
    {
        string text = Translator.Instance.Token(token);
        return (string.IsNullOrEmpty(text) || text == token) ? english : text;
    }
}

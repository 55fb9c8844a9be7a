using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tournament (challenge): a row of opponents ending with the boss, an entry cost, coin and
/// experience rewards by place, and an optional requirement on the player's blades. Loaded from
/// Resources/Tournaments; the opponents are configuration ids at the given levels.
/// </summary>
public class Tournament : ScriptableObject
{
    public int id;
    public string title = string.Empty;
    public string subtitle = string.Empty;

    public int[] opponentConfigurations = new int[0];
    public int[] opponentLevels = new int[0];

    public int entryCost;
    // coins and experience for first place; lower places get less
    public int points;
    public int experience;

    // a weekly tournament runs for one week at a time
    public bool weekly;

    public TournamentManager.RestrictionType restriction = TournamentManager.RestrictionType.None;
    public int requiredLevel;
    // the PartName of the layer the player must have
    public string requiredSpirit = string.Empty;
    public Ability.AbilityType requiredType = Ability.AbilityType.NONE;

    // set for the weekly tournament: when the current week's run ends
    [NonSerialized]
    public DateTime? expires;

    private BladeDescription[] mOpponents;

    public BladeDescription[] opponents
    {
        get { return GetOpponents(); }
    }

    /// <summary>
    /// The last opponent.
    /// </summary>
    public BladeDescription boss
    {
        get
        {
            BladeDescription[] list = GetOpponents();
            return list.Length > 0 ? list[list.Length - 1] : null;
        }
    }

    /// <summary>
    /// True once the player has won it (this week's run for a weekly tournament).
    /// </summary>
    public bool completed
    {
        get { return PlayerSaveDataManager.Instance.IsTournamentCompleted(TournamentManager.Instance.GetCompletionKey(this)); }
    }

    /// <summary>
    /// The opponents in the order they are fought. An unknown configuration id is skipped.
    /// </summary>
    public BladeDescription[] GetOpponents()
    {
        if (mOpponents == null)
        {
            List<BladeDescription> list = new List<BladeDescription>();
            for (int i = 0; i < opponentConfigurations.Length; i++)
            {
                BladeConfiguration config = BladeManager.Instance.GetBladeConfiguration(opponentConfigurations[i]);
                if (config == null)
                {
                    continue;
                }
                int level = i < opponentLevels.Length ? opponentLevels[i] : 1;
                BladeDescription description = new BladeDescription(config.GetTopPartId(), config.GetMiddlePartId(), config.GetBottomPartId(), level, level, level);
                description.Id = config.Id;
                list.Add(description);
            }
            mOpponents = list.ToArray();
        }
        return mOpponents;
    }

    /// <summary>
    /// Coins for a place: all for first, half for second, a quarter for third, none below.
    /// </summary>
    public int GetPoints(int place)
    {
        return ScaleByPlace(points, place);
    }

    public int GetExperience(int place)
    {
        return ScaleByPlace(experience, place);
    }

    static int ScaleByPlace(int amount, int place)
    {
        if (place < 1 || place > 3)
        {
            return 0;
        }
        return amount >> (place - 1);
    }

    public string GenerateTitle(string separator)
    {
        if (string.IsNullOrEmpty(subtitle))
        {
            return title;
        }
        return title + separator + subtitle;
    }

    /// <summary>
    /// True when some blade of the player meets the restriction.
    /// </summary>
    public bool RequirementIsMet()
    {
        List<PlayerSaveDataManager.BladeSlot> slots = PlayerSaveDataManager.Instance.mBladeSlots;
        switch (restriction)
        {
            case TournamentManager.RestrictionType.Spirit:
                for (int i = 0; i < slots.Count; i++)
                {
                    BladeLayer layer = BladeManager.Instance.GetBladeTop(slots[i].mTop);
                    if (layer != null && layer.PartName == requiredSpirit)
                    {
                        return true;
                    }
                }
                return false;

            case TournamentManager.RestrictionType.Level:
                for (int i = 0; i < slots.Count; i++)
                {
                    if (PlayerSaveDataManager.Instance.GetBladePartLevel(slots[i].mTop) >= requiredLevel)
                    {
                        return true;
                    }
                }
                return false;

            case TournamentManager.RestrictionType.BladeType:
                for (int i = 0; i < slots.Count; i++)
                {
                    BladeDescription description = PlayerSaveDataManager.Instance.GetBladeDescription(slots[i].mIndex);
                    if (description != null && description.GetBladeType() == requiredType)
                    {
                        return true;
                    }
                }
                return false;
        }
        return true;
    }

    public string GenerateRequirementDescription()
    {
        switch (restriction)
        {
            case TournamentManager.RestrictionType.Spirit:
                return Translator.Instance.Token("tournament_requirement_blade").Replace("#blade_name", requiredSpirit);
            case TournamentManager.RestrictionType.Level:
                return Translator.Instance.Token("tournament_requirement_level").Replace("#level", requiredLevel.ToString());
            case TournamentManager.RestrictionType.BladeType:
                return Translator.Instance.Token("tournament_requirement_type").Replace("#ability", Ability.GetAbilityString(requiredType));
        }
        return Translator.Instance.Token("tournament_requirement_none");
    }
}

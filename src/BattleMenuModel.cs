using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared state of the battle menus: which sub-menu is showing, which kind of battle the player is
/// setting up, the blades and opponent chosen for it and the restrictions a challenge or training
/// puts on the player's blades. BattleMenuDialog follows Menu through OnMenuChange.
/// </summary>
public class BattleMenuModel
{
    /// <summary>
    /// The sub-menus of BattleMenuDialog. The values are the Parameter the battle menu state is
    /// entered with (2 exhibition, 4 challenges, 8 the lounge while a friend is asked ...).
    /// </summary>
    public enum MenuType
    {
        MENU_MAIN = 0,
        MENU_VELDAREX = 1,
        MENU_EXHIBITION = 2,
        MENU_TRAINING = 3,
        MENU_CHALLENGES = 4,
        MENU_QUICK_BATTLE = 5,
        MENU_VELDAREX_OVERVIEW = 7,
        MENU_MULTIPLAYER_LOUNGE = 8,
        MENU_HEAD_TO_HEAD = 9,
    }

    /// <summary>
    /// The kind of battle being set up; it decides where blade and arena selection lead.
    /// </summary>
    public enum BattleMode
    {
        NONE = 0,
        EXHIBITION_CUSTOM,
        EXHIBITION_RANDOM,
        EXHIBITION_RECENT,
        TRAINING,
        CHALLENGE,
        MULTIPLAYER_HOST,
        MULTIPLAYER_GUEST,
        MULTIPLAYER_RANDOM,
        LEAGUE_CHALLENGER,
        LEAGUE_CHALLENGED,
        LEAGUE_EXHIBITION,
        VELDAREX,
    }

    public delegate void MenuChangeDelegate(MenuType menuType);

    /// <summary>
    /// Raised on every assignment of Menu, also when the value does not change, so a dialog that
    /// subscribes and then assigns always opens its first menu.
    /// </summary>
    public event MenuChangeDelegate OnMenuChange;

    private static BattleMenuModel s_Instance;
    public static BattleMenuModel Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BattleMenuModel();
            }
            return s_Instance;
        }
    }

    private MenuType mMenu = MenuType.MENU_MAIN;

    public BattleMenuModel()
    {
        Mode = BattleMode.NONE;
        PreSelectedBladeSlotIndex = -1;
        LevelRequirement = 0;
        AbilityTypeRequirement = Ability.AbilityType.NONE;
        ChallengeRestrictionType = TournamentManager.RestrictionType.None;
        RequiredBlade = string.Empty;
        FriendUsername = string.Empty;
        VELDAREXSelectedTournament = VELDAREXTournamentType.None;
    }

    /// <summary>
    /// The menu showing. A value the enum does not name opens the main menu. The VELDAREX menu and
    /// its overview stand for the same place: while a tournament is running the overview is shown,
    /// otherwise the choice of tournament formats.
    /// </summary>
    public MenuType Menu
    {
        get
        {
            return mMenu;
        }
        set
        {
            MenuType menu = value;
            if (!Enum.IsDefined(typeof(MenuType), menu))
            {
                menu = MenuType.MENU_MAIN;
            }
            bool tournamentActive = VELDAREXTournamentManager.Instance.ActiveTournament != null;
            if (menu == MenuType.MENU_VELDAREX && tournamentActive)
            {
                menu = MenuType.MENU_VELDAREX_OVERVIEW;
            }
            else if (menu == MenuType.MENU_VELDAREX_OVERVIEW && !tournamentActive)
            {
                menu = MenuType.MENU_VELDAREX;
            }
            mMenu = menu;
            if (OnMenuChange != null)
            {
                OnMenuChange(mMenu);
            }
        }
    }

    public BattleMode Mode { get; set; }

    // Restrictions of the challenge or training being entered; cleared by the menus on open.
    public int LevelRequirement { get; set; }
    public Ability.AbilityType AbilityTypeRequirement { get; set; }
    public TournamentManager.RestrictionType ChallengeRestrictionType { get; set; }
    // Name of the top a Spirit restricted challenge asks for.
    public string RequiredBlade { get; set; }
    public Tournament SelectedChallenge { get; set; }

    // Slot chosen in the blade room before the battle type; -1 for none.
    public int PreSelectedBladeSlotIndex { get; set; }

    // The friend asked for a battle (network user name).
    public string FriendUsername { get; set; }

    public BladeDescription PlayerBladeDescription { get; set; }
    public BladeDescription OpponentBladeDescription { get; set; }

    public VELDAREXTournamentType VELDAREXSelectedTournament { get; set; }
    public bool IsVeldarexMatch { get; set; }
    public ProfileInfo VELDAREXOpponentProfile { get; set; }

    /// <summary>
    /// The battle menu's tint image, set by BattleMenuDialog while it is showing (null otherwise).
    /// </summary>
    public Image ArenaTint { get; set; }

    /// <summary>
    /// Tints the battle menu in an arena's UI colour. Does nothing while no menu is showing.
    /// </summary>
    public void ChangeArena(Color color)
    {
        if (ArenaTint != null)
        {
            ArenaTint.color = color;
        }
    }

    /// <summary>
    /// Whether a blade may enter the battle being set up. A challenge checks only its own
    /// restriction (top name, top level or blade type); without one, a training type or a level
    /// requirement still applies.
    /// </summary>
    public bool CheckCompatibility(int level, Ability.AbilityType ability, string layerName, System.Collections.Generic.List<int> configurationIds)
    {
        switch (ChallengeRestrictionType)
        {
            case TournamentManager.RestrictionType.Spirit:
                return layerName == RequiredBlade;
            case TournamentManager.RestrictionType.Level:
                return level >= LevelRequirement;
            case TournamentManager.RestrictionType.BladeType:
                return ability == AbilityTypeRequirement;
        }

        if (AbilityTypeRequirement != Ability.AbilityType.NONE && ability != AbilityTypeRequirement)
        {
            return false;
        }
        if (LevelRequirement > 0 && level < LevelRequirement)
        {
            return false;
        }
        return true;
    }
}

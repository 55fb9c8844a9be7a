/*
 * Keeps the player's achievements. A single instance is built on first access. It loads its state
 * from the save file, tops the standard list up to kNumActiveAchievements and makes sure a weekly
 * achievement exists. Standard achievements are drawn at random from the types not already active,
 * each at the tier stored for its type; collecting one raises that tier and draws a replacement.
 * Game events fan out to the active achievements and the weekly one; completion and collection
 * come back through CompleteAchievement and CollectAchievementReward. The state is written to and
 * read from named records of a SaveLoadFile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the achievements: three standard ones active at a time, picked at random from the types
/// that can be built, each in the next tier of its type once the last was collected, and one
/// weekly achievement renewed when its time is up. Game events are passed to every active
/// achievement; a completed one pays its blader points when collected. The state is saved in the
/// "Achievements" records of the save file.
/// </summary>
public class AchievementManager
{
    /// <summary>
    /// Standard types count up from 0 and weekly ones from 100. LoadAchievement reads saved types
    /// back by their integer value, while tiers and analytics tags use the member names, so
    /// renumbering or renaming a member changes what existing saves and tags map to.
    /// </summary>
    public enum AchievementType
    {
        PERFECT_LAUNCH = 0,
        COMPLETE_TRAINING,
        WIN_PRACTICE_BATTLE,
        WIN_TOURNAMENT,
        WIN_MULTIPLAYER_BATTLE,
        BURST_OPPONENT,
        LEVEL_UP_PART,
        SCAN_BLADE,
        SCAN_ARENA,
        SCAN_LAUNCHER,
        SCAN_ACCESSORY,
        UNLOCK_DIGITAL_SKIN,
        WIN_BATTLE_VS_TYPE,

        WEEKLY_BURST_CATEGORY_BLADE = 100,
        WEEKLY_BURST_TYPE_WITH_TYPE,
        WEEKLY_DAILY_WIN,
        WEEKLY_DEFEAT_BLADE_CONFIG_FLAWLESS,
        WEEKLY_DEFEAT_CATEGORY_BLADE,
        WEEKLY_DEFEAT_LEVEL_AND_TYPE_WITH_TYPE,
        WEEKLY_PURCHASE_DIGITAL_SKINS,
        WEEKLY_SCAN_BLADE,
        WEEKLY_UNLOCK_ARENA,
        WEEKLY_UNLOCK_CONFIG_AND_BURST,
        WEEKLY_WIN_BATTLE_WITH_PART
    }

    /// <summary>
    /// The size the standard list is filled to; FillActiveAchievements stops short of it only when
    /// no type can be built.
    /// </summary>
    public const int kNumActiveAchievements = 3;
    // a weekly achievement runs for seven days
    private const int kWeeklyAllowedSeconds = 7 * 24 * 60 * 60;

    /// <summary>
    /// Pool for the standard draw. A type also needs a case in CreateAchievement; one missing from
    /// GetAchievementData's switch would get the weekly default of three times for 2000 points.
    /// </summary>
    private static readonly AchievementType[] kStandardTypes =
    {
        AchievementType.PERFECT_LAUNCH,
        AchievementType.COMPLETE_TRAINING,
        AchievementType.WIN_PRACTICE_BATTLE,
        AchievementType.WIN_TOURNAMENT,
        AchievementType.WIN_MULTIPLAYER_BATTLE,
        AchievementType.BURST_OPPONENT,
        AchievementType.LEVEL_UP_PART,
        AchievementType.SCAN_BLADE,
        AchievementType.SCAN_ARENA,
        AchievementType.SCAN_LAUNCHER,
        AchievementType.SCAN_ACCESSORY,
        AchievementType.UNLOCK_DIGITAL_SKIN,
        AchievementType.WIN_BATTLE_VS_TYPE
    };

    /// <summary>
    /// Pool for the weekly draw; all of these are built at tier 0, and all but WEEKLY_DAILY_WIN use
    /// the default schedule in GetAchievementData.
    /// </summary>
    private static readonly AchievementType[] kWeeklyTypes =
    {
        AchievementType.WEEKLY_BURST_CATEGORY_BLADE,
        AchievementType.WEEKLY_BURST_TYPE_WITH_TYPE,
        AchievementType.WEEKLY_DAILY_WIN,
        AchievementType.WEEKLY_DEFEAT_BLADE_CONFIG_FLAWLESS,
        AchievementType.WEEKLY_DEFEAT_CATEGORY_BLADE,
        AchievementType.WEEKLY_DEFEAT_LEVEL_AND_TYPE_WITH_TYPE,
        AchievementType.WEEKLY_PURCHASE_DIGITAL_SKINS,
        AchievementType.WEEKLY_SCAN_BLADE,
        AchievementType.WEEKLY_UNLOCK_ARENA,
        AchievementType.WEEKLY_UNLOCK_CONFIG_AND_BURST,
        AchievementType.WEEKLY_WIN_BATTLE_WITH_PART
    };

    /// <summary>
    /// Save layout: the main record holds Count and a Tier_&lt;member name&gt; field for each type
    /// with a stored tier, e.g. Tier_SCAN_BLADE; active achievement i goes in
    /// Achievement_&lt;i&gt;, e.g. Achievement_0 to Achievement_2, and the weekly one in its own
    /// record.
    /// </summary>
    private const string kRecordName = "Achievements";
    private const string kActiveRecord = "Achievement_";
    private const string kWeeklyRecord = "WeeklyAchievement";

    private static AchievementManager s_Instance;
    /// <summary>
    /// The first access runs Initialize, which loads from the save file and calls
    /// SaveLoadManager.Initialize when no file exists yet, so the first read of Instance can touch
    /// the save system.
    /// </summary>
    public static AchievementManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AchievementManager();
                s_Instance.Initialize();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Raised after a reward was collected (and, for a standard achievement, its replacement added
    /// at the end of ActiveAchievements).
    /// </summary>
    public static event Action<BaseAchievement> OnCollectAchievementReward;

    /// <summary>
    /// Raised after the weekly achievement was renewed.
    /// </summary>
    public static event Action OnWeeklyAchievementTimeComplete;

    /// <summary>
    /// Standard achievements in display order; a replacement is appended at the end, so a collected
    /// slot does not keep its position.
    /// </summary>
    private List<BaseAchievement> mActiveAchievements = new List<BaseAchievement>();
    /// <summary>
    /// Null until one is loaded or built; stays null if no weekly type can be built.
    /// </summary>
    private BaseAchievement mWeeklyAchievement;
    /// <summary>
    /// Next tier per type, raised by one each time a standard achievement of that type is
    /// collected; a type with no entry is at tier 0, see GetTier.
    /// </summary>
    private Dictionary<AchievementType, int> mTiers = new Dictionary<AchievementType, int>();
    // the type of each achievement (BaseAchievement keeps it to itself)
    private Dictionary<BaseAchievement, AchievementType> mTypes = new Dictionary<BaseAchievement, AchievementType>();
    /// <summary>
    /// Set by CompleteAchievement and left in place until the next completion.
    /// </summary>
    private string mCompletedAchievementDescription = string.Empty;

    public List<BaseAchievement> ActiveAchievements
    {
        get { return mActiveAchievements; }
    }

    public BaseAchievement WeeklyAchievement
    {
        get { return mWeeklyAchievement; }
    }

    /// <summary>
    /// The description of the achievement completed last, for AchievementCompleteDialog.
    /// </summary>
    public string CompletedAchievementDescription
    {
        get { return mCompletedAchievementDescription; }
    }

    /// <summary>
    /// Seconds a weekly achievement runs from its start.
    /// </summary>
    public int WeeklyAchievementAllowedTime
    {
        get { return kWeeklyAllowedSeconds; }
    }

    /// <summary>
    /// True when any active standard achievement or the weekly one is waiting to be collected; with
    /// an empty list and no weekly one it is false.
    /// </summary>
    public bool HasUncollectedAchievements
    {
        get
        {
            for (int i = 0; i < mActiveAchievements.Count; i++)
            {
                if (mActiveAchievements[i].UnCollected)
                {
                    return true;
                }
            }
            return mWeeklyAchievement != null && mWeeklyAchievement.UnCollected;
        }
    }

    /// <summary>
    /// LoadAchievements clears and rebuilds every list, so it must run before the fill, or the fill
    /// would be thrown away. A fresh player with no Achievements record gets up to three random
    /// standard achievements and a weekly one; Initialize itself does not save them.
    /// </summary>
    void Initialize()
    {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
        if (file == null)
        {
            SaveLoadManager.Instance.Initialize();
            file = SaveLoadManager.Instance.GetSaveLoadFile();
        }
        LoadAchievements(file);
        FillActiveAchievements();
        if (mWeeklyAchievement == null)
        {
            mWeeklyAchievement = CreateWeeklyAchievement();
        }
    }

    //--------------------------------------------------------------------
    // Creating achievements

    static BaseAchievement CreateAchievement(AchievementType type)
    {
        // A number with no case, such as a saved value that no longer matches a member, gives
        // null, which every caller treats as a type to skip.
        switch (type)
        {
            case AchievementType.PERFECT_LAUNCH: return new PerfectLaunchAchievement();
            case AchievementType.COMPLETE_TRAINING: return new CompleteTrainingAchievement();
            case AchievementType.WIN_PRACTICE_BATTLE: return new WinPracticeBattleAchievement();
            case AchievementType.WIN_TOURNAMENT: return new WinTournamentAchievement();
            case AchievementType.WIN_MULTIPLAYER_BATTLE: return new WinMultiplayerBattleAchievement();
            case AchievementType.BURST_OPPONENT: return new BurstOpponentAchievement();
            case AchievementType.LEVEL_UP_PART: return new LevelUpPartAchievement();
            case AchievementType.SCAN_BLADE: return new ScanBladeAchievement();
            case AchievementType.SCAN_ARENA: return new ScanArenaAchievement();
            case AchievementType.SCAN_LAUNCHER: return new ScanLauncherAchievement();
            case AchievementType.SCAN_ACCESSORY: return new ScanAccessoryAchievement();
            case AchievementType.UNLOCK_DIGITAL_SKIN: return new UnlockDigitalSkinAchievement();
            case AchievementType.WIN_BATTLE_VS_TYPE: return new WinBattleVSTypeAchievement();
            case AchievementType.WEEKLY_BURST_CATEGORY_BLADE: return new WeeklyAchievementBurstCategoryBlade();
            case AchievementType.WEEKLY_BURST_TYPE_WITH_TYPE: return new WeeklyAchievementBurstTypeWithType();
            case AchievementType.WEEKLY_DAILY_WIN: return new WeeklyAchievementDailyWin();
            case AchievementType.WEEKLY_DEFEAT_BLADE_CONFIG_FLAWLESS: return new WeeklyAchievementDefeatBladeConfigFlawless();
            case AchievementType.WEEKLY_DEFEAT_CATEGORY_BLADE: return new WeeklyAchievementDefeatCategoryBlade();
            case AchievementType.WEEKLY_DEFEAT_LEVEL_AND_TYPE_WITH_TYPE: return new WeeklyAchievementDefeatLevelAndTypeWithType();
            case AchievementType.WEEKLY_PURCHASE_DIGITAL_SKINS: return new WeeklyAchievementPurchaseDigitalSkins();
            case AchievementType.WEEKLY_SCAN_BLADE: return new WeeklyAchievementScanBlade();
            case AchievementType.WEEKLY_UNLOCK_ARENA: return new WeeklyAchievementUnlockArena();
            case AchievementType.WEEKLY_UNLOCK_CONFIG_AND_BURST: return new WeeklyAchievementUnlockConfigAndBurst();
            case AchievementType.WEEKLY_WIN_BATTLE_WITH_PART: return new WeeklyAchievementWinBattleWithPart();
        }
        return null;
    }

    /// <summary>
    /// Requirement and reward schedules of each type: how many times the thing must be done in the
    /// first tier, and the blader points the first tier pays.
    /// </summary>
    static AchievementData GetAchievementData(AchievementType type)
    {
        // Standard types use the int overload and weekly ones the list overload. For example,
        // PERFECT_LAUNCH asks for three perfect launches in its first tier and pays 500 points.
        switch (type)
        {
            case AchievementType.PERFECT_LAUNCH: return new AchievementData(3, 500);
            case AchievementType.COMPLETE_TRAINING: return new AchievementData(1, 500);
            case AchievementType.WIN_PRACTICE_BATTLE: return new AchievementData(5, 500);
            case AchievementType.WIN_TOURNAMENT: return new AchievementData(1, 1000);
            case AchievementType.WIN_MULTIPLAYER_BATTLE: return new AchievementData(3, 1000);
            case AchievementType.BURST_OPPONENT: return new AchievementData(5, 500);
            case AchievementType.LEVEL_UP_PART: return new AchievementData(1, 500);
            case AchievementType.SCAN_BLADE: return new AchievementData(1, 1000);
            case AchievementType.SCAN_ARENA: return new AchievementData(1, 1000);
            case AchievementType.SCAN_LAUNCHER: return new AchievementData(1, 1000);
            case AchievementType.SCAN_ACCESSORY: return new AchievementData(1, 1000);
            case AchievementType.UNLOCK_DIGITAL_SKIN: return new AchievementData(1, 500);
            case AchievementType.WIN_BATTLE_VS_TYPE: return new AchievementData(3, 500);
            case AchievementType.WEEKLY_DAILY_WIN: return new AchievementData(new List<int> { 5 }, 2500);
        }
        // weekly achievements have one tier
        return new AchievementData(new List<int> { 3 }, 2000);
    }

    /// <summary>
    /// Tier 0 for a type never collected or missing from the save.
    /// </summary>
    int GetTier(AchievementType type)
    {
        int tier;
        return mTiers.TryGetValue(type, out tier) ? tier : 0;
    }

    /// <summary>
    /// A new standard achievement of a random type that is not active and can be built now, null
    /// when none can.
    /// </summary>
    BaseAchievement CreateRandomAchievement()
    {
        // Active types are left out so no two standard achievements share a type; the weekly
        // achievement is not part of this check.
        List<AchievementType> candidates = new List<AchievementType>();
        for (int i = 0; i < kStandardTypes.Length; i++)
        {
            if (!IsActive(kStandardTypes[i]))
            {
                candidates.Add(kStandardTypes[i]);
            }
        }

        // Draws without replacement, so the loop ends after at most one try per candidate. E.g.
        // with three types active, ten remain; if the first pick has used up its tiers,
        // BuildAchievement returns null and one of the nine left is tried.
        while (candidates.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            AchievementType type = candidates[index];
            candidates.RemoveAt(index);

            // Built at the type's stored tier, so a type collected twice comes back at tier 2.
            BaseAchievement achievement = BuildAchievement(type, GetTier(type), false);
            if (achievement != null)
            {
                return achievement;
            }
        }
        return null;
    }

    BaseAchievement CreateWeeklyAchievement()
    {
        // Every weekly type is a candidate each time, the current one's included, and each is
        // built at tier 0, so the same weekly kind can follow itself.
        List<AchievementType> candidates = new List<AchievementType>(kWeeklyTypes);
        while (candidates.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            AchievementType type = candidates[index];
            candidates.RemoveAt(index);

            BaseAchievement achievement = BuildAchievement(type, 0, true);
            if (achievement != null)
            {
                return achievement;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a ready achievement or null. Null means an unknown type, no tier left for it, or a
    /// failed BuildRandom. Only a successful build is entered in mTypes, so failed tries leave no
    /// trace.
    /// </summary>
    BaseAchievement BuildAchievement(AchievementType type, int tier, bool weekly)
    {
        BaseAchievement achievement = CreateAchievement(type);
        if (achievement == null)
        {
            return null;
        }
        // The start time is taken from the local clock at build time.
        if (!achievement.Initialize(type, GetAchievementData(type), 0, tier, DateTime.Now, weekly))
        {
            // every tier of this type is done
            return null;
        }
        if (!achievement.BuildRandom())
        {
            return null;
        }
        // Registered only here and in LoadAchievement; IsActive and the tier raise in
        // CollectAchievementReward depend on this entry.
        mTypes[achievement] = type;
        return achievement;
    }

    /// <summary>
    /// Compares through mTypes, so an achievement missing from that map never counts as active.
    /// </summary>
    bool IsActive(AchievementType type)
    {
        for (int i = 0; i < mActiveAchievements.Count; i++)
        {
            if (GetAchievementType(mActiveAchievements[i]) == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An unregistered achievement gives (AchievementType)(-1), a value no member has.
    /// </summary>
    AchievementType GetAchievementType(BaseAchievement achievement)
    {
        AchievementType type;
        return mTypes.TryGetValue(achievement, out type) ? type : (AchievementType)(-1);
    }

    /// <summary>
    /// The break ends the loop when no inactive type can be built; without it the loop would never
    /// end.
    /// </summary>
    void FillActiveAchievements()
    {
        while (mActiveAchievements.Count < kNumActiveAchievements)
        {
            BaseAchievement achievement = CreateRandomAchievement();
            if (achievement == null)
            {
                break;
            }
            mActiveAchievements.Add(achievement);
        }
    }

    //--------------------------------------------------------------------
    // Progress and rewards

    /// <summary>
    /// Called by an achievement when it reaches its requirement: keeps its description for
    /// AchievementCompleteDialog, shows the dialog and saves.
    /// </summary>
    public void CompleteAchievement(BaseAchievement achievement)
    {
        // Stored before the dialog is shown, so it is in place for AchievementCompleteDialog.
        mCompletedAchievementDescription = achievement.GetDescription();
        DialogManager.Instance.Show("AchievementCompleteDialog");
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    /// <summary>
    /// Pays a completed achievement's blader points. A standard achievement is replaced by a new
    /// one (its type moves to the next tier); the weekly one stays until its time is up.
    /// </summary>
    public void CollectAchievementReward(BaseAchievement achievement)
    {
        // Null and achievements whose UnCollected is false return here, so nothing is paid for
        // them.
        if (achievement == null || !achievement.UnCollected)
        {
            return;
        }

        // Marked before the list changes and before the points are paid.
        achievement.Collected = true;

        // Remove returns false for an achievement that is not in the active list. So only a
        // standard achievement still held here gets its tier raised and a replacement drawn. The
        // weekly one stays until WeeklyAchievementTimeComplete replaces it.
        if (!achievement.IsWeekly && mActiveAchievements.Remove(achievement))
        {
            AchievementType type = GetAchievementType(achievement);
            mTypes.Remove(achievement);
            // The tier is raised before the draw and the collected achievement is already out of
            // the list, so its own type is a candidate again at the next tier. E.g. SCAN_BLADE
            // collected at tier 0 is stored as 1 and, if drawn again, built at tier 1.
            mTiers[type] = GetTier(type) + 1;
            BaseAchievement next = CreateRandomAchievement();
            // When nothing can be built the list just stays shorter; SyncAchievements retries the
            // fill later.
            if (next != null)
            {
                mActiveAchievements.Add(next);
            }
        }

        // Weekly and standard rewards alike are paid here, and a save is requested after the tier,
        // the replacement and the points have all changed.
        BeymasterManager.Instance.AddPoints(achievement.Reward);
        PlayerSaveDataManager.Instance.SavePlayerData(false);

        // Raised last, when ActiveAchievements already holds the replacement.
        if (OnCollectAchievementReward != null)
        {
            OnCollectAchievementReward(achievement);
        }
    }

    /// <summary>
    /// Replaces the weekly achievement with a new one starting now.
    /// </summary>
    public void WeeklyAchievementTimeComplete()
    {
        // If no weekly type can be built, the previous weekly achievement is kept, and the save
        // and the event still happen.
        BaseAchievement weekly = CreateWeeklyAchievement();
        if (weekly != null)
        {
            mWeeklyAchievement = weekly;
        }
        PlayerSaveDataManager.Instance.SavePlayerData(false);

        if (OnWeeklyAchievementTimeComplete != null)
        {
            OnWeeklyAchievementTimeComplete();
        }
    }

    /// <summary>
    /// Renews the weekly achievement when it has none or its time is up and nothing is left to
    /// collect.
    /// </summary>
    public void RefreshWeeklyAchievement()
    {
        // An expired weekly achievement with an unpaid reward is kept so it can still be
        // collected; the first call after it is collected renews it.
        if (mWeeklyAchievement == null || (mWeeklyAchievement.AllowedTimeHasExpired && !mWeeklyAchievement.UnCollected))
        {
            WeeklyAchievementTimeComplete();
        }
    }

    /// <summary>
    /// Lets every achievement catch up with the saved data and tops the active ones up to three.
    /// </summary>
    public void SyncAchievements()
    {
        // After each achievement's Sync, the fill replaces slots left empty by earlier draws that
        // found nothing; then a save is requested.
        for (int i = 0; i < mActiveAchievements.Count; i++)
        {
            mActiveAchievements[i].Sync();
        }
        if (mWeeklyAchievement != null)
        {
            mWeeklyAchievement.Sync();
        }
        FillActiveAchievements();
        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    List<BaseAchievement> GetAll()
    {
        // Returns a new list, so a handler that changes ActiveAchievements during an event, for
        // example by collecting, does not break the foreach loops that iterate this copy.
        List<BaseAchievement> all = new List<BaseAchievement>(mActiveAchievements);
        if (mWeeklyAchievement != null)
        {
            all.Add(mWeeklyAchievement);
        }
        return all;
    }

    /// <summary>
    /// This and the event methods below pass their arguments to each achievement in GetAll's copy,
    /// with the weekly one last; the achievement's own method decides what the event means for it.
    /// </summary>
    public void PerfectLaunch()
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.PerfectLaunch();
        }
    }

    public void BurstOpponent(SelroTor playerBlade, SelroTor enemyBlade)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.BurstOpponent(playerBlade, enemyBlade);
        }
    }

    public void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.CompleteMatch(playerBlade, enemyBlade, playerWin);
        }
    }

    public void CompleteTournament(SelroTor playerBlade)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.CompleteTournament(playerBlade);
        }
    }

    /// <summary>
    /// Records the training as done and passes it on.
    /// </summary>
    public void CompleteTraining(Ability.AbilityType type)
    {
        // Stored first, so anything that reads the training state during the calls below, such as
        // GetIncompleteTrainingCount, already counts this training.
        PlayerSaveDataManager.Instance.SetTrainingCompleted(type);
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.CompleteTraining(type);
        }
    }

    public void LevelUpPart(BladePartId partId)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.LevelUpPart(partId);
        }
    }

    public void ScanBlade(BladeConfiguration blade)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.ScanBlade(blade);
        }
    }

    public void ScanArena(ArenaDesc arena)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.ScanArena(arena);
        }
    }

    public void ScanLauncher(Launcher launcher)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.ScanLauncher(launcher);
        }
    }

    public void ScanAccessory(AccessoryDesc accessory)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.ScanAccessory(accessory);
        }
    }

    public void UnlockDigitalSkin(BladePart part)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.UnlockDigitalSkin(part);
        }
    }

    public void UnlockDigitalArena(ArenaDesc arena)
    {
        foreach (BaseAchievement achievement in GetAll())
        {
            achievement.UnlockDigitalArena(arena);
        }
    }

    //--------------------------------------------------------------------
    // Helpers the achievements use

    /// <summary>
    /// Trainings (attack, defense, stamina) the player has not done yet.
    /// </summary>
    public int GetIncompleteTrainingCount()
    {
        // Counts only attack, defense and stamina, so the result is 0 to 3; BALANCED has no
        // training here.
        int count = 0;
        Ability.AbilityType[] types = { Ability.AbilityType.ATTACK, Ability.AbilityType.DEFEND, Ability.AbilityType.STAMINA };
        for (int i = 0; i < types.Length; i++)
        {
            if (!PlayerSaveDataManager.Instance.HasCompletedTraining(types[i]))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// An opponent level to beat: the level of the player's current blade or up to two above.
    /// </summary>
    public int GetLevelRequirement()
    {
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        // The level of the top part in the current blade slot is the base.
        int level = save.GetBladeSlotTopPartLevel(save.CurrentBlade);
        // Random.Range with ints leaves out its upper bound, so 0, 1 or 2 is added. E.g. level 4
        // gives 4, 5 or 6. The clamp keeps the result between 1 and kMaxPartLevel, so a base of 0
        // still yields at least 1.
        return Mathf.Clamp(level + UnityEngine.Random.Range(0, 3), 1, PlayerSaveDataManager.kMaxPartLevel);
    }

    public BladeManager.BladePartType GetRandomPartType()
    {
        // 0, 1 and 2 map to layer, disk and driver with equal chance; WHOLE and ARENA never come
        // out.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                return BladeManager.BladePartType.TOP;
            case 1:
                return BladeManager.BladePartType.MIDDLE;
            default:
                return BladeManager.BladePartType.BOTTOM;
        }
    }

    public string GetAbilityString(Ability.AbilityType type)
    {
        return Ability.GetAbilityString(type);
    }

    /// <summary>
    /// The blade type as a blade name, e.g. "Attack type".
    /// </summary>
    public string GetBladeAbilityString(Ability.AbilityType type)
    {
        // If a translation lacks #ability, Replace leaves it unchanged and no blade type appears
        // in the text.
        return Localize("achievement_blade_type", "#ability type").Replace("#ability", Ability.GetAbilityString(type));
    }

    /// <summary>
    /// The name of a configuration's blade (its layer's name).
    /// </summary>
    public string GetBladeConfigString(int configurationId)
    {
        // An unknown id gives an empty string rather than failing.
        BladeConfiguration config = BladeManager.Instance.GetBladeConfiguration(configurationId);
        if (config == null)
        {
            return string.Empty;
        }
        return config.Layer.PartName;
    }

    public string GetPartTypeString(BladeManager.BladePartType type)
    {
        // A type with no case gives an empty string.
        switch (type)
        {
            case BladeManager.BladePartType.TOP:
                return Localize("common_layer", "Layer");
            case BladeManager.BladePartType.MIDDLE:
                return Localize("common_disk", "Disk");
            case BladeManager.BladePartType.BOTTOM:
                return Localize("common_driver", "Driver");
            case BladeManager.BladePartType.WHOLE:
                return Localize("common_blade", "Blade");
            case BladeManager.BladePartType.ARENA:
                return Localize("common_arena", "Arena");
        }
        return string.Empty;
    }

    /// <summary>
    /// The name analytics record the achievement type under.
    /// </summary>
    public string GetAchievementEventTag(AchievementType type)
    {
        // Built from the member name, e.g. WEEKLY_DAILY_WIN becomes weekly_daily_win, so renaming
        // a member changes the tag; a number with no member comes out as its digits.
        return type.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// A token counts as untranslated when the translator returns an empty string or the token
    /// itself; then the English text is used.
    /// </summary>
    static string Localize(string token, string english)
    {
        string text = Translator.Instance.Token(token);
        return (string.IsNullOrEmpty(text) || text == token) ? english : text;
    }

    //--------------------------------------------------------------------
    // Save and load

    public void SaveAchievements(SaveLoadManager.SaveLoadFile file)
    {
        // The main record is created if missing. The old Count is read before it is overwritten
        // because it tells how many Achievement_ records the last save left.
        SaveLoadManager.SaveLoadRecord main = file.GetSaveLoadRecord(kRecordName, true);
        SaveLoadManager.SaveLoadField countField = main.GetSaveLoadField("Count", false);
        int oldCount = countField != null ? countField.Integer : 0;

        for (int i = 0; i < mActiveAchievements.Count; i++)
        {
            // Each record is removed and recreated, so no field of the achievement that held this
            // slot before survives into the new one.
            file.RemoveSaveLoadRecord(kActiveRecord + i);
            mActiveAchievements[i].Save(file.GetSaveLoadRecord(kActiveRecord + i, true));
        }
        // Records beyond the new count are deleted; e.g. an old Count of 3 with two active
        // achievements removes Achievement_2.
        for (int i = mActiveAchievements.Count; i < oldCount; i++)
        {
            file.RemoveSaveLoadRecord(kActiveRecord + i);
        }
        main.GetSaveLoadField("Count", true).Integer = mActiveAchievements.Count;

        // Only types with an entry get a Tier_ field; these fields are overwritten, never removed.
        foreach (KeyValuePair<AchievementType, int> pair in mTiers)
        {
            main.GetSaveLoadField("Tier_" + pair.Key, true).Integer = pair.Value;
        }

        // Removed first for the same reason as the active records; with no weekly achievement the
        // record stays gone.
        file.RemoveSaveLoadRecord(kWeeklyRecord);
        if (mWeeklyAchievement != null)
        {
            mWeeklyAchievement.Save(file.GetSaveLoadRecord(kWeeklyRecord, true));
        }
    }

    public void LoadAchievements(SaveLoadManager.SaveLoadFile file)
    {
        // All state is cleared first, so a load fully replaces what was in memory; with no main
        // record the manager is left empty and Initialize refills it.
        mActiveAchievements.Clear();
        mTiers.Clear();
        mTypes.Clear();
        mWeeklyAchievement = null;

        SaveLoadManager.SaveLoadRecord main = file.GetSaveLoadRecord(kRecordName, false);
        // Without the main record the weekly record is not read either.
        if (main == null)
        {
            return;
        }

        // Each enum member is looked up by name, so a Tier_ field whose member was renamed or
        // removed is skipped.
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            SaveLoadManager.SaveLoadField field = main.GetSaveLoadField("Tier_" + type, false);
            if (field != null)
            {
                mTiers[type] = field.Integer;
            }
        }

        SaveLoadManager.SaveLoadField countField = main.GetSaveLoadField("Count", false);
        int count = countField != null ? countField.Integer : 0;
        // Missing or unreadable records are skipped rather than kept as gaps, so the loaded list
        // can be shorter than Count and later entries move down.
        for (int i = 0; i < count; i++)
        {
            BaseAchievement achievement = LoadAchievement(file.GetSaveLoadRecord(kActiveRecord + i, false));
            if (achievement != null)
            {
                mActiveAchievements.Add(achievement);
            }
        }

        // A missing weekly record leaves it null; Initialize then builds a new one.
        mWeeklyAchievement = LoadAchievement(file.GetSaveLoadRecord(kWeeklyRecord, false));
    }

    /// <summary>
    /// The Type field picks the class and the achievement reads the rest of its own record. The
    /// result is registered in mTypes like a built one, so loaded achievements count for IsActive
    /// and for tier raises.
    /// </summary>
    BaseAchievement LoadAchievement(SaveLoadManager.SaveLoadRecord record)
    {
        if (record == null)
        {
            return null;
        }
        SaveLoadManager.SaveLoadField typeField = record.GetSaveLoadField("Type", false);
        if (typeField == null)
        {
            return null;
        }
        // The stored integer is cast straight to the enum; a number with no member reaches
        // CreateAchievement's null case.
        AchievementType type = (AchievementType)typeField.Integer;
        BaseAchievement achievement = CreateAchievement(type);
        if (achievement == null)
        {
            return null;
        }
        achievement.Load(record);
        mTypes[achievement] = type;
        return achievement;
    }
}

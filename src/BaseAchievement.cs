/*
 * Base for achievements that count progress toward a per-tier requirement and hold a reward with
 * completion and collection flags. Initialize takes the requirement and reward from the data
 * schedules at the given tier. Load and Save move the same nine fields under fixed keys, then call
 * the subclass hooks. AddProgress adds to the count and clamps it at the requirement. On
 * completion it builds a completion record, reports it to analytics and hands the achievement to
 * the manager. Weekly achievements stop taking progress once the allowed time since their start
 * date has passed.
 */
using System;
using UnityEngine;

public abstract class BaseAchievement {

    protected AchievementManager.AchievementType type;
    protected int progress;
    protected int requirement;
    protected int reward;
    protected int tier;
    protected bool complete;
    protected bool collected;
    protected DateTime startDate;
    protected bool isWeekly;
    protected AchievementEvent.AcievementEventType mEventType;

    /// <summary>
    /// Only built when AddProgress completes the achievement, so it stays null until then,
    /// including after Load.
    /// </summary>
    protected AchievementCompletedData completedData;

    /// <summary>
    /// Initializes the achievement.
    /// </summary>
    /// <returns><c>true</c>, if tier was in bounds, <c>false</c> otherwise.</returns>
	public bool Initialize(AchievementManager.AchievementType type, AchievementData data, int progress, int tier, DateTime startDate, bool isWeekly = false)
    {    
        this.type = type;
        this.progress = progress;
        this.tier = tier;
        this.startDate = startDate;
        this.isWeekly = isWeekly;

        // The bound comes from rewardSchedule, while requirementSchedule is indexed with the same
        // tier. With three rewards, tiers 0 to 2 pass and tier 3 returns false. The fields
        // assigned above stay set in that case.
        if (tier > data.rewardSchedule.Count - 1)
        {            
            // Achievement does not have a tier
            return false;
        }

        requirement = data.requirementSchedule[tier];
        reward = data.rewardSchedule[tier];

        // Reset so an object that is initialized again starts uncompleted and uncollected.
        complete = false;
        collected = false;

        return true;
    }

    /// <summary>
    /// The keys must match those written by Save for a round trip to restore the same state.
    /// </summary>
    public void Load(SaveLoadManager.SaveLoadRecord record)
    {
        type = (AchievementManager.AchievementType)record.GetSaveLoadField("Type", true).Integer;
        progress = record.GetSaveLoadField("Progress", true).Integer;
        requirement = record.GetSaveLoadField("Requirement", true).Integer;
        reward = record.GetSaveLoadField("Reward", true).Integer;
        tier = record.GetSaveLoadField("Tier", true).Integer;
        startDate = record.GetSaveLoadField("StartDate", true).Date;
        isWeekly = record.GetSaveLoadField("IsWeekly", true).Boolean;

        complete = record.GetSaveLoadField("Complete", true).Boolean;
        collected = record.GetSaveLoadField("Collected", true).Boolean;

        // Runs after the base fields are restored, so a subclass override can read them.
        LoadCustomData(record);
    }
    protected virtual void LoadCustomData(SaveLoadManager.SaveLoadRecord record)
    {
        // Safe Virtual function
    }

    public void Save(SaveLoadManager.SaveLoadRecord record)
    {
        record.GetSaveLoadField("Type", true).Integer = (int)type;
        record.GetSaveLoadField("Progress", true).Integer = progress;
        record.GetSaveLoadField("Requirement", true).Integer = requirement;
        record.GetSaveLoadField("Reward", true).Integer = reward;
        record.GetSaveLoadField("Tier", true).Integer = tier;
        record.GetSaveLoadField("StartDate", true).Date = startDate;
        record.GetSaveLoadField("IsWeekly", true).Boolean = isWeekly;

        record.GetSaveLoadField("Complete", true).Boolean = complete;
        record.GetSaveLoadField("Collected", true).Boolean = collected;

        SaveCustomData(record);
    }
    protected virtual void SaveCustomData(SaveLoadManager.SaveLoadRecord record)
    {
        // Safe Virtual function
    }

    /// <summary>
    /// For initializing from a save file
    /// </summary>
    public void InitializeFromSaveFile(int progress, int requirement, int reward, DateTime startDate, bool isWeekly)
    {
        this.progress = progress;
        this.requirement = requirement;
        this.reward = reward;
        this.startDate = startDate;
        this.isWeekly = isWeekly;
    }

    public void AddProgress(int value = 1)
    {
        // A completed achievement ignores further calls, so the completion steps below run once
        // until the flags are reset.
        if (complete)
            return;

        if (isWeekly)
        {
            // An expired weekly achievement drops the added progress and only logs a message.
            if (AllowedTimeHasExpired)
            {
                Debug.Log("<<<<WEEKLY ACHIEVEMENT HAS EXPIRED>>>>");
                return;
            }
        }

        // There is no lower clamp, so a negative value lowers progress.
        progress += value;

        if(progress >= requirement)
        {
            // With a requirement of 10 and progress of 8, AddProgress(5) gives 13, which is
            // clamped to 10 and marks the achievement complete.
            progress = requirement;
            complete = true;

            completedData = new AchievementCompletedData();
            completedData.TypeEventTag = AchievementManager.Instance.GetAchievementEventTag(type);
            completedData.BladerPointReward = reward;
            completedData.Requirement = requirement;
            completedData.Tier = tier;
            // Time to complete is local time measured from the start date.
            TimeSpan timeSpan = DateTime.Now - startDate;
            completedData.TimeToComplete = timeSpan;

            AnalyticsManager.Instance.RecordAchievementComplete(completedData.TypeEventTag, completedData.BladerPointReward, completedData.Requirement, completedData.Tier, completedData.GetTotalMinutes(), completedData.GetTimeToCompleteStamp());

            // The manager is notified only after analytics has recorded the completion.
            AchievementManager.Instance.CompleteAchievement(this);

        }
    }

    public AchievementCompletedData CompletedData { get { return completedData; } }
    public DateTime StartDate { get { return startDate; } }
    public bool AllowedTimeHasExpired
    {
        get
        {
            DateTime dndTime = DateTime.Now;
            TimeSpan diffTime = (dndTime - startDate);

            // The comparison is strict, so exactly the allowed number of seconds still counts as
            // in time. With an allowed time of 100, 100.5 seconds elapsed means expired.
            if (diffTime.TotalSeconds > AchievementManager.Instance.WeeklyAchievementAllowedTime)
                return true;

            return false;
        }
    }

    public bool IsWeekly { get { return isWeekly; } }
	public int Requirement { get { return requirement; } }
	public int Progress { get { return progress; } }
    /// <summary>
    /// Progress 3 of 4 gives 0.75. A requirement of 0 divides by zero in float, giving infinity or
    /// NaN.
    /// </summary>
    public float PercComplete { get { return (float)progress / (float)requirement; } }
    public bool IsComplete { get { return complete; } }
    public bool Collected { get { return collected; } set { collected = value; } }
    /// <summary>
    /// True only for an achievement that is complete but not yet collected.
    /// </summary>
    public bool UnCollected { get { if (complete && !collected) return true; return false; } }
    public int Reward { get { return reward; } }



    // Virtual functions handling achievement specific input ----

    /// <summary>
    /// This is a virtual function of achievements selected randomly. Standard code, and data calls to several functions which would are useful for
    /// achievements to build their initial values (ie specific parts, and values, to be collected or scanned).  
    /// </summary>
    /// <returns><c>true</c>, if was built, <c>false</c> otherwise.</returns>
	public virtual bool BuildRandom() // Virtual Function
    {
        // The base version has nothing to build and reports success.
        return true;
    }

    /// <summary>
    /// Syncs the achievement with local data (quests, etc.)
    /// </summary>
    public virtual void Sync()
    {
    }

    /// <summary>
    /// These event hooks are empty here, so an event adds no progress unless a subclass overrides
    /// the hook for it.
    /// </summary>
    public virtual void CollectBasicOrb()
	{
	}
	public virtual void CollectAvatarAttackOrb()
	{
	}
	public virtual void PerfectLaunch()
	{
	}

    public virtual void BurstOpponent(SelroTor playerBlade, SelroTor enemyBlade)
	{
	}

	public virtual void ScanBlade(BladeConfiguration blade)
	{
	}


	public virtual void ScanArena(ArenaDesc arena)
	{
	}

	public virtual void ScanLauncher(Launcher launcher)
	{
	}

    public virtual void ScanAccessory(AccessoryDesc accessory)
    {
    }

    public virtual void CompleteMatch(SelroTor playerBlade, SelroTor enemyBlade, bool playerWin)
	{
	}
	public virtual void CompleteTournament(SelroTor playerBlade)
	{
	}
	public virtual void CompleteTraining(Ability.AbilityType trainingType)
	{
	}
	public virtual void LevelUpPart(BladePartId partId)
	{
	}

    public virtual void UnlockDigitalSkin(BladePart part) {
    }

    public virtual void UnlockDigitalArena(ArenaDesc arena) {
    }

    public virtual string GetDescription() {
        // Fallback text for subclasses that do not override it.
        return "N/A";
    }

    // Utility Functions ----

    protected Ability.AbilityType GetRandomAbilityType()
    {
        // The float range includes both ends. Below 0.25 gives ATTACK, 0.25 to 0.5 DEFEND and 0.5
        // to 0.75 STAMINA. Anything from 0.75 up to 1.0 keeps BALANCED, so a roll of 0.6 gives
        // STAMINA.
        Ability.AbilityType randomType = Ability.AbilityType.BALANCED;
        float chance = UnityEngine.Random.Range(0f, 1f);

        if (chance < 0.25f)
        {
            randomType = Ability.AbilityType.ATTACK;
        }
        else if (chance >= 0.25f && chance < 0.50f)
        {
            randomType = Ability.AbilityType.DEFEND;
        }
        else if (chance >= 0.50f && chance < 0.75f)
        {
            randomType = Ability.AbilityType.STAMINA;
        }

        return randomType;
    }

}

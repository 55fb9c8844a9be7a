using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's blader (beymaster) level: points from battles and achievements raise it, and some
/// levels unlock an arena, a set of profile icons or a blade skin. The points are kept in
/// PlayerSaveDataManager.
/// </summary>
public class BeymasterManager
{
    public const int kMaxLevel = 50;
    // points from level n to n + 1 grow by this much each level
    private const int kPointsStep = 250;
    private const int kWinPoints = 30;
    private const int kLossPoints = 10;

    private static readonly string[] kLevelNames =
    {
        "Rookie", "Challenger", "Contender", "Expert", "Master"
    };

    private static BeymasterManager s_Instance;
    public static BeymasterManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BeymasterManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Raised with the points added each time points are collected.
    /// </summary>
    public event Action<int> OnCollectBeymasterPoints;

    /// <summary>
    /// Raised once for every level gained.
    /// </summary>
    public event Action OnBeymasterLevelUp;

    private List<BeymasterLevelUnlock> mUnlocks;

    private BeymasterManager()
    {
        // Level 3: the second arena; level 5: profile icons 5 to 8; level 8: the second blade.
        mUnlocks = new List<BeymasterLevelUnlock>();
        mUnlocks.Add(new BeymasterLevelUnlock(3, BeymasterLevelUnlock.BeymasterUnlockType.Arena, new List<int> { 12 }));
        mUnlocks.Add(new BeymasterLevelUnlock(5, BeymasterLevelUnlock.BeymasterUnlockType.IconSet, new List<int> { 5, 6, 7, 8 }));
        mUnlocks.Add(new BeymasterLevelUnlock(8, BeymasterLevelUnlock.BeymasterUnlockType.Skin, new List<int> { 2 }));
    }

    public int Points
    {
        get { return PlayerSaveDataManager.Instance.BeymasterPoints; }
    }

    public int Level
    {
        get { return GetLevel(Points); }
    }

    /// <summary>
    /// Points needed to reach a level: 0 for level 1, then 250, 750, 1500 ... (250 more each
    /// level).
    /// </summary>
    public int GetLevelPointRequirement(int level)
    {
        level = Mathf.Clamp(level, 1, kMaxLevel);
        return kPointsStep * (level - 1) * level / 2;
    }

    public int GetLevel(int points)
    {
        int level = 1;
        while (level < kMaxLevel && points >= GetLevelPointRequirement(level + 1))
        {
            level++;
        }
        return level;
    }

    /// <summary>
    /// How far the player is from the current level to the next, 0 to 1 (1 at the top level).
    /// </summary>
    public float GetLevelProgress()
    {
        int level = Level;
        if (level >= kMaxLevel)
        {
            return 1.0f;
        }
        int current = GetLevelPointRequirement(level);
        int next = GetLevelPointRequirement(level + 1);
        return Mathf.Clamp01((float)(Points - current) / (float)(next - current));
    }

    /// <summary>
    /// Adds points; every level reached grants its unlock and raises OnBeymasterLevelUp.
    /// </summary>
    public void AddPoints(int points)
    {
        if (points <= 0)
        {
            return;
        }

        int before = Level;
        PlayerSaveDataManager.Instance.BeymasterPoints = Points + points;
        int after = Level;

        if (OnCollectBeymasterPoints != null)
        {
            OnCollectBeymasterPoints(points);
        }

        for (int level = before + 1; level <= after; level++)
        {
            GrantUnlock(GetLevelUnlock(level));
            if (OnBeymasterLevelUp != null)
            {
                OnBeymasterLevelUp();
            }
        }

        PlayerSaveDataManager.Instance.SavePlayerData(false);
    }

    void GrantUnlock(BeymasterLevelUnlock unlock)
    {
        if (unlock == null)
        {
            return;
        }
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;
        for (int i = 0; i < unlock.UnlockIdList.Count; i++)
        {
            int id = unlock.UnlockIdList[i];
            switch (unlock.UnlockType)
            {
                case BeymasterLevelUnlock.BeymasterUnlockType.Arena:
                    save.UnlockArena(id);
                    break;
                case BeymasterLevelUnlock.BeymasterUnlockType.IconSet:
                    save.UnlockPlayerIcon(id);
                    break;
                case BeymasterLevelUnlock.BeymasterUnlockType.Skin:
                    BladeConfiguration config = BladeManager.Instance.GetBladeConfiguration(id);
                    if (config != null)
                    {
                        BladeDescription description = new BladeDescription(config.GetTopPartId(), config.GetMiddlePartId(), config.GetBottomPartId(), 1, 1, 1);
                        description.Id = config.Id;
                        save.AddBlade(description, false);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Blader points for one battle.
    /// </summary>
    public int GetBattlePointReward(bool win)
    {
        return win ? kWinPoints : kLossPoints;
    }

    public string GetBladerLevelName()
    {
        return GetBladerLevelName(Level);
    }

    /// <summary>
    /// The rank name of a level; each name covers ten levels.
    /// </summary>
    public string GetBladerLevelName(int level)
    {
        int index = Mathf.Clamp((level - 1) / 10, 0, kLevelNames.Length - 1);
        return kLevelNames[index];
    }

    /// <summary>
    /// The unlock granted on reaching the level, null when the level grants none.
    /// </summary>
    public BeymasterLevelUnlock GetLevelUnlock(int level)
    {
        for (int i = 0; i < mUnlocks.Count; i++)
        {
            if (mUnlocks[i].UnlockLevel == level)
            {
                return mUnlocks[i];
            }
        }
        return null;
    }

    public bool IsUnlockOnLevel(int level)
    {
        return GetLevelUnlock(level) != null;
    }

    /// <summary>
    /// The next level above the current one that grants an unlock, -1 when none is left.
    /// </summary>
    public int GetNextRewardUnlockLevel()
    {
        int level = Level;
        int next = -1;
        for (int i = 0; i < mUnlocks.Count; i++)
        {
            if (mUnlocks[i].UnlockLevel > level && (next < 0 || mUnlocks[i].UnlockLevel < next))
            {
                next = mUnlocks[i].UnlockLevel;
            }
        }
        return next;
    }

    /// <summary>
    /// The level that unlocks the profile icon; 1 for icons open from the start.
    /// </summary>
    public int GetLevelIconUnlock(int iconId)
    {
        for (int i = 0; i < mUnlocks.Count; i++)
        {
            if (mUnlocks[i].UnlockType == BeymasterLevelUnlock.BeymasterUnlockType.IconSet && mUnlocks[i].HasUnlockId(iconId))
            {
                return mUnlocks[i].UnlockLevel;
            }
        }
        return 1;
    }
}

using UnityEngine;

/// <summary>
/// Holds base information on all accessories in the game.
/// Player unlocks are stored in PlayerSaveDataManager.
/// </summary>
public class AccessoryManager
{
    // The parent GameObject under which we will place existing accessories
    public GameObject ArenaRoot;

    // Loaded accessory descs
    private AccessoryDesc[] mAccessoryDescs;

    // Singleton implementation
    private static AccessoryManager _instance = null;
    /// <summary>
    /// Created on first access. Initialize must run before the lookups, or mAccessoryDescs is null.
    /// </summary>
    public static AccessoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AccessoryManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Initializes the set of accessories in the game
    /// </summary>
    public void Initialize()
    {
        // find and load all accessories
        mAccessoryDescs = Resources.LoadAll<AccessoryDesc>("Accessories/");
    }

    /// <summary>
    /// Gets all accessories.
    /// </summary>
    public AccessoryDesc[] GetAccessoryDescs()
    {
        // Returns the loaded array itself, not a copy.
        return mAccessoryDescs;
    }

    /// <summary>
    /// Returns an accessory by id
    /// </summary>
    public AccessoryDesc GetAccessoryDescs(int id)
    {
        // Linear search. With duplicate ids the first match wins, and an unknown id gives null.
        for (int i = 0; i < mAccessoryDescs.Length; i++)
        {
            if (mAccessoryDescs[i].Id == id)
            {
                return mAccessoryDescs[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the number of locked accessories. Includes treats.
    /// </summary>
    public int GetLockedAccessoryCount()
    {
        int _lockedCount = 0;
        // count the accessories that are not unlocked
        foreach (AccessoryDesc _accessoryDesc in mAccessoryDescs)
        {
            // Every loaded desc is checked against the save data, so an empty set gives 0.
            if (!PlayerSaveDataManager.Instance.IsAccessoryUnlocked(_accessoryDesc.Id))
            {
                _lockedCount++;
            }
        }
        return _lockedCount;
    }
}

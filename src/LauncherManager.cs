using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the launcher descriptions (Resources/Launchers) and builds the launcher models.
/// Which launchers the player has is kept by PlayerSaveDataManager.
/// </summary>
public class LauncherManager
{
    private static LauncherManager s_Instance;
    public static LauncherManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new LauncherManager();
                s_Instance.LoadData();
            }
            return s_Instance;
        }
    }

    private List<Launcher> mLaunchers = new List<Launcher>();

    void LoadData()
    {
        Launcher[] launchers = Resources.LoadAll<Launcher>("Launchers");
        if (launchers != null)
        {
            for (int i = 0; i < launchers.Length; i++)
            {
                if (launchers[i] != null)
                {
                    mLaunchers.Add(launchers[i]);
                }
            }
        }
        mLaunchers.Sort((a, b) => a.Id.CompareTo(b.Id));
    }

    public List<Launcher> GetLaunchers()
    {
        return mLaunchers;
    }

    Launcher GetLauncherDesc(int id)
    {
        for (int i = 0; i < mLaunchers.Count; i++)
        {
            if (mLaunchers[i].Id == id)
            {
                return mLaunchers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A new model of the launcher, or of the first launcher when the id is unknown. The caller
    /// owns it.
    /// </summary>
    public GameObject GetLauncher(int id)
    {
        Launcher launcher = GetLauncherDesc(id);
        if (launcher == null && mLaunchers.Count > 0)
        {
            launcher = mLaunchers[0];
        }
        if (launcher == null)
        {
            Debug.LogError("No launchers in Resources/Launchers");
            return null;
        }

        GameObject prefab = Resources.Load<GameObject>("LaunchAssets/" + launcher.Prefab);
        GameObject obj = Object.Instantiate(prefab);
        obj.name = launcher.Prefab;
        return obj;
    }

    /// <summary>
    /// The id of the next unlocked launcher after the given one (wrapping), the same id when no
    /// other is unlocked.
    /// </summary>
    public int GetNextUnlockedLauncherId(int currentId)
    {
        int count = mLaunchers.Count;
        int start = -1;
        for (int i = 0; i < count; i++)
        {
            if (mLaunchers[i].Id == currentId)
            {
                start = i;
                break;
            }
        }

        for (int step = 1; step <= count; step++)
        {
            int index = ((start + step) % count + count) % count;
            if (PlayerSaveDataManager.Instance.IsLauncherUnlocked(mLaunchers[index].Id))
            {
                return mLaunchers[index].Id;
            }
        }
        return currentId;
    }

    public int GetNumLockedLaunchers()
    {
        int locked = 0;
        for (int i = 0; i < mLaunchers.Count; i++)
        {
            if (!PlayerSaveDataManager.Instance.IsLauncherUnlocked(mLaunchers[i].Id))
            {
                locked++;
            }
        }
        return locked;
    }
}

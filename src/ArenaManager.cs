using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the arena descriptions (Resources/ArenaDescs) and the arena shown in the scene, which it
/// builds from the description's prefab (Resources/Arenas/Prefab) under ArenaRoot. Which arenas
/// the player has is kept by PlayerSaveDataManager.
/// </summary>
public class ArenaManager
{
    private static ArenaManager s_Instance;
    public static ArenaManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ArenaManager();
                s_Instance.LoadData();
            }
            return s_Instance;
        }
    }

    private ArenaDesc[] mArenaDescs = new ArenaDesc[0];
    private int mCurrentArena = -1;
    private GameObject mArenaRoot;
    private GameObject mArenaObject;
    private Arena mArena;
    private ArenaFloorLogo mLogo;

    /// <summary>
    /// The scene object the current arena hangs under; cameras circle it.
    /// </summary>
    public GameObject ArenaRoot
    {
        get
        {
            if (mArenaRoot == null)
            {
                mArenaRoot = new GameObject("ArenaRoot");
            }
            return mArenaRoot;
        }
    }

    void LoadData()
    {
        ArenaDesc[] descs = Resources.LoadAll<ArenaDesc>("ArenaDescs");
        List<ArenaDesc> list = new List<ArenaDesc>();
        if (descs != null)
        {
            for (int i = 0; i < descs.Length; i++)
            {
                if (descs[i] != null)
                {
                    list.Add(descs[i]);
                }
            }
        }
        list.Sort((a, b) => a.Id.CompareTo(b.Id));
        mArenaDescs = list.ToArray();
    }

    public ArenaDesc[] GetArenaDescs()
    {
        return mArenaDescs;
    }

    /// <summary>
    /// The description with the given id, null when there is none.
    /// </summary>
    public ArenaDesc GetArenaDescs(int id)
    {
        int index = GetArenaIndex(id);
        return index >= 0 ? mArenaDescs[index] : null;
    }

    int GetArenaIndex(int id)
    {
        for (int i = 0; i < mArenaDescs.Length; i++)
        {
            if (mArenaDescs[i].Id == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Index of the current arena in GetArenaDescs(), 0 before any is set.
    /// </summary>
    public int GetCurrentArena()
    {
        return mCurrentArena >= 0 ? mCurrentArena : 0;
    }

    public int GetCurrentArenaId()
    {
        if (mArenaDescs.Length == 0)
        {
            return 0;
        }
        return mArenaDescs[GetCurrentArena()].Id;
    }

    /// <summary>
    /// Shows the arena with the given id, the first arena when the id is unknown. Showing the
    /// current arena again keeps it.
    /// </summary>
    public void SetCurrentArena(int id)
    {
        if (mArenaDescs.Length == 0)
        {
            Debug.LogError("No arenas in Resources/ArenaDescs");
            return;
        }

        int index = GetArenaIndex(id);
        if (index < 0)
        {
            index = 0;
        }

        if (index == mCurrentArena && mArenaObject != null)
        {
            return;
        }

        if (mArenaObject != null)
        {
            Object.Destroy(mArenaObject);
            mArenaObject = null;
            mArena = null;
            mLogo = null;
        }

        mCurrentArena = index;
        ArenaDesc desc = mArenaDescs[index];

        GameObject prefab = Resources.Load<GameObject>("Arenas/" + desc.Prefab);
        if (prefab == null)
        {
            Debug.LogError("Unable to find arena: Arenas/" + desc.Prefab);
            return;
        }

        mArenaObject = Object.Instantiate(prefab);
        mArenaObject.name = desc.Prefab;
        mArenaObject.transform.SetParent(ArenaRoot.transform, false);
        mArenaObject.transform.localPosition = new Vector3(0.0f, desc.YPos, 0.0f);

        mArena = mArenaObject.GetComponentInChildren<Arena>();
        if (mArena != null)
        {
            mArena.SetMaterials(desc);
        }
        mLogo = mArenaObject.GetComponentInChildren<ArenaFloorLogo>();
    }

    public bool IsCurrentArenaSlingShock()
    {
        if (mArenaDescs.Length == 0)
        {
            return false;
        }
        return mArenaDescs[GetCurrentArena()].IsSlingShock;
    }

    /// <summary>
    /// Arenas the player has not unlocked, not counting hidden ones.
    /// </summary>
    public int GetNumLockedArenas()
    {
        int locked = 0;
        for (int i = 0; i < mArenaDescs.Length; i++)
        {
            if (!mArenaDescs[i].ShouldHide && !PlayerSaveDataManager.Instance.IsArenaUnlocked(mArenaDescs[i].Id))
            {
                locked++;
            }
        }
        return locked;
    }

    /// <summary>
    /// Radius of the floor's rim, where the blades are kept inside.
    /// </summary>
    public float GetBoundsRadius()
    {
        if (mArena != null)
        {
            return mArena.boundsRadius;
        }
        // the default arena: radius 20, height 1
        return Mathf.Sqrt(20f * 20f - 19f * 19f);
    }

    public float GetGroundYValueAtLocation(Vector3 pos)
    {
        if (mArena != null)
        {
            return mArena.GetGroundYValueAtLocation(pos);
        }
        return 0.0f;
    }

    public Vector3 GetGroundNormalAtLocation(Vector3 pos)
    {
        if (mArena != null)
        {
            return mArena.GetGroundNormalAtLocation(pos);
        }
        return Vector3.up;
    }

    public void PlayIntroAnim(float duration)
    {
        if (mArena != null)
        {
            mArena.PlayIntroAnim(duration);
        }
        if (mLogo != null)
        {
            mLogo.PlayIntroAnimation(duration);
        }
    }

    public void DarkenArena()
    {
        if (mArena != null)
        {
            mArena.DarkenArena();
        }
        if (mLogo != null)
        {
            mLogo.Darken();
        }
    }

    public void TurnOnLights()
    {
        if (mArena != null)
        {
            mArena.SetGlowBrightness(1.0f, 0.5f);
        }
    }

    public void TurnOffLights()
    {
        if (mArena != null)
        {
            mArena.SetGlowBrightness(0.0f, 0.5f);
        }
    }

    public void ShowArena(bool show)
    {
        ArenaRoot.SetActive(show);
    }

    public void ShowVELDAREXLogo(bool show)
    {
        if (mLogo != null)
        {
            mLogo.gameObject.SetActive(show);
        }
    }

    public void SetVELDAREXLogoTint(Color tint)
    {
        if (mLogo != null)
        {
            mLogo.SetTint(tint);
        }
    }
}

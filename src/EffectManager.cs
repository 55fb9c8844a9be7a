using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays Effect prefabs: loads them by Resources path (or takes a prefab), makes a live copy,
/// places it and keeps the list of effects alive. Not the particle emitter system of
/// VFXEffectManager, which runs VFXEmitter descriptions by name and id.
/// </summary>
public class EffectManager
{
    private List<Effect> mActiveEffects = new List<Effect>();
    private Dictionary<string, Effect> mPrefabs = new Dictionary<string, Effect>();

    #region Singleton
    static EffectManager s_Instance;
    public static EffectManager Instance { get { if (s_Instance == null) s_Instance = new EffectManager(); return s_Instance; } }
    #endregion

    /// <summary>
    /// Plays the effect prefab at a Resources path. Position and rotation are local to the parent
    /// when one is given, world values otherwise; a null keeps the prefab's own value.
    /// </summary>
    public Effect PlayEffect(string path, Vector3? pos = null, Quaternion? rot = null, Transform parent = null, Action<Effect> killedCallback = null)
    {
        return PlayEffect(LoadPrefab(path), pos, rot, parent, killedCallback);
    }

    public Effect PlayEffect(Effect prefab, Vector3? pos = null, Quaternion? rot = null, Transform parent = null, Action<Effect> killedCallback = null)
    {
        Effect effect;
        if (prefab != null)
        {
            effect = UnityEngine.Object.Instantiate<Effect>(prefab);
        }
        else
        {
            // A missing prefab still gives a live (empty) effect so callers can place and kill it.
            effect = new GameObject("Effect").AddComponent<Effect>();
        }

        Transform t = effect.transform;
        if (parent != null)
        {
            t.SetParent(parent, false);
            if (pos.HasValue) t.localPosition = pos.Value;
            if (rot.HasValue) t.localRotation = rot.Value;
        }
        else
        {
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
        }

        effect.SetKilledCallback(killedCallback);
        mActiveEffects.Add(effect);
        effect.Initialize();

        return effect;
    }

    /// <summary>
    /// Kills every effect placed under the transform (e.g. a blade's emitter).
    /// </summary>
    public void KillAttachedEffects(Transform attachPoint)
    {
        if (attachPoint == null)
        {
            return;
        }

        for (int i = mActiveEffects.Count - 1; i >= 0; i--)
        {
            if (i >= mActiveEffects.Count)
            {
                continue;
            }
            Effect effect = mActiveEffects[i];
            if (effect == null)
            {
                mActiveEffects.RemoveAt(i);
            }
            else if (effect.transform.IsChildOf(attachPoint))
            {
                effect.Kill();
            }
        }
    }

    public void KillAllEffects()
    {
        for (int i = mActiveEffects.Count - 1; i >= 0; i--)
        {
            if (i < mActiveEffects.Count && mActiveEffects[i] != null)
            {
                mActiveEffects[i].Kill();
            }
        }
        mActiveEffects.Clear();
    }

    public int GetNumActiveEffects()
    {
        mActiveEffects.RemoveAll(e => e == null);
        return mActiveEffects.Count;
    }

    public void RemoveEffect(Effect effect)
    {
        mActiveEffects.Remove(effect);
    }

    private Effect LoadPrefab(string path)
    {
        Effect prefab;
        if (!mPrefabs.TryGetValue(path, out prefab) || prefab == null)
        {
            prefab = Resources.Load<Effect>(path);
            if (prefab == null)
            {
                GameObject obj = Resources.Load(path) as GameObject;
                if (obj != null)
                {
                    prefab = obj.GetComponent<Effect>();
                }
            }
            if (prefab == null)
            {
                Debug.LogWarning("EffectManager: no effect at " + path);
            }
            mPrefabs[path] = prefab;
        }
        return prefab;
    }
}

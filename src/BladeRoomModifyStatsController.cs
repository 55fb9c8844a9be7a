using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stat meters shown while a blade is modified: for each stat the blade as it was when editing
/// began (the base fill) and the blade as it is now (the modified fill), with the difference.
/// </summary>
public class BladeRoomModifyStatsController : MonoBehaviour
{
    // In the order attack, defense, stamina, weight, agility, burst.
    public Image[] BaseFills = new Image[0];
    public Image[] ModifiedFills = new Image[0];
    public Text[] DifferenceTexts = new Text[0];
    public Color IncreaseColor = Color.green;
    public Color DecreaseColor = Color.red;

    private const float k_FillTime = 0.35f;

    private List<BasicTween> fillTweens = new List<BasicTween>();
    private bool _open;

    public void Init()
    {
        fillTweens.Clear();
        for (int i = 0; i < ModifiedFills.Length; i++)
        {
            fillTweens.Add(null);
        }
        _open = false;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        _open = true;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _open = false;
    }

    public bool IsOpen
    {
        get
        {
            return _open;
        }
    }

    /// <summary>
    /// Sets the base fills to the current stats and moves the modified fills to the modified ones,
    /// eased when animate is set.
    /// </summary>
    public void UpdateStats(BladeManager.BladeStats current, BladeManager.BladeStats modified, bool animate)
    {
        float[] before = GetValues(current);
        float[] after = GetValues(modified);

        for (int i = 0; i < before.Length; i++)
        {
            if (i < BaseFills.Length && BaseFills[i] != null)
            {
                BaseFills[i].fillAmount = before[i];
            }
            if (i < ModifiedFills.Length && ModifiedFills[i] != null)
            {
                if (animate)
                {
                    BasicTween tween = i < fillTweens.Count ? fillTweens[i] : null;
                    // A fill already on its way to the same value keeps going.
                    if (tween == null || !Mathf.Approximately(tween.to, after[i]))
                    {
                        tween = new BasicTween(ModifiedFills[i].fillAmount, after[i], k_FillTime, Ease.QuartEaseOut);
                        SetTween(i, tween);
                    }
                }
                else
                {
                    SetTween(i, null);
                    ModifiedFills[i].fillAmount = after[i];
                }
            }
            if (i < DifferenceTexts.Length && DifferenceTexts[i] != null)
            {
                int difference = Mathf.RoundToInt((after[i] - before[i]) * 100f);
                DifferenceTexts[i].text = difference > 0 ? "+" + difference : (difference < 0 ? difference.ToString() : string.Empty);
                DifferenceTexts[i].color = difference >= 0 ? IncreaseColor : DecreaseColor;
            }
        }
    }

    public void Update()
    {
        for (int i = 0; i < fillTweens.Count && i < ModifiedFills.Length; i++)
        {
            if (fillTweens[i] != null && ModifiedFills[i] != null)
            {
                ModifiedFills[i].fillAmount = fillTweens[i].Update();
            }
        }
    }

    private void SetTween(int index, BasicTween tween)
    {
        while (fillTweens.Count <= index)
        {
            fillTweens.Add(null);
        }
        fillTweens[index] = tween;
    }

    private static float[] GetValues(BladeManager.BladeStats stats)
    {
        return new float[]
        {
            stats.Attack, stats.Defense, stats.Stamina, stats.Weight, stats.Agility, stats.Burst
        };
    }
}

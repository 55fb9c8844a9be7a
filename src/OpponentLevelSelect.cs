using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks the level of one part of the opponent being built, with the part's name and alias. The
/// arrows step the level between 1 and the top part level; each step raises "change" on dispatch.
/// </summary>
public class OpponentLevelSelect : MonoBehaviour
{
    public Text PartNameText;
    public Text AliasText;
    public Text LevelText;
    public GameObject DecreaseButton;
    public GameObject IncreaseButton;

    public int startLevel = 1;

    private int level = 1;
    private EventDispatcher _dispatch;

    public EventDispatcher dispatch
    {
        get
        {
            if (_dispatch == null)
            {
                _dispatch = new EventDispatcher();
            }
            return _dispatch;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }
    }

    public void Init()
    {
        SetLevel(startLevel, false);
    }

    public void UpdatePart(string partName)
    {
        PartNameText.text = partName.ToUpper();
    }

    public void UpdateAlias(string alias)
    {
        AliasText.text = string.IsNullOrEmpty(alias) ? string.Empty : alias.ToUpper();
        AliasText.gameObject.SetActive(!string.IsNullOrEmpty(alias));
    }

    public void OnIncreaseClick()
    {
        SetLevel(level + 1, true);
    }

    public void OnDecreaseClick()
    {
        SetLevel(level - 1, true);
    }

    private void SetLevel(int value, bool notify)
    {
        value = Mathf.Clamp(value, 1, PlayerSaveDataManager.kMaxPartLevel);
        bool changed = value != level;
        level = value;
        LevelText.text = level.ToString();
        DecreaseButton.SetActive(level > 1);
        IncreaseButton.SetActive(level < PlayerSaveDataManager.kMaxPartLevel);
        if (notify && changed)
        {
            dispatch.DispatchEvent(EventDispatcher.CHANGE);
        }
    }
}

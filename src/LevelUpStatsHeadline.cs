using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Headline of a level-up screen: the part's name and the level it reached.
/// </summary>
public class LevelUpStatsHeadline : MonoBehaviour
{
    [SerializeField] private Text partNameText;
    [SerializeField] private Text levelText;

    public void Init(int level, string partName)
    {
        partNameText.text = partName.ToUpper();
        levelText.text = Translator.Instance.Token("common_level") + " " + level.ToString();
    }
}

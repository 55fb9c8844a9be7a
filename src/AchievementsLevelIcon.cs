/*
 * Shows a level number over a backing image and tints both with the single color the meter passes
 * in each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsLevelIcon : MonoBehaviour
{
	public Image Backing;
	public Text LevelText;

    public void SetColor(Color color)
    {
		Backing.color = color;
		LevelText.color = color;
    }

    public void SetLevel(int level)
    {
		LevelText.text = level.ToString();
    }
}

/*
 * Shows a level-up number by writing the given level as text into a serialized Text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleHistoryLevelUp : MonoBehaviour 
{
	[SerializeField]
	private Text levelUpText;

	public void SetLevel(int level)
	{
		levelUpText.text = level.ToString();
	}

	public void Open(float delay, bool autoOpen, int index)
	{
	}
}

/*
 * Shows fixed translated texts, then gives each unlocked id its icon slot in order and marks it
 * unlocked. The player data is saved once, after the loop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeymasterIconSetUnlockPanel : MonoBehaviour 
{
	public Text HeadlineText;
	public Text SubheadlineText;
	public Image[] Icons;

	public void Init(List<int> unlockIdList)
	{
		HeadlineText.text = Translator.Instance.Token("beymaster_unlock_icon_set_headline");
		SubheadlineText.text = Translator.Instance.Token("beymaster_unlock_icon_set");

		for(int i = 0; i < unlockIdList.Count; i++)
		{
			int currentId = unlockIdList[i];
			// Icons must have at least as many entries as the list, or this indexing throws. Slots
			// beyond the list's count keep their current sprites.
			Icons[i].sprite = PlayerProfileModel.Instance.GetIconById(currentId);
			PlayerSaveDataManager.Instance.UnlockPlayerIcon(currentId);
		}

		PlayerSaveDataManager.Instance.SavePlayerData(true);
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Treats the first list entry as a coin amount, shows it, adds it to the player's points and
 * saves. Close hides the panel and pushes the new total to the player panel of each active dialog.
 * Update spins CoinHolder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeymasterCoinsUnlockPanel : MonoBehaviour 
{
	public Text HeadlineText;
	public Text SubheadlineText;
	public GameObject CoinHolder;

	private float rotationSpeed = 15.0f;
    private float rotationMultiplier = 1f;

	public void Init(List<int> unlockIdList)
	{
		int coins = unlockIdList[0];

		// For example, 12500 is shown as "12,500" and 0 as "0". The group separator follows the
		// current culture.
		HeadlineText.text = coins.ToString("#,##0");
		SubheadlineText.text = "BEYCOINS";

		PlayerSaveDataManager.Instance.ModifyPoints(coins);
		PlayerSaveDataManager.Instance.SavePlayerData();
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		// Coin displays in open dialogs change only here, when the panel closes, and not when Init
		// adds the coins.
		foreach(DialogController currentDialog in DialogManager.Instance.mActiveDialogs.Values)
		{
			PlayerPanel currentPanelInstance = currentDialog.GetPlayerPanelInstance();
			if(currentPanelInstance != null)
			{
				currentPanelInstance.SetCoins(PlayerSaveDataManager.Instance.GetNumPoints());			
			}
		}
	}

	void Update()
	{
		if(CoinHolder != null)
		{
			CoinHolder.transform.Rotate(0.0f, rotationSpeed * Time.deltaTime * rotationMultiplier, 0f);
		}
	}
}

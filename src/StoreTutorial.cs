/*
 * Shows the store badge only while new store items haven't been viewed.
 */
using UnityEngine;

public class StoreTutorial : MonoBehaviour
{
	public GameObject storeBadge;

	private void OnEnable()
	{
		if (!PlayerSaveDataManager.Instance.NewStoreItemsViewed)
		{
			storeBadge.SetActive(true);
		}
		else
		{
			storeBadge.SetActive(false);
		}
	}
}

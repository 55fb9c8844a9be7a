using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an unlocked stadium, records the unlock and makes it the current arena.
/// </summary>
public class BeymasterArenaUnlockPanel : MonoBehaviour 
{
	public Text HeadlineText;
	public Text SubheadlineText;
	public Image ArenaImage;

	/// <summary>
	/// Only the first id is used, so an empty list throws before anything is saved.
	/// </summary>
	public void Init(List<int> unlockIdList)
	{
		// Using only the first item in our list of unlocked arenas
		int arenaId = unlockIdList[0];

		// Load in the right arena's info based on the first unlock id
		LoadArena(arenaId);

		// Save our arena unlock and make it the current arena
		PlayerSaveDataManager.Instance.UnlockArena(arenaId);
		PlayerSaveDataManager.Instance.CurrentArena = arenaId;

		// Save our current player data
		PlayerSaveDataManager.Instance.SavePlayerData();
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Loads the arena.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void LoadArena(int id)
	{
		// Load arena descriptor list
		ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();

		// Find the correct arena
		foreach(ArenaDesc arenaDesc in arenaDescs)
		{
			// There is no break, so a later match wins; with no match the panel keeps its old
			// content, but the unlock is still saved.
			if(arenaDesc.Id == id)
			{
				// Load correct arena thumbnail
				Sprite arenaThumbnail = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + arenaDesc.Thumbnail);
				ArenaImage.sprite = arenaThumbnail;

				// Setup text areas
				string arenaName = arenaDesc.ArenaName;
				// Trims the name for the headline, e.g. "DIGITAL X BEYSTADIUM" becomes "X".
				arenaName = arenaName.Replace("DIGITAL ", string.Empty);
				arenaName = arenaName.Replace(" BEYSTADIUM", string.Empty);
				HeadlineText.text = arenaName;
				SubheadlineText.text = Translator.Instance.Token("beymaster_unlock_arena");
			}
		}
	}
}
